/*
 * A pooled corpse object that despawns itself startTime seconds after each spawn. While its timer
 * runs it is kept in a shared static list. removeAllDestroyed can use that list to despawn all
 * pending corpses at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DeadReplacement : IRecyclable {
	
	public float startTime = 5;
	
	public Transform head;
	public Rigidbody rb;
	
	[System.NonSerialized]
	public static List<DeadReplacement> timedDestroyed = new List<DeadReplacement>();
	
	public override IEnumerator Init () {
		InitImmediate();
		yield break;
	}
	
	public override void InitImmediate () {
		rb = GetComponent<Rigidbody>();
		// Finds the neck bone by its full path from the hips in the rig hierarchy.
		head = transform.Find("mixamorig:Hips/mixamorig:Spine/mixamorig:Spine1/mixamorig:Spine2/mixamorig:Neck");
	}
	
	public override void OnSpawn(){
		base.OnSpawn();
		StartCoroutine(autoDestruct());
	}
	
	public virtual IEnumerator autoDestruct () {
		
		// Stays listed only while waiting, so a bulk clear can reach it early.
		timedDestroyed.Add(this);
		
		yield return new WaitForSeconds(startTime);
		
		timedDestroyed.Remove(this);
		
		Despawn();
	}
	
	public override void OnDespawn(){
	}
	
	public static void removeAllDestroyed(){
		foreach(DeadReplacement dr in timedDestroyed){
			dr.Despawn();
		}
		timedDestroyed.Clear();
	}
}
