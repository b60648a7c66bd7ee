/*
 * Simulates one sniper shot from launch to impact, then hides it. setPlayerControllerScript binds
 * the owner and range and restarts the shot through doStart; setHit supplies the precomputed
 * raycast hit and the tracer speed. Each Update advances a simulated distance at bulletSpeed and
 * moves the object. When that distance reaches the hit point, Update calls handleRayCastCollision,
 * which applies damage only on the firing client and spawns feedback, decals and particles. A shot
 * fired by the local controller player hides at impact; other shots hide after three seconds or
 * once the tracer passes the hit point.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class ArtillerySniper : ProjectileBehavior
{
	public GameObject dirtParticle;
	public GameObject bloodParticle;
	public GameObject greenParticle;
	public GameObject sparkParticle;
	public Renderer tracer;
	public GameObject tracerObject;
	public float bulletSpeed = 1000.0f;
	public bool overrideParticles;

	private int playerID;
	private PlayerController playerControllerScript;
	private float startTime;
	private RaycastHit hit;
	private Ray ray;
	private bool isHit;
	private float skinWidth = 0.1f;
	private float minimumExtent;
	private float partialExtent;
	private float sqrMinimumExtent;
	private Vector3 previousPosition;
	private Vector3 startPosition;
	private Vector3 gunPoint;
	private Transform theTransform;
	private float length;
	private bool isVisible;
	private Transform tracerTransform;
	private Vector3 lastTracerPosition;
	private float distanceTraveled;
	private float tracerSpeed;
	public bool isExploded;

	/// <summary>
	/// Reads tracer.transform directly, so a tracer must be assigned. The tracer's starting local
	/// position is stored here so that doStart can restore it on every launch. length 12 is the
	/// distance covered before the tracer appears.
	/// </summary>
	override public void Awake()
	{
		theTransform = transform;
		length = 12;
		
		tracerTransform = tracer.transform;
		lastTracerPosition = tracerTransform.localPosition;
		
		this.minimumExtent = 1;
		this.partialExtent = this.minimumExtent * (1.0f - skinWidth);
		this.sqrMinimumExtent = this.minimumExtent * this.minimumExtent;
	}
	
	/// <summary>
	/// Resets the per-shot state, including the tracer offset, so the instance can fire again. It
	/// relies on the fields cached in Awake.
	/// </summary>
	override public void doStart()
	{
		startTime = Time.time;
		previousPosition = theTransform.position;
		startPosition = previousPosition;
		tracerTransform.localPosition = lastTracerPosition;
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
	/// Needs setPlayerControllerScript first. With slowTrace the branch result is capped at half
	/// bulletSpeed: for a remote shooter with a hit 40 away, max(60, 120) = 120 stays 120 under a
	/// cap of 500. Without slowTrace the speed is bulletSpeed.
	/// </summary>
	override public void setHit(RaycastHit theHit, bool slowTrace)
	{
		if(theHit.transform)
		{
			isHit = true;
			hit = theHit;
			
			if(playerControllerScript.networkPlayerScript.isMine()) 
				tracerSpeed = Mathf.Max(bulletSpeed * 0.3f, (tracer.transform.position-theHit.point).magnitude * 2.0f);
			else
				tracerSpeed = Mathf.Max(60, (tracer.transform.position-theHit.point).magnitude * 3.0f);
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
		distanceTraveled += bulletSpeed * Time.deltaTime;
		
		// The object always moves at bulletSpeed. A visible shot also moves by tracerSpeed each
		// frame, as shown below.
		theTransform.Translate(0, 0, bulletSpeed * Time.deltaTime);
		
		if(this.tracerObject != null) {
			// At tracerSpeed 500 and length 12, the tracer appears after just over 0.024 s.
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
			// Squared distances: a hit 300 away at bulletSpeed 1000 lands after 0.3 s. Beyond
			// effectiveRange the hit deals minDamagePoints.
			if(distanceTraveled * distanceTraveled > (startPosition-hit.point).sqrMagnitude)
				handleRayCastCollision(distanceTraveled <= effectiveRange ? damagePoints : minDamagePoints);
		}
		
		// After maxRange, isExploded blocks any later impact.
		if(distanceTraveled > maxRange)
			isExploded = true;

		// Runs for up to three seconds unless a visible hit tracer has passed the hit point, which
		// then lies at negative local z.
		if(startTime + 3.0f >= Time.time && !(isVisible && isExploded && isHit && theTransform.InverseTransformPoint(hit.point).z < 0))
			return;
		
		this.enabled = false;
		stopParticles();
	}
	
	new public void stopParticles()
	{
		gameObject.SetActive(false);
	}

	override public void handleRayCastCollision(float damage)
	{
		// Setting isExploded first lets this run once per shot.
		if(isExploded)
			return;

		isExploded = true;
		string materialName = null;
		Quaternion BulletDirection = Quaternion.FromToRotation(Vector3.up, hit.normal);
		Quaternion BulletUp = Quaternion.FromToRotation(Vector3.forward, hit.normal);
		OperableController hitOC = null;
		PlayerController hitPC = null;
		Transform parent = null;

		Transform hitTransform = hit.transform;
		if(hitTransform != null)
		{
			parent = hitTransform.root;
			
			hitPC = RCUtils.findPlayerControllerParent(hitTransform);
			if(hitPC)
				parent = hitPC.transform;
	
			// Only the firing client applies damage, always with type 6. The damage goes to a
			// player, else to the root's OperableController, else to its SpawnableObject.
			if(playerID == ClientScript.playerID)
			{
				String tColliderName = hit.collider.name;
				// Keeps the last 11 characters of the collider name; a 15-character name loses its
				// first 4.
				if(tColliderName.get_length() > 11)
					tColliderName = tColliderName.Substring(tColliderName.get_length() - 11);

				if(hitPC)
					hitPC.applyPlayerDamage((int) damage, tColliderName, playerID, 6);
				else if(parent)
				{
					SpawnableObject theSpawnableObject = (SpawnableObject) parent.GetComponent(typeof(SpawnableObject));
					hitOC = (OperableController) parent.GetComponent(typeof(OperableController));
					if(hitOC)
						hitOC.applyDamage((int) damage, tColliderName, ClientScript.serverID, 6, hit.point);
					else if(theSpawnableObject)
						theSpawnableObject.applyDamage((int) damage, 6);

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
				// For a remote shooter, hitting the shooter's own operable ends the shot with no
				// effects.
				hitOC = (OperableController)parent.GetComponent(typeof(OperableController));
				if(hitOC && playerControllerScript && hitOC == playerControllerScript.operable)
					return;
			}
		}
		
		if(hitPC)
			hitPC.theCharacter.OnBulletHit(new RayAndHit(new Ray(startPosition, hit.point - startPosition), hit, transform.forward));
		else if(hitTransform)
			hitTransform.SendMessage("OnBulletHit", new RayAndHit(new Ray(startPosition, hit.point - startPosition), hit, transform.forward), SendMessageOptions.DontRequireReceiver);
			
		// materialName stays null when no material id is found, so the dirt branch below handles
		// it.
		int hitMatID = RaycastHandler.GetCollisionMaterial(new Ray(startPosition, hit.point - startPosition), ref hit);
		if(hitMatID != -1)
			materialName = RaycastHandler.GetMaterialName(hitMatID);

		bool addDecal = true;

		if(addDecal)
		{
			// Players get no decal, and neither does anything tagged Ignore Decals or Ignore Rat
			// Trap on the hit object or its root. The offset along the normal lifts the decal off
			// the surface.
			if(hitTransform && !hitTransform.CompareTag("Ignore Decals") && !hitTransform.CompareTag("Ignore Rat Trap") && !hitPC && (!parent || !(parent.CompareTag("Ignore Decals") || parent.CompareTag("Ignore Rat Trap"))))
				DecalControllerScript.addBulletDecal(hitTransform, hit.point + hit.normal * 0.001f, BulletDirection, materialName);
		}
		
		if(addDecal && hitTransform && !hitPC && DecalControllerScript.canAddParticles())
		{
			if(materialName == "Flesh (Instance)")
			{
				if(LobbyController.theInstance.childFriendly)
				{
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

					// Casts 3 units on layer 0 along the shot direction, tilted 10 degrees about
					// the world x axis, and places a blood decal just behind the surface it finds.
					if(GameSettingsController.bloodlust)
					{
						RaycastHit bHit = default(RaycastHit);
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
				// When overrideParticles is set, wood, concrete, glass and other surfaces all use
				// dirtParticle; only flesh and metal have their own prefabs.
				if(this.overrideParticles && this.dirtParticle != null)
					ImpactParticlePooler.CreateCustomParticle(this.dirtParticle, hit.point, BulletUp);
				else
					ImpactParticlePooler.CreateParticle(BulletParticleType.Wood, hit.point, BulletUp);
			}
			else if(materialName == "Concrete (Instance)") {
				if(this.overrideParticles && this.dirtParticle != null)
					ImpactParticlePooler.CreateCustomParticle(this.dirtParticle, hit.point, BulletUp);
				else
					ImpactParticlePooler.CreateParticle(BulletParticleType.Concrete, hit.point, BulletUp);
			}
			else if(materialName == "Glass (Instance)") {
				if(this.overrideParticles && this.dirtParticle != null)
					ImpactParticlePooler.CreateCustomParticle(this.dirtParticle, hit.point, BulletUp);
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
		
		// The local controller's shot is hidden right after impact instead of waiting for Update's
		// timeout.
		if(playerControllerScript == GameControllerScript.thePlayerController)
		{
			this.enabled = false;
			stopParticles();
		}
	}
	
	/// <summary>
	/// Must run before setHit; it stores the owner and ranges, then relaunches through doStart.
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
