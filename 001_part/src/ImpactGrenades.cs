/*
 * Runs an impact grenade from throw to explosion. Awake hides both team models and turns off
 * collisions and smoke. OnNetworkAwake records the owner, shows the team model and caches the
 * owner's controller. OnDeploy detaches the grenade, enables physics, ignores the owner's
 * colliders, applies the throw impulse, starts smoke and schedules destruction after five seconds.
 * LateUpdate raycasts along each frame's movement, and OnCollisionEnter reacts to contacts; both
 * lead to handleDetonation, which runs only once.
 */
using System;
using UnityEngine;

[Serializable]
public class ImpactGrenades : MonoBehaviour
{
	public int type;

	public Transform grenadeOffset;

	public GameObject grenade_blue;

	public GameObject grenade_red;

	public GameObject explosionPrefabHigh;

	public GameObject explosionPrefab;

	public SplashDamageScript splashDamage;

	public AudioClip hitSound;

	public ParticleEmitter smoke;

	public ParticleSystem smokePS;

	public DeployableObject deployable;

	public Quaternion rot;

	public Vector3 pos;

	public ExplosiveParticleType impactType;

	public bool overrideParticles;

	private int playerID;

	private PlayerController playerControllerScript;

	private Vector3 previousPosition;

	private Transform theTransform;

	private Rigidbody theRigidbody;

	private bool isExploded;

	private float showHUDTimer;

	private RaycastHit hit;

	private bool isHit;

	private float skinWidth;

	private float minimumExtent;

	private float partialExtent;

	private float sqrMinimumExtent;

	private AudioSource m_audio;

	public ImpactGrenades()
	{
		showHUDTimer = float.PositiveInfinity;
		RaycastHit raycastHit = default(RaycastHit);
		hit = raycastHit;
		skinWidth = 0.1f;
	}

	public virtual void Awake()
	{
		grenade_red.SetActive(false);
		grenade_blue.SetActive(false);
		m_audio = (AudioSource)this.GetComponent(typeof(AudioSource));
		theRigidbody = (Rigidbody)this.GetComponent(typeof(Rigidbody));
		theTransform = this.transform;
		previousPosition = theRigidbody.position;
		// Collisions stay off until OnDeploy, so the grenade does not collide before it is thrown.
		theRigidbody.detectCollisions = false;
		if ((bool)smoke)
		{
			smoke.emit = false;
		}
		else if ((bool)smokePS)
		{
			smokePS.Stop(true);
		}
	}

	public virtual void OnNetworkAwake()
	{
		isExploded = false;
		playerID = deployable.ownerID;
		Player player = ClientScript.players[playerID];
		// Team 0, or player type 8, shows the blue model; every other case shows the red one.
		if (player.teamID == 0 || player.typeID == 8)
		{
			grenade_blue.SetActive(true);
		}
		else
		{
			grenade_red.SetActive(true);
		}
		playerControllerScript = player.networkPlayerController.thePlayerController;
	}

	public virtual void OnDeploy()
	{
		UnityEngine.Object.Destroy(gameObject, 5f);
		if (playerControllerScript.networkPlayerScript.isMine() && playerControllerScript.getCameraPrimaryPosition())
		{
			FirstPersonScript.setFPSshader(grenade_red.transform, true);
			FirstPersonScript.setFPSshader(grenade_blue.transform, true);
		}
		if (playerControllerScript.networkPlayerScript.isMine())
		{
			FirstPersonScript.setFPSshader(grenade_red.transform, false);
			FirstPersonScript.setFPSshader(grenade_blue.transform, false);
		}
		showHUDTimer = Time.time + 0.7f;
		theRigidbody.detectCollisions = true;
		theRigidbody.isKinematic = false;
		theRigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
        // Unparenting lets the rigidbody move on its own instead of following the thrower.
        this.transform.parent = null;
		grenadeOffset.localPosition = Vector3.zero;
		if ((bool)playerControllerScript && (bool)playerControllerScript.theCharacter)
		{
			// Ignoring the owner's body, head and chest colliders keeps the grenade from hitting
			// its thrower at launch.
			if (playerControllerScript.theCharacter.gameObject.activeInHierarchy)
			{
				Physics.IgnoreCollision((Collider)this.GetComponent(typeof(Collider)), playerControllerScript.theCharacter.controller, true);
			}
			if (playerControllerScript.theCharacter.headCollider.gameObject.activeInHierarchy)
			{
				Physics.IgnoreCollision((Collider)this.GetComponent(typeof(Collider)), playerControllerScript.theCharacter.headCollider, true);
			}
			if (playerControllerScript.theCharacter.gameObject.activeInHierarchy)
			{
				Physics.IgnoreCollision((Collider)this.GetComponent(typeof(Collider)), playerControllerScript.theCharacter.chestCollider, true);
			}
			if ((bool)BulletPassBy.theInstance)
			{
				Physics.IgnoreCollision((Collider)this.GetComponent(typeof(Collider)), BulletPassBy.theInstance, true);
			}
			// Center of mass is the collider's bounds center, expressed relative to the transform
			// position.
			theRigidbody.centerOfMass = ((Collider)this.GetComponent(typeof(Collider))).bounds.center - theTransform.position;
			// The impulse is 25 units toward the target point, plus 1 up, plus 70% of the
			// thrower's velocity. For example, a standing player aiming along x gives (25, 1, 0).
			theRigidbody.AddForce((playerControllerScript.targetPoint - this.transform.position).normalized * 25f + new Vector3(0f, 1f, 0f) + playerControllerScript.theCharacter.getVelocity() * 0.7f, ForceMode.Impulse);
			// Each torque axis gets a random value from 0 to 5, so the grenade tumbles.
			theRigidbody.AddTorque(UnityEngine.Random.value * 5f, UnityEngine.Random.value * 5f, UnityEngine.Random.value * 5f);
		}
		if ((bool)smoke)
		{
			smoke.emit = true;
		}
		else if ((bool)smokePS)
		{
			smokePS.Play(true);
		}
	}

	public virtual void LateUpdate()
	{
		// Frames whose squared displacement is at most sqrMinimumExtent skip the ray test.
		if (!((previousPosition - theTransform.position).sqrMagnitude <= sqrMinimumExtent))
		{
			Vector3 vector = theTransform.position - previousPosition;
			float magnitude;
			// The ray covers exactly this frame's displacement, so a fast grenade cannot pass
			// through a collider between physics contacts.
			if (Physics.Raycast(previousPosition, vector, out hit, magnitude = vector.magnitude, GameControllerScript.theInstance.projectileIgnoreMask.value))
			{
				Debug.DrawLine(previousPosition, hit.point, Color.red, 3f, false);
				// Only colliders tagged "Ignore Rat Trap" detonate here. Other hits just advance
				// previousPosition.
				if (hit.collider.CompareTag("Ignore Rat Trap"))
				{
					// The grenade is pulled back from the hit point along its path by
					// partialExtent, and the explosion uses that same point and the surface
					// normal.
					theTransform.position = hit.point - vector * (1f / magnitude) * partialExtent;
					rot = Quaternion.FromToRotation(Vector3.up, hit.normal);
					pos = hit.point - vector * (1f / magnitude) * partialExtent;
					handleDetonation();
				}
			}
			previousPosition = theTransform.position;
		}
	}

	public virtual void OnCollisionEnter(Collision collision)
	{
		// A projectile hit keeps the previously stored pos and rot, so the explosion appears at
		// the last recorded point.
		if (collision.gameObject.CompareTag("Projectile"))
		{
			handleDetonation();
			UnityEngine.Object.Destroy(gameObject, 0.25f);
		}
		else
		{
			// The first contact's normal orients the explosion so its up axis matches the surface.
			ContactPoint contactPoint = collision.contacts[0];
			rot = Quaternion.FromToRotation(Vector3.up, contactPoint.normal);
			pos = contactPoint.point;
			handleDetonation();
			UnityEngine.Object.Destroy(gameObject, 0.25f);
		}
	}

	public virtual void handleDetonation()
	{
		// isExploded makes detonation happen once, even if both the ray check and a collision
		// fire.
		if (!isExploded)
		{
			isExploded = true;
			if ((bool)splashDamage)
			{
				LogMgr.Log("<color=red>Handle SplashDamage</color>");
				// Splash damage is credited to the owner's playerID.
				splashDamage.splash(playerID, null, 9, true);
			}
			m_audio.PlayOneShot(hitSound);
			GameObject gameObject = null;
			// The explosion comes from the pooled particles, placed at pos with rotation rot.
			gameObject = ImpactParticlePooler.CreateExplosionParticle(impactType, true, pos, rot);
			DOTscript dOTscript = (DOTscript)gameObject.GetComponentInChildren(typeof(DOTscript));
			if ((bool)dOTscript)
			{
				// A damage-over-time component on the explosion, if present, is started with the
				// owner's id.
				dOTscript.begin(deployable.ownerID);
				LogMgr.Log(string.Empty + deployable.ownerID + string.Empty);
			}
		}
	}
}
