/*
 * Deals hit damage when this system's particles strike a locally owned player, then keeps dealing
 * smaller damage every half second while a damage window lasts. Each collision point can also
 * spawn a leavings object whose DOTscript is started with the current attacker ID. Collisions set
 * the target and refresh the window that Update reads.
 */
using System;
using UnityEngine;

[Serializable]
public class ParticleDamageScript : MonoBehaviour
{
	private ParticleCollisionEvent[] collisionEvents = new ParticleCollisionEvent[30];
	public int damage = 5;
	public int dotDamage = 1;
	public float damageDur = 10;
	public UnityEngine.GameObject leavings;
	public DOTscript damageSource;
	public DestructableController sourceObject;
	private int attackerID = -1;
	private float damageTime;
	private PlayerController target;
	private float ticker;
	private ParticleSystem m_particleSystem;

	public virtual void Awake()
	{
		m_particleSystem = (ParticleSystem)GetComponent(typeof(ParticleSystem));
	}

	public virtual void Update()
	{
		// damageTime marks the window's end and ticker the next tick; with the default 10 s
		// duration this gives about 20 ticks after the last hit.
		if (damageTime > Time.time && ticker < Time.time)
		{
			if (target)
			{
				sendDamage(target, dotDamage);
			}
			ticker = Time.time + 0.5f;
		}
	}

	public virtual void OnParticleCollision(GameObject other)
	{
		int eventSize = m_particleSystem.GetSafeCollisionEventSize();
		Transform hitTransform = other.transform;
		if (hitTransform.root)
		{
			hitTransform = hitTransform.root;
		}
		PlayerController player = RCUtils.findPlayerControllerParent(other.transform);
		if (player)
		{
			hitTransform = player.transform;
			if (hitTransform == null)
			{
				return;
			}
			if (sourceObject == null)
			{
				Debug.LogWarning("source object null on " + gameObject.name);
				return;
			}
			if (sourceObject.attackerID > -1)
			{
				attackerID = sourceObject.attackerID;
			}
			if (player.networkPlayerScript.isMine())
			{
				target = player;
				sendDamage(player, damage);
			}
		}
		// The buffer grows to the size the particle system reports so every event fits, and is
		// reused between calls.
		if (collisionEvents.Length < eventSize)
		{
			collisionEvents = new ParticleCollisionEvent[eventSize];
		}
		int eventCount = m_particleSystem.GetCollisionEvents(other, collisionEvents);
		for (int i = 0; i < eventCount; i++)
		{
			LogMgr.Log("Particle Hit " + other);
			GameObject spawned = null;
			// Each loop turn uses its own event, so each leavings copy spawns at its own hit point.
			Vector3 position = collisionEvents[i].intersection;
			Quaternion rotation = Quaternion.FromToRotation(Vector3.up, collisionEvents[i].normal);
			if (leavings)
			{
				spawned = UnityEngine.Object.Instantiate<GameObject>(leavings, position, rotation);
				DOTscript dot = (DOTscript)spawned.GetComponent(typeof(DOTscript));
				if (damageSource)
				{
					attackerID = damageSource.attackerID;
				}
				if (dot)
				{
					dot.begin(attackerID);
				}
			}
			// Each collision event pushes the window end to damageDur seconds from now.
			damageTime = damageDur + Time.time;
		}
	}

	public virtual void sendDamage(PlayerController p, int aDamage)
	{
		if (p)
		{
			if (p.networkPlayerScript.isMine())
			{
				// Without a known attacker, the local client's own ID is credited.
				if (attackerID > -1)
				{
					p.applyPlayerDamage(aDamage, "KillZone", attackerID, 10);
				}
				else
				{
					p.applyPlayerDamage(aDamage, "KillZone", ClientScript.playerID, 10);
				}
			}
		}
	}
}
