using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One player's controller in a match, on the network player prefab beside NetworkPlayerScript
/// and NetworkCharacterScript. It owns the pooled character (theCharacter, kept as a child so
/// hits on the character find this controller at the root), the weapons in the three weapon
/// slots, the aim (targetPoint, gunPoint, lookPoint, endPoint), zoom and recoil, spawn
/// protection, and the operable the player sits in.
///
/// The local player's input is read here: fire, aim, reload, weapon change, items and entering or
/// leaving operables, and the camera of the viewed player is driven from LateUpdate through
/// CharacterControllerScript.updateCamera. Damage is reported to the server from here
/// (applyPlayerDamage); the server decides, and death and respawn come back by RPC
/// (ClientScript.killPlayer, instantiateNetworkPlayer).
/// </summary>
[Serializable]
public class PlayerController : MonoBehaviour
{
	/// <summary>
	/// Which shoulder the third-person camera looks over: 0 right, 1 left.
	/// </summary>
	[NonSerialized]
	public static int camera3rdPersonView;

	/// <summary>
	/// The first-person arms rig (FirstPersonScript), made once for the local player and kept
	/// across lives; ClientScript destroys it when the match connection closes.
	/// </summary>
	[NonSerialized]
	public static GameObject firstPersonArmInstance;

	public CharacterControllerScript characterPrefab;

	public DeadReplacement deadReplacement;

	public GameObject firstPersonArmPrefab;

	public HUDObject hudObject;

	/// <summary>
	/// Health a player spawns with; the server takes it from the prefab (ServerScript.playerHealth).
	/// </summary>
	public int maxHealth;

	/// <summary>
	/// Seconds of spawn protection after each spawn; a spawn-protection zone extends it.
	/// </summary>
	public float spawnProtectionTime;

	public float targetRange;

	[NonSerialized]
	public NetworkPlayerScript networkPlayerScript;

	[NonSerialized]
	public CharacterControllerScript theCharacter;

	[NonSerialized]
	public WeaponsController weaponsControllerScript;

	[NonSerialized]
	public OperableController operable;

	[NonSerialized]
	public WeaponScript[] weaponSlot;

	[NonSerialized]
	public Vector3 targetPoint;

	[NonSerialized]
	public Vector3 gunPoint;

	[NonSerialized]
	public Vector3 lookPoint;

	[NonSerialized]
	public Vector3 endPoint;

	[NonSerialized]
	public bool zooming;

	[NonSerialized]
	public bool isFiringPrimary;

	[NonSerialized]
	public bool isFiringSecondary;

	[NonSerialized]
	public bool isNotControllable;

	[NonSerialized]
	public float fieldOfView;

	[NonSerialized]
	public float recoilV;

	[NonSerialized]
	public float recoilH;

	[NonSerialized]
	public float recoilSensitivity;

	[NonSerialized]
	public float hitMarkerTime;

	[NonSerialized]
	public int weaponIndex;

	[NonSerialized]
	public int currentTypeID;

	[NonSerialized]
	public int teamID;

	[NonSerialized]
	public string playerName;

	[NonSerialized]
	public string clanName;

	private Camera playerCamera;

	private float invincibleUntil;

	private bool spawnProtectionExtended;

	private bool hasFired;

	private bool operableCameraPrimary;

	private float nextUseItemTime;

	private float lodTimer;

	private bool zoomHeld;

	private bool isChangingWeapon;

	public PlayerController()
	{
		maxHealth = 50;
		spawnProtectionTime = 3f;
		targetRange = 1000f;
		fieldOfView = 60f;
		weaponIndex = -1;
		teamID = -1;
		playerName = string.Empty;
		clanName = string.Empty;
	}

	public virtual void Awake()
	{
		networkPlayerScript = (NetworkPlayerScript)GetComponent(typeof(NetworkPlayerScript));
		weaponSlot = new WeaponScript[3];
		if (!hudObject)
		{
			hudObject = GetComponentInChildren<HUDObject>();
		}
	}

	/// <summary>
	/// Sent by NetworkPlayerScript once the player's id and team are known. On the server the
	/// character is spawned afterwards; on a client it already exists (instantiateCharacter) and
	/// is tied to this controller here.
	/// </summary>
	public virtual void initialize(NetworkPlayerScript theNetworkPlayerScript)
	{
		networkPlayerScript = theNetworkPlayerScript;
		teamID = theNetworkPlayerScript.teamID;
		if (NetworkFunctions.network.isServer)
		{
			DynamicObjectPooler.InitPlayerPool(this, true);
			setInvincible(spawnProtectionTime);
			return;
		}
		if (networkPlayerScript.isMine() && !firstPersonArmInstance && (bool)firstPersonArmPrefab)
		{
			firstPersonArmInstance = UnityEngine.Object.Instantiate(firstPersonArmPrefab);
		}
		if ((bool)theCharacter)
		{
			theCharacter.initialize(this);
		}
		if ((bool)hudObject)
		{
			hudObject.SetAsPlayer(gameObject);
		}
		targetPoint = lookPoint = endPoint = gunPoint = transform.position + transform.forward * 10f + Vector3.up * 1.5f;
		setInvincible(spawnProtectionTime);
	}

	/// <summary>
	/// Takes a character from the pool for this player, at this object's place, as a child.
	/// </summary>
	public virtual void instantiateCharacter(int type)
	{
		currentTypeID = type;
		DynamicObjectPooler.InitPlayerPool(this, NetworkFunctions.network.isServer);
		theCharacter = DynamicObjectPooler.SpawnPlayer(transform.position, transform.rotation);
		if ((bool)theCharacter)
		{
			theCharacter.transform.parent = transform;
		}
	}

	public virtual void setPlayerName(string theName)
	{
		playerName = theName;
		gameObject.name = theName;
	}

	public virtual void setClanName(string theClanName)
	{
		clanName = theClanName;
	}

	public virtual Transform getPlayerTransform()
	{
		return (bool)theCharacter ? theCharacter.transform : null;
	}

	public virtual WeaponsController getWeaponsController()
	{
		if (!weaponsControllerScript && (bool)theCharacter)
		{
			weaponsControllerScript = (WeaponsController)theCharacter.GetComponent(typeof(WeaponsController));
		}
		return weaponsControllerScript;
	}

	public virtual Camera getPlayerCamera()
	{
		return playerCamera;
	}

	public virtual void setPlayerCamera(Camera theCamera)
	{
		playerCamera = theCamera;
	}

	public virtual void Update()
	{
		if (NetworkFunctions.network.isServer || !theCharacter || networkPlayerScript.playerID == -1)
		{
			return;
		}
		if (networkPlayerScript.isMine())
		{
			if (GameControllerScript.thePlayerController == this)
			{
				updateTargetPoint();
			}
			if ((bool)weaponsControllerScript)
			{
				endPoint = weaponsControllerScript.calculateEndPoint(true, targetPoint);
			}
			if (!isNotControllable && !operable && GameControllerScript.allowKeyInput && !NavMenuViewController.IsVisible())
			{
				getInput();
			}
			else
			{
				isFiringPrimary = false;
				isFiringSecondary = false;
			}
			// In an operable, the action key gets out.
			if ((bool)operable && GameControllerScript.allowKeyInput && !NavMenuViewController.IsVisible() && InputMapper.GetKeyDown("Perform Action"))
			{
				attemptExit();
			}
			if (!operable)
			{
				lookPoint = targetPoint;
			}
			updateGunSpread();
		}
		else
		{
			updateLOD();
		}
		HUDController.SetPlayerInvincible(networkPlayerScript.playerID, isInvincible());
	}

	/// <summary>
	/// The camera follows the viewed player once its character has moved this frame.
	/// </summary>
	public virtual void LateUpdate()
	{
		if (NetworkFunctions.network.isServer || !theCharacter || GameControllerScript.thePlayerController != this)
		{
			return;
		}
		if (!operable && theCharacter.gameObject.activeInHierarchy)
		{
			theCharacter.updateCamera();
		}
		else if ((bool)operable)
		{
			updateOperableCamera();
		}
	}

	/// <summary>
	/// The aim point: what lies under the centre of the view, or a point far ahead.
	/// </summary>
	private void updateTargetPoint()
	{
		Transform cam = (bool)CameraControllerScript.theInstance ? CameraControllerScript.theInstance.transform : null;
		if (!cam)
		{
			return;
		}
		RaycastHit hit;
		if (Physics.Raycast(cam.position, cam.forward, out hit, targetRange, GameControllerScript.theInstance.targetPointIgnoreMask.value))
		{
			targetPoint = hit.point;
		}
		else
		{
			targetPoint = cam.position + cam.forward * targetRange;
		}
	}

	/// <summary>
	/// Characters far from the camera draw with less detail (0 near to 4 far).
	/// </summary>
	private void updateLOD()
	{
		if (Time.time < lodTimer || !CameraControllerScript.theInstance)
		{
			return;
		}
		lodTimer = Time.time + 0.5f;
		float sqrDistance = (theCharacter.transform.position - CameraControllerScript.theInstance.transform.position).sqrMagnitude;
		int state;
		if (sqrDistance < 400f)
		{
			state = 0;
		}
		else if (sqrDistance < 2500f)
		{
			state = 1;
		}
		else if (sqrDistance < 10000f)
		{
			state = 2;
		}
		else if (sqrDistance < 40000f)
		{
			state = 3;
		}
		else
		{
			state = 4;
		}
		if ((bool)theCharacter.GetComponent(typeof(LODGroup)))
		{
			theCharacter.setLODState(state);
		}
	}

	/// <summary>
	/// The local player's controls on foot.
	/// </summary>
	private void getInput()
	{
		WeaponScript gun = (bool)weaponsControllerScript ? weaponsControllerScript.currentGun : null;
		bool firePressed = InputMapper.GetKeyDown("Primary Fire");
		bool fireHeld = InputMapper.GetKey("Primary Fire");
		bool allowFire = GameControllerScript.allowFiring && GameControllerScript.allowMouseInput && !isChangingWeapon && !theCharacter.isDeployingObject();
		isFiringPrimary = fireHeld && allowFire && (bool)gun;
		if ((bool)gun && allowFire && (gun.triggerShot ? firePressed : fireHeld))
		{
			if (theCharacter.isSprinting())
			{
				theCharacter.SendMessage("setSprint", false, SendMessageOptions.DontRequireReceiver);
			}
			if (gun.primaryUseReload && weaponsControllerScript.primaryAmmoCounter >= weaponsControllerScript.primaryAmmoCount)
			{
				requestReload();
			}
			else if (weaponsControllerScript.firePrimaryWeapon())
			{
				OnFired();
				if (gun.burstFire)
				{
					StartCoroutine(fireBurst(2));
				}
			}
		}
		isFiringSecondary = InputMapper.GetKey("Secondary Fire") && allowFire && (bool)gun && (bool)gun.secondaryProjectile;
		if (isFiringSecondary && InputMapper.GetKeyDown("Secondary Fire") && weaponsControllerScript.fireSecondaryWeapon())
		{
			OnFired();
		}
		if (InputMapper.GetKeyDown("Reload"))
		{
			requestReload();
		}
		if ((bool)gun && gun.type != WeaponType.Melee)
		{
			if (GameSettingsController.holdAimKey)
			{
				bool held = InputMapper.GetKey("Aim") && !theCharacter.isSprinting();
				if (held != zooming)
				{
					StartCoroutine(toggleZoom());
				}
			}
			else if (InputMapper.GetKeyDown("Aim"))
			{
				StartCoroutine(toggleZoom());
			}
		}
		for (int i = 0; i < 3; i++)
		{
			if (i != weaponIndex && InputMapper.GetKeyDown("Weapon " + (i + 1)) && (bool)weaponSlot[i])
			{
				changeWeapon(i);
				NetworkFunctions.network.RPC(GameNetworkCommand.SetWeapon, RPCMode.Server, new object[] { ClientScript.serverID, i });
			}
		}
		for (int i = 0; i < 4; i++)
		{
			if (InputMapper.GetKeyDown("Item " + (i + 1)))
			{
				useItem(26 + i, false);
			}
		}
		if (InputMapper.GetKeyDown("Perform Action"))
		{
			tryOperate();
		}
	}

	private IEnumerator fireBurst(int rounds)
	{
		for (int i = 0; i < rounds; i++)
		{
			yield return new WaitForSeconds(weaponsControllerScript.currentGun.primaryWeaponFireRate);
			if (!weaponsControllerScript || !weaponsControllerScript.firePrimaryWeapon())
			{
				yield break;
			}
		}
	}

	/// <summary>
	/// Firing ends spawn protection, here and on the server.
	/// </summary>
	private void OnFired()
	{
		hasFired = true;
		if (isInvincible())
		{
			exitSpawnProtection(0f);
			NetworkFunctions.network.RPC(GameNetworkCommand.ExitSpawnProtection, RPCMode.Server, new object[] { ClientScript.serverID, 0f });
		}
	}

	/// <summary>
	/// Asks the server for a reload when rounds are used and spare rounds remain; it is carried
	/// out when the server answers (NetworkPlayerScript.reloadPrimaryWeapon).
	/// </summary>
	private void requestReload()
	{
		WeaponsController w = weaponsControllerScript;
		if (!w || !w.currentGun || !w.currentGun.primaryUseReload || w.waitForReload || w.isReloadingPrimary())
		{
			return;
		}
		if (w.primaryAmmoCounter <= 0 || w.primaryTotalAmmoCounter >= w.primaryAmmoCount * w.currentGun.primaryClips)
		{
			return;
		}
		w.waitForReload = true;
		NetworkFunctions.network.RPC(GameNetworkCommand.ReloadPrimaryWeapon, RPCMode.Server, new object[] { ClientScript.serverID });
		StartCoroutine(clearReloadWait(w));
	}

	/// <summary>
	/// An unanswered reload request stops blocking the gun after a while.
	/// </summary>
	private IEnumerator clearReloadWait(WeaponsController w)
	{
		yield return new WaitForSeconds(3f);
		if ((bool)w)
		{
			w.waitForReload = false;
		}
	}

	/// <summary>
	/// Damage dealt to this player by the local client: a projectile or knife of the local player,
	/// the fall and wall checks of the local player's own character, a mine or a zone. It goes to
	/// the server, which applies armour and kills. Methods: 0 generic or armour piercing, 1 run
	/// over, 4 mine, 5 bullet, 6 sniper round, 7 headshot, 8 knife, 9 grenade, 10 zone, 11 a
	/// .50 round in the chest, -1 and -2 environment. A bullet in the head collider
	/// ("Head_Collision_9", sent as its last 11 characters) becomes a headshot; the arm and leg
	/// zones (Collision_1, Collision_2) take half and three quarters.
	/// </summary>
	public virtual void applyPlayerDamage(int dmg, string hitZone, int attackerID, int method)
	{
		if (!networkPlayerScript || networkPlayerScript.playerID == -1 || dmg <= 0)
		{
			return;
		}
		int receiverID = networkPlayerScript.playerID;
		if (hitZone == "Collision_9" && (method == 0 || method == 5 || method == 6))
		{
			method = 7;
		}
		else if (hitZone == "Collision_1")
		{
			dmg = (int)(dmg * 0.5f);
		}
		else if (hitZone == "Collision_2")
		{
			dmg = (int)(dmg * 0.75f);
		}
		if (NetworkFunctions.network.isServer)
		{
			// On the server the player object sits under its game session.
			GameSession session = (bool)transform.parent ? (GameSession)transform.parent.GetComponent(typeof(GameSession)) : null;
			if ((bool)session)
			{
				ClientScript.theInstance.applyPlayerDamage2(dmg, session.id, receiverID, attackerID, method, Time.time);
			}
			return;
		}
		if (attackerID == ClientScript.playerID && receiverID != attackerID)
		{
			// A hit marker and the shot count for the shooter.
			hitMarkerTime = Time.time;
			if ((bool)GameControllerScript.thePlayerController)
			{
				GameControllerScript.thePlayerController.hitMarkerTime = Time.time;
			}
			if (method == 5 || method == 6 || method == 7 || method == 11 || method == 0)
			{
				ClientScript.matchStats.shotsHit++;
			}
			if (isInvincible())
			{
				GameControllerScript.printMessage(Language.getText("HUD", "Spawn Protection: Can't damage target!"), Color.yellow);
			}
		}
		NetworkFunctions.network.RPC(GameNetworkCommand.ApplyPlayerDamage_server, RPCMode.Server, new object[] { dmg, ClientScript.sessionID, receiverID, attackerID, method });
	}

	// ---- camera and zoom

	/// <summary>
	/// True when the view is the primary one: first person on foot, the seat's own view in an
	/// operable (otherwise its chase camera).
	/// </summary>
	public virtual bool getCameraPrimaryPosition()
	{
		if ((bool)operable)
		{
			OperableSeat seat = operable.getPlayerSeat(this);
			if (!seat || !seat.secondaryPosition)
			{
				return true;
			}
			return operableCameraPrimary && (bool)seat.primaryPosition;
		}
		return true;
	}

	public virtual bool isZooming()
	{
		return zooming;
	}

	/// <summary>
	/// Aiming down the sights: zoomed with a gun in hand, on foot.
	/// </summary>
	public virtual bool isIronSight()
	{
		return zooming && !operable && (bool)weaponsControllerScript && (bool)weaponsControllerScript.currentGun;
	}

	public virtual IEnumerator toggleZoom()
	{
		zooming = !zooming;
		if (zooming && (bool)theCharacter && theCharacter.isSprinting())
		{
			theCharacter.SendMessage("setSprint", false, SendMessageOptions.DontRequireReceiver);
		}
		yield return null;
		updateZoom();
	}

	/// <summary>
	/// Applies the zoom state to the view of the viewed player: field of view, the scope (a scope
	/// texture hides the first-person arms) and the HUD reticle.
	/// </summary>
	public virtual void updateZoom()
	{
		WeaponScript gun = (bool)weaponsControllerScript ? weaponsControllerScript.currentGun : null;
		float fov = 60f;
		if (zooming && (bool)gun)
		{
			fov = gun.zoom;
		}
		zoomCam(fov);
		if (GameControllerScript.thePlayerController != this || NetworkFunctions.network.isServer)
		{
			return;
		}
		bool scoped = zooming && (bool)weaponsControllerScript && (bool)weaponsControllerScript.scopeTexture;
		if ((bool)FirstPersonScript.theInstance && !operable && getCameraPrimaryPosition())
		{
			FirstPersonScript.theInstance.setVisible(!scoped);
			setCurrentWeaponVisible(!scoped, true);
		}
		if ((bool)gun && (bool)gun.scopeCamera)
		{
			gun.scopeCamera.enabled = zooming;
		}
		if ((bool)HUDController.instance && (bool)HUDController.instance.hud)
		{
			HUDController.instance.hud.SetScopeTexture((bool)weaponsControllerScript ? weaponsControllerScript.scopeTexture : null, scoped);
			HUDController.instance.hud.OnToggleZoom(zooming);
		}
	}

	/// <summary>
	/// Sets the field of view; the camera follows only for the viewed player.
	/// </summary>
	public virtual void zoomCam(float fov)
	{
		fieldOfView = fov;
		if (GameControllerScript.thePlayerController == this && (bool)CameraControllerScript.theInstance && (bool)CameraControllerScript.theInstance.mainCamera)
		{
			CameraControllerScript.theInstance.mainCamera.fieldOfView = fov;
		}
	}

	/// <summary>
	/// The viewed player's crosshair opens with the spread of the next shot.
	/// </summary>
	public virtual void updateGunSpread()
	{
		if (!weaponsControllerScript || !weaponsControllerScript.currentGun)
		{
			return;
		}
		recoilSensitivity = weaponsControllerScript.currentGun.recoilSensitivity;
		if (GameControllerScript.thePlayerController != this || !HUDController.instance || !HUDController.instance.hud)
		{
			return;
		}
		float degrees = weaponsControllerScript.getSpread();
		float pixels = (float)(Math.Tan(degrees * Mathf.Deg2Rad) / Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad)) * Screen.height * 0.5f;
		HUDController.instance.hud.UpdateCrosshairSpread((int)pixels, 0);
	}

	private void updateOperableCamera()
	{
		if (!CameraControllerScript.theInstance)
		{
			return;
		}
		float scroll = InputMapper.GetAxis("Change Camera");
		if (Mathf.Abs(scroll) >= 0.35f)
		{
			operableCameraPrimary = !operableCameraPrimary;
		}
		OperableSeat seat = operable.getPlayerSeat(this);
		if (!seat)
		{
			return;
		}
		Transform view = getCameraPrimaryPosition() ? seat.primaryPosition : seat.secondaryPosition;
		if (!view)
		{
			view = (bool)seat.primaryPosition ? seat.primaryPosition : seat.transform;
		}
		Transform cam = CameraControllerScript.theInstance.transform;
		cam.position = view.position;
		cam.rotation = view.rotation;
		if (networkPlayerScript.isMine())
		{
			updateTargetPoint();
		}
	}

	// ---- weapons

	/// <summary>
	/// Shows or hides the gun in hand; force applies it even while it is hidden for a distant
	/// character's level of detail.
	/// </summary>
	public virtual void setCurrentWeaponVisible(bool value)
	{
		setCurrentWeaponVisible(value, false);
	}

	public virtual void setCurrentWeaponVisible(bool value, bool force)
	{
		for (int i = 0; i < weaponSlot.Length; i++)
		{
			WeaponScript w = weaponSlot[i];
			if (!w)
			{
				continue;
			}
			bool visible = value && i == weaponIndex;
			if (visible && !force && (bool)theCharacter && theCharacter.lodState >= 4 && GameControllerScript.thePlayerController != this && !(bool)w.lod)
			{
				visible = false;
			}
			foreach (Renderer r in w.renderers)
			{
				if ((bool)r)
				{
					r.enabled = visible;
				}
			}
			foreach (Light l in w.lights)
			{
				if ((bool)l)
				{
					l.enabled = visible;
				}
			}
			if (!visible)
			{
				w.hideMuzzleFlash();
			}
		}
	}

	/// <summary>
	/// Changes to a weapon slot (0 primary, 1 secondary, 2 melee). The old gun's counters stay on
	/// it; a zoom is dropped.
	/// </summary>
	public virtual void changeWeapon(int slot)
	{
		if (slot < 0 || slot >= weaponSlot.Length || slot == weaponIndex)
		{
			return;
		}
		setWeapon(slot);
	}

	/// <summary>
	/// Takes the gun of a slot in hand at once.
	/// </summary>
	public virtual void setWeapon(int slot)
	{
		if (slot < 0 || slot >= weaponSlot.Length)
		{
			return;
		}
		if (zooming)
		{
			zooming = false;
			updateZoom();
		}
		weaponIndex = slot;
		if ((bool)gameObject && gameObject.activeInHierarchy)
		{
			StartCoroutine(equipWeapon(slot));
		}
	}

	/// <summary>
	/// Puts the gun of a slot in the character's hands (and the first-person view for the viewed
	/// player).
	/// </summary>
	public virtual IEnumerator equipWeapon(int slot)
	{
		WeaponScript w = weaponSlot[slot];
		if (!w || !theCharacter)
		{
			yield break;
		}
		isChangingWeapon = true;
		weaponIndex = slot;
		if (NetworkFunctions.network.isServer)
		{
			getWeaponsController().initWeapon(w);
			isChangingWeapon = false;
			yield break;
		}
		theCharacter.initWeapon(w);
		setCurrentWeaponVisible(true);
		if (GameControllerScript.thePlayerController == this && (bool)FirstPersonScript.theInstance && FirstPersonScript.gunOwner == theCharacter && getCameraPrimaryPosition() && !operable)
		{
			FirstPersonScript.theInstance.setGun(slot, w, currentTypeID);
			theCharacter.updateGunSightPosition();
		}
		yield return null;
		isChangingWeapon = false;
	}

	// ---- items

	/// <summary>
	/// Uses the item in an equipment slot (grenades and deployables): the placement is tested
	/// first when the item needs room (DeployZone calls back with checkedCollision), then the
	/// server is asked, and every client deploys it (deployObject).
	/// </summary>
	public virtual void useItem(int slot, bool checkedCollision)
	{
		if (!networkPlayerScript.isMine() || Time.time < nextUseItemTime || !theCharacter)
		{
			return;
		}
		InventoryItem item = (InventoryController.equipedItems != null && slot >= 0 && slot < InventoryController.equipedItems.Length) ? InventoryController.equipedItems[slot] : null;
		if (item == null || InventoryController.getItemCount(item.id) <= 0)
		{
			return;
		}
		ItemScript itemScript = InventoryController.theInstance.masterItemList[item.id];
		DeployableObject deployable = ((bool)itemScript && (bool)itemScript.spawnable) ? itemScript.spawnable as DeployableObject : null;
		if (!deployable)
		{
			return;
		}
		if (!deployable.allowInfantry && !operable)
		{
			GameControllerScript.printMessage(Language.getText("HUD", "Can't deploy that here!"), Color.yellow);
			return;
		}
		if (!deployable.allowWhileFalling && !theCharacter.motor.grounded)
		{
			GameControllerScript.printMessage(Language.getText("HUD", "Can't deploy that here!"), Color.yellow);
			return;
		}
		Vector3 position = theCharacter.transform.position + theCharacter.transform.forward * 1.5f;
		Quaternion rotation = Quaternion.Euler(0f, theCharacter.transform.eulerAngles.y, 0f);
		if (!deployable.alwaysDeploy)
		{
			RaycastHit hit;
			if (Physics.Raycast(position + Vector3.up, -Vector3.up, out hit, 3f, GameControllerScript.theInstance.deployIgnoreMask.value))
			{
				position = hit.point;
			}
			if ((bool)deployable.deployZone && !checkedCollision && (bool)ClientScript.theInstance.deployZone)
			{
				DeployZone zone = UnityEngine.Object.Instantiate(ClientScript.theInstance.deployZone);
				zone.StartCoroutine(zone.checkCollision(this, slot, position, rotation, deployable.deployZone));
				return;
			}
		}
		else
		{
			position = targetPoint;
		}
		// A consumable's own rules say whether it may be used now (an empty answer allows); the
		// target is its user.
		if ((bool)deployable.consumableBehavior)
		{
			int me = networkPlayerScript.playerID;
			string refusal = deployable.consumableBehavior.allowConsume(ClientScript.players[me], ClientScript.players[deployable.consumableBehavior.getTargetPlayer(me, -1)]);
			if (refusal != string.Empty)
			{
				GameControllerScript.printMessage(refusal, Color.yellow);
				return;
			}
		}
		nextUseItemTime = Time.time + 1f;
		// A consumable's behaviour also runs on the server, made there from the class name the
		// deployable names, else from its own behaviour's.
		string consumeScript = deployable.consumableScriptName != string.Empty ? deployable.consumableScriptName : (bool)deployable.consumableBehavior ? deployable.consumableBehavior.GetType().Name : string.Empty;
		NetworkFunctions.network.RPC(GameNetworkCommand.Server_useItem, RPCMode.Server, new object[] { ClientScript.serverID, slot, -1, position, rotation, deployable.controllerScriptName, consumeScript, deployable.createInstanceOnServer, -1 });
	}

	/// <summary>
	/// The server accepted an item this player used: the object is made (or taken from the
	/// dynamic objects when the server created it), put in the character's hand and deployed at
	/// the end of the deploy animation.
	/// </summary>
	public virtual void deployObject(int networkID, int itemID, int health, Vector3 position, Quaternion rotation, int targetPlayerID)
	{
		if (NetworkFunctions.network.isServer || !theCharacter || itemID < 0)
		{
			return;
		}
		DeployableObject deployable = null;
		if (networkID >= 0 && networkID < ClientScript.dynamicObjects.Length && ClientScript.dynamicObjects[networkID] != null)
		{
			deployable = ClientScript.dynamicObjects[networkID].spawnable as DeployableObject;
		}
		if (!deployable)
		{
			ItemScript itemScript = InventoryController.theInstance.masterItemList[itemID];
			DeployableObject prefab = ((bool)itemScript && (bool)itemScript.spawnable) ? itemScript.spawnable as DeployableObject : null;
			if (!prefab)
			{
				return;
			}
			deployable = UnityEngine.Object.Instantiate(prefab, position, rotation);
			deployable.id = networkID;
			deployable.itemID = itemID;
		}
		deployable.ownerID = networkPlayerScript.playerID;
		deployable.health = health;
		deployable.init(position, rotation);
		bool firstPerson = theCharacter.theAnimationController.isCurrentView && (bool)FirstPersonScript.theInstance;
		Transform hand = firstPerson ? FirstPersonScript.theInstance.rightGun : theCharacter.rightGun;
		deployable.transform.parent = hand;
		deployable.transform.localPosition = Vector3.zero;
		deployable.transform.localRotation = Quaternion.identity;
		theCharacter.grenade = deployable.transform;
		deployable.gameObject.SetActive(true);
		deployable.SendMessage("OnNetworkAwake", false, SendMessageOptions.DontRequireReceiver);
		// The item's consumable behaviour runs on every client as on the server (a med kit heals
		// the client's own copy of the player).
		if ((bool)deployable.consumableBehavior)
		{
			deployable.consumableBehavior.OnConsume(networkID, ClientScript.players[networkPlayerScript.playerID], targetPlayerID != -1 ? ClientScript.players[targetPlayerID] : null);
		}
		if (firstPerson)
		{
			deployable.setFPSmode(true);
		}
		theCharacter.theAnimationController.playDeployAnimation(this, deployable, "deploy", targetPlayerID != -1 && targetPlayerID != networkPlayerScript.playerID);
		if (networkPlayerScript.isMine() && (bool)HUDController.instance)
		{
			int slot = InventoryController.getItemSlot(itemID);
			if (slot != -1)
			{
				HUDController.instance.UpdateConsumableCount(slot, InventoryController.getItemCount(itemID));
			}
		}
	}

	// ---- operables

	/// <summary>
	/// Perform Action near an operable asks the server for a seat: the driver's if free, else the
	/// first free one.
	/// </summary>
	private void tryOperate()
	{
		Collider[] near = Physics.OverlapSphere(theCharacter.transform.position + Vector3.up, 3f);
		foreach (Collider c in near)
		{
			OperableController oc = (OperableController)c.transform.root.GetComponent(typeof(OperableController));
			if (!oc || !oc.spawnable || oc.spawnable.id == -1)
			{
				continue;
			}
			if (ClientScript.teamCount != 0 && oc.teamID != -1 && oc.teamID != teamID)
			{
				continue;
			}
			for (int seat = 0; seat < oc.seats.Length; seat++)
			{
				if ((bool)oc.seats[seat] && !oc.seats[seat].playerController)
				{
					NetworkFunctions.network.RPC(GameNetworkCommand.OnOperate, RPCMode.Server, new object[] { ClientScript.serverID, oc.spawnable.id, seat });
					return;
				}
			}
		}
	}

	/// <summary>
	/// Leaves the operable: the exit point beside it is tested for room (ExitZone), then the
	/// server is asked; a bail-out (leaving the driver's seat in the air) is allowed anywhere.
	/// </summary>
	public virtual void attemptExit()
	{
		if (!operable || !networkPlayerScript.isMine())
		{
			return;
		}
		StartCoroutine(m_attemptExit());
	}

	private IEnumerator m_attemptExit()
	{
		OperableController oc = operable;
		OperableSeat seat = oc.getPlayerSeat(this);
		Transform ot = oc.transform;
		Vector3 exitPosition = ot.position - (ot.rotation * Vector3.right) * (oc.bounds.extents.x + 1f);
		bool bail = (bool)seat && seat == oc.driverSeat && !Physics.Raycast(ot.position, -Vector3.up, 3f, GameControllerScript.theInstance.exitVehicleIgnoreMask.value);
		if (!bail && (bool)ClientScript.theInstance.exitZone && (bool)theCharacter)
		{
			ExitZone zone = UnityEngine.Object.Instantiate(ClientScript.theInstance.exitZone);
			yield return zone.StartCoroutine(zone.checkCollision(exitPosition, Quaternion.identity, theCharacter.controller));
			if (zone.isColliding)
			{
				exitPosition = ot.position + (ot.rotation * Vector3.right) * (oc.bounds.extents.x + 1f);
			}
		}
		if (operable == oc)
		{
			NetworkFunctions.network.RPC(GameNetworkCommand.ExitOperable, RPCMode.Server, new object[] { ClientScript.serverID, exitPosition, ot.position, ot.rotation, bail });
		}
	}

	/// <summary>
	/// The server moved this player out of its operable (the operable's new place is given): the
	/// seat is freed and the character takes over again.
	/// </summary>
	public virtual void OnExit(Vector3 operablePosition, Quaternion operableRotation, bool bail)
	{
		if ((bool)operable && NetworkFunctions.network.isClient)
		{
			operable.transform.position = operablePosition;
			operable.transform.rotation = operableRotation;
		}
		OnExit(bail);
	}

	public virtual void OnExit(bool bail)
	{
		OperableController oc = operable;
		if ((bool)oc)
		{
			oc.removePlayer(this, bail);
		}
		operable = null;
		operableCameraPrimary = false;
		if (NetworkFunctions.network.isServer || !theCharacter)
		{
			return;
		}
		theCharacter.gameObject.SetActive(true);
		RCUtils.SetChildrenActive(theCharacter.transform, true);
		if (GameControllerScript.thePlayerController == this)
		{
			GameControllerScript.setView(this);
		}
		int slot = weaponIndex == -1 ? 0 : weaponIndex;
		weaponIndex = -1;
		setWeapon(slot);
	}

	// ---- spawn protection

	public virtual bool isInvincible()
	{
		return Time.time < invincibleUntil;
	}

	public virtual float getInvincibleTimeRemaining()
	{
		return Mathf.Max(0f, invincibleUntil - Time.time);
	}

	/// <summary>
	/// Protects the player for the given seconds. A longer protection than the spawn's is the
	/// spawn zone's; leaving the zone may end it (allowExitSpawnProtection).
	/// </summary>
	public virtual void setInvincible(float duration)
	{
		if (duration > spawnProtectionTime)
		{
			spawnProtectionExtended = true;
		}
		invincibleUntil = Time.time + duration;
	}

	/// <summary>
	/// Ends the protection after delay seconds (at once with 0).
	/// </summary>
	public virtual void exitSpawnProtection(float delay)
	{
		invincibleUntil = Mathf.Min(invincibleUntil, Time.time + delay);
		spawnProtectionExtended = false;
	}

	/// <summary>
	/// A spawn zone may extend the protection once a life, on foot, before the player has fired.
	/// </summary>
	public virtual bool allowEnterSpawnProtection()
	{
		return !spawnProtectionExtended && !hasFired && !operable;
	}

	public virtual bool allowExitSpawnProtection()
	{
		return spawnProtectionExtended;
	}

	// ---- chat and speech

	/// <summary>
	/// Shows what the player said above the name tag.
	/// </summary>
	public virtual void showChat(string message)
	{
		if ((bool)networkPlayerScript)
		{
			HUDController.ShowPlayerChat(networkPlayerScript.playerID, message);
		}
	}

	/// <summary>
	/// Plays a voice line in the voice of the player's team once the character is there.
	/// </summary>
	public virtual IEnumerator OnSpeak(int speechID)
	{
		while ((bool)this && !theCharacter)
		{
			yield return null;
		}
		if ((bool)theCharacter && (bool)theCharacter.soundEffectController)
		{
			theCharacter.soundEffectController.speak(speechID, teamID);
		}
	}

	public virtual void OnDestroy()
	{
		if (NetworkFunctions.network != null && NetworkFunctions.network.isClient && (bool)networkPlayerScript)
		{
			HUDController.HidePlayer(networkPlayerScript.playerID);
		}
		if (GameControllerScript.thePlayerController == this)
		{
			GameControllerScript.thePlayerController = null;
		}
	}
}
