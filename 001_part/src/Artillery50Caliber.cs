/*
 * Drives a reusable bullet whose hit is handed in through setHit. This component moves a tracer
 * and applies that hit once the simulated bullet has travelled far enough.
 * setPlayerControllerScript stores the shooter and ranges and calls doStart, which resets per-shot
 * state and reactivates the object. Update advances distanceTraveled at bulletSpeed, reveals and
 * moves the tracer at tracerSpeed, and calls handleRayCastCollision when the hit distance is
 * reached. It deactivates the object after three seconds or once the tracer passes the hit point.
 * Damage is applied only when the shooter is the local player, while other clients draw effects
 * unless the hit is on the shooter's own operable.
 */
using System;
using UnityEngine;

[Serializable]
public class Artillery50Caliber : ProjectileBehavior
{
	public GameObject dirtParticle;

	public GameObject bloodParticle;

	public GameObject greenParticle;

	public GameObject sparkParticle;

	public SplashDamageScript splashDamage;

	public bool directHitSplash;

	public bool isArmorPiercing;

	public Renderer tracer;

	public GameObject tracerObject;

	public float bulletSpeed = 1000f;

	public bool overrideParticles;

	/// <summary>
	/// Speed of the visible tracer; it can differ from bulletSpeed, which alone decides when the
	/// hit lands.
	/// </summary>
	private float tracerSpeed;

	private int playerID;

	private PlayerController playerControllerScript;

	private float startTime;

	private RaycastHit hit = default(RaycastHit);

	private bool isHit;

	private Vector3 startPosition;

	private Vector3 gunPoint;

	private Transform theTransform;

	/// <summary>
	/// Distance the tracer must cover before it is shown; set to 5 in Awake.
	/// </summary>
	private float length;

	private bool isVisible;

	private Transform tracerTransform;

	private Vector3 lastTracerPosition;

	/// <summary>
	/// Simulated bullet distance since doStart, compared against the hit distance and maxRange.
	/// </summary>
	private float distanceTraveled;

	public bool isExploded;

	public override void Awake()
	{
		theTransform = this.transform;
		length = 5f;
		if ((bool)tracer)
		{
            tracer.transform.localPosition = Vector3.zero;
            tracer.transform.localScale = new Vector3(0.2f, 0.2f, 0.3f);
		}
		// The bullet starts inactive until doStart reactivates it.
		stopParticles();
		if ((bool)splashDamage)
		{
			splashDamage.dontDestroySelf = true;
		}
		if ((bool)splashDamage)
		{
            // Detached so that deactivating the bullet in stopParticles does not deactivate the
            // splash object and it no longer moves with the tracer.
            splashDamage.transform.parent = null;
		}
	}

	public override void doStart()
	{
		startTime = Time.time;
		startPosition = theTransform.position;
		isExploded = false;
		isHit = false;
		if ((bool)splashDamage)
		{
			splashDamage.init();
		}
        this.gameObject.SetActive(true);
        this.enabled = true;
		if (tracerObject != null)
		{
			tracerObject.SetActive(false);
		}
		else
		{
			tracer.enabled = false;
		}
		distanceTraveled = 0f;
		// tracerSpeed falls back to bulletSpeed until setHit adjusts it.
		tracerSpeed = bulletSpeed;
	}

	/// <summary>
	/// setPlayerControllerScript must run first: it supplies playerControllerScript, and its
	/// doStart would reset isHit and tracerSpeed. For a real hit, tracerSpeed is first at least
	/// twice the tracer-to-hit distance, with a floor of half bulletSpeed for the owner or 60 for
	/// others; a miss uses 65% of maxRange. The last branch then decides: slowTrace caps it at half
	/// bulletSpeed, otherwise it becomes bulletSpeed. E.g. bulletSpeed 1000, hit 100 away,
	/// slowTrace true: max(500,200)=500, then min(500,500)=500.
	/// </summary>
	public override void setHit(RaycastHit theHit, bool slowTrace)
	{
		if ((bool)theHit.transform)
		{
			isHit = true;
			hit = theHit;
			if (playerControllerScript.networkPlayerScript.isMine())
			{
				tracerSpeed = Mathf.Max(bulletSpeed * 0.5f, (tracer.transform.position - theHit.point).magnitude * 2f);
			}
			else
			{
				tracerSpeed = Mathf.Max(60f, (tracer.transform.position - theHit.point).magnitude * 2f);
			}
		}
		else
		{
			tracerSpeed = maxRange * 0.65f;
			isHit = false;
		}
		if (slowTrace)
		{
			tracerSpeed = Mathf.Min(bulletSpeed * 0.5f, tracerSpeed);
		}
		else
		{
			tracerSpeed = bulletSpeed;
		}
	}

	public override void Update()
	{
		// Always uses bulletSpeed, so the hit lands on the bullet's schedule even when the tracer
		// moves at another speed.
		distanceTraveled += bulletSpeed * Time.deltaTime;
		if (tracerObject != null)
		{
			// The tracer appears only after it would have covered length, e.g. tracerSpeed 1000
			// and length 5 shows it after 0.005 s.
			if (isVisible && !tracerObject.activeSelf && !(tracerSpeed * (Time.time - startTime) <= length))
			{
				tracerObject.SetActive(true);
			}
		}
		else if (isVisible && !tracer.enabled && !(tracerSpeed * (Time.time - startTime) <= length))
		{
			tracer.enabled = true;
		}
		if (isVisible)
		{
			theTransform.Translate(0f, 0f, tracerSpeed * Time.deltaTime);
		}
		// Comparing squares avoids a square root. With bulletSpeed 1000 and a hit 250 away, the
		// hit applies on the first frame past 250, about 0.25 s in.
		if (!isExploded && isHit && distanceTraveled * distanceTraveled > (startPosition - hit.point).sqrMagnitude)
		{
			if ((bool)splashDamage)
			{
                splashDamage.transform.position = hit.point;
			}
			// Beyond effectiveRange the reduced minDamagePoints is used.
			handleRayCastCollision((!(distanceTraveled <= effectiveRange)) ? minDamagePoints : damagePoints);
		}
		// Past maxRange, isExploded stops any later hit from being applied.
		if (distanceTraveled > maxRange)
		{
			isExploded = true;
		}
		// Shuts down after 3 s, or once the tracer is visible, the hit was applied and the hit
		// point lies behind the tracer's forward axis (negative local z).
		if (!(startTime + 3f < Time.time) && (!isVisible || !isExploded || !isHit || !(theTransform.InverseTransformPoint(hit.point).z < 0f)))
		{
			return;
		}
        this.enabled = false;
		stopParticles();
	}

	/// <summary>
	/// Hides the whole bullet, tracer included; new hides the inherited member of the same name.
	/// </summary>
	public new void stopParticles()
	{
        this.gameObject.SetActive(false);
	}

	/// <summary>
	/// isExploded makes the hit one-shot per firing.
	/// </summary>
	public override void handleRayCastCollision(float damage)
	{
		if (isExploded)
		{
			return;
		}
		isExploded = true;
		string mat = null;
		Quaternion q = Quaternion.FromToRotation(Vector3.up, hit.normal);
		Quaternion q2 = Quaternion.FromToRotation(Vector3.forward, hit.normal);
		string hitZoneName = hit.collider.name;
		bool isCollision10 = default(bool);
		// Collider names are cut to their last 11 characters for the hit zone. Names ending in
		// Collision_10 keep that full 12-character suffix and pass 11 as the last damage argument.
		if (hitZoneName.Length >= 12 && hitZoneName.Substring(hitZoneName.Length - 12) == "Collision_10")
		{
			isCollision10 = true;
			hitZoneName = "Collision_10";
		}
		else if (hitZoneName.Length >= 11)
		{
			hitZoneName = hitZoneName.Substring(hitZoneName.Length - 11);
		}
		Transform hitTransform = hit.transform;
		Transform hitRoot = hitTransform.root;
		OperableController operableController = null;
		// A hit anywhere inside a player's hierarchy counts as that player, and hitRoot moves to
		// the player so splash and effects key on it.
		PlayerController playerController = RCUtils.findPlayerControllerParent(hit.transform);
		if ((bool)playerController)
		{
			hitRoot = playerController.transform;
			// Only the shooter's own client applies damage. The last argument is 11 for
			// Collision_10 zones, 0 for armor-piercing and 5 otherwise. With directHitSplash,
			// splash fires only here, so such a round hitting anything but a player makes no
			// splash.
			if (playerID == ClientScript.playerID)
			{
				if ((bool)splashDamage && directHitSplash)
				{
					splashDamage.splash(playerID, hitRoot, hit, 0);
				}
				if (isCollision10)
				{
					playerController.applyPlayerDamage((int)damage, hitZoneName, playerID, 11);
				}
				else if (isArmorPiercing)
				{
					playerController.applyPlayerDamage((int)damage, hitZoneName, playerID, 0);
				}
				else
				{
					playerController.applyPlayerDamage((int)damage, hitZoneName, playerID, 5);
				}
			}
		}
		else if (playerID == ClientScript.playerID)
		{
			// The hit root's OperableController takes precedence over a SpawnableObject. A
			// TargetScript on the hit transform itself is damaged and scored separately.
			SpawnableObject spawnableObject = (SpawnableObject)hitRoot.GetComponent(typeof(SpawnableObject));
			operableController = (OperableController)hitRoot.GetComponent(typeof(OperableController));
			if ((bool)operableController)
			{
				if (isArmorPiercing)
				{
					operableController.applyDamage((int)damage, hitZoneName, ClientScript.serverID, 0, hit.point);
				}
				else
				{
					operableController.applyDamage((int)damage, hitZoneName, ClientScript.serverID, 5, hit.point);
				}
			}
			else if ((bool)spawnableObject)
			{
				if (isArmorPiercing)
				{
					spawnableObject.applyDamage((int)damage, 0);
				}
				else
				{
					spawnableObject.applyDamage((int)damage, 5);
				}
			}
			TargetScript targetScript = (TargetScript)hit.transform.GetComponent(typeof(TargetScript));
			if ((bool)targetScript)
			{
				targetScript.ApplyDamage((int)damage, 1);
				targetScript.ApplyScore();
			}
		}
		else
		{
			// On other clients a hit on the shooter's own operable ends here before any effects,
			// and isExploded stays set.
			operableController = (OperableController)hitRoot.GetComponent(typeof(OperableController));
			if ((bool)operableController && (bool)playerControllerScript && operableController == playerControllerScript.operable)
			{
				return;
			}
		}
		if (playerID == ClientScript.playerID && (bool)splashDamage && !directHitSplash)
		{
			splashDamage.splash(playerID, hitRoot, hit, 0);
		}
		if ((bool)playerController)
		{
			// Players get the impact through their character; other objects get an OnBulletHit
			// message that may have no receiver.
			playerController.theCharacter.OnBulletHit(new RayAndHit(new Ray(startPosition, hit.point - startPosition), hit, this.transform.forward));
		}
		else if ((bool)hit.transform)
		{
            hit.transform.SendMessage("OnBulletHit", new RayAndHit(new Ray(startPosition, hit.point - startPosition), hit, this.transform.forward), SendMessageOptions.DontRequireReceiver);
		}
		// hit is passed by ref; mat stays null when the result is -1.
		int collisionMaterial = RaycastHandler.GetCollisionMaterial(new Ray(startPosition, hit.point - startPosition), ref hit);
		if (collisionMaterial != -1)
		{
			mat = RaycastHandler.GetMaterialName(collisionMaterial);
		}
		bool impactEffectsEnabled = true;
		// Decals skip players and anything whose transform or root is tagged Ignore Decals or
		// Ignore Rat Trap.
		if (impactEffectsEnabled && (bool)hitTransform && !hitTransform.CompareTag("Ignore Decals") && !hitTransform.CompareTag("Ignore Rat Trap") && !playerController && (!hitRoot || (!hitRoot.CompareTag("Ignore Decals") && !hitRoot.CompareTag("Ignore Rat Trap"))))
		{
			DecalControllerScript.addBulletDecal(hitTransform, hit.point + hit.normal * 0.001f, q, mat);
		}
		if (impactEffectsEnabled && (bool)hitTransform && !playerController && DecalControllerScript.canAddParticles())
		{
			string materialName = mat;
			string materialCase = materialName;
			// Each known material picks a pooled particle type unless overrideParticles supplies a
			// custom prefab. Unknown or null materials use dirtParticle, else sand for rounds with
			// splash, else Dirt.
			if (materialCase == "Flesh (Instance)")
			{
				if (LobbyController.theInstance.childFriendly)
				{
					if (overrideParticles && greenParticle != null)
					{
						ImpactParticlePooler.CreateCustomParticle(greenParticle, hit.point, q2);
					}
					else
					{
						ImpactParticlePooler.CreateParticle(BulletParticleType.allyFlesh, hit.point, q2);
					}
				}
				else
				{
					if (overrideParticles && bloodParticle != null)
					{
						ImpactParticlePooler.CreateCustomParticle(bloodParticle, hit.point, q2);
					}
					else
					{
						ImpactParticlePooler.CreateParticle(BulletParticleType.enemyFlesh, hit.point, q2);
					}
					// Casts 3 units from the hit, tilted 10 degrees about x, against layer mask 1
					// (the Default layer only), and adds a Blood decal at that point keyed to the
					// hit root's instance ID.
					if (GameSettingsController.bloodlust)
					{
						RaycastHit hitInfo = default(RaycastHit);
						if (Physics.Raycast(hit.point, Quaternion.Euler(10f, 0f, 0f) * this.transform.forward, out hitInfo, 3f, 1))
						{
							Transform decalRoot = hitTransform.root;
							if (!decalRoot)
							{
								decalRoot = hitTransform;
							}
							DecalControllerScript.addBulletDecal(hitTransform, hitInfo.point - hitInfo.normal * 0.001f, Quaternion.FromToRotation(Vector3.up, hitInfo.normal), "Blood", decalRoot.GetInstanceID());
						}
					}
				}
			}
			else if (materialCase == "Metal (Instance)")
			{
				if (overrideParticles && sparkParticle != null)
				{
					ImpactParticlePooler.CreateCustomParticle(sparkParticle, hit.point, q2);
				}
				else
				{
					ImpactParticlePooler.CreateParticle(BulletParticleType.metal, hit.point, q2);
				}
			}
			else if (materialCase == "Wood (Instance)")
			{
				if (overrideParticles && dirtParticle != null)
				{
					ImpactParticlePooler.CreateCustomParticle(dirtParticle, hit.point, q2);
				}
				else
				{
					ImpactParticlePooler.CreateParticle(BulletParticleType.Wood, hit.point, q2);
				}
			}
			else if (materialCase == "Concrete (Instance)")
			{
				if (overrideParticles && dirtParticle != null)
				{
					ImpactParticlePooler.CreateCustomParticle(dirtParticle, hit.point, q2);
				}
				else
				{
					ImpactParticlePooler.CreateParticle(BulletParticleType.Concrete, hit.point, q2);
				}
			}
			else if (materialCase == "Glass (Instance)")
			{
				if (overrideParticles && dirtParticle != null)
				{
					ImpactParticlePooler.CreateCustomParticle(dirtParticle, hit.point, q2);
				}
				else
				{
					ImpactParticlePooler.CreateParticle(BulletParticleType.Glass, hit.point, q2);
				}
			}
			else if (overrideParticles && dirtParticle != null)
			{
				ImpactParticlePooler.CreateCustomParticle(dirtParticle, hit.point, q2);
			}
			else if (splashDamage != null)
			{
				ImpactParticlePooler.CreateParticle(BulletParticleType.sand, hit.point, q2);
			}
			else
			{
				ImpactParticlePooler.CreateParticle(BulletParticleType.Dirt, hit.point, q2);
			}
		}
	}

	/// <summary>
	/// Stores the shooter, visibility and per-shot ranges, overwriting the inherited maxRange and
	/// effectiveRange, then resets through doStart.
	/// </summary>
	public override void setPlayerControllerScript(PlayerController aScript, int thePlayerID, bool visible, int maxRange, int effectiveRange)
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
