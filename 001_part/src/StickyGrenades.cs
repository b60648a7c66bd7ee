/*
 * A thrown sticky grenade that flies under physics, sticks to the first non-projectile collider it
 * touches, and explodes after its fuse, when shot, or when its path crosses a collider tagged
 * "Ignore Rat Trap". OnNetworkAwake picks the team-coloured model and caches the owner's
 * PlayerController, which OnDeploy then uses. OnDeploy frees the rigidbody, ignores the owner's
 * colliders, throws the grenade at the owner's target point, sets up the trails, waits 3.3 s and
 * detonates. handleDetonation is guarded by isExploded, so several triggers still give one splash
 * and one particle effect, and OnGUI draws a HUD marker over the grenade.
 */
using UnityEngine;
using System;
using System.Collections;

[Serializable]
public class StickyGrenades : MonoBehaviour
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
	private PlayerController playerControllerScript;
	private Vector3 previousPosition;
	private Transform theTransform;
	private Rigidbody theRigidbody;
	private bool isExploded;
	/// <summary>
	/// Infinity keeps the HUD marker hidden until OnDeploy sets it to 0.7 s after the throw.
	/// </summary>
	private float showHUDTimer = float.PositiveInfinity;
	/// <summary>
	/// While true, OnCollisionEnter ignores every contact, so the grenade neither sticks nor
	/// detonates during its first 0.2 s and trail frames.
	/// </summary>
	private bool delaySticking;
	private RaycastHit hit = default(RaycastHit);
	private bool isHit;
	private float skinWidth = 0.1f;
	private float minimumExtent;
	private float partialExtent;
	private float sqrMinimumExtent;
	


	public virtual void Awake()
	{
		grenade_red.SetActive(false);
		grenade_blue.SetActive(false);

		theRigidbody = (Rigidbody)GetComponent(typeof(Rigidbody));
		theTransform = transform;
		// Collisions stay off until OnDeploy turns them on.
		theRigidbody.detectCollisions = false;
		previousPosition = theRigidbody.position;

		if (smoke)
			smoke.emit = false;
		else if (smokePS)
			smokePS.Stop(true);
	}

	public virtual void OnNetworkAwake(bool deployed)
	{
		isExploded = false;

		playerID = deployable.ownerID;

		Player player = ClientScript.players[playerID];

		// Team 0 or player type 8 gets the blue model; every other player gets red.
		if (player.teamID == 0 || player.typeID == 8)
			grenade_blue.SetActive(true);
		else
			grenade_red.SetActive(true);

		playerControllerScript = player.networkPlayerController.thePlayerController;

		if (!deployed)
		{
			grenadeOffset.localPosition = Vector3.zero;
			grenadeOffset.localRotation = Quaternion.identity;
		}

		if (grenadeTrail_blue)
			grenadeTrail_blue.enabled = false;

		if (grenadeTrail_red)
			grenadeTrail_red.enabled = false;

	}

	public virtual IEnumerator OnDeploy()
	{
		// Destroys the object at 5 s; the fuse path (0.2 s, trail frames, then 3.3 s) normally
		// detonates it before that.
		Destroy(gameObject, 5);

		delaySticking = true;

		if (playerControllerScript.networkPlayerScript.isMine() && playerControllerScript.getCameraPrimaryPosition())
		{
			FirstPersonScript.setFPSshader( grenade_red.transform, true);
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
		transform.parent = null;
		grenadeOffset.localPosition = Vector3.zero;


		if (playerControllerScript && playerControllerScript.theCharacter)
		{
			Collider myCollider = (Collider)GetComponent(typeof(Collider));

			if (playerControllerScript.theCharacter.gameObject.activeInHierarchy)
				Physics.IgnoreCollision(myCollider, playerControllerScript.theCharacter.controller, true);

			if (playerControllerScript.theCharacter.headCollider.gameObject.activeInHierarchy)
				Physics.IgnoreCollision(myCollider, playerControllerScript.theCharacter.headCollider, true);

			if (playerControllerScript.theCharacter.gameObject.activeInHierarchy)
				Physics.IgnoreCollision(myCollider, playerControllerScript.theCharacter.chestCollider, true);

			if (BulletPassBy.theInstance)
				Physics.IgnoreCollision(myCollider, BulletPassBy.theInstance, true);

			// Centre of mass is placed at the collider bounds' centre, relative to the object's
			// position.
			theRigidbody.centerOfMass = myCollider.bounds.center - theTransform.position;
			// Impulse is 25 along the aim direction, plus 1 upward, plus 0.7 of the character's
			// velocity; thrown level from a standstill, that is 25 forward and 1 up.
			theRigidbody.AddForce((playerControllerScript.targetPoint - transform.position).normalized * 25 + new Vector3(0, 1, 0) + playerControllerScript.theCharacter.getVelocity() * 0.7f, ForceMode.Impulse);
			theRigidbody.AddTorque(UnityEngine.Random.value * 5, UnityEngine.Random.value * 5, UnityEngine.Random.value * 5);
		}

		if (smoke)
			smoke.emit = true;
		else if (smokePS)
			smokePS.Play(true);

		yield return new WaitForSeconds(0.2f);

		float customTrailTime = 0;
		// Each active trail runs for one frame with a 0.3 s time, then gets its own time back and
		// is enabled.
		if (grenade_blue.activeSelf && grenadeTrail_blue)
		{
			customTrailTime = grenadeTrail_blue.time;
			grenadeTrail_blue.time = 0.3f;
			yield return null;
			grenadeTrail_blue.time = customTrailTime;
			grenadeTrail_blue.enabled = true;
		}

		if (grenade_red.activeSelf && grenadeTrail_red)
		{
			customTrailTime = grenadeTrail_red.time;
			grenadeTrail_red.time = 0.3f;
			yield return null;
			grenadeTrail_red.time = customTrailTime;
			grenadeTrail_red.enabled = true;
		}

		// From here on, contacts make the grenade stick or detonate.
		delaySticking = false;

		yield return new WaitForSeconds(3.3f);

		handleDetonation();
		Destroy(gameObject);
	}



	public virtual void LateUpdate()
	{
		// Casts along the path moved since the last check; only a hit on a collider tagged "Ignore
		// Rat Trap" pulls the grenade back along that path by partialExtent and detonates it.
		if ((previousPosition - theTransform.position).sqrMagnitude > sqrMinimumExtent)
		{
			Vector3 movementVector = theTransform.position - previousPosition;
			float movementDistance = movementVector.magnitude;
			if (Physics.Raycast(previousPosition, movementVector, out hit, movementDistance, GameControllerScript.theInstance.projectileIgnoreMask.value) && hit.collider.CompareTag("Ignore Rat Trap"))
			{
				theTransform.position = hit.point - (movementVector / movementDistance * partialExtent);
				handleDetonation();
				Destroy(gameObject);
			}

			// Updated only when the move passed the threshold, so shorter moves add up until a
			// later check.
			previousPosition = theTransform.position;
		}
	}

	public virtual void OnGUI()
	{
		if (Time.time > showHUDTimer)
		{
			Vector3 relativePosition = CameraControllerScript.theInstance.mainCamera.WorldToScreenPoint(theTransform.position);

			// Drawn only when the grenade is in front of the camera and either closer than 15
			// units or owned by the local player; screen y is flipped for GUI and raised 35
			// pixels.
			if (relativePosition.z > 0 && (relativePosition.z < 15 || playerControllerScript.networkPlayerScript.isMine()))
				GUI.DrawTexture(new Rect(relativePosition.x - grenadeHUD.width * 0.5f, Screen.height - relativePosition.y - 35, grenadeHUD.width, grenadeHUD.height), grenadeHUD);
		}
	}

	public virtual void OnCollisionEnter(Collision collision)
	{
		if (delaySticking)
			return;

		// A projectile hit detonates the grenade and destroys it.
		if (collision.gameObject.CompareTag("Projectile"))
		{
			handleDetonation();
			Destroy(gameObject);
		}
		else
		{
			// Sticks at the first contact: the body turns kinematic without gravity and is
			// parented to the other collider so it moves with it.
			ContactPoint contact = collision.contacts[0];
			theRigidbody.isKinematic = true;
			theRigidbody.useGravity = false;

			LogMgr.Log(contact.otherCollider.name);

			transform.parent = contact.otherCollider.transform;
		}
	}

	public virtual void handleDetonation()
	{
		if (isExploded)
			return;

		isExploded = true;

		if (splashDamage)
			splashDamage.splash(playerID, null, 9, true);

		// Quality level 0 uses the low-detail prefab or the low-detail explosion; any other level
		// uses the high-detail one.
		if (QualitySettings.GetQualityLevel() != 0)
		{
			if (impactType == ExplosiveParticleType.None || overrideParticles)
				ImpactParticlePooler.CreateCustomParticle(explosionPrefabHigh, transform.position, Quaternion.identity);

			else
				ImpactParticlePooler.CreateExplosionParticle(impactType, true, transform.position, Quaternion.identity);
		}
		else
		{
			if (impactType == ExplosiveParticleType.None || overrideParticles)
				ImpactParticlePooler.CreateCustomParticle(explosionPrefab, transform.position, Quaternion.identity);
			else
				ImpactParticlePooler.CreateExplosionParticle(impactType, false, transform.position, Quaternion.identity);
		}
	}

	public virtual void Main()
	{
	}
}
