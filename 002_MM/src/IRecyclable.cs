/*
 * Base component for pooled objects. Despawn destroys the object when no pool is set; otherwise it
 * runs the OnDespawn hook, deactivates it, puts purged children back, resets recorded child poses
 * and hands it to myPool. Purging passes inactive descendants to myPool.SetChild and records each
 * one's parent for RestorePurged. Nothing here calls CaptureTransformState, so until a subclass
 * does, RestoreTransformState and the loop in OnSpawn do nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class IRecyclable : MonoBehaviour
{
	protected ObjectPool myPool;
	protected bool isReady = false;
	protected bool isSpawned;

	public bool IsSpawned
	{
		set
		{
			this.isSpawned = value;
		}
		get
		{
			return this.isSpawned;
		}
	}

	public void SetPool (ObjectPool p)
	{
		this.myPool = p;
	}

	/// <summary>
	/// Subclasses supply setup as a coroutine; InitImmediate is the synchronous hook and is empty
	/// by default.
	/// </summary>
	public abstract System.Collections.IEnumerator Init ();

	public virtual void InitImmediate ()
	{
	}

	/// <summary>
	/// Reapplies the isKinematic flags recorded by CaptureTransformState, undoing the kinematic
	/// state forced by RestoreTransformState; both lists share indices.
	/// </summary>
	public virtual void OnSpawn ()
	{
		if (rigidBodies != null) {
			for(int i = 0; i < rigidBodies.Count; i ++){
				rigidBodies[i].isKinematic = rigidBodiesKinematic[i];
			}
		}
	}

	public virtual void OnDespawn ()
	{
	}

	public void Despawn ()
	{
		if (myPool == null) {
			Object.Destroy (this.gameObject);
			return;
		}
		// The pool is notified only after purged children are reparented and poses reset, and
		// isSpawned is cleared last.
		this.OnDespawn ();
		this.gameObject.SetActive (false);
		this.RestorePurged ();
		this.RestoreTransformState ();
		myPool.OnDespawn (this);
		this.isSpawned = false;
	}

	public void Despawn (float delay)
	{
		// If the GameObject is deactivated or destroyed before the delay ends, Unity stops this
		// coroutine and the delayed Despawn never runs.
		StartCoroutine (_Despawn (delay));
	}

	System.Collections.IEnumerator _Despawn (float delay)
	{
		yield return new WaitForSeconds (delay);
		this.Despawn ();
	}

	public void DestroyInactive ()
	{
		foreach (Transform t in transform) {
			DestroyInactive (t);
		}
	}

	public void DestroyInactive (Transform t, int depth = 0)
	{

		foreach (Transform child in t) {

			if (!child.gameObject.activeSelf) {
				Object.Destroy (child.gameObject);
			} else {
				if (child.childCount > 0 && depth < 7) {
					DestroyInactive (child, depth + 1);
				}
			}
		}
	}

	public void DisablePooling ()
	{
		this.myPool = null;
	}

	public void PurgeInactive ()
	{

		if (myPool == null) {
			DestroyInactive ();
			return;
		}

		if (purgedTransform == null) {
			purgedTransform = new Stack<Transform> ();
		} else if (purgedTransform.Count > 0) {
			RestorePurged ();
		}

		if (purgedParentTransform == null) {
			purgedParentTransform = new Stack<Transform> ();
		}

		PurgeInactive (transform);
	}

	public void PurgeInactiveInChildren ()
	{

		if (myPool == null) {
			return;
		}

		if (purgedTransform == null) {
			purgedTransform = new Stack<Transform> ();
		} else if (purgedTransform.Count > 0) {
			RestorePurged ();
		}

		if (purgedParentTransform == null) {
			purgedParentTransform = new Stack<Transform> ();
		}

		foreach (Transform t in transform) {
			PurgeInactive (t);
		}
	}

	public void PurgeInactive (Transform t, int depth = 0)
	{

		// Walking from the last index keeps the remaining indices valid if SetChild moves the
		// child out of t.
		for (int i = t.childCount - 1; i >= 0; i--) {
			Transform child = t.GetChild (i);

			if (!child.gameObject.activeSelf) {
				// Child and parent are pushed as a pair, so each pair of Pops in RestorePurged
				// returns a child with its own former parent.
				purgedTransform.Push (child);
				purgedParentTransform.Push (child.parent);
				myPool.SetChild (child);
			} else {
				// Recursion runs for depths 0 through 7, so eight levels below the starting
				// transform are examined.
				if (child.childCount > 0 && depth < 7) {
					PurgeInactive (child, depth + 1);
				}
			}
		}
	}

	public void RestorePurged ()
	{
		if (purgedTransform == null) {
			return;
		}

		while (purgedTransform.Count > 0) {
			Transform t = purgedTransform.Pop ();
			t.SetParent (purgedParentTransform.Pop ());
		}
	}

	protected void CaptureTransformState ()
	{
		transforms = new List<Transform> ();
		transformPositions = new List<Vector3> ();
		transformRotations = new List<Quaternion> ();
		rigidBodies = new List<Rigidbody>();
		rigidBodiesKinematic = new List<bool> ();
		CaptureTransformState (transform);
	}

	protected void CaptureTransformState (Transform t)
	{
		foreach (Transform child in t) {

			this.transforms.Add (child);
			this.transformPositions.Add (child.localPosition);
			this.transformRotations.Add (child.localRotation);
			
			Rigidbody rb = child.GetComponent<Rigidbody> ();
			if(rb != null){
				rigidBodies.Add(rb);
				rigidBodiesKinematic.Add(rb.isKinematic);
			}

			if (child.childCount > 0) {
				CaptureTransformState (child);
			}
		}
	}

	protected void RestoreTransformState ()
	{
		// rigidBodies is created together with transforms, so it is non-null past this check.
		if(transforms == null)
			return;
		for (int i = 0; i < transforms.Count; i++) {
			Transform t = transforms [i];
			t.localPosition = transformPositions [i];
			t.localRotation = transformRotations [i];
		}
		
		// Bodies stay kinematic and motionless while pooled; OnSpawn restores their recorded
		// flags.
		foreach(Rigidbody rb in rigidBodies){
			rb.velocity = Vector3.zero;
			rb.angularVelocity = Vector3.zero;
			rb.isKinematic = true;
		}
	}

	private Stack<Transform> purgedTransform;
	private Stack<Transform> purgedParentTransform;
	private List<Transform> transforms;
	private List<Vector3> transformPositions;
	private List<Quaternion> transformRotations;
	private List<Rigidbody> rigidBodies;
	private List<bool> rigidBodiesKinematic;
}
