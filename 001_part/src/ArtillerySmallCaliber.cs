/*
 * Simulates one small-caliber shot from launch to impact, then hides it. setPlayerControllerScript
 * stores the owner, range limits and visibility, then restarts the shot through doStart; setHit
 * supplies the raycast hit and chooses the tracer speed. Each Update advances a simulated distance
 * at bulletSpeed and moves the visible tracer. Once that distance reaches the hit point, Update
 * calls handleRayCastCollision, which applies damage only on the firing client and then shows hit
 * feedback, decals and material-based particles. The object deactivates after three seconds, or
 * once a visible tracer has passed the hit point.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class ArtillerySmallCaliber : ProjectileBehavior
{
	public GameObject dirtParticle;
	public GameObject bloodParticle;
	public GameObject greenParticle;
	public GameObject sparkParticle;
	public GameObject concreteParticle;
	public GameObject glassParticle;
	public GameObject woodParticle;

	public bool isArmorPiercing;

	public Renderer tracer;
	public GameObject tracerObject;
	public float bulletSpeed = 1000.0f;
	public bool overrideParticles;

	private float tracerSpeed;

	private int playerID;
	private PlayerController playerControllerScript;
	private float startTime;
	private RaycastHit hit;
	private bool isHit;
	private Vector3 gunPoint;
	private bool isExploded;
	private Transform theTransform;
	private float length;
	private bool isVisible;
	private Vector3 startPosition;
	private float distanceTraveled;

	/// <summary>
	/// Caches the transform and sets length, the distance the tracer must cover before it is shown.
	/// A bare tracer renderer with no tracerObject is recentred and scaled to 0.2. The object then
	/// stays inactive until it is launched.
	/// </summary>
	override public void Awake()
	{
		theTransform = transform;
		length = 3.0f;
		
		if(this.tracer && !this.tracerObject) 
		{
			this.tracer.transform.localPosition = Vector3.zero;
			this.tracer.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
		}
		
		stopParticles();
	}
	
	/// <summary>
	/// Resets the per-shot state so the instance can fire again. It reads theTransform, so Awake
	/// must have run first. The distance to the hit point is measured from the start position
	/// captured here.
	/// </summary>
	override public void doStart()
	{
		startTime = Time.time;
		startPosition = theTransform.position;
		isExploded = false;
		isHit = false;
		gameObject.SetActive(true);
		enabled = true;
		if(this.tracerObject != null)
			tracerObject.SetActive(false);
		else
			tracer.enabled = false;
		distanceTraveled = 0;
		tracerSpeed = bulletSpeed;
	}
	
	/// <summary>
	/// Reads playerControllerScript, so setPlayerControllerScript must come first, and a hit with
	/// no transform counts as a miss. With slowTrace, the branch result is capped at half
	/// bulletSpeed; for example, a local shooter with bulletSpeed 1000 and a hit 100 away gets
	/// max(250, 200) = 250. Without slowTrace the speed is bulletSpeed.
	/// </summary>
	override public void setHit(RaycastHit theHit, bool slowTrace)
	{
		if(theHit.transform)
		{
			isHit = true;
			hit = theHit;
			
			if(playerControllerScript.networkPlayerScript.isMine()) 
				tracerSpeed = Mathf.Max(bulletSpeed * 0.25f, (tracer.transform.position-theHit.point).magnitude * 2.0f);
			else
				tracerSpeed = Mathf.Max(60, (tracer.transform.position-theHit.point).magnitude * 2.0f);
		}
		else
		{
			tracerSpeed = maxRange * 0.65f;
			isHit = false;
		}
		
		if(slowTrace)
			tracerSpeed = Mathf.Min(bulletSpeed*0.5f, tracerSpeed);
		else
			tracerSpeed = bulletSpeed;
	}

	override public void Update()
	{
		// Bullet distance grows at bulletSpeed whatever the tracer speed, so damage timing does
		// not depend on visibility or slowTrace.
		distanceTraveled += bulletSpeed * Time.deltaTime;
		
		if(this.tracerObject != null) {
			// At 250 units per second and length 3, the tracer appears after just over 0.012 s.
			if(this.isVisible && !this.tracerObject.activeSelf && tracerSpeed * (Time.time-startTime) > length)
				this.tracerObject.SetActive(true);
		}
		else {
			if(this.isVisible && !this.tracer.enabled && tracerSpeed * (Time.time-startTime) > length)
				this.tracer.enabled = true;
		}
		
		if(this.isVisible)
			theTransform.Translate(0, 0, tracerSpeed * Time.deltaTime);

		if(!isExploded && isHit)
		{
			// Squared distances avoid a square root: a hit 150 away at bulletSpeed 1000 lands
			// after 0.15 s. Beyond effectiveRange the hit deals minDamagePoints instead.
			if(distanceTraveled * distanceTraveled > (startPosition-hit.point).sqrMagnitude)
				handleRayCastCollision(distanceTraveled <= effectiveRange ? damagePoints : minDamagePoints);
		}
		
		if(distanceTraveled > maxRange)
			isExploded = true;

		// Keeps running for up to three seconds unless a visible shot has already hit and the
		// tracer has passed the hit point, which then lies behind it at negative local z.
		if(startTime + 3.0f >= Time.time && !(isVisible && isExploded && isHit && theTransform.InverseTransformPoint(hit.point).z < 0))
			return;
		
		this.enabled = false;
		stopParticles();
	}
	
	/// <summary>
	/// Hides the base method, so only calls through this type reach it. Deactivating the object
	/// also halts Update.
	/// </summary>
	new public void stopParticles()
	{
		gameObject.SetActive(false);
	}
	
	override public void handleRayCastCollision(float damage)
	{
		// Setting isExploded first makes impact handling run once per shot, and it also blocks
		// impacts after maxRange.
		if(isExploded)
			return;

		isExploded = true;
		string materialName = null;
		Quaternion BulletDirection = Quaternion.FromToRotation(Vector3.up, hit.normal);
		Quaternion BulletUp = Quaternion.FromToRotation(Vector3.forward, hit.normal);
		PlayerController hitPC = null;
		Transform parent = null;

		Transform hitTransform = hit.transform;
		if(hitTransform != null)
		{
			parent = hitTransform.root;
			
			hitPC = RCUtils.findPlayerControllerParent(hit.transform);;
			if(hitPC)
				parent = hitPC.transform;
	
			// Only the client whose player fired applies damage. Every other client shows effects
			// only.
			if(playerID == ClientScript.playerID)
			{
				String tColliderName = hit.collider.name;
				// Keeps the last 11 characters of the collider name; a 15-character name loses its
				// first 4.
				if(tColliderName.get_length() > 11)
					tColliderName = tColliderName.Substring(tColliderName.get_length() - 11);

				// A player takes priority, then the root's OperableController, then its
				// SpawnableObject. The last argument is 0 for armor-piercing rounds and 5
				// otherwise.
				if(hitPC)
				{
					if(isArmorPiercing)
						hitPC.applyPlayerDamage((int) damage, tColliderName, playerID, 0);
					else
						hitPC.applyPlayerDamage((int) damage, tColliderName, playerID, 5);
				}
				else if(parent)
				{
					SpawnableObject theSpawnableObject = (SpawnableObject) parent.GetComponent(typeof(SpawnableObject));
					OperableController theOperableController = (OperableController) parent.GetComponent(typeof(OperableController));
					if(theOperableController)
					{
						if(isArmorPiercing)
							theOperableController.applyDamage((int) damage, tColliderName, ClientScript.serverID, 0, hit.point);
						else
							theOperableController.applyDamage((int) damage, tColliderName, ClientScript.serverID, 5, hit.point);
					}
					else if(theSpawnableObject)
					{
						if(isArmorPiercing)
							theSpawnableObject.applyDamage((int) damage, 0);
						else
							theSpawnableObject.applyDamage((int) damage, 5);
					}

					TargetScript tScript = (TargetScript)hitTransform.GetComponent(typeof(TargetScript));

					if(tScript)
					{
						tScript.ApplyDamage((int) damage, 2);
						tScript.ApplyScore();
					}
				}
			}
			else if(!hitPC)
			{
				// For a remote shooter, hitting the operable that shooter is using ends the shot
				// with no effects.
				OperableController theOperableController = (OperableController)parent.GetComponent(typeof(OperableController));
				if(theOperableController && playerControllerScript && theOperableController == playerControllerScript.operable)
					return;
			}
		}
		
		if(hitPC)
			hitPC.theCharacter.OnBulletHit(new RayAndHit(new Ray(startPosition, hit.point - startPosition), hit, transform.forward));
		else if(hitTransform)
			hitTransform.SendMessage("OnBulletHit", new RayAndHit(new Ray(startPosition, hit.point - startPosition), hit, transform.forward), SendMessageOptions.DontRequireReceiver);
			
		// Material falls back from the handler's id, to terrain as dirt, to the physics material
		// name, and finally to an empty string, which picks dirt particles.
		int hitMatID = RaycastHandler.GetCollisionMaterial(new Ray(startPosition, hit.point - startPosition), ref hit);
		if(hitMatID != -1)
		{
			materialName = RaycastHandler.GetMaterialName(hitMatID);
			LogMgr.Log("matid: " + hitMatID + " name: " + materialName);
		}
		else if(hit.collider.GetType() == typeof(TerrainCollider))
			materialName = "Dirt (Instance)";
		else if(hit.collider && hit.collider.material)
			materialName = hit.collider.material.name;
		else
			materialName = String.Empty;

		bool addDecal = true;

		if(addDecal)
		{
			// Players get no decal, and neither does any hit object or root tagged Ignore Decals
			// or Ignore Rat Trap. The 0.001 offset lifts the decal just off the surface.
			if(hitTransform && !hitTransform.CompareTag("Ignore Decals") && !hitTransform.CompareTag("Ignore Rat Trap") && !hitPC && (!parent || !(parent.CompareTag("Ignore Decals") || parent.CompareTag("Ignore Rat Trap"))))
				DecalControllerScript.addBulletDecal(hitTransform, hit.point + hit.normal * 0.001f, BulletDirection, materialName);
		}
		
		if(addDecal && hitTransform && !hitPC && DecalControllerScript.canAddParticles())
		{
			if(materialName == "Flesh (Instance)")
			{
				if(LobbyController.theInstance.childFriendly)
				{
					// Each surface uses its custom prefab when overrideParticles is set and that
					// prefab is assigned; otherwise it uses the pooled default.
					if(this.overrideParticles && this.greenParticle != null)
						ImpactParticlePooler.CreateCustomParticle(this.greenParticle, hit.point, BulletUp);
					else
						ImpactParticlePooler.CreateParticle(BulletParticleType.Green, hit.point, BulletUp);
				}
				else 
				{
					if(this.overrideParticles && this.bloodParticle != null)
						ImpactParticlePooler.CreateCustomParticle(this.bloodParticle, hit.point, BulletUp);
					else
						ImpactParticlePooler.CreateParticle(BulletParticleType.Blood, hit.point, BulletUp);

					if(GameSettingsController.bloodlust)
					{
						RaycastHit bHit = default(RaycastHit);
						// Casts 3 units on layer 0 along the shot direction, tilted 10 degrees
						// about the world x axis. It places a blood decal just behind the surface
						// it finds, keyed by the hit object's root.
						if(Physics.Raycast(hit.point, Quaternion.Euler(10, 0, 0) * transform.forward, out bHit, 3, 1))
						{
							Transform bloodParent = hitTransform.root;
							if(!bloodParent)
								bloodParent = hitTransform;
							DecalControllerScript.addBulletDecal(hitTransform, bHit.point - (bHit.normal * 0.001f), Quaternion.FromToRotation(Vector3.up, bHit.normal), "Blood", bloodParent.GetInstanceID());
						}
					}
				}
			}
			else if(materialName == "Metal (Instance)") {
				if(this.overrideParticles && this.sparkParticle != null)
					ImpactParticlePooler.CreateCustomParticle(this.sparkParticle, hit.point, BulletUp);
				else
					ImpactParticlePooler.CreateParticle(BulletParticleType.Spark, hit.point, BulletUp);
			}
			else if(materialName == "Wood (Instance)") {
				if(this.overrideParticles && this.woodParticle != null)
					ImpactParticlePooler.CreateCustomParticle(this.woodParticle, hit.point, BulletUp);
				else
					ImpactParticlePooler.CreateParticle(BulletParticleType.Wood, hit.point, BulletUp);
			}
			else if(materialName == "Concrete (Instance)") {
				if(this.overrideParticles && this.concreteParticle != null)
					ImpactParticlePooler.CreateCustomParticle(this.concreteParticle, hit.point, BulletUp);
				else
					ImpactParticlePooler.CreateParticle(BulletParticleType.Concrete, hit.point, BulletUp);
			}
			else if(materialName == "Glass (Instance)") {
				if(this.overrideParticles && this.glassParticle != null)
					ImpactParticlePooler.CreateCustomParticle(this.glassParticle, hit.point, BulletUp);
				else
					ImpactParticlePooler.CreateParticle(BulletParticleType.Glass, hit.point, BulletUp);
			}
			else {
				if(this.overrideParticles && this.dirtParticle != null)
					ImpactParticlePooler.CreateCustomParticle(this.dirtParticle, hit.point, BulletUp);
				else
					ImpactParticlePooler.CreateParticle(BulletParticleType.Dirt, hit.point, BulletUp);
			}
		}
	}
	
	/// <summary>
	/// Must run before setHit, and each call relaunches the shot through doStart.
	/// </summary>
	override public void setPlayerControllerScript(PlayerController aScript, int thePlayerID, bool visible, int maxRange, int effectiveRange)
	{
		playerControllerScript = aScript;
		playerID = thePlayerID;
		gunPoint = playerControllerScript.gunPoint;
		isVisible = visible;
		this.maxRange = maxRange;
		this.effectiveRange = effectiveRange;
		doStart();
	}
}
