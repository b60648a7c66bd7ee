/*
 * Flies a pooled artillery rocket at a fixed 100 units per second on a path pitching down 30
 * degrees per second, sweeping each step with raycasts. setPlayerControllerScript records the
 * shooter and calls doStart, Update moves the rocket and passes hits to handleRayCastCollision,
 * and stopParticles deactivates it for reuse. Only the client whose playerID matches the shooter
 * applies direct and splash damage. Passing maxRange horizontally or flying 8 seconds ends the
 * flight with no splash or explosion, and mylight is lit only while it flies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class ArtilleryRocketTrucks : ProjectileBehavior
{
    public GameObject explosionPrefab;
    public GameObject explosionPrefabHigh;
    public SplashDamageScript splashDamage;
    public ParticleSystem smoke;
    public ParticleSystem tracer;

    public bool isTracer;

    public Light mylight;

    public ExplosiveParticleType impactType;

    public bool overrideParticles = false;

    int playerID;

    PlayerController playerControllerScript;

    float startTime;

    RaycastHit hit = new RaycastHit();

    float skinWidth = 0.1f; //probably doesn't need to be changed 

    /// <summary>
    /// Awake sets this to 1 unit between raycast checks; a hit leaves the rocket partialExtent =
    /// 0.9 units short of the hit point.
    /// </summary>
    float minimumExtent;
    float partialExtent;
    float sqrMinimumExtent;
    Vector3 previousPosition;
    Transform theTransform;

    /// <summary>
    /// Base rates stored in Awake so each doStart rescales from the prefab values by
    /// GameSettingsController.emissionRate.
    /// </summary>
    float fireEmissionRate;
    float smokeEmissionRate;

    bool isVisible = true;

    bool isLocalPlayer;

    Vector3 startPosition;

    /// <summary>
    /// Blocks a second collision and decides whether stopParticles deactivates the object after its
    /// wait.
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
    /// Resets timing, start positions and isExploded for a reused rocket; the transform must
    /// already be at the launch point.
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

        splashDamage.init();

        enabled = true;

        mylight.enabled = true;

        if (emitParticle)
        {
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
        // At 60 frames per second each frame moves about 1.67 units, more than the 1-unit check
        // distance, so the sweep usually runs every frame.
        float theSpeed = 100;
        theTransform.Translate(Vector3.forward * theSpeed * Time.deltaTime);
        theTransform.rotation = Quaternion.Euler(theTransform.rotation.eulerAngles + new Vector3(30 * Time.deltaTime, 0, 0));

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

                theTransform.position = hit.point - (movementThisStep / movementMagnitude) * partialExtent;

                // Elapsed time × 100 estimates distance flown: at 0.4 s that is 40, so
                // effectiveRange 50 gives damagePoints, farther gives minDamagePoints.
                handleRayCastCollision((Time.time - startTime) * theSpeed <= effectiveRange ? damagePoints : minDamagePoints);

            }
            else if (isLocalPlayer && Physics.Raycast(previousPosition + movementThisStep, -movementThisStep,
                                                out hit, movementMagnitude,
                                                playerMask))
            {//missed on passthrough, backward raycast, looking for player hit
                // The backward cast, only for the local shooter, finds a collider the forward ray
                // began inside; targets tagged "Ignore Rat Trap" are skipped.
                if (!hit.transform.CompareTag("Ignore Rat Trap"))
                {
                    theTransform.position = hit.point - (movementThisStep / movementMagnitude) * partialExtent;

                    handleRayCastCollision((Time.time - startTime) * theSpeed <= effectiveRange ? damagePoints : minDamagePoints);
                }
            }

            previousPosition = theTransform.position;
        }

        // Range is measured on the horizontal plane only.
        Vector3 distFromStart = theTransform.position - startPosition;
        distFromStart.y = 0;


        // Disabling here stops Update at once; the rocket ends without splash or explosion
        // particles.
        if (distFromStart.sqrMagnitude > (maxRange * maxRange))
        {
            isExploded = true;
            enabled = false;
            StartCoroutine(stopParticles());
        }
        // Fixed 8 second lifetime.
        if (startTime + 8 < Time.time)
        {
            isExploded = true;
            StartCoroutine(stopParticles());
        }
    }

    /// <summary>
    /// Not visible means deactivation at once; otherwise it waits 5 seconds and deactivates only if
    /// isExploded is still true, so a rocket reused by doStart in the meantime keeps flying.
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

        mylight.enabled = false;
        enabled = false;
        if (smoke)
            smoke.EnableEmission(false);
        if (tracer)
            tracer.EnableEmission(false);
        if (!isVisible)
        {
            gameObject.SetActive(false);
            yield break;
        }

        yield return new WaitForSeconds(5f);
        if (isExploded)
            gameObject.SetActive(false);
    }

    /// <summary>
    /// Reads the RaycastHit from the raycast Update just made; the isExploded guard limits it to
    /// one hit per flight.
    /// </summary>
    public override void handleRayCastCollision(float damage)
    {
        if (isExploded)
            return;
        isExploded = true;
        Quaternion flatspot = Quaternion.FromToRotation(Vector3.up, hit.normal);

        Transform ot = hit.transform.root;

        if (playerID == ClientScript.playerID)
        {//all actions attributable to local player, other players will receive the results through RPC

            String id = hit.collider.name;
            // Keeps the last 11 characters of the collider name, e.g. a 15-character name drops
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

            // Unlike the grenade there is no arming delay; every local hit splashes.
            splashDamage.splash(playerID, ot, hit, 0);
        }
        else
        {
            // On other clients a hit on the shooter's own operable is ignored and the rocket keeps
            // flying.
            OperableController ocTScript = (OperableController)ot.GetComponent(typeof(OperableController));
            if (ocTScript && playerControllerScript && ocTScript == playerControllerScript.operable)
            {
                isExploded = false;
                return;
            }
        }


        // Uses Camera.main: under 120 units with quality level not 0 plays the high version, under
        // 450 the low one, farther none; all at hit.point with flatspot.
        if (QualitySettings.GetQualityLevel() != 0 && (hit.point - Camera.main.transform.position).sqrMagnitude < 120 * 120)
        {
            if (impactType == ExplosiveParticleType.None || overrideParticles)
                ImpactParticlePooler.CreateCustomParticle(explosionPrefabHigh, hit.point, flatspot);
            else
                ImpactParticlePooler.CreateExplosionParticle(impactType, true, hit.point, flatspot);
        }

        else if ((hit.point - Camera.main.transform.position).sqrMagnitude < 450 * 450)
        {
            if (impactType == ExplosiveParticleType.None || overrideParticles)
                ImpactParticlePooler.CreateCustomParticle(explosionPrefab, hit.point, flatspot);
            else
                ImpactParticlePooler.CreateExplosionParticle(impactType, false, hit.point, flatspot);
        }

        StartCoroutine(stopParticles());
    }

    /// <summary>
    /// Entry point after taking the rocket from the pool; maxRange and effectiveRange are assigned
    /// after doStart because only Update reads them.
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

        // Set after doStart so stopParticles sees this shot's value.
        isVisible = emitParticle;

        this.maxRange = maxRange;
        this.effectiveRange = effectiveRange;
    }
}
