/*
 * Publishes this object's Collider in a static field so other code can reach it without a lookup.
 */
using UnityEngine;

[System.Serializable]
public class BulletPassBy : MonoBehaviour {
	[System.NonSerialized]
	public static Collider theInstance;
	
	public virtual void Awake () {
		// Each Awake overwrites the field, so the last instance to wake wins.
		theInstance = (Collider)GetComponent(typeof(Collider));
	}
}
