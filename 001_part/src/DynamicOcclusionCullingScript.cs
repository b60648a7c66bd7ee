/*
 * On clients only, Awake collects the GameObjects that hold child renderers and reads the object's
 * collider bounds into a centre offset, a height and a horizontal width, then destroys that
 * collider. setVisibleState activates or deactivates the collected GameObjects and records the
 * object as occluded or not.
 */
using System;
using UnityEngine;

[Serializable]
public class DynamicOcclusionCullingScript : MonoBehaviour
{
	private bool isOccluded = false;

	private Camera theCamera;
	private float testOcclusionTimer = 0;

	private Vector3 center = Vector3.zero;
	private float width;
	private float height;
	
	private GameObject[] renderers;
	private Transform theTransform;

	public virtual void Awake()
	{
		if( !NetworkFunctions.network.isServer )
		{
			if( CameraControllerScript.theInstance )
				theCamera = CameraControllerScript.theInstance.mainCamera;
			
			theTransform = transform;
			
			Component[] comps = GetComponentsInChildren( typeof(Renderer), true );
			renderers = new GameObject[comps.Length];

			for( int i = 0; i < comps.Length; i++ )
				renderers[i] = comps[i].gameObject;
			
			Collider box = GetComponent( typeof(Collider) ) as Collider;
			
			if( box )
			{
				Bounds bounds = box.bounds;
				center = bounds.center - theTransform.position;
				
				// Width is the horizontal diagonal of the bounds: a 4×2×3 box gives height 2 and
				// width sqrt(16+9) = 5.
				Vector3 size = bounds.max - bounds.min;
				height = size.y;
				size.y = 0;
				width = size.magnitude;
				
				Destroy( box );
			}
			else
				LogMgr.LogWarning( "A box collider is required!" );
		}
	}

	public virtual void setVisibleState( bool value )
	{
		// isOccluded equals value only when the state has to change, for example showing while
		// occluded or hiding while visible, so repeated calls with the same value do nothing.
		if( isOccluded == value )
		{
			for( int i = 0; i < renderers.Length; i++ )
			{
				if( renderers[i] )
					renderers[i].SetActive( value );
			}
		}

		isOccluded = !value;
	}
}
