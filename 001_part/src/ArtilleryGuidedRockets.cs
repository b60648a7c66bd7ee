/*
 * Flies a pooled rocket that re-aims each frame at its owner's current endPoint, moving at the
 * configurable speed and detonating on a ray hit or on entering an operable's trigger.
 * setPlayerControllerScript records the owner and calls doStart, which resets state and starts
 * doEffects to light the rocket and start its smoke. Update steers, moves and ray-tests the path,
 * then calls handleRayCastCollision. OnTriggerEnter can also call it, after filling in a synthetic
 * hit. Splash damage and explosion effects are held back until armDelay has passed, and
 * stopParticles later deactivates the object so it can be reused.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]

public class ArtilleryGuidedRockets : ProjectileBehavior {
 
    public GameObject explosionPrefabHigh;
    public GameObject explosionPrefab;
    public SplashDamageScript splashDamage;

    public ParticleSystem smoke;
    public Light mylight;
    public GameObject mesh;
	/// <summary>
	/// Seconds after launch before a hit produces splash damage and an explosion effect. Direct
	/// damage to the struck target is applied before that regardless.
	/// </summary>
	public float armDelay;
	public int speed;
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
    /// <summary>
    /// Set only by OnTriggerEnter. When present, it overrides hit.transform as the struck object,
    /// and it is cleared in doStart for each new flight.
    /// </summary>
    private Transform hitTransform;

    private float smokeEmissionRate;
    private bool isVisible = true;
    private bool isLocalPlayer;

    public bool isExploded = false;

    //Initialize values
    public override void Awake()
    {
        theTransform = transform;
        minimumExtent = 1.0f;
        partialExtent = minimumExtent * (1.0f - skinWidth);
        sqrMinimumExtent = minimumExtent * minimumExtent;
        // The base smoke rate is cached so each launch scales from it by the settings multiplier
        // without compounding.
        smokeEmissionRate = smoke.GetEmissionRate();

        if(splashDamage) splashDamage.dontDestroySelf = true;
    }

    public override void doStart(bool emitParticle) 
    {
        startTime = Time.time;
        previousPosition = theTransform.position;
        isExploded = false;
        hitTransform = null;

        smoke.SetEmissionRate(smokeEmissionRate * GameSettingsController.emissionRate);

        if (mesh) mesh.SetActive(true);
        gameObject.SetActive(true);

        if(splashDamage) splashDamage.init();
        enabled = true;
        // The light and smoke are started from a coroutine so the 0.1-second wait in doEffects
        // does not hold up the launch.
        StartCoroutine(doEffects(emitParticle));
    }

    public override IEnumerator doEffects(bool emitParticle) 
    {
        if(mylight) mylight.enabled = true;
        if(emitParticle) 
        {
            smoke.EnableEmission(true);
            // Emission is enabled 0.1 s before Play is called.
            yield return new WaitForSeconds(0.1f);
            smoke.Play();
        }
    }
 
    public override void Update() 
	{
        if(playerControllerScript != null)
            theTransform.LookAt(playerControllerScript.endPoint);
        theTransform.Translate(0, 0, speed * Time.deltaTime);

        // As with the other projectiles, a ray test runs once more than 1 unit has been covered
        // and spans the full segment.
        if ((previousPosition - theTransform.position).sqrMagnitude > sqrMinimumExtent) 
        {
            Vector3 movementVector = theTransform.position - previousPosition;
            float movementMagnitude = movementVector.magnitude;
            int layerMask = 0;
            if(playerID == ClientScript.playerID)
                layerMask = GameControllerScript.theInstance.projectileIgnoreMask.value;
            else
                layerMask = GameControllerScript.theInstance.projectileIgnoreMaskIncludeSelf.value;
            if (Physics.Raycast(previousPosition, movementVector, out hit, movementMagnitude, layerMask))
            {
                theTransform.position = hit.point - (movementVector / movementMagnitude) * partialExtent;
                // Damage falloff estimates distance as 60 units per second of flight, independent
                // of speed. For example, with effectiveRange 120, hits within 2 s deal full
                // damagePoints.
                handleRayCastCollision(60 * (Time.time - startTime) <= effectiveRange ? damagePoints : minDamagePoints);
            }
            else if (isLocalPlayer && Physics.Raycast(previousPosition + movementVector, -movementVector, out hit, movementMagnitude, layerMask))
			{
				
				if(!hit.transform.CompareTag ("Ignore Rat Trap"))
				{
					theTransform.position = hit.point - (movementVector / movementMagnitude) * partialExtent;
					handleRayCastCollision(60 * (Time.time - startTime) <= effectiveRange ? damagePoints : minDamagePoints);
				}
            }
            previousPosition = theTransform.position;
        }

        // Range expiry uses the same 60-units-per-second estimate. For example, maxRange 600 ends
        // the flight after 10 s, though the 8-second limit below comes first.
        if (60 * (Time.time - startTime) > maxRange)
        {
            isExploded = true;
            enabled = false;
            StartCoroutine("stopParticles");
        }

        if(startTime + 8.0f < Time.time)
        {
            StartCoroutine("stopParticles");
            gameObject.SetActive(false);
        }
    }

	public override void handleRayCastCollision(float damage)
	{
		if(isExploded) return;
		isExploded = true;
		Quaternion rotation = Quaternion.FromToRotation(Vector3.up, hit.normal);

        Transform hitTarget = null;
        // For trigger hits, the trigger's transform stands in for the ray hit when resolving the
        // target root and player.
        if(hitTransform)
            hitTarget = hitTransform.root;
        else
            hitTarget = hit.transform.root;

        if(playerID == ClientScript.playerID)
        {
            string col = null;
            // Trigger hits carry no collider name, so the part name stays null.
            if(!hitTransform)
            {
                col = hit.collider.name;
                if (col.Length > 11) col = col.Substring (col.Length - 11);
            }

            PlayerController pc = null;
            if(hitTransform)
                pc = RCUtils.findPlayerControllerParent(hitTransform);
            else
                pc = RCUtils.findPlayerControllerParent(hit.transform);
            if(pc)
            {
                hitTarget = pc.transform;
                pc.applyPlayerDamage((int)damage, col, playerID, 0);
            }
            else if(playerID == ClientScript.playerID) 
            {
                SpawnableObject spawnableObject = (SpawnableObject)hitTarget.GetComponent(typeof(SpawnableObject));
                OperableController operable = (OperableController)hitTarget.GetComponent(typeof(OperableController));
                if(operable)
                    operable.applyDamage((int)damage, col, ClientScript.serverID, 0, hit.point);
                else if(spawnableObject)
                    spawnableObject.applyDamage((int)damage, 0);

                TargetScript targetScript = (TargetScript)(hitTransform ? hitTransform : hit.transform).GetComponent(typeof(TargetScript));
                if(targetScript) { targetScript.ApplyDamage((int)damage, 1); targetScript.ApplyScore(); }
            }
            // Splash requires both a splashDamage reference and armDelay to have elapsed.
            if(startTime + armDelay < Time.time && splashDamage)
                splashDamage.splash(playerID, hitTarget, hit, 0);
        }
        else
        {
            OperableController operable = (OperableController)hitTarget.GetComponent(typeof(OperableController));
            if(operable && playerControllerScript && operable == playerControllerScript.operable)
            {
                isExploded = false;
                return;
            }
        }

		// Effects obey the same arming rule, with the same distance tiers as the auto rocket: 120
		// units (14400) for high detail and 450 units (202500) for normal.
		if(startTime + armDelay < Time.time)
		{
	        if(QualitySettings.GetQualityLevel() != 0)
	        {
	            if((hit.point - CameraControllerScript.theInstance.transform.position).sqrMagnitude < 14400)
				{
					if(impactType == ExplosiveParticleType.None || overrideParticles)
						ImpactParticlePooler.CreateCustomParticle (explosionPrefabHigh, hit.point, rotation);
					else
						ImpactParticlePooler.CreateExplosionParticle(impactType, true, hit.point, rotation);
				}
	            else if ((hit.point - CameraControllerScript.theInstance.transform.position).sqrMagnitude < 202500)
				{
					if(impactType == ExplosiveParticleType.None || overrideParticles)
			           ImpactParticlePooler.CreateCustomParticle (explosionPrefab, hit.point, rotation);
					else
						ImpactParticlePooler.CreateExplosionParticle(impactType, false, hit.point, rotation);
				}
	        }
		}
        if (mesh) mesh.SetActive(false);
        StartCoroutine("stopParticles");
    }

    public override void OnTriggerEnter(Collider other)
    {
        Transform root = other.transform.root;
        // Only objects with an OperableController, on the collider's root or on its own transform,
        // trigger a detonation. All other triggers are ignored.
        if((!root || !root.GetComponent<OperableController>()) && !other.transform.GetComponent<OperableController>()) return;
        // The owner's own vehicle is skipped by comparing roots, so setPlayerControllerScript must
        // have assigned the owner first.
        if(root && root == playerControllerScript.transform.root) return;
        // A trigger provides no ray hit, so the rocket's own position becomes the hit point and an
        // upward normal orients the effect.
        hit.point = theTransform.position;
        hit.normal = new Vector3(0, 1, 0);
        hitTransform = other.transform;
        handleRayCastCollision(60 * (Time.time - startTime) <= effectiveRange ? damagePoints : minDamagePoints);
    }
 
    public override IEnumerator stopParticles()
    {
        try
        {
            if(CameraControllerScript.rocketCamTarget == transform) CameraControllerScript.clearRocketCam();
        }
        catch(System.Exception ex)
        {
            CameraControllerScript.clearRocketCam();
        }
        enabled = false;
        if(mylight) mylight.enabled = false;
        smoke.EnableEmission(false);

        if(!isVisible)
        {
            gameObject.SetActive(false);
            yield break;
        }
        else
        {
            yield return new WaitForSeconds(5.0f); //wait for particles to stop
            // Deactivation after the 5-second fade happens only if the rocket was not relaunched
            // meanwhile, since doStart clears isExploded.
            if (isExploded) gameObject.SetActive(false);
        }
    }

    public override void setPlayerControllerScript(PlayerController aScript, int thePlayerID, bool emitParticle, int maxRange, int effectiveRange)
    {
        playerControllerScript = aScript; 
        playerID = thePlayerID;
        if(playerControllerScript == GameControllerScript.thePlayerController)
        {
            isLocalPlayer = GameControllerScript.thePlayerController.networkPlayerScript.isMine();
            if(GameControllerScript.thePlayerController.networkPlayerScript.rocketCamera) CameraControllerScript.setRocketCam(transform);
        }
        doStart(emitParticle);
        // isVisible and the ranges are set after doStart, which does not read them; Update first
        // uses them on the next frame.
        isVisible = emitParticle;
        this.maxRange = maxRange;
        this.effectiveRange = effectiveRange;
    }
}
