/*
 * Flies a pooled artillery grenade forward along a path that pitches downward each frame, and
 * sweeps each step with raycasts so it does not pass through colliders between frames.
 * setPlayerControllerScript records the shooter and calls doStart, which resets timing, positions
 * and particle emission for reuse. Update then moves the grenade and hands any hit to
 * handleRayCastCollision. Only the client whose playerID matches the shooter applies direct and
 * splash damage; other clients just show the effect. Passing maxRange horizontally or outliving
 * lifetime also ends the flight, and stopParticles deactivates the object rather than destroying
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class ArtilleryRifleGrenades : ProjectileBehavior
{
    public GameObject explosionPrefab;
    public GameObject explosionPrefabHigh;
    public SplashDamageScript splashDamage;
    public ParticleSystem smoke;
    public ParticleSystem tracer;
    public GameObject grenade;
    public GameObject tracerObject;

    public bool isTracer;
    /// <summary>
    /// Units per second; Update also multiplies it by flight time to estimate the distance flown
    /// for damage falloff.
    /// </summary>
    public float speed = 70.0f;
    public float lifetime = 8f;
    /// <summary>
    /// Seconds after launch before a hit produces splash damage and explosion particles; an earlier
    /// hit still ends the flight.
    /// </summary>
    public float armDelay = 0f;

    /// <summary>
    /// Pitch added per second about local X; positive values turn the forward direction downward,
    /// so 30 drops the nose about 0.5 degrees per frame at 60 frames per second.
    /// </summary>
    public float arcSpeedInDegrees = 30f;

    public ExplosiveParticleType impactType;

    public bool overrideParticles = false;

    int playerID;

    PlayerController playerControllerScript;

    float startTime;

    RaycastHit hit = new RaycastHit();

    float skinWidth = 0.1f; //probably doesn't need to be changed 

    /// <summary>
    /// Awake sets this to 1, so the grenade must move more than 1 unit before a new raycast, and a
    /// hit leaves it partialExtent = 1 × (1 − 0.1) = 0.9 units short of the hit point.
    /// </summary>
    float minimumExtent;
    float partialExtent;
    float sqrMinimumExtent;
    Vector3 previousPosition;
    Transform theTransform;

    /// <summary>
    /// Base rates read once in Awake, so each doStart scales from the prefab values instead of
    /// compounding GameSettingsController.emissionRate.
    /// </summary>
    float fireEmissionRate;
    float smokeEmissionRate;

    /// <summary>
    /// False when launched without particles; stopParticles then deactivates at once instead of
    /// waiting for trails to fade.
    /// </summary>
    bool isVisible = true;

    /// <summary>
    /// Enables the backward raycast in Update; true only for the local player's own networked
    /// controller.
    /// </summary>
    bool isLocalPlayer;

    Vector3 startPosition;

    /// <summary>
    /// Guards handleRayCastCollision against a second hit and tells the waiting stopParticles
    /// whether to deactivate the object.
    /// </summary>
    public bool isExploded;

    public override void Awake()
    {
        theTransform = transform;
        minimumExtent = 1;
        partialExtent = minimumExtent * (1.0f - skinWidth);
        sqrMinimumExtent = minimumExtent * minimumExtent;
        if (tracer)
            fireEmissionRate = tracer.GetEmissionRate();
        if (smoke)
            smokeEmissionRate = smoke.GetEmissionRate();

        if (splashDamage)
            splashDamage.dontDestroySelf = true;
    }

    /// <summary>
    /// Both previousPosition and startPosition come from the current transform, so the caller must
    /// place the grenade at its launch point first. Resetting isExploded also stops an earlier
    /// stopParticles coroutine from deactivating the reused object when its wait ends.
    /// </summary>
    public override void doStart(bool emitParticle)
    {
        startTime = Time.time;

        previousPosition = theTransform.position;

        startPosition = theTransform.position;

        isExploded = false;

        if (tracer)
            tracer.SetEmissionRate(fireEmissionRate * GameSettingsController.emissionRate);
        if (smoke)
            smoke.SetEmissionRate(smokeEmissionRate * GameSettingsController.emissionRate);

        gameObject.SetActive(true);

        if (tracerObject != null)
            tracerObject.SetActive(false);

        splashDamage.init();

        enabled = true;

        if (emitParticle)
        {
            if (grenade)
                grenade.SetActive(true);

            if (tracer)
            {
                tracer.EnableEmission(true);
                tracer.Play();
            }
            if (smoke)
            {
                smoke.EnableEmission(true);
                smoke.Play();
            }
        }
    }

    public override void Update()
    {
        // Translate uses local forward, so the pitch added on the next line bends the path into a
        // falling arc.
        theTransform.Translate(Vector3.forward * speed * Time.deltaTime);

        theTransform.rotation = Quaternion.Euler(theTransform.rotation.eulerAngles + new Vector3(arcSpeedInDegrees * Time.deltaTime, 0, 0));

        // previousPosition only advances inside this block, so short frame steps accumulate until
        // the total exceeds 1 unit.
        if ((previousPosition - theTransform.position).sqrMagnitude > sqrMinimumExtent)
        {
            Vector3 movementThisStep = theTransform.position - previousPosition;
            float movementMagnitude = movementThisStep.magnitude;

            int playerMask;
            if (playerID == ClientScript.playerID)
            {
                playerMask = GameControllerScript.theInstance.projectileIgnoreMask.value;
            }
            else
            {
                playerMask = GameControllerScript.theInstance.projectileIgnoreMaskIncludeSelf.value;
            }

            if (Physics.Raycast(previousPosition, movementThisStep,
                                    out hit, movementMagnitude,
                                    playerMask))
            {

                // Backs off 0.9 units along the travel direction, e.g. moving along +Z with a hit
                // at z = 20 leaves the grenade at z = 19.1.
                theTransform.position = hit.point - (movementThisStep / movementMagnitude) * partialExtent;

                // After 0.5 s at 70 units/s the estimate is 35, so with effectiveRange 50 full
                // damagePoints apply; beyond that minDamagePoints.
                handleRayCastCollision((Time.time - startTime) * speed <= effectiveRange ? damagePoints : minDamagePoints);

            }
            else if (isLocalPlayer && Physics.Raycast(previousPosition + movementThisStep, -movementThisStep,
                                                out hit, movementMagnitude,
                                                playerMask))
            {//missed on passthrough, backward raycast, looking for player hit
                // This second cast runs from the new position back to the old one and finds a
                // collider the forward ray started inside.
                if (!hit.transform.CompareTag("Ignore Rat Trap"))
                {
                    theTransform.position = hit.point - (movementThisStep / movementMagnitude) * partialExtent;

                    handleRayCastCollision((Time.time - startTime) * speed <= effectiveRange ? damagePoints : minDamagePoints);
                }
            }

            previousPosition = theTransform.position;
        }

        // Range ignores height, so altitude lost in the arc does not count toward maxRange.
        Vector3 distFromStart = theTransform.position - startPosition;
        distFromStart.y = 0;

        // Past maxRange the grenade detonates in the air: splash with no hit transform, then the
        // same camera-distance particle choice as an impact.
        if (distFromStart.sqrMagnitude >  (maxRange * maxRange))
        {
            splashDamage.splash(playerID, null, 0, false);
            // Under 80 units from the camera, with quality level not 0, the high version plays;
            // under 300 the low one; farther, none.
            if (QualitySettings.GetQualityLevel() != 0 && (hit.point - CameraControllerScript.theInstance.transform.position).sqrMagnitude < 80 * 80)
            {
                if (impactType == ExplosiveParticleType.None || overrideParticles)
                    ImpactParticlePooler.CreateCustomParticle(explosionPrefabHigh, theTransform.position, theTransform.rotation);
                else
                    ImpactParticlePooler.CreateExplosionParticle(impactType, true, theTransform.position, theTransform.rotation);
            }

            else if ((hit.point - CameraControllerScript.theInstance.transform.position).sqrMagnitude < 300 * 300)
            {
                if (impactType == ExplosiveParticleType.None || overrideParticles)
                    ImpactParticlePooler.CreateCustomParticle(explosionPrefab, theTransform.position, theTransform.rotation);
                else
                    ImpactParticlePooler.CreateExplosionParticle(impactType, false, theTransform.position, theTransform.rotation);
            }
            // This branch sets isExploded, so the pooled object is deactivated after the 5 second
            // wait in stopParticles.
            isExploded = true;
            StartCoroutine(stopParticles());
        }
        else if (distFromStart.sqrMagnitude > (5 * 5) && tracerObject != null && !tracerObject.activeSelf && !isExploded)
            tracerObject.SetActive(true);

        // Lifetime expiry stops the grenade with no splash or explosion.
        if (startTime + lifetime < Time.time)
        {
            isExploded = true;
            StartCoroutine(stopParticles());
        }
    }

    /// <summary>
    /// With isVisible false the object is deactivated at once; otherwise Update is disabled and the
    /// object waits 5 seconds so emitted smoke can fade.
    /// </summary>
    public override IEnumerator stopParticles()
    {
        try
        {
            if (CameraControllerScript.rocketCamTarget == transform)
                CameraControllerScript.clearRocketCam();
        }
        catch (Exception e)
        {
            CameraControllerScript.clearRocketCam();
        }

        if (grenade)
            grenade.SetActive(false);
        if (tracerObject)
            tracerObject.SetActive(false);
        if (smoke)
            smoke.EnableEmission(false);
        if (tracer)
            tracer.EnableEmission(false);

        if (!isVisible)
        {
            gameObject.SetActive(false);
            yield break;
        }

        enabled = false;

        yield return new WaitForSeconds(5f);

        if (isExploded)
            gameObject.SetActive(false);
    }

    public override void handleRayCastCollision(float damage)
    {
        if (isExploded)
            return;
        isExploded = true;

        // Rotation turning up onto the surface normal, used to orient pooled explosion particles.
        Quaternion flatspot = Quaternion.FromToRotation(Vector3.up, hit.normal);

        Transform ot = hit.transform.root;

        if (playerID == ClientScript.playerID)
        {//all actions attributable to local player, other players will receive the results through RPC

            String id = hit.collider.name;
            // Keeps the last 11 characters of the collider name, e.g. a 15-character name loses
            // its first 4.
            if (id.Length > 11)
            {
                id = id.Substring(id.Length - 11);
            }

            OperableController ocScript = null;

            PlayerController pScript = RCUtils.findPlayerControllerParent(hit.transform);

            if (pScript)
            {
                ot = pScript.transform;
                pScript.applyPlayerDamage((int)damage, id, playerID, 0);
            }
            else if (playerID == ClientScript.playerID)
            {//not a player... make sure its object's killer is our local player.
                SpawnableObject hitSpawnableObject = (SpawnableObject)ot.GetComponent(typeof(SpawnableObject));
                ocScript = (OperableController)ot.GetComponent(typeof(OperableController));

                if (ocScript)
                {
                    ocScript.applyDamage((int)damage, id, ClientScript.serverID, 0, hit.point);
                }
                else if (hitSpawnableObject)
                {
                    hitSpawnableObject.applyDamage((int)damage, 0);
                }
            }

            // Before armDelay has passed, the direct hit still damages but no splash is applied.
            if (startTime + armDelay < Time.time && splashDamage)
                splashDamage.splash(playerID, ot, hit, 0);
        }
        else
        {
            // On other clients a hit on the shooter's own operable does not count: isExploded is
            // reset and the grenade keeps flying.
            OperableController ocTScript = (OperableController)ot.GetComponent(typeof(OperableController));
            if (ocTScript && playerControllerScript && ocTScript == playerControllerScript.operable)
            {
                isExploded = false;
                return;
            }
        }

        if (startTime + armDelay < Time.time)
        {

            if (QualitySettings.GetQualityLevel() != 0 && (hit.point - CameraControllerScript.theInstance.transform.position).sqrMagnitude < 80 * 80)
            {

                // Custom prefabs spawn at the grenade's position and rotation, while pooled types
                // use hit.point and flatspot.
                if (impactType == ExplosiveParticleType.None || overrideParticles)
                    ImpactParticlePooler.CreateCustomParticle(explosionPrefabHigh, theTransform.position, theTransform.rotation);
                else
                    ImpactParticlePooler.CreateExplosionParticle(impactType, true, hit.point, flatspot);
            }

            else if ((hit.point - CameraControllerScript.theInstance.transform.position).sqrMagnitude < 300 * 300)
            {
                if (impactType == ExplosiveParticleType.None || overrideParticles)
                    ImpactParticlePooler.CreateCustomParticle(explosionPrefab, theTransform.position, theTransform.rotation);
                else
                    ImpactParticlePooler.CreateExplosionParticle(impactType, false, hit.point, flatspot);
            }
        }

        StartCoroutine(stopParticles());
    }

    /// <summary>
    /// Called after the grenade is taken from the pool. maxRange and effectiveRange are assigned
    /// after doStart, which is safe because only Update reads them.
    /// </summary>
    public override void setPlayerControllerScript(PlayerController aScript, int thePlayerID, bool emitParticle, int maxRange, int effectiveRange)
    {
        playerControllerScript = aScript;
        playerID = thePlayerID;

        if (playerControllerScript == GameControllerScript.thePlayerController)
        {
            isLocalPlayer = GameControllerScript.thePlayerController.networkPlayerScript.isMine();
            if (GameControllerScript.thePlayerController.networkPlayerScript.rocketCamera)
                CameraControllerScript.setRocketCam(transform);
        }

        doStart(emitParticle);

        isVisible = emitParticle;

        this.maxRange = maxRange;
        this.effectiveRange = effectiveRange;
    }
}
