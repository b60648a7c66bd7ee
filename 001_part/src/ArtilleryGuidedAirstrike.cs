/*
 * Drops either a falling bomb or a descending missile from its spawn point onto a target set
 * through setTarget, and detonates on the first ray hit. The bomb slides horizontally from its
 * start position to the target over 1.7 s while gravity builds its fall speed. The missile keeps
 * flying forward at 100 units per second and sinks at a constant rate. Each Update ray-tests the
 * distance moved, and a hit goes to handleRayCastCollision. That method damages the target, spawns
 * effects, detaches the smoke and destroys the object; an 8-second timeout also destroys it.
 */
using UnityEngine;

[System.Serializable]

public class ArtilleryGuidedAirstrike : ProjectileBehavior {

    public GameObject explosionPrefabHigh;
    public GameObject explosionPrefab;
    public SplashDamageScript splashDamage;

    public ParticleSystem smoke;

    public Transform bomb;
    public ExplosiveParticleType impactType;
	public bool overrideParticles;

    private Vector3 targetPoint;
    private int playerID;
    private float startTime;
	private Vector3 startPosition;
	private float gravity;
    private RaycastHit hit;
    private float skinWidth = .5f;
    private float minimumExtent;
    private float partialExtent;
    private float sqrMinimumExtent;
    private Vector3 previousPosition;
    private Rigidbody myRigidbody;
    private Transform theTransform;

	private float smokeEmissionRate;

    public bool isExploded = false;


    public override void Awake()
    {
        theTransform = transform;
        minimumExtent = 1.0f;
        // partialExtent works out to 0.5, how far the projectile is pulled back from a hit point;
        // sqrMinimumExtent is 1.
        partialExtent = minimumExtent * (1.0f - skinWidth);
        sqrMinimumExtent = minimumExtent * minimumExtent;
    }

    //Initialize values
    public override void Start () 
    {
        // startTime drives the bomb's 1.7-second horizontal interpolation and the 8-second
        // lifetime.
        startTime = Time.time;
        previousPosition = transform.position;
    }
 
    public override void Update () 
    {

        if(bomb)
        {
			// The interpolation fraction is seconds elapsed ÷ 1.7. Vector3.Lerp clamps it at 1, so
			// after 1.7 s the bomb stays above the target horizontally while still falling.
			// startPosition comes from setTarget, which must run before the first Update.
			transform.position = Vector3.Lerp(new Vector3(startPosition.x, transform.position.y, startPosition.z), new Vector3(targetPoint.x, transform.position.y, targetPoint.z), (Time.time - startTime) / 1.7f);
            // gravity holds the vertical move per frame, so gravity ÷ deltaTime approximates fall
            // speed. It keeps growing by Physics.gravity.y × deltaTime until that speed reaches
            // about −50 units per second.
            if(gravity/Time.deltaTime > -50) gravity += Physics.gravity.y * Time.deltaTime;
            transform.position = new Vector3(transform.position.x, transform.position.y + gravity, transform.position.z);
        }
        else
        {
            Vector3 dir = (targetPoint - transform.position);
            Quaternion rot = Quaternion.LookRotation(dir);
            // The missile snaps to face the target only while it is within 30 degrees of that
            // direction. Beyond that it keeps its current heading.
            if(Quaternion.Angle(rot, transform.rotation) < 30) transform.rotation = rot;
            transform.Translate(0, 0, 100 * Time.deltaTime);
            // The missile sinks by Physics.gravity.y × deltaTime each frame, a constant downward
            // speed equal to gravity's magnitude rather than an accelerating fall.
            transform.position = new Vector3(transform.position.x, transform.position.y + (Physics.gravity.y * Time.deltaTime), transform.position.z);
        }

        // Ray testing waits for more than 1 unit of movement, then covers the whole segment since
        // the last test.
        if((previousPosition - transform.position).sqrMagnitude > sqrMinimumExtent)
        {
            Vector3 movementVector = transform.position - previousPosition;
            float movementMagnitude = movementVector.magnitude;
            if (Physics.Raycast(previousPosition, movementVector, out hit, movementMagnitude, GameControllerScript.theInstance.projectileIgnoreMask.value))
            {
                transform.position = hit.point - (movementVector / movementMagnitude) * partialExtent;
                handleRayCastCollision();
            }
            previousPosition = transform.position;
        }

		if(startTime + 8.0f < Time.time)
		{
            // On timeout the smoke is unparented and left emitting, then destroyed 5 s later, so
            // its trail outlives the projectile.
            if (smoke) { smoke.transform.parent = null; smoke.EnableEmission(true); Destroy(smoke.gameObject, 5f); }
            Destroy(gameObject);
		}
    }

    public override void handleRayCastCollision()
    {
		if(isExploded) return;
		isExploded = true;
		OperableController operable = null;
        Quaternion rotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
        Transform hitTarget = hit.transform.root;

        if(playerID == ClientScript.playerID)
        {
            string col = hit.collider.name;
            // The hit part name is cut to its last 11 characters.
            if (col.Length > 11) col = col.Substring (col.Length - 11);
			// The damage type passed to player damage and splash is 2 for the bomb and 3 for the
			// missile. Operable and spawnable damage always use 0.
			int type = 0;
            if (bomb) type = 2;
            else type = 3;

            PlayerController pc = RCUtils.findPlayerControllerParent(hit.transform);
            if(pc)
            {
                hitTarget = pc.transform;
                pc.applyPlayerDamage((int)damagePoints, col, playerID, type);
            }
            else if(playerID == ClientScript.playerID)
            {
                SpawnableObject spawnableObject = (SpawnableObject)hitTarget.GetComponent(typeof(SpawnableObject));
                operable = (OperableController)hitTarget.GetComponent(typeof(OperableController));
                if(operable)
                    operable.applyDamage((int)damagePoints, col, ClientScript.serverID, 0, hit.point);
                else if(spawnableObject)
                    spawnableObject.applyDamage((int)damagePoints, 0);
            }
            splashDamage.splash(playerID, hitTarget, hit, type);
        }
        else
        {
            // On non-owning clients, a hit on the owner's own operable is ignored and the flag
            // cleared, so the projectile keeps flying.
            operable = (OperableController)hitTarget.GetComponent(typeof(OperableController));
            if(operable && ClientScript.players[playerID].networkPlayerController && operable == ClientScript.players[playerID].networkPlayerController.thePlayerController.operable)
            {
                isExploded = false;
                return;
            }
        }

        if(QualitySettings.GetQualityLevel() != 0)
        {
            // This weapon uses larger effect distances: within 300 units of the camera (90000
            // squared) the high-detail effect, up to 1000 units (1000000) the normal one, and
            // beyond that nothing. No effect is spawned at quality level 0.
            if((hit.point - CameraControllerScript.theInstance.transform.position).sqrMagnitude < 90000)
			{
                if (impactType == ExplosiveParticleType.None || overrideParticles)
                    ImpactParticlePooler.CreateCustomParticle(explosionPrefabHigh, hit.point, rotation);
                else
					ImpactParticlePooler.CreateExplosionParticle(impactType, true, hit.point, rotation);
			}
            else if((hit.point - CameraControllerScript.theInstance.transform.position).sqrMagnitude < 1000000)
			{
				if(impactType == ExplosiveParticleType.None || overrideParticles)
			        ImpactParticlePooler.CreateCustomParticle(explosionPrefab, hit.point, rotation);
				else
					ImpactParticlePooler.CreateExplosionParticle(impactType, false, hit.point, rotation);
			}
        }
        // The smoke is detached with emission stopped, so its existing particles can finish for 5
        // s after the projectile is destroyed.
        if (smoke) { smoke.transform.parent = null; smoke.EnableEmission(false); Destroy(smoke.gameObject, 5f); }

        enabled = false;
        Destroy(gameObject);
    }

    public override void setTarget(Vector3 theTarget, int ownerPlayerID)
    {
        targetPoint = theTarget;
        playerID = ownerPlayerID;
        startPosition = transform.position;
        // Only the missile is turned toward the target; the bomb keeps its spawn rotation.
        if(!bomb) transform.LookAt(targetPoint);
    }
}
