/*
 * Each fire call turns the barrel about its axis in a few equal steps, one per coroutine step.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class RotateBarrelAnimation : MonoBehaviour
{
	public Transform gunBarrel;

	public float rotate;

	public Vector3 axis;

	public float updates;

	public float fireTime;

	public RotateBarrelAnimation()
	{
		rotate = 25f;
		axis = new Vector3(0f, 0f, 1f);
		updates = 2f;
		fireTime = 0.1f;
	}

	public virtual void playFireAnimation()
	{
		LogMgr.Log("playFireAnimation");
		StartCoroutine(doRotate());
	}

	public virtual IEnumerator doRotate()
	{
		if (gunBarrel == null)
		{
			Debug.LogError("The variable gunBarrel of RotateBarrelAnimation has not been assigned (" + transform.root.name + ").");
			yield break;
		}
		// The turn is split evenly. For example, rotate 25 with 2 updates gives two steps of 12.5
		// degrees about z.
		float t = 1f / updates;
		for (int i = 0; i < updates; i++)
		{
			gunBarrel.Rotate(rotate * axis * t);
			// Unity resumes a coroutine on the next frame after it yields a plain number, so the
			// steps land one frame apart.
			yield return t * fireTime;
		}
	}
}
