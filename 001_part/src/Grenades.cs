/*
 * Drives a thrown grenade from network spawn to explosion. OnNetworkAwake picks the owner's
 * coloured model and caches the owner's controller. OnDeploy then uses that controller to launch
 * the grenade with physics, start smoke and trails, and detonate it after a fuse. Detonation can
 * come earlier if a projectile hits the grenade, or if LateUpdate's swept raycast hits a collider
 * with a particular tag. handleDetonation applies splash damage and spawns particles at most once,
 * and OnGUI draws a marker over the grenade shortly after the throw.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Grenades : MonoBehaviour 
{
	public Transform grenadeOffset;    
	public GameObject grenade_blue;    
	public GameObject grenade_red;    
	public TrailRenderer grenadeTrail_blue;    
	public TrailRenderer grenadeTrail_red;    
	public GameObject explosionPrefabHigh;    
	public GameObject explosionPrefab;    
	public SplashDamageScript splashDamage;    
	public AudioClip hitSound;    
	public Texture2D grenadeHUD;    
	public ParticleEmitter smoke;    
	public ParticleSystem smokePS;    
	public DeployableObject deployable;    
	public ExplosiveParticleType impactType;    
	public bool overrideParticles;    
		
	private int playerID;
	private PlayerController playerControllerScript        = null;
	private Vector3 previousPosition                       = Vector3.zero;
	/// <summary>
	/// Infinite until OnDeploy sets it, so OnGUI draws nothing before the throw.
	/// </summary>
	private float showHUDTimer                             = float.PositiveInfinity;
	private Transform theTransform;
	private Rigidbody theRigidbody;
	private RaycastHit hit                                 = new RaycastHit();
	private bool isHit                                     = false;
	private float skinWidth                                = 0.1f;
	private float minimumExtent;             
	private float partialExtent;             
	private float sqrMinimumExtent;             
	/// <summary>
	/// Guards handleDetonation, because the fuse, a projectile hit and the raycast sweep can each
	/// trigger it before Destroy takes effect at the end of the frame.
	/// </summary>
	private bool isExploded;
	private AudioSource m_audio;
	
	public virtual void Awake()
	{
		grenade_red.SetActive(false);
		grenade_blue.SetActive(false);
		
		m_audio = (AudioSource)GetComponent(typeof(AudioSource));
		theRigidbody = (Rigidbody)GetComponent(typeof(Rigidbody));
		theTransform = transform;
		// Collisions stay off while the grenade is held, and OnDeploy turns them on when it is
		// thrown.
		theRigidbody.detectCollisions = false;
		previousPosition = theRigidbody.position;
		
		// The legacy emitter takes precedence, and the ParticleSystem is used only when no legacy
		// emitter is assigned.
		if(smoke) smoke.emit = false;
		else if(smokePS) smokePS.Stop(true);
	}

	/// <summary>
	/// Must run before OnDeploy, which dereferences the playerControllerScript cached at the end.
	/// An owner on team 0, or with typeID 8, gets the blue model; every other owner gets the red
	/// one.
	/// </summary>
	public virtual void OnNetworkAwake(bool deployed)
	{
		isExploded = false;	
		playerID = deployable.ownerID;
		
		Player theOwner = ClientScript.players[playerID];
		
		if(theOwner.teamID == 0 || theOwner.typeID == 8)
			grenade_blue.SetActive(true);
		else
			grenade_red.SetActive(true);
		
		if(!deployed)
		{
			grenadeOffset.localPosition = Vector3.zero;
			grenadeOffset.localRotation = Quaternion.identity;
		}
			
		// Trails stay off until shortly after the throw, so no streak is drawn from the spawn
		// point.
		if(grenadeTrail_blue) grenadeTrail_blue.enabled = false;
		if(grenadeTrail_red) grenadeTrail_red.enabled = false;
		
		playerControllerScript = theOwner.networkPlayerController.thePlayerController;		
	}

	
	public virtual IEnumerator OnDeploy()
	{
		// Fallback destroy. The normal path detonates after about 3.5 s, which is 0.2 s plus up to
		// two frame waits plus 3.3 s.
		Object.Destroy(gameObject, 5.0f);
		
		if(playerControllerScript.networkPlayerScript.isMine() && playerControllerScript.getCameraPrimaryPosition())
		{
			FirstPersonScript.setFPSshader(grenade_red.transform, true);	
			FirstPersonScript.setFPSshader(grenade_blue.transform, true);	
		}
		
		if(playerControllerScript.networkPlayerScript.isMine() )
		{
			FirstPersonScript.setFPSshader(grenade_red.transform, false);	
			FirstPersonScript.setFPSshader(grenade_blue.transform, false);	
		}
		
		// The HUD marker appears 0.7 s after the throw.
		showHUDTimer = Time.time + 0.7f;
		
		theRigidbody.detectCollisions = true;
		theRigidbody.isKinematic = false;
		theRigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
		// Unparenting lets the rigidbody fly freely instead of following the thrower.
		transform.parent = null;
		
		grenadeOffset.localPosition = Vector3.zero;
		
		if(playerControllerScript && playerControllerScript.theCharacter)
		{
			Collider weaponCollider = (Collider)GetComponent(typeof(Collider));
			// Ignoring the thrower's body and head colliders keeps the grenade from striking its
			// owner on release.
			if(playerControllerScript.theCharacter.gameObject.activeInHierarchy)
				Physics.IgnoreCollision( weaponCollider, playerControllerScript.theCharacter.controller, true);
			if(playerControllerScript.theCharacter.headCollider.gameObject.activeInHierarchy)
				Physics.IgnoreCollision( weaponCollider, playerControllerScript.theCharacter.headCollider, true);
			if(BulletPassBy.theInstance)
				Physics.IgnoreCollision( weaponCollider, BulletPassBy.theInstance, true);
			
			// The centre of mass is the collider bounds centre, converted to an offset from the
			// transform position.
			theRigidbody.centerOfMass = weaponCollider.bounds.center - theTransform.position;
			// The impulse is the unit direction to the aim point times 25, plus 1 upward, plus 70%
			// of the thrower's velocity. For example, a 1 kg grenade thrown level while standing
			// still leaves at about 25 units/s forward and 1 unit/s up.
			theRigidbody.AddForce((playerControllerScript.targetPoint - transform.position).normalized * 25.0f + new Vector3(0.0f, 1.0f, 0.0f) + playerControllerScript.theCharacter.getVelocity() * 0.7f, ForceMode.Impulse);
			// Adds a random spin of 0 to 5 about each axis.
			theRigidbody.AddTorque(UnityEngine.Random.value * 5f, UnityEngine.Random.value * 5f, UnityEngine.Random.value * 5f);
		}
		
		if(smoke) smoke.emit = true;
		else if(smokePS) smokePS.Play(true);
		
		yield return new WaitForSeconds(0.2f);
		float trailTimeTemp;
		
		// Each trail is enabled only when its model is the active one.
		if(grenade_blue.activeSelf && grenadeTrail_blue)
		{
			trailTimeTemp = grenadeTrail_blue.time;
			grenadeTrail_blue.time = 0.3f;	
			yield return null;
			grenadeTrail_blue.time = trailTimeTemp;
			grenadeTrail_blue.enabled = true;
		}
		
		if(grenade_red.activeSelf && grenadeTrail_red)
		{
			trailTimeTemp = grenadeTrail_red.time;
			grenadeTrail_red.time = 0.3f;	
			yield return null;
			grenadeTrail_red.time = trailTimeTemp;
			grenadeTrail_red.enabled = true;
		}
		
		yield return new WaitForSeconds(3.3f);
		handleDetonation();
		Destroy(gameObject);
	}
	
	public virtual void LateUpdate()
	{
		// Only sweeps once the grenade has moved more than the squared threshold. A raycast along
		// that move catches colliders that a fast grenade could pass between frames.
		if((previousPosition - theTransform.position).sqrMagnitude>sqrMinimumExtent)
		{
			Vector3 movementDirection = theTransform.position - previousPosition;
			float movementMagnitude = movementDirection.magnitude;
			if(Physics.Raycast(previousPosition, movementDirection, out hit, movementMagnitude, GameControllerScript.theInstance.projectileIgnoreMask.value))
			{
				if(hit.collider.CompareTag("Ignore Rat Trap"))
				{
					// Pulls the grenade back from the hit point along its path by partialExtent,
					// so the explosion is placed on the near side of the surface.
					theTransform.position = hit.point - (movementDirection/movementMagnitude)*partialExtent;
					handleDetonation();
					Destroy(gameObject);
				}
			}
			// previousPosition is updated only after a sweep, so short moves add up until they
			// pass the threshold.
			previousPosition = theTransform.position;
		}
	}
	
	public virtual void OnGUI()
	{
		if(Time.time > showHUDTimer)
		{
			Vector3 targetPos = CameraControllerScript.theInstance.mainCamera.WorldToScreenPoint(theTransform.position);
			// A positive z means the grenade is in front of the camera. Other players see the
			// marker only within 15 units of depth, while the owner sees it at any distance.
			if(targetPos.z > 0)
				if(targetPos.z < 15 || playerControllerScript.networkPlayerScript.isMine())
					GUI.DrawTexture(new Rect(targetPos.x - grenadeHUD.width*0.5f, Screen.height - targetPos.y - 35, grenadeHUD.width, grenadeHUD.height), grenadeHUD);
		}
	}
	
	public virtual void OnCollisionEnter(Collision collision)
	{
		// A projectile hit detonates at once instead of waiting for the fuse.
		if(collision.gameObject.CompareTag("Projectile"))
		{
			handleDetonation();
			Destroy(gameObject);
		}
		else
		{
			float hitSpeed = collision.relativeVelocity.magnitude;
			// Impacts at 1 unit/s or slower make no sound. The volume is the speed divided by 10,
			// so a hit at 5 units/s sets 0.5.
			if(hitSpeed > 1.0f)
			{
				m_audio.PlayOneShot(hitSound);
				m_audio.volume = hitSpeed / 10.0f;
			}
		}
	}

	public virtual void handleDetonation()
	{
		if(isExploded)
			return;
		isExploded = true;
		
		if(splashDamage)
			splashDamage.splash(playerID, null, 9, true);
		
		// Quality level 0 uses the low prefab, or passes false to the pooled explosion; every
		// other level uses the high variant.
		if(QualitySettings.GetQualityLevel() != 0 )
		{
			// The custom prefab is used when no pooled particle type is set, or when
			// overrideParticles forces it.
			if(impactType == ExplosiveParticleType.None || overrideParticles)
				ImpactParticlePooler.CreateCustomParticle(explosionPrefabHigh, transform.position, Quaternion.identity);
			else
				ImpactParticlePooler.CreateExplosionParticle(impactType, true, transform.position, Quaternion.identity);	
		}
		else
		{
			if(impactType == ExplosiveParticleType.None|| overrideParticles)
				ImpactParticlePooler.CreateCustomParticle(explosionPrefab, transform.position, Quaternion.identity);
			else
				ImpactParticlePooler.CreateExplosionParticle(impactType, false, transform.position, Quaternion.identity);	
		}
	}
}
