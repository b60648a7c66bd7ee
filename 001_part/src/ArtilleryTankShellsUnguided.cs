/*
 * Moves an unguided shell straight ahead at 250 units per second, raycasting over each step of
 * more than one unit to find hits. Damage and splash are applied only by the client whose player
 * fired the shell; other clients only show the impact effect. After a hit, past maxRange, or 3 s
 * after launch, the shell stops its tracer and deactivates. setPlayerControllerScript restarts it
 * through doStart.
 */
using UnityEngine;

#pragma warning disable 0108
#pragma warning disable 0219
#pragma warning disable 0618

[System.Serializable]

public class ArtilleryTankShellsUnguided : ProjectileBehavior
{
  public GameObject explosionPrefabHigh;
  public GameObject explosionPrefab;
  public SplashDamageScript splashDamage;
  public ParticleSystem tracer;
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
  private bool isVisible;
  public bool isExploded;

  public ArtilleryTankShellsUnguided()
  {
    isVisible = true;
  }
  
  public override void Awake()
  {
    theTransform = transform;
    // With minimumExtent 1 and skinWidth 0.5, partialExtent is 0.5 and sqrMinimumExtent is 1, so
    // collision checks run once the shell has moved more than one unit since the last check.
    minimumExtent = 1f;
    partialExtent = minimumExtent * (1f - skinWidth);
    sqrMinimumExtent = minimumExtent * minimumExtent;
    if (splashDamage)
    {
      splashDamage.dontDestroySelf = true;
    }
  }
  
  /// <summary>
  /// Resets the timer, start position and exploded flag so that a reused shell measures range and
  /// hits from its new launch point.
  /// </summary>
  public override void doStart( bool emitParticle  )
  {
    startTime = Time.time;
    previousPosition = theTransform.position;
    isExploded = false;
    gameObject.SetActive(true);
    if (splashDamage)
    {
      splashDamage.init();
    }
    enabled = true;
    if ((emitParticle && tracer))
    {
      tracer.enableEmission = true;
      tracer.Simulate(0.1f);
      tracer.Play();
    }
    return;
  }
  
  public override void Update()
  {
    //handle movement
    theTransform.Translate(0, 0, 250 * Time.deltaTime);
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
        // The shell is set back partialExtent (0.5 units) from the hit point along its direction
        // of travel.
        theTransform.position = (hit.point - ((movement / distance) * partialExtent));
        // Damage drops from damagePoints to minDamagePoints past effectiveRange; for example, 1.2
        // s after launch the shell has travelled 300 units, so an effectiveRange of 400 still
        // gives damagePoints.
        handleRayCastCollision(((250 * (Time.time - startTime)) <= effectiveRange) ? damagePoints : minDamagePoints);
      }
      previousPosition = theTransform.position;
    }
    if ((250 * (Time.time - startTime)) > maxRange)
    {
      isExploded = true;
      enabled = false;
      stopParticles();
    }
    // Three seconds after launch the shell is deactivated, even without a hit and before reaching
    // maxRange.
    if ((startTime + 3f) < Time.time)
    {
      stopParticles();
    }
    return;
  }
  
  /// <summary>
  /// Hides the shell instead of destroying it, so doStart can activate the same object again.
  /// </summary>
  public new void stopParticles()
  {
    enabled = false;
    if (tracer)
    {
      tracer.enableEmission = false;
      tracer.Clear();
    }
    gameObject.SetActive(false);
  }
  
  public override void handleRayCastCollision( float damage  )
  {
    // This flag means a shell applies damage at most once until doStart resets it.
    if (isExploded)
    {
      return;
    }
    isExploded = true;
    OperableController hitOperable = null;
    Quaternion rotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
    Transform hitRoot = hit.transform.root;
    if (playerID == ClientScript.playerID)
    {
      string hitName = (hit.collider).name;
      // Hit names longer than 11 characters are cut to their last 11 characters before being sent
      // with the damage.
      if (hitName.Length > 11)
      {
        hitName = hitName.Substring(hitName.Length - 11);
      }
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
      // Splash is applied by the shooter's client whether or not a player was hit directly.
      if (splashDamage)
      {
        splashDamage.splash(playerID, hitRoot, hit, 0);
      }
    }
    else
    {
      hitOperable = ((OperableController)(hitRoot).GetComponent(typeof(OperableController)));
      // On remote clients, a hit on the shooter's own vehicle is ignored with no effect and
      // the shell flies on.
      if ((hitOperable && playerControllerScript) && hitOperable == playerControllerScript.operable)
      {
        isExploded = false;
        return;
      }
    }
    // Above the lowest quality level, impacts within 120 units of the camera (14400 is 120
    // squared) use the high explosion. Otherwise, impacts within 450 units (202500) use the normal
    // one, and farther impacts show nothing.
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
    stopParticles();
  }
  
  /// <summary>
  /// The ranges are in world units and are compared in Update with 250 times the seconds since
  /// launch.
  /// </summary>
  public override void setPlayerControllerScript( PlayerController aScript, int thePlayerID, bool emitParticle, int maxRange, int effectiveRange  )
  {
    playerControllerScript = aScript;
    playerID = thePlayerID;
    doStart(emitParticle);
    isVisible = emitParticle;
    this.maxRange = maxRange;
    this.effectiveRange = effectiveRange;
    return;
  }
}
