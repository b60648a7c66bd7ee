/*
 * Pooled explosion that throws its child rigidbodies along with the vehicle's velocity and pushes
 * nearby physics objects outward. Init and InitImmediate only capture the transform state, and
 * doExplosion does the actual work.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class VehicleExplosionScript : IRecyclable
{
	public float radius = 5f;
	public float power = 1000f;
	
	public override IEnumerator Init()
	{
		InitImmediate();
		// An empty enumerator lets Init finish in a single step.
		return UnityScript.Lang.UnityRuntimeServices.EmptyEnumerator;
	}

	public override void InitImmediate()
	{
		CaptureTransformState();
	}

	public override void OnSpawn()
	{
		base.OnSpawn();
	}

	public override void OnDespawn()
    {
    }

    public virtual void doExplosion(Vector3 vehicleVelocity)
    {
    	
        var colliders = GetComponentsInChildren<Rigidbody>(true);

		Rigidbody currentRB;

		foreach (Rigidbody r in colliders)
		{
			currentRB = r;
			// Every child body, inactive ones included, starts with the vehicle's velocity, so the
			// debris keeps moving with the wreck.
			currentRB.velocity = vehicleVelocity;
		}
        Vector3 explosionPos = transform.position;
        Collider[] cols = Physics.OverlapSphere(explosionPos, radius, GameControllerScript.theInstance.physicsForceLayer);
        Rigidbody r1 = null;
        Collider[] array = cols;
        for (int i = 0; i < array.Length; i = i + 1) {
            if (!array[i])
            {
                continue;
            }
            r1 = array[i].GetComponent<Rigidbody>();
            // Missing colliders and missing or kinematic bodies are skipped; the 2.0 upwards
            // modifier also lifts the objects it pushes.
            if (r1 && !r1.isKinematic) r1.AddExplosionForce(power, explosionPos, radius, 2.0f);
        }
    }
}
