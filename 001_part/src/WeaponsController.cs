using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The weapon handling of one character (a component on the character prefab): the gun in hand,
/// its ammunition counters, fire rate and reload, and the shot itself. A shot that passes the
/// checks (firePrimaryWeapon) plays on the character (CharacterControllerScript.OnFirePrimary),
/// which calls back doPrimaryPlayerFireWeapon to cast the ray from the gun and launch the
/// projectile with the hit; the projectile applies the damage on the shooter's client.
///
/// The owner fires from input through PlayerController; other clients replay the owner's shots
/// from the networked counters (NetworkPlayerScript.Update), and there the counters themselves
/// come from the network. Counters count rounds used (see WeaponScript). A reload is asked of the
/// server first (waitForReload) and carried out when the server answers (reloadPrimary).
/// </summary>
[Serializable]
public class WeaponsController : MonoBehaviour
{
	[NonSerialized]
	public WeaponScript currentGun;

	[NonSerialized]
	public Texture2D scopeTexture;

	[NonSerialized]
	public ProjectileBehavior secondaryProjectile;

	[NonSerialized]
	public float primaryReloadTime;

	[NonSerialized]
	public int primaryAmmoCount;

	[NonSerialized]
	public int primaryAmmoCounter;

	[NonSerialized]
	public int primaryTotalAmmoCounter;

	[NonSerialized]
	public int secondaryAmmoCount;

	[NonSerialized]
	public int secondaryAmmoCounter;

	[NonSerialized]
	public int secondaryTotalAmmoCounter;

	[NonSerialized]
	public bool triggerShot;

	[NonSerialized]
	public bool triggerShotSecondary;

	/// <summary>
	/// Set while a reload asked of the server has not been answered; no shots are fired meanwhile.
	/// </summary>
	[NonSerialized]
	public bool waitForReload;

	private PlayerController playerController;

	private CharacterControllerScript character;

	private float nextPrimaryFireTime;

	private float nextSecondaryFireTime;

	private float primaryReloadEndTime;

	private float secondaryReloadEndTime;

	// Reused copies of the projectiles, by prefab.
	private Dictionary<ProjectileBehavior, List<ProjectileBehavior>> projectiles = new Dictionary<ProjectileBehavior, List<ProjectileBehavior>>();

	public virtual void Awake()
	{
		character = (CharacterControllerScript)GetComponent(typeof(CharacterControllerScript));
	}

	public virtual void initialize(PlayerController thePlayerController)
	{
		playerController = thePlayerController;
		if (!character)
		{
			character = (CharacterControllerScript)GetComponent(typeof(CharacterControllerScript));
		}
		nextPrimaryFireTime = 0f;
		nextSecondaryFireTime = 0f;
		primaryReloadEndTime = 0f;
		secondaryReloadEndTime = 0f;
		waitForReload = false;
	}

	/// <summary>
	/// Takes a gun in hand: the counters of the gun in hand go back to it and the new gun's are
	/// loaded.
	/// </summary>
	public virtual void initWeapon(WeaponScript w)
	{
		storeCounters();
		currentGun = w;
		if (!w)
		{
			return;
		}
		primaryReloadTime = w.primaryReloadTime;
		primaryAmmoCount = w.primaryAmmoCount;
		secondaryAmmoCount = w.secondaryAmmoCount;
		primaryAmmoCounter = w.primaryAmmoCounter;
		primaryTotalAmmoCounter = w.primaryTotalAmmoCounter;
		secondaryAmmoCounter = w.secondaryAmmoCounter;
		secondaryTotalAmmoCounter = w.secondaryTotalAmmoCounter;
		triggerShot = w.triggerShot;
		triggerShotSecondary = true;
		scopeTexture = w.scopeTexture;
		secondaryProjectile = w.secondaryProjectile;
		primaryReloadEndTime = 0f;
		secondaryReloadEndTime = 0f;
		// A new gun comes up before it can fire.
		nextPrimaryFireTime = Time.time + 0.5f;
		nextSecondaryFireTime = Time.time + 0.5f;
	}

	// The refill was written to the guns (NetworkPlayerScript.refillWeaponClips): the gun in hand's
	// spare rounds are taken back before its counters are stored again.
	private void loadTotals()
	{
		if ((bool)currentGun)
		{
			primaryTotalAmmoCounter = currentGun.primaryTotalAmmoCounter;
			secondaryTotalAmmoCounter = currentGun.secondaryTotalAmmoCounter;
		}
	}

	private void storeCounters()
	{
		if ((bool)currentGun)
		{
			currentGun.primaryAmmoCounter = primaryAmmoCounter;
			currentGun.primaryTotalAmmoCounter = primaryTotalAmmoCounter;
			currentGun.secondaryAmmoCounter = secondaryAmmoCounter;
			currentGun.secondaryTotalAmmoCounter = secondaryTotalAmmoCounter;
		}
	}

	public virtual bool firePrimaryWeapon()
	{
		return firePrimaryWeapon(false);
	}

	/// <summary>
	/// Fires one primary round when the gun is ready: not reloading or waiting for a reload, past
	/// the fire interval and with a round in the magazine. force skips the checks for a round the
	/// network says was fired (the last round before a reload, a trigger shot at a given point).
	/// </summary>
	public virtual bool firePrimaryWeapon(bool force)
	{
		if (!currentGun || !character || !playerController)
		{
			return false;
		}
		if (!force)
		{
			if (waitForReload || isReloadingPrimary() || Time.time < nextPrimaryFireTime)
			{
				return false;
			}
			if (currentGun.primaryUseReload && (primaryAmmoCounter >= primaryAmmoCount || primaryTotalAmmoCounter >= primaryAmmoCount * currentGun.primaryClips))
			{
				return false;
			}
		}
		nextPrimaryFireTime = Time.time + currentGun.primaryWeaponFireRate;
		if (currentGun.primaryUseReload)
		{
			primaryAmmoCounter++;
			primaryTotalAmmoCounter++;
		}
		if (playerController.networkPlayerScript.isMine())
		{
			ClientScript.matchStats.shotsFired++;
			// Recoil kicks the view up and to a random side. updateCamera eases it (halves it each frame)
			// only on scoped guns; otherwise it stays an offset on the view, and an upward kick past 5
			// is folded into the aim and cleared.
			playerController.recoilV += currentGun.recoilSensitivity * 0.1f;
			playerController.recoilH += UnityEngine.Random.Range(-0.5f, 0.5f) * currentGun.recoilSensitivity * 0.05f;
		}
		character.StartCoroutine(character.OnFirePrimary());
		if (currentGun.primaryUseReload && primaryAmmoCounter >= primaryAmmoCount)
		{
            currentGun.SendMessage("playAmmoOutAnimation", SendMessageOptions.DontRequireReceiver);
		}
		return true;
	}

	public virtual bool fireSecondaryWeapon()
	{
		return fireSecondaryWeapon(false);
	}

	/// <summary>
	/// Launches the gun's secondary round (an under-barrel launcher) toward the aim point.
	/// </summary>
	public virtual bool fireSecondaryWeapon(bool force)
	{
		if (!currentGun || !currentGun.secondaryProjectile || !character || !playerController)
		{
			return false;
		}
		if (!force)
		{
			if (waitForReload || Time.time < secondaryReloadEndTime || Time.time < nextSecondaryFireTime)
			{
				return false;
			}
			if (currentGun.secondaryUseReload && secondaryAmmoCounter >= secondaryAmmoCount)
			{
				return false;
			}
		}
		nextSecondaryFireTime = Time.time + currentGun.secondaryWeaponFireRate;
		if (currentGun.secondaryUseReload)
		{
			secondaryAmmoCounter++;
			secondaryTotalAmmoCounter++;
		}
		Vector3 origin = getMuzzlePosition();
		Vector3 end = calculateEndPoint(true, playerController.targetPoint);
		launch(currentGun.secondaryProjectile, origin, end, currentGun.primaryRange, currentGun.primaryEffectiveRange);
		return true;
	}

	/// <summary>
	/// The shot of the gun in hand, called from OnFirePrimary: a ray from the eye (the owner's
	/// camera, otherwise the character's head) to the gun point, spread by the gun's accuracy,
	/// and the projectile launched from the muzzle with what the ray hit.
	/// </summary>
	public virtual void doPrimaryPlayerFireWeapon()
	{
		if (!currentGun || !playerController)
		{
			return;
		}
		bool isMine = playerController.networkPlayerScript.isMine();
		Vector3 eye = getEyePosition();
		Vector3 aim = playerController.targetPoint;
		if (isMine)
		{
			// The gun point carries the spread of this shot, so other clients can replay it.
			playerController.gunPoint = spreadPoint(eye, aim, getSpread());
		}
		Vector3 target = playerController.gunPoint;
		if ((target - eye).sqrMagnitude < 0.0001f)
		{
			target = aim;
		}
		Vector3 direction = (target - eye).normalized;
		int mask = isMine ? GameControllerScript.theInstance.projectileIgnoreMask.value : GameControllerScript.theInstance.projectileIgnoreMaskIncludeSelf.value;
		RaycastHit hit;
		bool isHit = Physics.Raycast(eye, direction, out hit, currentGun.primaryRange, mask);
		if (!isHit)
		{
			hit = default(RaycastHit);
		}
		if (!currentGun.primaryProjectile)
		{
			return;
		}
		Vector3 muzzle = getMuzzlePosition();
		Vector3 end = isHit ? hit.point : eye + direction * currentGun.primaryRange;
		ProjectileBehavior p = launch(currentGun.primaryProjectile, muzzle, end, currentGun.primaryRange, currentGun.primaryEffectiveRange);
		if ((bool)p)
		{
			p.damagePoints = currentGun.damage;
			p.minDamagePoints = currentGun.minDamage;
			// Shots of players one is not watching trace slowly so they can be seen.
			p.setHit(hit, !isMine);
		}
	}

	/// <summary>
	/// The point a projectile makes for: with fromGun, the first thing between the muzzle and the
	/// target; otherwise the target itself (guided rounds follow the aim past cover).
	/// </summary>
	public virtual Vector3 calculateEndPoint(bool fromGun, Vector3 target)
	{
		if (!fromGun || !currentGun)
		{
			return target;
		}
		Vector3 muzzle = getMuzzlePosition();
		RaycastHit hit;
		int mask = ((bool)playerController && playerController.networkPlayerScript.isMine()) ? GameControllerScript.theInstance.projectileIgnoreMask.value : GameControllerScript.theInstance.projectileIgnoreMaskIncludeSelf.value;
		if (Physics.Linecast(muzzle, target, out hit, mask))
		{
			return hit.point;
		}
		return target;
	}

	public virtual bool isReloadingPrimary()
	{
		return Time.time < primaryReloadEndTime;
	}

	/// <summary>
	/// Reloads whatever needs it: the primary when rounds are used, the secondary likewise.
	/// </summary>
	public virtual void reload()
	{
		if ((bool)currentGun && primaryAmmoCounter > 0)
		{
			reloadPrimary();
		}
		if ((bool)currentGun && secondaryAmmoCounter > 0)
		{
			reloadSecondary();
		}
	}

	/// <summary>
	/// Loads a fresh magazine from the spare rounds over the gun's reload time. The owner plays
	/// the reload on the character.
	/// </summary>
	public virtual void reloadPrimary()
	{
		if (!currentGun || !currentGun.primaryUseReload || isReloadingPrimary())
		{
			return;
		}
		int spare = primaryAmmoCount * currentGun.primaryClips - primaryTotalAmmoCounter;
		if (primaryAmmoCounter <= 0 || spare <= 0)
		{
			return;
		}
		primaryReloadEndTime = Time.time + primaryReloadTime;
		StartCoroutine(finishPrimaryReload(primaryReloadEndTime));
		if ((bool)character && character.gameObject.activeInHierarchy)
		{
			character.StartCoroutine(character.reloadGun());
		}
	}

	private IEnumerator finishPrimaryReload(float endTime)
	{
		yield return new WaitForSeconds(primaryReloadTime);
		if (!currentGun || primaryReloadEndTime != endTime)
		{
			yield break;
		}
		// A full magazine when enough rounds remain; otherwise what is left.
		int spare = primaryAmmoCount * currentGun.primaryClips - primaryTotalAmmoCounter;
		primaryAmmoCounter = Mathf.Max(0, primaryAmmoCount - Mathf.Max(0, spare));
		storeCounters();
	}

	public virtual void reloadSecondary()
	{
		if (!currentGun || !currentGun.secondaryUseReload || Time.time < secondaryReloadEndTime)
		{
			return;
		}
		int spare = secondaryAmmoCount * currentGun.secondaryClips - secondaryTotalAmmoCounter;
		if (secondaryAmmoCounter <= 0 || spare <= 0)
		{
			return;
		}
		secondaryReloadEndTime = Time.time + currentGun.secondaryReloadTime;
		StartCoroutine(finishSecondaryReload(secondaryReloadEndTime));
	}

	private IEnumerator finishSecondaryReload(float endTime)
	{
		yield return new WaitForSeconds(currentGun.secondaryReloadTime);
		if (!currentGun || secondaryReloadEndTime != endTime)
		{
			yield break;
		}
		int spare = secondaryAmmoCount * currentGun.secondaryClips - secondaryTotalAmmoCounter;
		secondaryAmmoCounter = Mathf.Max(0, secondaryAmmoCount - Mathf.Max(0, spare));
		storeCounters();
	}

	/// <summary>
	/// After a refill of the spare rounds: reload both magazines.
	/// </summary>
	public virtual void reloadClips()
	{
		loadTotals();
		primaryReloadEndTime = 0f;
		secondaryReloadEndTime = 0f;
		waitForReload = false;
		reloadPrimary();
		reloadSecondary();
	}

	/// <summary>
	/// After a refill of the spare rounds, without a reload: a magazine that is used up is loaded
	/// at once.
	/// </summary>
	public virtual void refillClips()
	{
		loadTotals();
		primaryReloadEndTime = 0f;
		secondaryReloadEndTime = 0f;
		waitForReload = false;
		if ((bool)currentGun && primaryAmmoCounter >= primaryAmmoCount)
		{
			primaryAmmoCounter = 0;
		}
		if ((bool)currentGun && secondaryAmmoCounter >= secondaryAmmoCount)
		{
			secondaryAmmoCounter = 0;
		}
		storeCounters();
	}

	/// <summary>
	/// Rounds left in the magazine and in the spare clips, for the HUD.
	/// </summary>
	public virtual int getPrimaryRoundsInMagazine()
	{
		return Mathf.Max(0, primaryAmmoCount - primaryAmmoCounter);
	}

	public virtual int getPrimarySpareRounds()
	{
		if (!currentGun)
		{
			return 0;
		}
		return Mathf.Max(0, primaryAmmoCount * currentGun.primaryClips - primaryTotalAmmoCounter - getPrimaryRoundsInMagazine());
	}

	/// <summary>
	/// The spread of the next shot in degrees: the gun's own, wider while firing and moving,
	/// narrower aimed down the sights. The stats give hundredths of a degree.
	/// </summary>
	public virtual float getSpread()
	{
		if (!currentGun)
		{
			return 0f;
		}
		float spread = playerController.isFiringPrimary ? currentGun.fireSpread : currentGun.gunSpread;
		if (playerController.isIronSight())
		{
			spread *= 0.25f;
		}
		if ((bool)character && (bool)character.motor)
		{
			if (character.motor.isCrouch)
			{
				spread *= 0.75f;
			}
			if (!character.motor.grounded)
			{
				spread *= 2f;
			}
			spread *= 1f + Mathf.Clamp01(character.getVelocity().magnitude / 6f);
		}
		return spread * 0.01f;
	}

	private Vector3 spreadPoint(Vector3 eye, Vector3 aim, float degrees)
	{
		Vector3 direction = aim - eye;
		float distance = direction.magnitude;
		if (distance < 0.001f || degrees <= 0f)
		{
			return aim;
		}
		Quaternion around = Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 360f), direction);
		Vector3 side = around * Vector3.Cross(direction, Vector3.up).normalized;
		if (side.sqrMagnitude < 0.001f)
		{
			side = around * Vector3.right;
		}
		float offset = (float)Math.Tan(UnityEngine.Random.Range(0f, degrees) * Mathf.Deg2Rad) * distance;
		return aim + side.normalized * offset;
	}

	private Vector3 getEyePosition()
	{
		if (playerController.networkPlayerScript.isMine() && playerController == GameControllerScript.thePlayerController && (bool)CameraControllerScript.theInstance && playerController.getCameraPrimaryPosition())
		{
			return CameraControllerScript.theInstance.transform.position;
		}
		if ((bool)character && (bool)character.headCollider)
		{
			return character.headCollider.transform.position;
		}
		return transform.position + Vector3.up * 1.6f;
	}

	private Vector3 getMuzzlePosition()
	{
		if ((bool)currentGun.primaryMuzzleFlash)
		{
			return currentGun.primaryMuzzleFlash.transform.position;
		}
		return currentGun.transform.position;
	}

	/// <summary>
	/// A free copy of the projectile prefab (made on first need), placed at the muzzle facing the
	/// end point and started for this shooter.
	/// </summary>
	private ProjectileBehavior launch(ProjectileBehavior prefab, Vector3 origin, Vector3 end, float maxRange, float effectiveRange)
	{
		List<ProjectileBehavior> copies;
		if (!projectiles.TryGetValue(prefab, out copies))
		{
			copies = new List<ProjectileBehavior>();
			projectiles[prefab] = copies;
		}
		ProjectileBehavior p = null;
		for (int i = copies.Count - 1; i >= 0; i--)
		{
			if (!copies[i])
			{
				copies.RemoveAt(i);
			}
			else if (!copies[i].gameObject.activeSelf)
			{
				p = copies[i];
				break;
			}
		}
		if (!p)
		{
			p = UnityEngine.Object.Instantiate(prefab, origin, Quaternion.identity);
			copies.Add(p);
		}
		Transform t = p.transform;
		t.position = origin;
		if ((end - origin).sqrMagnitude > 0f)
		{
			t.rotation = Quaternion.LookRotation(end - origin);
		}
		bool visible = !NetworkFunctions.network.isServer;
		p.setPlayerControllerScript(playerController, playerController.networkPlayerScript.playerID, visible, (int)maxRange, (int)effectiveRange);
		return p;
	}

	public virtual void OnDestroy()
	{
		foreach (List<ProjectileBehavior> copies in projectiles.Values)
		{
			foreach (ProjectileBehavior p in copies)
			{
				if ((bool)p)
				{
					UnityEngine.Object.Destroy(p.gameObject);
				}
			}
		}
		projectiles.Clear();
	}
}
