/*
 * Moves its object forward at 100 units per second while pitching it down 30 degrees per second,
 * tracing a falling arc.
 */
using System;
using UnityEngine;

[Serializable]
public class TrajectoryTrail : MonoBehaviour
{
	private Transform theTransform;
	
	public virtual void Awake() 
    {
    	theTransform = transform;
	}
	
    public virtual void LateUpdate ()
    {
        theTransform.Translate(Vector3.forward * 100 * Time.deltaTime);
        float angleX = theTransform.rotation.eulerAngles.x + 30 * Time.deltaTime;
        Quaternion rotation = theTransform.rotation;
        Vector3 euler = rotation.eulerAngles;
        // Only pitch is changed, while yaw and roll keep their current values.
        euler.x = angleX;
        rotation.eulerAngles = euler;
        theTransform.rotation = rotation;
    }
    
    public virtual void Main()
    {
    }
}
