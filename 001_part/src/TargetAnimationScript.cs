/*
 * Drives a pop-up target. RaiseTargets plays its animation clip backwards from the end, enables
 * the colliders and meshes, and sets raisedTime. LowerTargets plays the clip forwards, disables
 * the colliders, credits a hit to the owning TargetArea and asks ancestors to raise a random
 * target. With a parent area, targets drop on a timer only when that area randomizes; without one,
 * a target raises itself again targetTime seconds after it is lowered.
 */
using UnityEngine;

[System.Serializable]
public class TargetAnimationScript : MonoBehaviour {

    public Animation animObject;

    public int targetTime = 3;
    public int raisedTime;
    public int loweredTime;

    public Collider[] targetColliders;
    public MeshRenderer[] targetMeshes;

    public bool targetRaised;

    public bool friendly;

    public TargetArea parentArea;

	// Use this for initialization
	public void Start () {
        
        // Each friendly target lowers the number of hits its area needs.
        if(friendly && parentArea)
            parentArea.friendlyTargets = parentArea.friendlyTargets + 1;

        animObject = GetComponent<Animation>();

        if (animObject)
        {
            animObject.wrapMode = WrapMode.Once;
            animObject[animObject.clip.name].time = animObject.clip.length;
        }

        targetColliders = GetComponentsInChildren<Collider>(true);
        targetMeshes = GetComponentsInChildren<MeshRenderer>(true);

        foreach (Collider col in targetColliders)
        {
            col.enabled = false;
        }

        if (!parentArea)
            RaiseTargets();
	}
	
	// Update is called once per frame
	public void Update () {
        
        if (targetRaised && parentArea)
        {
            if(parentArea.randomizeTargets)
                if (Time.time > raisedTime)
                    LowerTargets();
        }

        if (!targetRaised && !parentArea)
        {
            if (Time.time > loweredTime)
                RaiseTargets();
        }
    }

    public void LowerTargets()
    {
        
        // Truncated to whole seconds; for example, Time.time 5.7 plus 3 gives 8.
        loweredTime = (int)(Time.time + targetTime);

        foreach (Collider col in targetColliders)
        {
            col.enabled = false;
        }

        if (animObject)
        {
            if (targetRaised)
            {
                animObject[animObject.clip.name].speed = 1;
                animObject.Play();
            }
        }
        // A hit counts only once the area has started, and only for targets that are not friendly.
        if (parentArea) if (parentArea.hasStarted) if (!friendly) parentArea.hitTargets = parentArea.hitTargets + 1;

        targetRaised = false;
        // Reaches TargetArea.RaiseRandom on an ancestor, which raises the next target in a
        // randomized area.
        SendMessageUpwards("RaiseRandom", SendMessageOptions.DontRequireReceiver);
    }

    public void RaiseTargets()
    {
        targetRaised = true;

        raisedTime = (int)(Time.time + targetTime);

        if (animObject)
        {
            animObject[animObject.clip.name].speed = -1; //reverse the animation
            animObject[animObject.clip.name].time = animObject.clip.length;
            animObject.Play();
        }

        foreach (Collider col in targetColliders)
        {
            col.enabled = true;
        
            TargetScript targetScr = col.GetComponent<TargetScript> ();
            if (targetScr && targetScr.destroyedMesh)
                targetScr.destroyedMesh.enabled = true;
        }

        foreach (MeshRenderer mesh in targetMeshes)
            mesh.enabled = true;
    }
}
