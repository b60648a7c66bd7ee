/*
 * Tests whether a collider shape placed at a given pose overlaps anything. checkCollision copies
 * the shape onto this object as a trigger, waits a frame, raises it by 0.1, and waits another
 * frame. If OnTriggerEnter sees a non-trigger collider in that time, isColliding becomes true and
 * a blocked-exit message is shown. Otherwise isColliding becomes false. Either way isDone becomes
 * true and the GameObject is destroyed, so isDone and isColliding hold the result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class ExitZone : MonoBehaviour
{
	public bool isDone;
	public bool isColliding;
	
	private PlayerController m_player;
	private int m_slot;
	private bool m_isCollided;

	public virtual IEnumerator checkCollision( Vector3 pos, Quaternion rot, Collider c )
	{
		transform.position = pos;
		transform.rotation = rot;
		
		// Types are compared exactly, so subclasses do not match. For any other type no trigger is
		// added, nothing can be hit, and the test ends as not colliding.
		if( (object)c.GetType() == typeof(BoxCollider) )
		{
			var box = gameObject.AddComponent( typeof(BoxCollider) ) as BoxCollider;
			var theCollider = c as BoxCollider;
			box.center = theCollider.center;
			box.size = theCollider.size;
			box.isTrigger = true;
		}
		else if( (object)c.GetType() == typeof(SphereCollider) )
		{
			var box = gameObject.AddComponent( typeof(SphereCollider) ) as SphereCollider;
			var theCollider = c as SphereCollider;
			box.center = theCollider.center;
			box.radius = theCollider.radius;
			box.isTrigger = true;
		}
		else if( (object)c.GetType() == typeof(CapsuleCollider) )
		{
			var box = gameObject.AddComponent( typeof(CapsuleCollider) ) as CapsuleCollider;
			var theCollider = c as CapsuleCollider;
			box.center = theCollider.center;
			box.height = theCollider.height;
			box.radius = theCollider.radius;
			box.direction = theCollider.direction;
			box.isTrigger = true;
		}
		
		else if( (object)c.GetType() == typeof(CharacterController) )
		{
			var box = gameObject.AddComponent( typeof(CapsuleCollider) ) as CapsuleCollider;
			var theCollider = c as CharacterController;
			// The CharacterController becomes a Y-axis capsule raised by 0.2 and made 0.3 taller.
			// A height of 2 with centre y 1 gives a capsule of height 2.3 with centre y 1.2.
			box.center = theCollider.center + new Vector3( 0, 0.2f, 0 );
			box.height = theCollider.height + 0.3f;
			box.radius = theCollider.radius;
			box.direction = 1;
			box.isTrigger = true;
		}
		else if( (object)c.GetType() == typeof(MeshCollider) )
		{
			var box = gameObject.AddComponent( typeof(MeshCollider) ) as MeshCollider;
			var theCollider = c as MeshCollider;
			box.sharedMesh = theCollider.sharedMesh;
			box.smoothSphereCollisions = theCollider.smoothSphereCollisions;
			box.convex = theCollider.convex;
			box.isTrigger = true;
		}
		
		// Waits one frame so physics can report trigger contacts for the new collider.
		yield return null;
		
		// OnTriggerEnter may already have finished the test and destroyed the object.
		if( !isDone && transform != null )
		{
			// Moving the trigger up by 0.1 gives physics a second chance to report an overlap
			// before the test gives up.
			float tempNum = transform.position.y + 0.1f;
			Vector3 tempVec = transform.position;
			tempVec.y = tempNum;
			transform.position = tempVec;
			
			yield return null;

			// if it's still not colliding after two frames
			if( !m_isCollided )
			{
				isColliding = false;
				isDone = true;
				
				cleanUp();
			}
		}
	}

	public virtual void OnTriggerEnter( Collider other )
	{
		// Only the first contact counts.
		if( m_isCollided )
			return;
		
		// Other triggers are ignored; only solid colliders block the exit.
		if( other.isTrigger )
			return;
		
		m_isCollided = true;
		ClientScript.theInstance.specialMessage( Language.getText( "HUD", "Exits are blocked!" ) );
		isColliding = true;
		isDone = true;
		
		cleanUp();
	}

	public virtual void cleanUp()
	{
		Destroy( gameObject );
	}
}
