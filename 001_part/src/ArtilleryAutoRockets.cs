/*
 * Flies a pooled rocket straight ahead at 200 units per second, turning toward a target point
 * captured at launch, and detonates on the first surface its frame-to-frame ray test finds.
 * setPlayerControllerScript starts each flight: it records the owner and target and then calls
 * doStart, which resets the per-flight state and reactivates the object. Each Update steers,
 * moves, and raycasts along the distance covered; a hit goes to handleRayCastCollision, which
 * applies damage and then calls stopParticles. When the flight runs out of range or time, Update
 * calls stopParticles directly. stopParticles deactivates the object instead of destroying it, so
 * the same instance can be launched again.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]

public class ArtilleryAutoRockets : ProjectileBehavior {
 
    public GameObject explosionPrefabHigh;
    public GameObject explosionPrefab;
    public SplashDamageScript splashDamage;

    public ParticleSystem flame;
    public ParticleSystem smoke;
    public GameObject mesh;
    public Light mylight;
	public ExplosiveParticleType impactType;
	public bool overrideParticles;

    private int playerID;
    private PlayerController playerControllerScript;
    private float startTime;
    private RaycastHit hit;
    private float skinWidth = .5f;
    private float minimumExtent;
    private float partialExtent;
    private float sqrMinimumExtent;
    private Vector3 previousPosition;
    private Rigidbody myRigidbody;
    private Transform theTransform;
    private Vector3 targetPoint;

    /// <summary>
    /// Base emission rates are cached once in Awake so that each doStart scales from the original
    /// value; scaling the current rate instead would compound the settings multiplier on every
    /// reuse.
    /// </summary>
    private float fireEmissionRate;
    private float smokeEmissionRate;

    private bool isVisible = true;
    private bool isLocalPlayer;

    public bool isExploded = false;

    //Initialize values
    public override void Awake()
    {
        theTransform = transform;
        minimumExtent = 1.0f;
        // With minimumExtent 1 and skinWidth 0.5, partialExtent is 0.5, the distance a rocket is
        // pulled back from a hit point. sqrMinimumExtent is 1, the squared movement needed before
        // a ray test.
        partialExtent = minimumExtent * (1.0f - skinWidth);
        sqrMinimumExtent = minimumExtent * minimumExtent;
		if(flame) fireEmissionRate = flame.GetEmissionRate();
        if(smoke) smokeEmissionRate = smoke.GetEmissionRate();

        if(splashDamage) splashDamage.dontDestroySelf = true;
    }

    public override void doStart(bool emitParticle) 
    {
        // Start time and previous position are reset on every launch because the pooled object
        // keeps its values from the last flight.
        startTime = Time.time;
        previousPosition = theTransform.position;
        isExploded = false;

        if(flame) flame.SetEmissionRate(fireEmissionRate * GameSettingsController.emissionRate);
        if(smoke) smoke.SetEmissionRate(smokeEmissionRate * GameSettingsController.emissionRate);

        if (mesh) mesh.SetActive(false);
        gameObject.SetActive(true);

        splashDamage.init();
        enabled = true;

        mylight.enabled = true;

        if(emitParticle)
        {
            if(flame)
            {
                flame.EnableEmission(true);
                flame.Play();
            }

            if(smoke)
            {
                smoke.EnableEmission(true);
                smoke.Play();
            }
        }
    }

    public override void Update() 
    {
        Vector3 dir = (targetPoint - theTransform.position);
        dir.Normalize();
        // Steering happens while the nose is within 60 degrees of the target direction (dot
        // at least 0.5); it turns at 90 degrees per second for the first half second, then at 40.
        if(Vector3.Dot(theTransform.forward, dir) >= 0.5f)
            theTransform.rotation = Quaternion.RotateTowards(theTransform.rotation, Quaternion.LookRotation(dir), ((Time.time - startTime <= 0.5f) ? 90f : 40f) * Time.deltaTime);
        // The rocket moves a fixed 200 units per second, so later lines estimate distance flown as
        // 200 × seconds since launch rather than measuring it.
        theTransform.Translate(0, 0, 200 * Time.deltaTime);

        // Collision is tested only after more than 1 unit of travel since the last check. The ray
        // then spans the whole gap, so a fast frame cannot skip past a thin collider.
        if ((previousPosition - theTransform.position).sqrMagnitude > sqrMinimumExtent)
        {
            Vector3 movementVector = theTransform.position - previousPosition;
            float movementMagnitude = movementVector.magnitude;
            int layerMask = 0;
            // When the owner is the local client, the plain ignore mask is used; rockets from
            // other players use the mask variant named IncludeSelf.
            if(playerID == ClientScript.playerID)
                layerMask = GameControllerScript.theInstance.projectileIgnoreMask.value;
            else
                layerMask = GameControllerScript.theInstance.projectileIgnoreMaskIncludeSelf.value;
            if (Physics.Raycast(previousPosition, movementVector, out hit, movementMagnitude, layerMask))
            {
                // The rocket is placed 0.5 units back along its path from the hit point. For
                // example, moving along +z with a hit at z = 10 leaves it at z = 9.5.
                theTransform.position = hit.point - (movementVector / movementMagnitude) * partialExtent;
                // Full damagePoints applies while estimated distance is within effectiveRange,
                // otherwise minDamagePoints. For example, with effectiveRange 300, hits within 1.5
                // s deal full damage.
                handleRayCastCollision(200 * (Time.time - startTime) <= effectiveRange ? damagePoints : minDamagePoints);
            }
            else if (isLocalPlayer && Physics.Raycast(previousPosition + movementVector, -movementVector, out hit, movementMagnitude, GameControllerScript.theInstance.projectileIgnoreMask.value))
            {
	
				// Hits on objects tagged "Ignore Rat Trap" are skipped on this backward pass only.
				if(!hit.transform.CompareTag ("Ignore Rat Trap"))
				{
					theTransform.position = hit.point - (movementVector / movementMagnitude) * partialExtent;
					handleRayCastCollision(200 * (Time.time - startTime) <= effectiveRange ? damagePoints : minDamagePoints);
				}
            }
            // previousPosition advances only when a test ran, so sub-unit moves accumulate until
            // the gap exceeds 1 unit.
            previousPosition = theTransform.position;
        }

        // Range expiry is based on elapsed time. For example, maxRange 1000 ends the flight after
        // 5 s, with no explosion effect or damage.
        if (200 * (Time.time - startTime) > maxRange)
        {
            isExploded = true;
            enabled = false;
            StartCoroutine("stopParticles");
        }

        // A hard 8-second limit ends the flight even if maxRange has not been reached.
        if(startTime + 8.0f < Time.time)
        {
            isExploded = true;
            StartCoroutine("stopParticles");
        }
    }
 
    public override IEnumerator stopParticles() 
    {
        try
        {
            // The rocket camera is released only if it is following this rocket; the catch also
            // releases it when the comparison throws.
            if(CameraControllerScript.rocketCamTarget == transform) CameraControllerScript.clearRocketCam();
        }
        catch(System.Exception ex)
        {
            CameraControllerScript.clearRocketCam();
        }
        enabled = false;
        mylight.enabled = false;
        if(smoke) smoke.EnableEmission(false);

        // A rocket launched without particles has nothing to fade out, so it is deactivated at
        // once.
        if(!isVisible)
        {
            gameObject.SetActive(false);
            yield break;
        }
        else
        {
            yield return new WaitForSeconds(5.0f); //wait for particles to stop
            // After the 5-second fade, the object is deactivated only if isExploded is still true.
            // A relaunch in that window runs doStart, which clears the flag, so the live rocket is
            // not switched off.
            if (isExploded) gameObject.SetActive(false);
        }
    }

    public override void handleRayCastCollision(float damage)
    {
        // The flag makes detonation happen once per flight, even if further ray hits arrive before
        // the component is disabled.
        if(isExploded) return;
        isExploded = true;
        Quaternion rotation = Quaternion.FromToRotation(Vector3.up, hit.normal);

        Transform hitTarget = hit.transform.root;

        if(playerID == ClientScript.playerID)
        {
            string col = hit.collider.name;
            // Only the last 11 characters of the collider name are passed on as the hit part. For
            // example, a 15-character name loses its first 4 characters.
            if (col.Length > 11) col = col.Substring (col.Length - 11);

            OperableController operable = null;

            // Damage is routed by target type: a player found among the parents takes player
            // damage; otherwise an operable takes priority over a spawnable object, and a
            // TargetScript on the hit transform also gets damage and score.
            PlayerController pc = RCUtils.findPlayerControllerParent(hit.transform);
            if(pc)
            {
                hitTarget = pc.transform;
                pc.applyPlayerDamage((int)damage, col, playerID, 0);
            }
            else if(playerID == ClientScript.playerID)
            {
                SpawnableObject spawnableObject = (SpawnableObject)hitTarget.GetComponent(typeof(SpawnableObject));
                operable = (OperableController)hitTarget.GetComponent(typeof(OperableController));
                if(operable)
                    operable.applyDamage((int)damage, col, ClientScript.serverID, 0, hit.point);
                else if(spawnableObject)
                    spawnableObject.applyDamage((int)damage, 0);

                TargetScript targetScript = (TargetScript)hit.transform.GetComponent(typeof(TargetScript));
                if(targetScript) { targetScript.ApplyDamage((int)damage, 1); targetScript.ApplyScore(); }
            }
            // Splash damage is applied only by the owning client.
            splashDamage.splash(playerID, hitTarget, hit, 0);
        }
        else
        {
            // On other clients, hitting the owner's own operable is ignored: the flag is cleared
            // and the rocket keeps flying.
            OperableController operable = (OperableController)hitTarget.GetComponent(typeof(OperableController));
            if(operable && playerControllerScript && operable == playerControllerScript.operable)
            {
                isExploded = false;
                return;
            }
        }

        // At quality level 0, no impact effect is spawned. Otherwise, within 120 units of the
        // camera (14400 squared) the high-detail effect is used, up to 450 units (202500) the
        // normal one, and beyond that nothing.
        if(QualitySettings.GetQualityLevel() != 0)
        {
            if((hit.point - CameraControllerScript.theInstance.transform.position).sqrMagnitude < 14400)
			{
				if(impactType == ExplosiveParticleType.None || overrideParticles)
					ImpactParticlePooler.CreateCustomParticle (explosionPrefabHigh, hit.point, rotation);
				else
					ImpactParticlePooler.CreateExplosionParticle(impactType, true, hit.point, rotation);
			}
            else if((hit.point - CameraControllerScript.theInstance.transform.position).sqrMagnitude < 202500)
			{
                if (impactType == ExplosiveParticleType.None || overrideParticles)
                    ImpactParticlePooler.CreateCustomParticle(explosionPrefab, hit.point, rotation);
                else
					ImpactParticlePooler.CreateExplosionParticle(impactType, false, hit.point, rotation);
			}
        }

        if (mesh) mesh.SetActive(false);
        StartCoroutine("stopParticles");
    }

    public override void setPlayerControllerScript(PlayerController aScript, int thePlayerID, bool emitParticle, int maxRange, int effectiveRange)
    {
        playerControllerScript = aScript; 
        playerID = thePlayerID;
        // The target is read once at launch, so later changes to the owner's targetPoint do not
        // steer this flight.
        targetPoint = playerControllerScript.targetPoint;
        if(playerControllerScript == GameControllerScript.thePlayerController)
        {
            isLocalPlayer = GameControllerScript.thePlayerController.networkPlayerScript.isMine();
            if(GameControllerScript.thePlayerController.networkPlayerScript.rocketCamera) CameraControllerScript.setRocketCam(transform);
        }
        // doStart runs before isVisible and the ranges are assigned. It does not read them, and
        // Update first uses them on the next frame.
        doStart(emitParticle);
        isVisible = emitParticle;
        this.maxRange = maxRange;
        this.effectiveRange = effectiveRange;
    }
}
