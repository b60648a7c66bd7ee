/*
 * Tracks one bounding sphere with a CullingGroup, taken from a CharacterController or a
 * SphereCollider and refreshed every Update. When the group reports a state change, it stores the
 * visibility and distance band and fires both the per-object and the parameterless actions. The
 * previous-state fields are copied from the current ones each Update, so the Became and Moved
 * properties hold only from a change until the next Update.
 */
using UnityEngine;
using System;

/// <summary>
/// Dynamic (changeable) object which culls itself
/// Uses proximity sphere which can either be
/// a character controller or a sphere collider
/// Disables the collider to save CPU
/// </summary>
public class DynamicCulledObject : MonoBehaviour {
 
	public Action<DynamicCulledObject> onDistanceChanged;
	public Action onThisDistanceChanged;
	public Action<DynamicCulledObject> onVisibilityChanged;
	public Action OnThisVisibilityChanged;
	public float[] distanceBands = new float[] {
		Mathf.Infinity 
	};
	
	private BoundingSphere[] boundingSpheres;
	private CullingGroup group;
	
	private bool isVisible;
	private bool wasVisible;

	private int distanceBand;
	private int lastDistanceBand; 
	 
	public SphereCollider cullingSphere;
	public CharacterController cullingController;
	public bool disableCollider;
 
	public bool IsVisible { get { return isVisible; } }
	public bool BecameVisible { get { return isVisible && !wasVisible; } }
	public bool BecameInvisible { get { return wasVisible && !isVisible; } }
	public int DistanceBand { get { return distanceBand; } }
	public bool MovedCloser { get { return distanceBand < lastDistanceBand; } }
	public bool MovedFarther { get { return distanceBand > lastDistanceBand; } }
	 
	void Awake() {
		// Initialize culling group
		group = new CullingGroup();
		// distanceBands is read only here, so changes after Awake do not reach the group.
		group.SetBoundingDistances(distanceBands);
		
		boundingSpheres = new BoundingSphere[1];
		group.SetBoundingSpheres(boundingSpheres);
		group.SetBoundingSphereCount(1);
		
		if (cullingController != null) {
			// This first sphere uses the controller's local center. Update replaces it with the
			// world position plus center, and height plus radius as the radius.
			boundingSpheres[0] = new BoundingSphere(cullingController.center, cullingController.height + cullingController.radius);
			if (disableCollider) {
				cullingController.enabled = false;
			}
		} else {
			// cullingSphere must be assigned when no controller is set. The first Update adds the
			// collider's center, which this initial position leaves out.
			boundingSpheres[0] = new BoundingSphere(cullingSphere.transform.position, cullingSphere.radius);
			if (disableCollider) {
				cullingSphere.enabled = false;
			}
		}
		// With no main camera the group stays disabled until SetCamera receives one.
		SetCamera(Camera.main);
		group.onStateChanged = OnStateChanged;
	}
	 
	void Update() {
		if (cullingController != null) {
			boundingSpheres[0].position = cullingController.transform.position + cullingController.center;
			boundingSpheres[0].radius = cullingController.height + cullingController.radius;
		} else {
			boundingSpheres[0].position = cullingSphere.transform.position + cullingSphere.center;
			boundingSpheres[0].radius = cullingSphere.radius;
		}
		
		// Copies the current state into the previous state so a single change is reported for one
		// frame only.
		wasVisible = isVisible;
		lastDistanceBand = distanceBand;
	}
	 
	void OnStateChanged(CullingGroupEvent evt) {
		isVisible = evt.isVisible;
		wasVisible = evt.wasVisible;
		distanceBand = evt.currentDistance;
		lastDistanceBand = evt.previousDistance;
		
		// Visibility and distance are checked separately, so one event can fire both sets of
		// callbacks.
		if (isVisible != wasVisible) {
			if (onVisibilityChanged != null) {
				onVisibilityChanged.Invoke(this);
			}
			if (OnThisVisibilityChanged != null) {
				OnThisVisibilityChanged.Invoke();
			}
		}
		
		if (distanceBand != lastDistanceBand) {
			if (onDistanceChanged != null) {
				onDistanceChanged.Invoke(this);
			}
			if (onThisDistanceChanged != null) {
				onThisDistanceChanged();
			}
		}
	}
	 
	void OnDestroy() {
		// The CullingGroup must be disposed explicitly; destroying the component does not free it.
		group.Dispose();
	}
 
	public void SetCamera(Camera cam) {
		group.targetCamera = cam;
		// A null camera disables the group instead of culling without one.
		group.enabled = cam != null;
	}
}
