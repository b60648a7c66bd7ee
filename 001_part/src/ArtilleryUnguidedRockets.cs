/*
 * Moves an unguided rocket straight ahead at 200 units per second, using stepwise raycasts, with
 * an extra backward raycast for the local player's rockets. The firing client applies direct
 * damage, and applies splash only once the rocket is armed; the explosion effect is also shown
 * only once armed. The stopParticles coroutine turns off the light and trails, releases the rocket
 * camera if it follows this rocket, and hides the object either at once or after 5 s.
 * setPlayerControllerScript attaches the rocket camera for the local player and starts the rocket
 * through doStart.
 */
using UnityEngine;
using System.Collections;

#pragma warning disable 0108
#pragma warning disable 0219
#pragma warning disable 0618

[System.Serializable]

public class ArtilleryUnguidedRockets : ProjectileBehavior
{
  public GameObject explosionPrefabHigh;
  public GameObject explosionPrefab;
  public SplashDamageScript splashDamage;
  public ParticleSystem smoke;
  public ParticleSystem flame;
  public GameObject mesh;
  public Light mylight;
  public float armDelay;
  public ExplosiveParticleType impactType;
  public bool overrideParticles;
  private int playerID;
  private PlayerController playerControllerScript;
  private float startTime;
  private RaycastHit hit;
  private float skinWidth = 0.5f;
  private float minimumExtent;
  private float partialExtent;
  private float sqrMinimumExtent;
  private Vector3 previousPosition;
  private Rigidbody myRigidbody;
  private Transform theTransform;
  private float fireEmissionRate;
  private float smokeEmissionRate;
  private bool isVisible;
  private bool isLocalPlayer;
  public bool isExploded;

  public ArtilleryUnguidedRockets()
  {
    isVisible = true;
  }
  
  public override void Awake()
  {
    theTransform = transform;
    minimumExtent = 1f;
    partialExtent = minimumExtent * (1f - skinWidth);
    sqrMinimumExtent = minimumExtent * minimumExtent;
    if (flame)
    {
      // The prefab's emission rates are captured once so that doStart can rescale them by
      // GameSettingsController.emissionRate on every launch without compounding; a base rate of 20
      // with a setting of 0.5 gives 10.
      fireEmissionRate = flame.emissionRate;
    }
    if (smoke)
    {
      smokeEmissionRate = smoke.emissionRate;
    }
    if (splashDamage)
    {
      splashDamage.dontDestroySelf = true;
    }
  }
  
  public override void doStart( bool emitParticle  )
  {
    startTime = Time.time;
    previousPosition = theTransform.position;
    isExploded = false;
    if (flame)
    {
      flame.emissionRate = (fireEmissionRate * GameSettingsController.emissionRate);
    }
    if (smoke)
    {
      smoke.emissionRate = (smokeEmissionRate * GameSettingsController.emissionRate);
    }
    if (mesh)
    {
      mesh.SetActive(true);
    }
    gameObject.SetActive(true);
    if (splashDamage)
    {
      splashDamage.init();
    }
    enabled = true;
    (mylight).enabled = true;
    if (emitParticle)
    {
      if (flame)
      {
        flame.enableEmission = true;
        flame.Play();
      }
      if (smoke)
      {
        smoke.enableEmission = true;
        smoke.Play();
      }
    }
    return;
  }
  
  public override void Update()
  {
    //handle movement
    theTransform.Translate(0, 0, 200 * Time.deltaTime);
    //Do checks AFTER projectile has moved
    if (((previousPosition - theTransform.position).sqrMagnitude > sqrMinimumExtent))
    {
      Vector3 movement = theTransform.position - previousPosition;
      float distance = movement.magnitude;
      int cullingMask;
      if (playerID == ClientScript.playerID)
      {
        cullingMask = GameControllerScript.theInstance.projectileIgnoreMask.value;
      }
      else
      {
        cullingMask = GameControllerScript.theInstance.projectileIgnoreMaskIncludeSelf.value;
      }
      //Using skinwidth offset for collision check
      if (Physics.Raycast(previousPosition, movement, out hit, distance, cullingMask))
      {
        theTransform.position = (hit.point - ((movement / distance) * partialExtent));
        // At 200 units per second, 2 s of flight is 400 units; that distance is compared with
        // effectiveRange to choose damagePoints or minDamagePoints.
        handleRayCastCollision(((200 * (Time.time - startTime)) <= effectiveRange) ? damagePoints : minDamagePoints);
      }
      else
      {
        // When the forward ray finds nothing, the local player's rockets also cast back from the
        // new position over the same segment; this catches a collider the forward ray started
        // inside, which a Unity raycast does not report.
        if (isLocalPlayer)
        {
          if (Physics.Raycast(previousPosition + movement, -movement, out hit, distance, cullingMask))
          {
            if (!(hit.transform).CompareTag("Ignore Rat Trap"))
            {
              theTransform.position = (hit.point - ((movement / distance) * partialExtent));
              handleRayCastCollision(((200 * (Time.time - startTime)) <= effectiveRange) ? damagePoints : minDamagePoints);
            }
          }
        }
      }
      previousPosition = theTransform.position;
    }
    // Past maxRange the rocket stops moving and is marked exploded, so it is hidden after the wait
    // in stopParticles.
    if ((200 * (Time.time - startTime)) > maxRange)
    {
      isExploded = true;
      enabled = false;
      StartCoroutine(stopParticles());
    }
    // After 8 s the rocket is marked exploded too, so it is hidden after the wait.
    if ((startTime + 8f) < Time.time)
    {
      isExploded = true;
      StartCoroutine(stopParticles());
    }
    return;
  }
  
  public override void handleRayCastCollision( float damage  )
  {
    if (isExploded)
    {
      return;
    }
    // This flag means a rocket hits at most once until doStart clears it; the owner's-vehicle case
    // below clears it again so the rocket can still hit something else.
    isExploded = true;
    Quaternion rotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
    Transform hitRoot = hit.transform.root;
    if (playerID == ClientScript.playerID)
    {
      string hitName = (hit.collider).name;
      if (hitName.Length > 11)
      {
        hitName = hitName.Substring(hitName.Length - 11);
      }
      OperableController hitOperable = null;
      PlayerController pc = RCUtils.findPlayerControllerParent(hit.transform);
      if (pc)
      {
        hitRoot = pc.transform;
        pc.applyPlayerDamage(((int)(damage)), hitName, playerID, 0);
      }
      else
      {
        if (playerID == ClientScript.playerID)
        {
          SpawnableObject spawnObjectScript = ((SpawnableObject)(hitRoot).GetComponent(typeof(SpawnableObject)));
          hitOperable = ((OperableController)(hitRoot).GetComponent(typeof(OperableController)));
          if (hitOperable)
          {
            hitOperable.applyDamage(((int)(damage)), hitName, ClientScript.serverID, 0, hit.point);
          }
          else
          {
            if (spawnObjectScript)
            {
              spawnObjectScript.applyDamage(((int)(damage)), 0);
            }
          }
          //check if is target
          TargetScript ts = ((TargetScript)(hit.transform).GetComponent(typeof(TargetScript)));
          if (ts)
          {
            ts.ApplyDamage(((int)(damage)), 1);
            ts.ApplyScore();
          }
        }
      }
      // Splash waits for the rocket to arm and applies only when more than armDelay seconds have
      // passed since launch; with armDelay 0.2, a hit at 0.1 s deals direct damage only.
      if (!(((startTime + armDelay) >= Time.time)))
      {
        if (splashDamage)
        {
          splashDamage.splash(playerID, hitRoot, hit, 0);
        }
      }
    }
    else
    {
      OperableController hitOperable = ((OperableController)(hitRoot).GetComponent(typeof(OperableController)));
      if ((hitOperable && playerControllerScript) && hitOperable == playerControllerScript.operable)
      {
        isExploded = false;
        return;
      }
    }
    // The same arming rule decides whether any explosion effect is shown; the distance tiers from
    // the camera are 120 units (14400) and 450 units (202500).
    if (!(((startTime + armDelay) >= Time.time)))
    {
      if ((QualitySettings.GetQualityLevel() != 0) && ((hit.point - (CameraControllerScript.theInstance).transform.position).sqrMagnitude < 14400))
      {
        if (overrideParticles)
        {
          ImpactParticlePooler.CreateCustomParticle(explosionPrefabHigh, hit.point, rotation);
        }
        else
        {
          ImpactParticlePooler.CreateExplosionParticle(impactType, true, hit.point, rotation);
        }
      }
      else
      {
        if ((hit.point - (CameraControllerScript.theInstance).transform.position).sqrMagnitude < 202500)
        {
          if (overrideParticles)
          {
            ImpactParticlePooler.CreateCustomParticle(explosionPrefab, hit.point, rotation);
          }
          else
          {
            ImpactParticlePooler.CreateExplosionParticle(impactType, false, hit.point, rotation);
          }
        }
      }
    }
    // The mesh is hidden at once, while the trails may stay visible during the 5 s wait in
    // stopParticles.
    if (mesh)
    {
      mesh.SetActive(false);
    }
    StartCoroutine(stopParticles());
  }
  
  public override System.Collections.IEnumerator stopParticles()
  {
    try
    {
      // If the comparison throws, the rocket camera is cleared anyway.
      if ((CameraControllerScript.rocketCamTarget == transform))
      {
        CameraControllerScript.clearRocketCam();
      }
    }
    catch (System.Exception)
    {
      CameraControllerScript.clearRocketCam();
    }
    enabled = false;
    (mylight).enabled = false;
    if (smoke)
    {
      smoke.enableEmission = false;
    }
    if (flame)
    {
      flame.enableEmission = false;
    }
    // Rockets started without particles are hidden immediately; visible ones keep their fading
    // trails for 5 s.
    if (!isVisible)
    {
      gameObject.SetActive(false);
      yield break;
    }
    yield return new WaitForSeconds(5f);
    // A rocket that doStart relaunched during the wait has isExploded set to false again, so it is
    // not hidden.
    if (isExploded)
    {
      gameObject.SetActive(false);
    }
  }
  
  public override void setPlayerControllerScript( PlayerController aScript, int thePlayerID, bool emitParticle, int maxRange, int effectiveRange  )
  {
    playerControllerScript = aScript;
    playerID = thePlayerID;
    // isLocalPlayer and the rocket camera are set only when the firing controller is the game's
    // player controller, and the camera follows the rocket only if that player's rocketCamera flag
    // is on.
    if ((playerControllerScript == (GameControllerScript.thePlayerController)))
    {
      isLocalPlayer = (GameControllerScript.thePlayerController.networkPlayerScript).isMine();
      if ((GameControllerScript.thePlayerController.networkPlayerScript).rocketCamera)
      {
        CameraControllerScript.setRocketCam(transform);
      }
    }
    doStart(emitParticle);
    // isVisible is set after doStart and decides, in stopParticles, whether hiding waits 5 s.
    isVisible = emitParticle;
    this.maxRange = maxRange;
    this.effectiveRange = effectiveRange;
    return;
  }
}
