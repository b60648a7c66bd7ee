/*
 * Keeps bullet and blood decals on screen within count and rate limits through static methods
 * backed by one scene instance. Awake must run first, because it stores the instance whose
 * inspector limits the statics read and creates the lists. addBulletDecal picks a prefab from the
 * hit material's name, throttles and spawns the decal. It queues the decal and destroys the oldest
 * one once a cap is passed. canAddParticles applies the same kind of throttle to particle effects.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DecalControllerScript : MonoBehaviour {
	
	public Transform bulletDecal;
	public Transform glassDecal;
	public Transform metalDecal;
	public Transform woodDecal;
	public Transform concreteDecal;
	
	public Transform bloodDecal;
	
	public int maxBulletDecals = 25;
	public int maxBloodDecals = 10;
	
	
	public int maxParticlesPerSecound = 10;
	public int maxDecalsPerSecound = 5;
	public int maxBloodPerSecound = 4;
	
	
	private static DecalControllerScript theInstance;
	
	private static List<Transform> bulletDecals;
	private static List<Transform> bloodDecals;
	
	private static List<int> bloodDecalOwner;
	
	private static float particleTimer;
	private static float decalTimer;
	private static float bloodTimer;
	
	private static float lastParticleUpdateTime;
	private static float lastDecalUpdateTime;
	private static float lastBloodUpdateTime;
	
	private static int particleCount = 0;
	
	public virtual void Awake(){
		theInstance = this;
		bulletDecals = new List<Transform>();
		
		bloodDecals = new List<Transform>();
		bloodDecalOwner = new List<int>();
	}
	
	public static bool canAddParticles(){
		
		// Passes once the interval 1/maxParticlesPerSecound has elapsed. Calls in the same frame
		// as the last pass also get through, up to four per frame: particleCount goes 0,1,2,3 and
		// the fifth call sees 4>3. With a limit of 10, the next frame may pass only 0.1 s later.
		if(Time.time>=particleTimer || lastParticleUpdateTime==Time.time){
			
			if(lastParticleUpdateTime==Time.time){
				particleCount++;
				if(particleCount>3)return false;
			}else{
				particleCount = 0;
			}
			
			lastParticleUpdateTime = Time.time;
			particleTimer = Time.time+1f/theInstance.maxParticlesPerSecound;
			return true;
		}else{
			return false;
		}
		
		
	}
	
	public static void addBulletDecal(Transform hitTransform, Vector3 pos, Quaternion rot, string hitMaterial){
		addBulletDecal(hitTransform, pos, rot, hitMaterial, -1);
	}
	
	public static void addBulletDecal(Transform hitTransform, Vector3 pos, Quaternion rot, string hitMaterial, int instanceID){
		if(!GameSettingsController.bloodlust && hitMaterial == "Blood")return;
		// Hits outside the main camera's view frustum get no decal.
		if(!GeometryUtility.TestPlanesAABB(GeometryUtility.CalculateFrustumPlanes(CameraControllerScript.theInstance.mainCamera), new Bounds(pos, Vector3.zero)))return;
		
		// At violence above Medium, one instance may own at most two blood decals; a third request
		// for the same ID is dropped.
		if(instanceID!=-1 && hitMaterial == "Blood" && FeatureManager.violenceLevel>ViolenceLevel.Medium){
			int bloodInstanceCount = 0;
			foreach(int owner in bloodDecalOwner){
				if(instanceID==owner){
					bloodInstanceCount++;
					if(bloodInstanceCount>=2)return;
				}
			}
		}
		
		bool useBloodDecal = false;
		
		Transform newDecal;
		
		Transform decalToSpawn;
		
		if(hitMaterial == "Glass (Instance)"){
			decalToSpawn = theInstance.glassDecal;
		}else if(hitMaterial == "Metal (Instance)"){       
			decalToSpawn = theInstance.metalDecal;
		}else if(hitMaterial == "Wood (Instance)"){
			decalToSpawn = theInstance.woodDecal;
		}else if(hitMaterial == "Dirt (Instance)"){
			decalToSpawn = theInstance.bulletDecal;
		}else if(hitMaterial == "Blood"){
			decalToSpawn = theInstance.bloodDecal;
			useBloodDecal = true;
		}else if(hitMaterial == "Flesh (Instance)"){
			return;
		}else{
			// Any material name not listed falls back to the concrete decal.
			decalToSpawn = theInstance.concreteDecal;
		}	
		
		if(useBloodDecal){
			if(FeatureManager.violenceLevel<=ViolenceLevel.Medium)return;
			// Rate limit: passes when the interval has elapsed, or when the call comes in the same
			// frame as the last accepted one.
			if(!(Time.time>=bloodTimer) && lastBloodUpdateTime!=Time.time)return;
			lastBloodUpdateTime = Time.time;
			bloodTimer = Time.time+1f/theInstance.maxBloodPerSecound;
		}else{
			
			if(!(Time.time>=decalTimer) && lastDecalUpdateTime!=Time.time)return;
			lastDecalUpdateTime = Time.time;
			decalTimer = Time.time+1f/theInstance.maxDecalsPerSecound;
		}
		
		newDecal = Instantiate(decalToSpawn, pos, rot);
		// Lifts the decal slightly along its local up axis and gives it a random spin so repeated
		// hits don't look identical.
		newDecal.Translate(0, .01f, 0);
		newDecal.Rotate(0, Random.Range(0, 360), 0);
		// Non-blood decals are parented to the hit object and move with it; blood decals stay in
		// world space.
		if(!useBloodDecal)newDecal.parent = hitTransform;
		
		if(useBloodDecal){
			bloodDecals.Add(newDecal);
			bloodDecalOwner.Add(instanceID);
			// First in, first out: with a cap of 10, adding the 11th blood decal destroys the
			// oldest.
			if(bloodDecals.Count>theInstance.maxBloodDecals){
				newDecal = bloodDecals[0];
				bloodDecals.RemoveAt(0);
				bloodDecalOwner.RemoveAt(0);
				if(newDecal)Destroy(newDecal.gameObject);
			}
		}else{
			bulletDecals.Add(newDecal);
			bloodDecalOwner.Add(instanceID);
			if(bulletDecals.Count>theInstance.maxBulletDecals){
				newDecal = bulletDecals[0];
				bulletDecals.RemoveAt(0);
				bloodDecalOwner.RemoveAt(0);
				if(newDecal)Destroy(newDecal.gameObject);
			}
		}
	}
	
	public static void removeBloodDecals(){
		// Walks backward so RemoveAt doesn't shift entries still to be checked, and drops decals
		// already destroyed elsewhere.
		for(int i = bloodDecals.Count-1;i>=0;i--){
			if(!bloodDecals[i]){
				bloodDecals.RemoveAt(i);
				bloodDecalOwner.RemoveAt(i);
			}
		}
	}
	
	/// <summary>
	/// Tracks a decal made by the caller under the same rate limit and cap. When throttled it
	/// returns without tracking the decal.
	/// </summary>
	public static void addBulletDecal2(Transform decal){
		if(!(Time.time>=decalTimer) && lastDecalUpdateTime!=Time.time)return;
		lastDecalUpdateTime = Time.time;
		decalTimer = Time.time+1f/theInstance.maxDecalsPerSecound;
		bulletDecals.Add(decal);
		bloodDecalOwner.Add(-1);
		if(bulletDecals.Count>theInstance.maxBulletDecals){
			decal = bulletDecals[0];
			bulletDecals.RemoveAt(0);
			bloodDecalOwner.RemoveAt(0);
			if(decal)Destroy(decal.gameObject);
		}
	}
	
	public static void destroyAll(){
		// Does nothing on the server; clients destroy every tracked decal and start with empty
		// lists.
		if(NetworkFunctions.network.isServer)return;
		
		foreach(Transform d in bulletDecals)if(d)Destroy(d.gameObject);
		bulletDecals = new List<Transform>();
		foreach(Transform d in bloodDecals)if(d)Destroy(d.gameObject);
		bloodDecals = new List<Transform>();
		bloodDecalOwner = new List<int>();
		
		
	}
	
}
