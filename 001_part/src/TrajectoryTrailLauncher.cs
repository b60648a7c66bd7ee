/*
 * Spawns a trail prefab at its own pose every checkRate seconds, parents it to itself and destroys
 * it after lifetime seconds.
 */
using System;
using UnityEngine;

[Serializable]
public class TrajectoryTrailLauncher : MonoBehaviour
{
	public GameObject trail;
	public float lifetime = 1;
    public float checkRate = 1;
    private Transform theTransform;
	private float tick;
	
	public virtual void Awake() 
    {
    	theTransform = transform;
	}
	
    public virtual void Update ()
    {
        // tick holds the next allowed spawn time; because it starts at 0, the first Update spawns
        // at once.
        if (tick >= Time.time) { return; }
        sendTrajectory();
       	tick = Time.time + checkRate;
    }
    
    public virtual void sendTrajectory()
    {
    	GameObject currentTrail = UnityEngine.Object.Instantiate<GameObject>(trail, theTransform.position, theTransform.rotation);
		currentTrail.transform.parent = theTransform;
		UnityEngine.Object.Destroy(currentTrail, lifetime);
    }
    
    public virtual void Main()
    {
    }
}
