/*
 * Flies a homing rocket that locks on at launch and steers toward its target every frame.
 * setPlayerControllerScript takes the shooter's camera and target point, may hand the rocket
 * camera to this transform, and calls doStart. doStart sphere-casts along the camera to pick a
 * target and resets per-shot state. Update turns toward the target within a cone, moves 200 units
 * per second and raycasts each swept segment. handleRayCastCollision turns an impact into damage
 * on the shooter's client and into distance-graded explosion particles. stopParticles releases the
 * rocket camera and deactivates the object, after a five-second wait when visible.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class ArtilleryAutoLockRockets : ProjectileBehavior
{
	public GameObject explosionPrefabHigh;

	public GameObject explosionPrefab;

	public SplashDamageScript splashDamage;

	public ParticleSystem flame;

	public ParticleSystem smoke;

	public GameObject mesh;

	public Light mylight;

	public float lockRadius = 2f;

	public ExplosiveParticleType impactType;

	public bool overrideParticles;

	private int playerID;

	private PlayerController playerControllerScript;

	private Transform playerCamera;

	private float startTime;

	private Vector3 relativeHitPoint;

	private Transform hitTransform;

	/// <summary>
	/// 2097152 is 1&lt;&lt;21, so the lock-on cast only sees layer 21.
	/// </summary>
	private int lockOnMask = 2097152;

	private RaycastHit hit = default(RaycastHit);

	private float skinWidth = 0.5f;

	private float minimumExtent;

	private float partialExtent;

	private float sqrMinimumExtent;

	private Vector3 previousPosition;

	private Rigidbody myRigidbody;

	private Transform theTransform;

	private Vector3 targetPoint;

	private float fireEmissionRate;

	private float smokeEmissionRate;

	private bool isVisible = true;

	private bool isLocalPlayer;

	public bool isExploded;

	public override void Awake()
	{
		theTransform = this.transform;
		// With minimumExtent 1 and skinWidth 0.5, partialExtent is 0.5: a hit pulls the rocket
		// back to half a unit before the hit point.
		minimumExtent = 1f;
		partialExtent = minimumExtent * (1f - skinWidth);
		sqrMinimumExtent = minimumExtent * minimumExtent;
		if ((bool)flame)
		{
			fireEmissionRate = ParticleSystemExtension.GetEmissionRate(flame);
		}
		if ((bool)smoke)
		{
			smokeEmissionRate = ParticleSystemExtension.GetEmissionRate(smoke);
		}
		if ((bool)splashDamage)
		{
			splashDamage.dontDestroySelf = true;
		}
	}

	public override void doStart(bool emitParticle)
	{
		hitTransform = null;
		startTime = Time.time;
		previousPosition = theTransform.position;
		RaycastHit hitInfo = default(RaycastHit);
		// A lock stores the offset from the target's origin, so the aim follows the target as it
		// moves. Without a lock, relativeHitPoint holds the absolute targetPoint, which Update
		// uses unchanged.
		if (Physics.SphereCast(playerCamera.position, lockRadius, playerCamera.forward, out hitInfo, 1000f, lockOnMask))
		{
			relativeHitPoint = hitInfo.point - hitInfo.transform.position;
			hitTransform = hitInfo.transform;
			LogMgr.Log("Lock on to " + hitInfo.collider.name);
		}
		if (hitTransform == null)
		{
			relativeHitPoint = targetPoint;
		}
		isExploded = false;
		if ((bool)flame)
		{
			// Rates are rebuilt from the authored values captured in Awake, so repeated shots do
			// not compound the settings multiplier.
			ParticleSystemExtension.SetEmissionRate(flame, fireEmissionRate * GameSettingsController.emissionRate);
		}
		if ((bool)smoke)
		{
			ParticleSystemExtension.SetEmissionRate(smoke, smokeEmissionRate * GameSettingsController.emissionRate);
		}
		if ((bool)mesh)
		{
			mesh.SetActive(false);
		}
        this.gameObject.SetActive(true);
		splashDamage.init();
        this.enabled = true;
        mylight.enabled = true;
		if (emitParticle)
		{
			if ((bool)flame)
			{
				ParticleSystemExtension.EnableEmission(flame, true);
				flame.Play();
			}
			if ((bool)smoke)
			{
				ParticleSystemExtension.EnableEmission(smoke, true);
				smoke.Play();
			}
		}
	}

	public override void Update()
	{
		Vector3 aimPoint = (!(hitTransform != null)) ? relativeHitPoint : (relativeHitPoint + hitTransform.position);
		Vector3 targetDirection = aimPoint - theTransform.position;
		targetDirection.Normalize();
		// Steering only happens while the target is within about 60 degrees of the nose (dot above
		// 0.5); outside that cone the rocket flies straight. Turn rate is 30 degrees per second
		// for the first half second, then 60.
		if (!(Vector3.Dot(theTransform.forward, targetDirection) <= 0.5f))
		{
			float maxDegreesDelta = default(float);
			if (Time.time - startTime <= 0.5f)
			{
				maxDegreesDelta = 30f;
			}
			else
			{
				maxDegreesDelta = 60f;
			}
			theTransform.rotation = Quaternion.RotateTowards(theTransform.rotation, Quaternion.LookRotation(targetDirection), maxDegreesDelta * Time.deltaTime);
		}
		theTransform.Translate(0f, 0f, 200f * Time.deltaTime);
		// Collision is checked only after moving more than minimumExtent; at 200 units per second
		// and 60 fps a frame covers about 3.3, so every frame checks.
		if (!((previousPosition - theTransform.position).sqrMagnitude <= sqrMinimumExtent))
		{
			Vector3 segment = theTransform.position - previousPosition;
			float segmentLength = segment.magnitude;
			int layerMask = default(int);
			// The shooter's client and other clients use different ignore masks from
			// GameControllerScript.
			if (playerID == ClientScript.playerID)
			{
				layerMask = GameControllerScript.theInstance.projectileIgnoreMask.value;
			}
			else
			{
				layerMask = GameControllerScript.theInstance.projectileIgnoreMaskIncludeSelf.value;
			}
			if (Physics.Raycast(previousPosition, segment, out hit, segmentLength, layerMask))
			{
				theTransform.position = hit.point - segment / segmentLength * partialExtent;
				// Damage drops to minDamagePoints once 200 times flight time exceeds
				// effectiveRange.
				handleRayCastCollision((!(200f * (Time.time - startTime) <= effectiveRange)) ? minDamagePoints : damagePoints);
			}
			else if (isLocalPlayer && Physics.Raycast(previousPosition + segment, -segment, out hit, segmentLength, layerMask) && !hit.transform.CompareTag("Ignore Rat Trap"))
			{
				theTransform.position = hit.point - segment / segmentLength * partialExtent;
				handleRayCastCollision((!(200f * (Time.time - startTime) <= effectiveRange)) ? minDamagePoints : damagePoints);
			}
			previousPosition = theTransform.position;
		}
		// Stops past maxRange at 200 units per second (maxRange 1000 is reached after 5 s) or
		// after 8 s.
		if (!(200f * (Time.time - startTime) <= maxRange))
		{
			isExploded = true;
            this.enabled = false;
			StartCoroutine(stopParticles());
		}
		if (!(startTime + 8f >= Time.time))
		{
			isExploded = true;
			StartCoroutine(stopParticles());
		}
	}

	public override IEnumerator stopParticles()
	{
		try
		{
			// If reading the rocket camera target throws, the rocket camera is cleared anyway.
			if (CameraControllerScript.rocketCamTarget == this.transform)
			{
				CameraControllerScript.clearRocketCam();
			}
		}
		catch (Exception)
		{
			CameraControllerScript.clearRocketCam();
		}
        this.enabled = false;
        mylight.enabled = false;
		if ((bool)smoke)
		{
			ParticleSystemExtension.EnableEmission(smoke, false);
		}
		// A hidden rocket is deactivated at once. A visible one waits 5 s and deactivates only if
		// still exploded, so one relaunched meanwhile through doStart, which clears isExploded,
		// stays active.
		if (!isVisible)
		{
            this.gameObject.SetActive(false);
		}
		else
		{
			yield return new WaitForSeconds(5f);
			if (isExploded)
			{
                this.gameObject.SetActive(false);
			}
		}
	}

	public override void handleRayCastCollision(float damage)
	{
		if (isExploded)
		{
			return;
		}
		isExploded = true;
		Quaternion q = Quaternion.FromToRotation(Vector3.up, hit.normal);
		Transform hitRoot = hit.transform.root;
		if (playerID == ClientScript.playerID)
		{
			string colliderName = hit.collider.name;
			// Collider names longer than 11 characters are cut to their last 11 for the hit zone.
			if (colliderName.Length > 11)
			{
				colliderName = colliderName.Substring(colliderName.Length - 11);
			}
			OperableController operableController = null;
			PlayerController playerController = RCUtils.findPlayerControllerParent(hit.transform);
			if ((bool)playerController)
			{
				hitRoot = playerController.transform;
				playerController.applyPlayerDamage((int)damage, colliderName, playerID, 0);
			}
			else if (playerID == ClientScript.playerID)
			{
				SpawnableObject spawnableObject = (SpawnableObject)hitRoot.GetComponent(typeof(SpawnableObject));
				operableController = (OperableController)hitRoot.GetComponent(typeof(OperableController));
				if ((bool)operableController)
				{
					operableController.applyDamage((int)damage, colliderName, ClientScript.serverID, 0, hit.point);
				}
				else if ((bool)spawnableObject)
				{
					spawnableObject.applyDamage((int)damage, 0);
				}
				TargetScript targetScript = (TargetScript)hit.transform.GetComponent(typeof(TargetScript));
				if ((bool)targetScript)
				{
					targetScript.ApplyDamage((int)damage, 1);
					targetScript.ApplyScore();
				}
			}
			// Splash runs for every hit handled on the shooter's client.
			splashDamage.splash(playerID, hitRoot, hit, 0);
		}
		else
		{
			// On other clients a hit on the shooter's own operable is ignored, and isExploded is
			// cleared, so the rocket keeps flying and can still hit something else.
			OperableController operableController = (OperableController)hitRoot.GetComponent(typeof(OperableController));
			if ((bool)operableController && (bool)playerControllerScript && operableController == playerControllerScript.operable)
			{
				isExploded = false;
				return;
			}
		}
		// Within 120 units (14400 squared) of the camera the high-detail effect is used unless
		// quality level is 0. Otherwise up to 450 units (202500 squared) gets the normal effect,
		// and farther hits show none.
		if (QualitySettings.GetQualityLevel() != 0 && (hit.point - CameraControllerScript.theInstance.transform.position).sqrMagnitude < 14400f)
		{
			if (overrideParticles)
			{
				ImpactParticlePooler.CreateCustomParticle(explosionPrefabHigh, hit.point, q);
			}
			else
			{
				ImpactParticlePooler.CreateExplosionParticle(impactType, true, hit.point, q);
			}
		}
		else if ((hit.point - CameraControllerScript.theInstance.transform.position).sqrMagnitude < 202500f)
		{
			if (overrideParticles)
			{
				ImpactParticlePooler.CreateCustomParticle(explosionPrefab, hit.point, q);
			}
			else
			{
				ImpactParticlePooler.CreateExplosionParticle(impactType, false, hit.point, q);
			}
		}
		if ((bool)mesh)
		{
			mesh.SetActive(false);
		}
		StartCoroutine(stopParticles());
	}

	/// <summary>
	/// playerCamera and targetPoint must be set before doStart, which reads both. isLocalPlayer is
	/// only refreshed when the shooter is the game's own player controller and otherwise keeps its
	/// previous value.
	/// </summary>
	public override void setPlayerControllerScript(PlayerController aScript, int thePlayerID, bool emitParticle, int maxRange, int effectiveRange)
	{
		playerControllerScript = aScript;
		playerID = thePlayerID;
		targetPoint = playerControllerScript.targetPoint;
		playerCamera = playerControllerScript.getPlayerCamera().transform;
		if (playerControllerScript == GameControllerScript.thePlayerController)
		{
			isLocalPlayer = GameControllerScript.thePlayerController.networkPlayerScript.isMine();
			if (GameControllerScript.thePlayerController.networkPlayerScript.rocketCamera)
			{
				CameraControllerScript.setRocketCam(this.transform);
			}
		}
		doStart(emitParticle);
		isVisible = emitParticle;
		this.maxRange = maxRange;
		this.effectiveRange = effectiveRange;
	}
}
