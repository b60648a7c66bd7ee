/*
 * An area-damage volume that stays inactive until splash is called, then damages each distinct
 * object that enters its trigger once. The RaycastHit overload moves it just off the hit surface
 * and forwards to the main overload. The main overload records the directly hit target, then
 * either detaches the volume and destroys it after 0.5 s or, when dontDestroySelf is set, hides it
 * after 0.5 s so it can be used again. OnTriggerEnter resolves the entering object to its root or
 * player, skips anything already in targets, and uses a linecast to decide whether a player or a
 * damageable object is reachable from the blast point.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityScript.Lang;

[Serializable]
public class SplashDamageScript : MonoBehaviour
{
	/// <summary>
	/// When set, the client that owns the hit player applies the damage; otherwise the client whose
	/// playerID matches the splash owner applies it.
	/// </summary>
	public bool receiverControlsDamage;
	public float splashDamage = 10;
	public bool dontDestroySelf;
	/// <summary>
	/// Transforms already handled by this volume; only init empties it, and only Awake calls init.
	/// </summary>
	public UnityScript.Lang.Array targets;
	private int playerID = -1;
	private int type;
	/// <summary>
	/// When false, the blast point is raised 0.2 units before the distance and line checks.
	/// </summary>
	private bool dontMoveUp;
	private Transform theTransform;





	public virtual void Awake()
	{
		theTransform = transform;
		init();
	}

	public virtual void init()
	{
		gameObject.SetActive(false);
		targets = new UnityScript.Lang.Array();
	}

	public virtual void splash(int id, Transform hitTarget, RaycastHit hit, int theType)
	{
		type = theType;
		playerID = id;
		gameObject.SetActive(true);
		// Offsets 0.2 units along the surface normal, then passes true so the point is not raised
		// a second time.
		theTransform.position = hit.point + (hit.normal * 0.2f);
		splash(id, hitTarget, theType, true);
	}

	public virtual void splash(int id, Transform hitTarget, int theType, bool dontMoveUp)
	{
		type = theType;
		playerID = id;
		this.dontMoveUp = dontMoveUp;
		if (hitTarget)
			targets.Add(hitTarget);
		
		if (!dontDestroySelf)
		{
			LogMgr.Log("<color=green>Activate splash</color>");

			// Detached so the volume no longer follows its former parent during its last 0.5 s.
			theTransform.parent = null;
			gameObject.SetActive(true);
			if (gameObject.activeSelf)
				LogMgr.Log("<color=green>Splash is Active</color>");

			Destroy(gameObject, 0.5f);
		}
		else
		{
			gameObject.SetActive(true);
			StartCoroutine( delayedDeactivate() );
		}
	}

	public virtual void OnTriggerEnter(Collider other)
	{
		// The target becomes the root transform, or the player's transform when a PlayerController
		// is found above the collider.
		Transform target = other.transform;
		if (target.root)
			target = target.root;
		
		PlayerController thePlayer = RCUtils.findPlayerControllerParent(other.transform);
		
		if (thePlayer)
			target = thePlayer.transform;
		
		if (target == null)
			return;
		
		if (targetAlreadyHit(target))
			return;
		
		Vector3 myPosition = theTransform.position;
		Vector3 theirPosition = Vector3.zero;
		RaycastHit rayHit = default(RaycastHit);
		if (!dontMoveUp)
		{
			myPosition += new Vector3(0, 0.2f, 0);
		}
		
		if (thePlayer)
		{
			if ((!receiverControlsDamage && playerID == ClientScript.playerID) || (receiverControlsDamage && thePlayer.networkPlayerScript.isMine()))
			{
				theirPosition = thePlayer.theCharacter.transform.position + new Vector3(0, 0.8f, 0);
				// Within 1 unit (squared 1.0) of chest height, 0.8 above the character, damage
				// always applies. Farther away it applies if the linecast hits nothing, or if the
				// first hit is within 0.1 units (squared 0.01) of that chest point.
				if ((myPosition - theirPosition).sqrMagnitude < 1.0f)
				{
					thePlayer.applyPlayerDamage((int)splashDamage, string.Empty, playerID, type);
				}
				else
				{
					if (Physics.Linecast(theirPosition, myPosition, out rayHit, GameControllerScript.theInstance.projectileIgnoreMaskIncludeSelf.value))
					{
						if ((rayHit.point - theirPosition).sqrMagnitude < 0.01f)
							thePlayer.applyPlayerDamage((int)splashDamage, string.Empty, playerID, type);
					}
					else
					{
						thePlayer.applyPlayerDamage((int)splashDamage, string.Empty, playerID, type);
					}
				}

				return;
			}
		}

		// Only the splash owner's client damages non-player objects.
		if (target && playerID == ClientScript.playerID)
		{
			bool damageApplies = false;
			
			theirPosition = target.position + new Vector3(0, 0.5f, 0);
			
			OperableController operable = (OperableController)target.GetComponent(typeof(OperableController));
			SpawnableObject spawnable = (SpawnableObject)target.GetComponent(typeof(SpawnableObject));
			
			if (operable || spawnable || target.name == "Target")
			{
				if (Physics.Linecast(theirPosition, myPosition, out rayHit, GameControllerScript.theInstance.projectileIgnoreMaskIncludeSelf.value))
				{
					// A hit within 0.2 units of the target (a squared distance of 0.04), a hit on
					// the target itself, or no hit at all lets damage through.
					if ((rayHit.point - theirPosition).sqrMagnitude < 0.04f || rayHit.transform.root == target)
						damageApplies = true;
				}
				else
					damageApplies = true;
				
				if (damageApplies)
				{
					// Operable damage is credited to the server ID and reported at a point 1.8
					// units above the object.
					if (operable)
						operable.applyDamage((int)splashDamage, string.Empty, ClientScript.serverID, type, operable.theTransform.position + new Vector3(0, 1.8f, 0));
					else if (spawnable)
						spawnable.applyDamage((int)splashDamage, type);
					
					if (target.name == "Target")
					{
						// Scores every TargetScript under the entering collider's object.
						Component[] scores = other.GetComponentsInChildren(typeof(TargetScript));
						
						if (scores != null)
						{
							foreach (TargetScript score in scores)
							{
								score.ApplyScore();
							}
						}
					}
				}
			}
		}
	}

	public virtual IEnumerator delayedDeactivate()
	{
		yield return new WaitForSeconds(0.5f);

		gameObject.SetActive(false);
	}

	public virtual bool targetAlreadyHit(Transform target)
	{
		// Also records a new target, so a second call for the same transform returns true.
		foreach (Transform targetAlreadyHit in targets)
		{
			if (targetAlreadyHit == target)
				return true;
		}

		targets.Add(target);
		return false;
	}

	public virtual void Main()
	{
	}
}
