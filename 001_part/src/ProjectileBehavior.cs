using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the projectiles a weapon fires (the Artillery* scripts). The weapon sets the damage,
/// calls setPlayerControllerScript with the shooter and the ranges (which restarts the reused
/// instance through doStart), then setHit with the ray it cast. Damage is applied on the
/// shooter's client only; other clients show the effects.
///
/// As written here the projectile is a plain hitscan round: the recorded hit is applied on the
/// next Update and the object is then put away. The subclasses fly their own way. Bullets stop
/// their particles at once (void stopParticles); rockets wait for their smoke (the coroutine form
/// declared here).
/// </summary>
[Serializable]
public class ProjectileBehavior : MonoBehaviour
{
	public float damagePoints;

	public float minDamagePoints;

	[NonSerialized]
	public int maxRange;

	[NonSerialized]
	public int effectiveRange;

	[NonSerialized]
	public PlayerController ownerController;

	[NonSerialized]
	public int ownerID = -1;

	[NonSerialized]
	public Vector3 targetPoint;

	protected Transform projectileTransform;

	protected RaycastHit projectileHit;

	protected bool hasHit;

	protected bool isApplied;

	protected bool emitsParticles;

	protected float launchTime;

	protected Vector3 launchPosition;

	public virtual void Awake()
	{
		projectileTransform = transform;
	}

	public virtual void Start()
	{
		if (launchTime == 0f)
		{
			launchTime = Time.time;
			launchPosition = transform.position;
		}
	}

	public virtual void Update()
	{
		if (hasHit && !isApplied)
		{
			float distance = (projectileHit.point - launchPosition).magnitude;
			handleRayCastCollision(distance <= effectiveRange ? damagePoints : minDamagePoints);
		}
		if (isApplied || !hasHit || Time.time - launchTime > 3f)
		{
			enabled = false;
			StartCoroutine(stopParticles());
		}
	}

	/// <summary>
	/// Resets the per-shot state of a reused instance and shows it.
	/// </summary>
	public virtual void doStart()
	{
		if (!projectileTransform)
		{
			projectileTransform = transform;
		}
		launchTime = Time.time;
		launchPosition = projectileTransform.position;
		isApplied = false;
		gameObject.SetActive(true);
		enabled = true;
	}

	public virtual void doStart(bool emitParticle)
	{
		doStart();
		emitsParticles = emitParticle;
		StartCoroutine(doEffects(emitParticle));
	}

	public virtual IEnumerator doEffects(bool emitParticle)
	{
		if (!emitParticle)
		{
			yield break;
		}
		// One frame later, so the systems start from the launch position.
		yield return null;
		foreach (ParticleSystem particles in GetComponentsInChildren<ParticleSystem>())
		{
			particles.Play(true);
		}
	}

	/// <summary>
	/// Stops the effects and puts the instance away; visible smoke is given time to fade.
	/// </summary>
	public virtual IEnumerator stopParticles()
	{
		foreach (ParticleSystem particles in GetComponentsInChildren<ParticleSystem>())
		{
			particles.Stop(true);
		}
		if (emitsParticles)
		{
			yield return new WaitForSeconds(1f);
		}
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Records the weapon's ray hit; a ray that hit nothing leaves no hit.
	/// </summary>
	public virtual void setHit(RaycastHit theHit, bool slowTrace)
	{
		hasHit = (bool)theHit.transform;
		projectileHit = theHit;
	}

	/// <summary>
	/// Applies the damage of the recorded hit, once: to a player by hit zone, or to the operable
	/// or spawnable object hit.
	/// </summary>
	public virtual void handleRayCastCollision(float damage)
	{
		if (isApplied || !hasHit)
		{
			return;
		}
		isApplied = true;
		if (ownerID != ClientScript.playerID || !projectileHit.transform)
		{
			return;
		}
		string zone = projectileHit.collider.name;
		if (zone.Length > 11)
		{
			zone = zone.Substring(zone.Length - 11);
		}
		PlayerController victim = RCUtils.findPlayerControllerParent(projectileHit.transform);
		if ((bool)victim)
		{
			victim.applyPlayerDamage((int)damage, zone, ownerID, 0);
			return;
		}
		Transform root = projectileHit.transform.root;
		OperableController operable = (OperableController)root.GetComponent(typeof(OperableController));
		SpawnableObject spawnable = (SpawnableObject)root.GetComponent(typeof(SpawnableObject));
		if ((bool)operable)
		{
			operable.applyDamage((int)damage, zone, ClientScript.serverID, 0, projectileHit.point);
		}
		else if ((bool)spawnable)
		{
			spawnable.applyDamage((int)damage, 0);
		}
	}

	public virtual void handleRayCastCollision()
	{
		handleRayCastCollision(damagePoints);
	}

	public virtual void setPlayerControllerScript(PlayerController aScript, int thePlayerID, bool visible, int maxRange, int effectiveRange)
	{
		ownerController = aScript;
		ownerID = thePlayerID;
		this.maxRange = maxRange;
		this.effectiveRange = effectiveRange;
		hasHit = false;
		doStart(visible);
	}

	/// <summary>
	/// Aims a launched projectile at a point on behalf of a player.
	/// </summary>
	public virtual void setTarget(Vector3 theTarget, int ownerPlayerID)
	{
		targetPoint = theTarget;
		ownerID = ownerPlayerID;
		if ((theTarget - transform.position).sqrMagnitude > 0f)
		{
			transform.LookAt(theTarget);
		}
	}

	/// <summary>
	/// Something entered the projectile's trigger: it counts as the hit.
	/// </summary>
	public virtual void OnTriggerEnter(Collider other)
	{
		if (isApplied || other.isTrigger)
		{
			return;
		}
		RaycastHit contact;
		Vector3 from = launchPosition;
		Vector3 to = other.bounds.center;
		if (Physics.Linecast(from, to, out contact) && contact.collider == other)
		{
			setHit(contact, false);
			handleRayCastCollision(damagePoints);
		}
	}
}
