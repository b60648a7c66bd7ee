/*
 * Tests whether an item can be placed at a pose. It copies the shape of the item's collider onto
 * this object as a trigger and waits two frames for overlaps. If no non-trigger collider touched
 * it, the player's item in that slot is used. On the first solid overlap, OnTriggerEnter shows a
 * message and destroys the object, which also ends the waiting coroutine.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class DeployZone : MonoBehaviour {
	private PlayerController m_player;
	private int m_slot;
	private bool m_isCollided;
	
	public virtual IEnumerator checkCollision(PlayerController p, int slot, Vector3 pos, Quaternion rot, Collider c){
		m_player = p;
		m_slot = slot;
		transform.position = pos;
		transform.rotation = rot;
		
		// Only box, sphere, capsule and mesh colliders are copied; any other type adds no trigger,
		// so nothing can block placement.
		if(c.GetType() == typeof(BoxCollider)){
			BoxCollider box = gameObject.AddComponent<BoxCollider>();
			BoxCollider bc = c as BoxCollider;
			box.center = bc.center;
			box.size = bc.size;
			box.isTrigger = true;
		}else if(c.GetType() == typeof(SphereCollider)){
			SphereCollider sphere = gameObject.AddComponent<SphereCollider>();
			SphereCollider sc = c as SphereCollider;
			sphere.center = sc.center;
			sphere.radius = sc.radius;
			sphere.isTrigger = true;
		}else if(c.GetType() == typeof(CapsuleCollider)){
			CapsuleCollider capsule = gameObject.AddComponent<CapsuleCollider>();
			CapsuleCollider cc = c as CapsuleCollider;
			capsule.center = cc.center;
			capsule.height = cc.height;
			capsule.radius = cc.radius;
			capsule.direction = cc.direction;
			capsule.isTrigger = true;
		}else if(c.GetType() == typeof(MeshCollider)){
			MeshCollider mesh = gameObject.AddComponent<MeshCollider>();
			MeshCollider mc = c as MeshCollider;
			mesh.sharedMesh = mc.sharedMesh;
			mesh.smoothSphereCollisions = mc.smoothSphereCollisions;
			mesh.convex = mc.convex;
			mesh.isTrigger = true;
		}
		yield return null;
		
		// Raises the probe 0.1 units and waits another frame before deciding.
		float testY = transform.position.y+0.1f;
		Vector3 p2 = transform.position;
		p2.y = testY;
		transform.position = p2;
		yield return null;
		
		if(!m_isCollided){
		m_player.useItem(m_slot, true);
		Object.Destroy(gameObject);
		}
	}
	
	public virtual void OnTriggerEnter(Collider other) {
		
		if(m_isCollided)return;
		// Other triggers never block placement; only solid colliders count.
		if(other.isTrigger)return;
		
		m_isCollided = true;
		
		ClientScript.theInstance.specialMessage(Language.getText("HUD", "Can't deploy that there!"));
		
		Object.Destroy(gameObject);
	}
}
