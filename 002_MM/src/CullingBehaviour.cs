/*
 * A base for behaviours that react to a DynamicCulledObject. Init wires the object's visibility
 * and distance callbacks to two virtual hooks that subclasses override, and SetCamera passes the
 * culling camera through.
 */
using UnityEngine;

/// <summary>
/// Abstract class which most of my behaviors derive from
/// Enables a basic distance and visibility based network culling
/// </summary>
public abstract class CullingBehaviour : MonoBehaviour {

	/// <summary>
	/// The <see cref="DynamicCulledObject"/> class implements my own
	/// versino of Unity 4.0's sphere based distance culling. It also
	/// supports using either a spherecollider or character controller
	/// for the culling sphere.
	/// </summary>
	public DynamicCulledObject culledObject;

	/// <summary>
	/// Init with culledObject
	/// </summary>
	protected void Init() {
		// Without a culledObject no callbacks are wired, so the two hooks never fire.
		if (culledObject != null) {
			AssignCallbacks();
		}
	}
	
	/// <summary>
	/// Occurs when object changed visibility.
	/// </summary>
	protected virtual void OnObjectChangedVisibility() {
	}
	
	/// <summary>
	/// Occurs when object changed distance bands.
	/// </summary>
	protected virtual void OnObjectChangedDistance() {
	}
	
	/// <summary>
	/// Called from Init(), if descendent classes change
	/// culledObject at any point they should call AssignCallbacks()
	/// </summary>
	public virtual void AssignCallbacks() {
		// These assignments replace any handler already stored in the object's delegates rather
		// than adding to them.
		culledObject.OnThisVisibilityChanged = OnObjectChangedVisibility;
		culledObject.onThisDistanceChanged = OnObjectChangedDistance;
	}
	
	/// <summary>
	/// Sets the distance and visibility culling camera
	/// </summary>
	/// <param name='c'>
	/// </param>
	public void SetCamera(Camera c) {
		// Requires culledObject to be set.
		culledObject.SetCamera(c);
	}
	
	/// <summary>
	/// The default treats the behaviour as always visible; subclasses may override this.
	/// </summary>
	public virtual bool IsVisible() {
		return true;
	}
}
