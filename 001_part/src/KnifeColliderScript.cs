/*
 * Handles the local player's knife hits. A sphere trigger sits ahead of its owner, and setRange
 * sizes it. Each character root is damaged at most once per swing. init must run before a swing so
 * the hit list exists; if it has not, the first trigger contact deactivates the object. setRange
 * stores a checksum of the collider radius, and each contact recomputes it. A mismatch, or a
 * radius above 10, calls kickAntiHack instead of dealing damage.
 */
using UnityEngine;

public class KnifeColliderScript : MonoBehaviour
{
	public int damagePoints = 80;

	/// <summary>
	/// Roots already struck since the last init. init empties the list and targetAlreadyHit fills
	/// it.
	/// </summary>
	UnityScript.Lang.Array targets;

	private string antiHackHash;

	private SphereCollider m_collider;
	private Transform theTransform;

	public virtual void Awake()
	{
		m_collider = (SphereCollider)GetComponent(typeof(SphereCollider));
		gameObject.SetActive(false);
		theTransform = transform;
	}

	public virtual void init()
	{
		targets = new UnityScript.Lang.Array();
		gameObject.layer = 17;
	}

	public virtual void setRange(float r)
	{
		if (!theTransform) theTransform = transform;
		// The centre sits 0.2 plus half the range ahead. With r = 2 the radius is 1 and the centre
		// is at z 1.2, so the sphere reaches from 0.2 to 2.2.
		float z = 0.2f + r * 0.5f;
		Vector3 local;
		local = theTransform.localPosition;
		local.z = z;
		theTransform.localPosition = local;
		if (m_collider) m_collider.radius = r * 0.5f;
		// Recomputed after the radius changes so that validateAntiHack matches on the next
		// contact.
		antiHackHash = getAntiHackHash();
	}

	/// <summary>
	/// Returns false and records the target the first time it is seen, so a second call for the
	/// same root returns true.
	/// </summary>
	public virtual bool targetAlreadyHit(Transform target)
	{
		foreach (object hit in targets)
		{
			if ((Transform)hit == target) return true;
		}

		targets.Add(target);
		return false;
	}

	public virtual void OnTriggerEnter(Collider other)
	{
		string killerName;
		if ((null == targets) || !GameControllerScript.thePlayerController || !GameControllerScript.thePlayerController.networkPlayerScript.isMine()) gameObject.SetActive(false);
		else if (!validateAntiHack() || (m_collider && (m_collider.radius > 10))) MSConnectionClientSide.theInstance.kickAntiHack(DataPointType.KnifeRadius);
		else
		{
			TargetScript c0 = (TargetScript)other.transform.GetComponentInChildren(typeof(TargetScript));
			if (c0) c0.ApplyKnifeScore();
			Transform root;
			root = other.transform.root;
			// Skips colliders that belong to the knife owner's own hierarchy.
			if ((null == root) || (root == transform.root)) return;
			if (targetAlreadyHit(root)) return;
			PlayerController target;
			target = (PlayerController)root.GetComponent(typeof(PlayerController));
			killerName = other.name;
			// Keeps only the last 11 characters of the collider's name as the killer name.
			if (killerName.Length > 11) killerName = killerName.Substring(killerName.Length - 11);
			// Damage applies only to a character other than the local player whose operable flag
			// is off. It also needs a clear line on knifeIgnoreMask between points 1.3 above each
			// character.
			if (target && (target.networkPlayerScript.playerID != ClientScript.playerID) && !target.operable)
			{
				Vector3 start, end;
				start = GameControllerScript.thePlayerController.theCharacter.transform.position + new Vector3(0, 1.3f, 0);
				end = target.theCharacter.transform.position + new Vector3(0, 1.3f, 0);
				if (!Physics.Linecast(start, end, GameControllerScript.theInstance.knifeIgnoreMask.value)) target.applyPlayerDamage(damagePoints, killerName, ClientScript.playerID, 8);
			}
		}
	}

	public virtual bool validateAntiHack()
	{
		return (antiHackHash == getAntiHackHash());
	}

	public virtual string getAntiHackHash()
	{
		// Without a collider the checksum uses a fixed radius of 3.
		return (m_collider ? RCUtils.checksum("o648k12r" + m_collider.radius) : RCUtils.checksum("o648k12r" + 3));
	}
}
