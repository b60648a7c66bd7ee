/*
 * Holds one player's networked state and mirrors it onto that player's PlayerController and
 * WeaponsController. On a server it mostly stores the received position, rotation, aim point and
 * weapon slot. On a client it smooths remote players toward values delivered by the syncNetwork_
 * methods, using last/target/current triples and per-channel timers that updateInterpolationTime
 * restarts. It also replays remote shots in Update by stepping local bullet counters up to the
 * totals the server sends. Awake disables the component and initializeNetworkPlayer_Client is what
 * enables it, so on clients Update runs only after initialization. Teardown goes through
 * destructorImmediate or the destructorYield coroutine.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class NetworkPlayerScript : MonoBehaviour
{
	[NonSerialized]
	public PlayerController thePlayerController;

	[NonSerialized]
	public WeaponsController theWeaponsController;

	[NonSerialized]
	public NetworkCharacterScript networkCharacter;

	[NonSerialized]
	public Transform theCharacterTransform;

	/// <summary>
	/// -1 means no id has been assigned yet; isMine treats -1 as not owned.
	/// </summary>
	[NonSerialized]
	public int playerID = -1;

	[NonSerialized]
	public int teamID = -1;

	[NonSerialized]
	public int typeID = -1;

	[NonSerialized]
	public int infantryClass = -1;

	/// <summary>
	/// target* is the newest received value, last* is where the current blend starts, and current*
	/// is the smoothed value handed out each frame.
	/// </summary>
	[NonSerialized]
	public Vector3 targetPosition = Vector3.zero;

	[NonSerialized]
	public Quaternion targetRotation = Quaternion.identity;

	[NonSerialized]
	public Vector3 targetPoint = Vector3.zero;

	[NonSerialized]
	public Vector3 currentPosition = Vector3.zero;

	[NonSerialized]
	public Quaternion currentRotation = Quaternion.identity;

	[NonSerialized]
	public Vector3 currentTargetPoint = Vector3.zero;

	[NonSerialized]
	public Vector3 lastPosition = Vector3.zero;

	[NonSerialized]
	public Quaternion lastRotation = Quaternion.identity;

	[NonSerialized]
	public Vector3 lastTargetPoint = Vector3.zero;

	[NonSerialized]
	public Vector3 playerVelocity = Vector3.zero;

	[NonSerialized]
	public float lastFire = -10f;

	[NonSerialized]
	public Vector3 lastFirePosition;

	[NonSerialized]
	public float lastFireRotationY;

	[NonSerialized]
	public bool threatDetector;

	[NonSerialized]
	public bool rocketCamera;

	/// <summary>
	/// Sized in Awake; boolValues[0] starts true and boolValues[3] stores the zoom state on a
	/// server.
	/// </summary>
	[NonSerialized]
	public Quaternion[] rotationValues;

	[NonSerialized]
	public Vector3[] vector3Values;

	[NonSerialized]
	public float[] floatValues;

	[NonSerialized]
	public bool[] boolValues;

	[NonSerialized]
	public int[] intValues;

	[NonSerialized]
	public int groundMaterial;

	/// <summary>
	/// -1 means unknown. The Total counters come from the network, and Update replays shots while
	/// the local counter is behind its total.
	/// </summary>
	public int primaryBulletCounter = -1;

	public int secondaryBulletCounter = -1;

	public int primaryTotalBulletCounter = -1;

	public int secondaryTotalBulletCounter = -1;

	/// <summary>
	/// Counts the shots already replayed on this peer; -1 pauses replay until updateBulletCount
	/// seeds it again.
	/// </summary>
	public int localPrimaryBulletCounter = -1;

	public int localSecondaryBulletCounter = -1;

	[NonSerialized]
	public int spawnIndex;

	[NonSerialized]
	public Vector3 spawnLocation;

	private Rigidbody m_rigidbody;

	private bool isInitialized;

	private int sessionIndex;

	/// <summary>
	/// The default 0.15 s is replaced by each message's interpolationTime and set to 0.1 s by
	/// clearInterpolation.
	/// </summary>
	private float latencyTime = 0.15f;

	private float interpolationTime = 0.15f;

	/// <summary>
	/// Hold the Time.time at which each channel's blend began; the lerp factor is measured from
	/// these.
	/// </summary>
	private float interpolatePositionTimer;

	private float interpolateRotationTimer;

	private float interpolateTargetPointTimer;

	private Vector3 velocity;

	private float mainSyncTimer;

	private float slowSyncTimer;

	private float syncRate;

	private float primaryWeaponTimer;

	private float secondaryWeaponTimer;

	private float playerSpeed;

	private float resetLocalBulletTimer;

	/// <summary>
	/// Per-slot server-side ammo totals. The three entries are indexed by the PlayerController
	/// weaponIndex in refillWeaponClips(int, int).
	/// </summary>
	private int[] primaryNetworkTotalAmmoCount;

	private int[] secondaryNetworkTotalAmmoCount;

	/// <summary>
	/// On a server this is the slot last set through setWeapon, and syncNetworkAllStates sends it
	/// when it is not 0.
	/// </summary>
	public int weaponSlot;

	public virtual void Awake()
	{
		// Disabled so Update cannot touch the controllers before initializeNetworkPlayer has
		// filled theCharacterTransform, m_rigidbody and theWeaponsController.
		enabled = false;
		thePlayerController = (PlayerController)GetComponent(typeof(PlayerController));
		networkCharacter = (NetworkCharacterScript)GetComponent(typeof(NetworkCharacterScript));
		// Seconds between sends; for example, a sendRate of 20 gives 0.05.
		syncRate = 1f / GameNetwork.sendRate;
		rotationValues = new Quaternion[1];
		vector3Values = new Vector3[3];
		floatValues = new float[1];
		boolValues = new bool[4];
		intValues = new int[1];
		primaryNetworkTotalAmmoCount = new int[3];
		secondaryNetworkTotalAmmoCount = new int[3];
		boolValues[0] = true;
	}

	public virtual void Start()
	{
		// Starting the timers at Time.time makes the first lerp factors begin at 0.
		interpolatePositionTimer = Time.time;
		interpolateRotationTimer = Time.time;
		interpolateTargetPointTimer = Time.time;
	}

	public virtual void setThreatDetector(bool value)
	{
		threatDetector = value;
	}

	public virtual void setRocketCamera(bool value)
	{
		rocketCamera = value;
	}

	public virtual void Update()
	{
		// Only remote copies on a connected peer go on; the owner's own player and offline play
		// return here.
		if (isMine() || NetworkFunctions.network.peerType == NetworkPeerType.Disconnected)
		{
			return;
		}
		// Turns off the scope camera on guns carried by remote players other than the one being
		// viewed.
		if (GameControllerScript.thePlayerController != thePlayerController && !thePlayerController.networkPlayerScript.isMine() && (bool)thePlayerController.weaponsControllerScript && (bool)thePlayerController.weaponsControllerScript.currentGun && (bool)thePlayerController.weaponsControllerScript.currentGun.scopeCamera && (bool)thePlayerController.weaponsControllerScript.currentGun.scopeMaterial)
		{
			thePlayerController.weaponsControllerScript.currentGun.scopeCamera.enabled = false;
		}
		if ((bool)theWeaponsController)
		{
			ProjectileBehavior secondaryProjectile = theWeaponsController.secondaryProjectile;
			// Guided-rocket and rocket-truck secondaries get their end point computed with false;
			// every other weapon uses true.
			if ((bool)secondaryProjectile && (secondaryProjectile.GetType() == typeof(ArtilleryGuidedRockets) || secondaryProjectile.GetType() == typeof(ArtilleryRocketTrucks)))
			{
				thePlayerController.endPoint = theWeaponsController.calculateEndPoint(false, thePlayerController.targetPoint);
			}
			else
			{
				thePlayerController.endPoint = theWeaponsController.calculateEndPoint(true, thePlayerController.targetPoint);
			}
			// Shot replay example: the total is 12 and the local counter is 9. One shot fires this
			// frame and the counter becomes 10, then later frames fire until it reaches 12. A
			// failed fire leaves the counter unchanged, so it is retried next frame.
			if (localPrimaryBulletCounter > -1)
			{
				// Clamps when the total falls below the local count, so replay does not run ahead
				// of the server.
				if (localPrimaryBulletCounter > primaryTotalBulletCounter)
				{
					localPrimaryBulletCounter = primaryTotalBulletCounter;
				}
				if (localPrimaryBulletCounter < primaryTotalBulletCounter)
				{
					// With triggerShot the shot is aimed at gunPoint through
					// firePrimaryWeapon(Vector3); otherwise the weapons controller fires using its
					// own state.
					bool primaryFired = (theWeaponsController.triggerShot ? firePrimaryWeapon(thePlayerController.gunPoint) : theWeaponsController.firePrimaryWeapon());
					if (primaryFired)
					{
						// A backlog of more than 5 collapses after one successful shot. For
						// example, local 3 and total 10 fires once and then jumps to 10.
						if (primaryTotalBulletCounter - localPrimaryBulletCounter > 5)
						{
							localPrimaryBulletCounter = primaryTotalBulletCounter;
						}
						else
						{
							localPrimaryBulletCounter++;
						}
					}
				}
			}
			// These returns end Update, so the secondary check is the last step of the frame.
			if (localSecondaryBulletCounter <= -1)
			{
				return;
			}
			if (localSecondaryBulletCounter > secondaryTotalBulletCounter)
			{
				localSecondaryBulletCounter = secondaryTotalBulletCounter;
			}
			if (localSecondaryBulletCounter >= secondaryTotalBulletCounter)
			{
				return;
			}
			bool secondaryFired = (theWeaponsController.triggerShotSecondary ? fireSecondaryWeapon(thePlayerController.gunPoint) : theWeaponsController.fireSecondaryWeapon());
			if (secondaryFired)
			{
				if (secondaryTotalBulletCounter - localSecondaryBulletCounter > 5)
				{
					localSecondaryBulletCounter = secondaryTotalBulletCounter;
				}
				else
				{
					localSecondaryBulletCounter++;
				}
			}
		}
	}

	public virtual void updateInterpolation()
	{
		// Position and rotation are only blended while the player is not in an operable. The
		// results are stored in the current* fields and not written to the transform here.
		if (!(bool)thePlayerController.operable)
		{
			currentPosition = getInterpolatedPosition();
			currentRotation = getInterpolatedRotation();
			thePlayerController.updateGunSpread();
		}
		// Vector3.Lerp clamps its factor to 0..1, so the aim blend reaches targetPoint once a full
		// interpolationTime has passed.
		float blendFactor = (Time.time - interpolateTargetPointTimer) / interpolationTime;
		blendFactor = ((!(blendFactor <= 1.4f)) ? 1.4f : blendFactor);
		Vector3 extrapolatedPoint = Vector3.Lerp(lastTargetPoint, targetPoint, blendFactor);
		// Each call moves the current aim 75% of the remaining way toward the blended point. The
		// smoothing is per call, so it depends on frame rate.
		currentTargetPoint = Vector3.Lerp(currentTargetPoint, extrapolatedPoint, 0.75f);
	}

	public virtual void clearInterpolation()
	{
		// Snaps every triple to its target so no blend starts from stale values. The timers are
		// set 0.1 s ahead, so lerp factors stay at 0 until then.
		interpolationTime = 0.1f;
		interpolatePositionTimer = Time.time + interpolationTime;
		interpolateRotationTimer = Time.time + interpolationTime;
		interpolateTargetPointTimer = Time.time + interpolationTime;
		// A NaN in any component makes the sum NaN, so one check covers all three.
		if (float.IsNaN(targetPosition.x + targetPosition.y + targetPosition.z))
		{
			targetPosition = base.transform.position;
		}
		if (float.IsNaN(targetRotation.w + targetRotation.x + targetRotation.y + targetRotation.z))
		{
			targetRotation = base.transform.rotation;
		}
		if (float.IsNaN(targetPoint.x + targetPoint.y + targetPoint.z))
		{
			targetPoint = thePlayerController.targetPoint;
		}
		currentRotation = targetRotation;
		currentPosition = targetPosition;
		currentTargetPoint = targetPoint;
		lastRotation = targetRotation;
		lastPosition = targetPosition;
		lastTargetPoint = targetPoint;
	}

	public virtual void updateBulletCount()
	{
		if ((bool)theWeaponsController)
		{
			// Copies the server-sent counters into the weapons controller, which uses them for
			// display and firing.
			theWeaponsController.primaryAmmoCounter = primaryBulletCounter;
			theWeaponsController.secondaryAmmoCounter = secondaryBulletCounter;
			theWeaponsController.primaryTotalAmmoCounter = primaryTotalBulletCounter;
			theWeaponsController.secondaryTotalAmmoCounter = secondaryTotalBulletCounter;
		}
		// Re-seeds only after 0.5 s have passed since the last reset. Setting the local counters
		// equal to the totals means shots fired before the reset are not replayed. For example, a
		// reset at t=10 stays -1 at t=10.3 and is seeded at t=10.6.
		if (!(Time.time - resetLocalBulletTimer <= 0.5f))
		{
			if (localPrimaryBulletCounter == -1)
			{
				localPrimaryBulletCounter = primaryTotalBulletCounter;
			}
			if (localSecondaryBulletCounter == -1)
			{
				localSecondaryBulletCounter = secondaryTotalBulletCounter;
			}
		}
	}

	public virtual void resetLocalBulletCount()
	{
		// Setting everything to -1 and stamping the timer pauses replay until updateBulletCount
		// seeds the counters again.
		localPrimaryBulletCounter = -1;
		localSecondaryBulletCounter = -1;
		primaryTotalBulletCounter = -1;
		secondaryTotalBulletCounter = -1;
		primaryBulletCounter = -1;
		secondaryBulletCounter = -1;
		resetLocalBulletTimer = Time.time;
	}

	public virtual Vector3 getInterpolatedPosition()
	{
		// The factor is 0 at the timer and 1 after interpolationTime; Vector3.Lerp clamps anything
		// beyond that.
		float lerpFactor = (Time.time - interpolatePositionTimer) / interpolationTime;
		Vector3 blendedPosition = Vector3.Lerp(lastPosition, targetPosition, lerpFactor);
		currentPosition = Vector3.Lerp(currentPosition, blendedPosition, 0.75f);
		if (float.IsNaN(currentPosition.x + currentPosition.y + currentPosition.z))
		{
			currentPosition = targetPosition;
		}
		// When the smoothed position is more than 10 units from the target (squared distance 100),
		// it snaps there and restarts the blend from there, as after a teleport or respawn.
		if (!((currentPosition - targetPosition).sqrMagnitude <= 100f))
		{
			currentPosition = targetPosition;
			lastPosition = currentPosition;
		}
		return currentPosition;
	}

	public virtual Quaternion getInterpolatedRotation()
	{
		float lerpFactor = (Time.time - interpolateRotationTimer) / interpolationTime;
		Quaternion blendedRotation = Quaternion.Lerp(lastRotation, targetRotation, lerpFactor);
		currentRotation = Quaternion.Lerp(currentRotation, blendedRotation, 0.75f);
		if (float.IsNaN(currentRotation.x + currentRotation.y + currentRotation.z + currentRotation.w))
		{
			currentRotation = targetRotation;
		}
		return currentRotation;
	}

	public virtual void setPosition(Vector3 v)
	{
		// A hard placement that bypasses smoothing. On clients the character controller and its
		// anti-hack state are updated with the new position too.
		currentPosition = v;
		setTargetPosition(v);
		setTargetPosition(v);
		theCharacterTransform.position = v;
		if (NetworkFunctions.network.isClient)
		{
			networkCharacter.theCharacterController.setPosition(v);
			networkCharacter.theCharacterController.updateAntiHack();
		}
	}

	public virtual void setRotation(Quaternion q)
	{
		currentRotation = q;
		setTargetRotation(q);
		setTargetRotation(q);
		theCharacterTransform.rotation = q;
	}

	public virtual void setTargetPosition(Vector3 v)
	{
		// A NaN position is replaced by (0, -5000, 0).
		if (float.IsNaN(v.x + v.y + v.z))
		{
			v.x = 0f;
			v.y = -5000f;
			v.z = 0f;
		}
		// Both still zero means no position has been received yet, so the first value is applied
		// to the transform directly.
		if (targetPosition == Vector3.zero && lastPosition == Vector3.zero)
		{
			theCharacterTransform.position = v;
			if ((bool)networkCharacter && (bool)networkCharacter.theCharacterController)
			{
				networkCharacter.theCharacterController.updateAntiHack();
			}
			currentPosition = v;
		}
		// Moves under 0.2 units (squared 0.04) with a vertical change under 0.08 keep the old
		// target. For example, a 0.1-unit sideways step gives 0.01 and is ignored, and playerSpeed
		// is set to 10.
		if (!((v - targetPosition).sqrMagnitude >= 0.04f) && !(Mathf.Abs((v - targetPosition).y) >= 0.08f))
		{
			lastPosition = currentPosition;
			playerSpeed = 10f;
			return;
		}
		// The new blend starts from the current smoothed position, so a new target does not cause
		// a jump.
		lastPosition = currentPosition;
		targetPosition = v;
	}

	public virtual void setTargetRotation(Quaternion q)
	{
		// NaN rotations, or rotations whose components sum to zero, are replaced by identity.
		if (float.IsNaN(q.w + q.x + q.y + q.z) || q.x + q.y + q.z + q.w == 0f)
		{
			q = Quaternion.identity;
		}
		// Both still identity means no rotation has arrived yet, so the first one is applied
		// directly.
		if (targetRotation == Quaternion.identity && lastRotation == Quaternion.identity)
		{
			theCharacterTransform.rotation = q;
			currentRotation = q;
		}
		lastRotation = currentRotation;
		targetRotation = q;
	}

	public virtual void OnSpeak(int speechID)
	{
		if (!NetworkFunctions.network.isServer)
		{
			StartCoroutine(thePlayerController.OnSpeak(speechID));
		}
	}

	public virtual Transform getPlayerTransform()
	{
		return theCharacterTransform;
	}

	public virtual Vector3 getplayerVelocity()
	{
		// The owner reads the physics velocity. Remote players use the estimate built in
		// syncNetwork_Position, and m_rigidbody is only set by initializeNetworkPlayer.
		return (!isMine()) ? playerVelocity : m_rigidbody.velocity;
	}

	public virtual IEnumerator disableTemporarily()
	{
		// Stops Update for 2 seconds; it takes effect only when started as a coroutine.
		enabled = false;
		yield return new WaitForSeconds(2f);
		enabled = true;
	}

	public virtual bool isMine()
	{
		// Can be true only on a client, and only when the id matches the local
		// ClientScript.playerID.
		return playerID != -1 && playerID == ClientScript.playerID && NetworkFunctions.network.isClient;
	}

	public virtual void initializeNetworkPlayer(int sessionID, int id, string playerName, string clanName, int theTypeID, int theInfantryClass, int theTeamID)
	{
		// On a client characterType stays 0, so instantiateCharacter and the log use type 0 whatever
		// theTypeID is. On a server a typeID of -1 also falls back to 0.
		int characterType = 0;
		// Set first so that isMine works in the calls below.
		playerID = id;
		if (NetworkFunctions.network.isServer)
		{
			// On a server the spawn pose is taken from this object's transform. The object is
			// deactivated, renamed and parented under its session, and sessionIndex is kept for
			// the destructors.
			targetPosition = base.transform.position;
			targetRotation = base.transform.rotation;
			SendMessage("initialize", this);
			base.gameObject.SetActive(false);
			base.gameObject.name = playerName;
			base.transform.parent = ServerScript.gameSessions[sessionID].transform;
			sessionIndex = sessionID;
			characterType = theTypeID;
			if (characterType == -1)
			{
				characterType = 0;
			}
			// The pooled character is parented under this object and kept inactive.
			thePlayerController.theCharacter = (CharacterControllerScript)DynamicObjectPooler.SpawnPlayer(targetPosition, targetRotation).GetComponent(typeof(CharacterControllerScript));
			thePlayerController.theCharacter.transform.parent = base.transform;
			thePlayerController.theCharacter.gameObject.SetActive(false);
		}
		else
		{
			thePlayerController.instantiateCharacter(characterType);
		}
		thePlayerController.setPlayerName(playerName);
		thePlayerController.setClanName(clanName);
		// The type passed here is characterType, so typeID ends up as 0 on clients.
		initializeNetworkPlayer(id, characterType, theInfantryClass, theTeamID);
		if (NetworkFunctions.network.isClient)
		{
			networkCharacter.setBoneQuality(0f);
		}
		LogMgr.Log(playerName + " Initialized, Type: " + characterType);
	}

	public virtual void initializeNetworkPlayer(int id, int theTypeID, int theInfantryClass, int theTeamID)
	{
		playerID = id;
		teamID = theTeamID;
		typeID = theTypeID;
		infantryClass = theInfantryClass;
		// These three references are used by Update, setPosition, getplayerVelocity and the weapon
		// methods, so they must be set before any of those run.
		theCharacterTransform = thePlayerController.getPlayerTransform();
		m_rigidbody = (Rigidbody)theCharacterTransform.GetComponent(typeof(Rigidbody));
		theWeaponsController = thePlayerController.getWeaponsController();
		thePlayerController.teamID = theTeamID;
		if (!NetworkFunctions.network.isServer)
		{
			initializeNetworkPlayer_Client(id, theTypeID, theInfantryClass, theTeamID);
		}
	}

	public virtual void initializeNetworkPlayer_Client(int id, int theTypeID, int theInfantryClass, int theTeamID)
	{
		// Remote copies cannot be driven by local input.
		thePlayerController.isNotControllable = !isMine();
		thePlayerController.setPlayerCamera(CameraControllerScript.theInstance.mainCamera);
		if (!isMine())
		{
			// Seeds interpolation from the character's present pose. While the targets are still
			// zero or identity, setTarget* applies the pose directly.
			playerVelocity = Vector3.zero;
			currentPosition = theCharacterTransform.position;
			setTargetPosition(currentPosition);
			currentRotation = theCharacterTransform.rotation;
			setTargetRotation(currentRotation);
		}
		SendMessage("initialize", this);
		if (isMine())
		{
			// The owner's character goes to layer 9. Remote characters go to 17 when there are no
			// teams or the team differs, and to 8 for teammates.
			RCUtils.setLayerRecursivelyNotRaycast(theCharacterTransform, 9);
			HUDController.OnSpawnedPlayer(playerID, theTeamID, theInfantryClass, thePlayerController.playerName);
			VehicleSpawnGUI.DoReset();
		}
		else
		{
			playerVelocity = Vector3.zero;
			if (ClientScript.teamCount == 0 || ClientScript.teamID != teamID)
			{
				RCUtils.setLayerRecursivelyNotRaycast(theCharacterTransform, 17);
			}
			else
			{
				RCUtils.setLayerRecursivelyNotRaycast(theCharacterTransform, 8);
			}
			// A remote player missing from ClientScript.players is destroyed and initialization
			// stops here, so the component is never enabled.
			if (ClientScript.players[playerID] == null)
			{
				Debug.LogWarning("Player " + playerID + " not found!");
				destructorImmediate(true, 0);
				return;
			}
			HUDController.instance.OnPlayerJoined(playerID, ClientScript.players[playerID].adminRole, teamID, infantryClass, thePlayerController.playerName, thePlayerController.clanName, ClientScript.players[playerID].level);
		}
		Player player = ClientScript.players[playerID];
		// Attaches the inventory weapons for slots 0 to 2, then clears the ammo counters of those
		// three slots.
		networkCharacter.theCharacterController.attachWeaponSlot(InventoryController.getWeaponSlot(player, 0).weapon, 0);
		networkCharacter.theCharacterController.attachWeaponSlot(InventoryController.getWeaponSlot(player, 1).weapon, 1);
		networkCharacter.theCharacterController.attachWeaponSlot(InventoryController.getWeaponSlot(player, 2).weapon, 2);
		for (int i = 0; i < 3; i++)
		{
			thePlayerController.weaponSlot[i].primaryAmmoCounter = 0;
			thePlayerController.weaponSlot[i].primaryTotalAmmoCounter = 0;
			thePlayerController.weaponSlot[i].secondaryAmmoCounter = 0;
			thePlayerController.weaponSlot[i].secondaryTotalAmmoCounter = 0;
		}
		// A stored -1 falls back to slot 0. weaponIndex is cleared to -1 before setWeapon receives
		// the chosen slot.
		int weaponIndex = thePlayerController.weaponIndex;
		thePlayerController.weaponIndex = -1;
		if (weaponIndex == -1)
		{
			weaponIndex = 0;
		}
		thePlayerController.setWeapon(weaponIndex);
		if (isMine())
		{
			GameControllerScript.setView(thePlayerController);
			HUDController.OnSpectatedPlayerChanged();
		}
		// Enabling here is what lets Update run for this player.
		enabled = true;
		isInitialized = true;
	}

	public virtual void destructorImmediate(bool playerLeft, int method)
	{
		if (NetworkFunctions.network.isServer)
		{
			// On a server the player is removed from the session it was initialized in.
			ServerScript.gameSessions[sessionIndex].gameModeController.destroyPlayer(playerID, playerLeft);
		}
		else if (GameControllerScript.gameModeController != null && ClientScript.players[playerID] != null)
		{
			GameControllerScript.gameModeController.destroyPlayer(playerID, playerLeft);
		}
		// Takes the player out of any operable it occupies.
		if ((bool)thePlayerController.operable && thePlayerController.operable.removePlayer(thePlayerController, playerLeft) && playerLeft && NetworkFunctions.network.isServer && isMine())
		{
			thePlayerController.operable.applyDamage(10000, string.Empty, ClientScript.serverID, 0);
		}
		if (NetworkFunctions.network.isServer)
		{
			// A server returns the character to the pool and destroys this object after 2 seconds,
			// skipping all client cleanup.
			thePlayerController.theCharacter.Despawn();
			UnityEngine.Object.Destroy(base.gameObject, 2f);
			return;
		}
		// If this was the viewed or owned player, the view is cleared; for the owner, the input
		// axes are also reset.
		if (GameControllerScript.thePlayerController == thePlayerController || isMine())
		{
			GameControllerScript.setView(null);
			if (isMine())
			{
				Input.ResetInputAxes();
			}
		}
		// The death animation plays only when the player died rather than left. Method 7 passes
		// true to OnDeath; other methods pass false.
		if (theCharacterTransform != null && !playerLeft)
		{
			if (method != 7)
			{
				thePlayerController.theCharacter.OnDeath(false, method);
			}
			else
			{
				thePlayerController.theCharacter.OnDeath(true, method);
			}
		}
		// In team games, the local player's chosen type is cleared when its own player is removed.
		if (ClientScript.teamCount != 0 && ClientScript.playerID == playerID)
		{
			ClientScript.theTypeID = -1;
		}
		UnityEngine.Object.Destroy(base.gameObject);
	}

	/// <summary>
	/// A coroutine variant of destructorImmediate. It plays the death when characterVisible is set,
	/// and on a client it does not check the ClientScript.players entry.
	/// </summary>
	public virtual IEnumerator destructorYield(bool playerLeft, bool characterVisible, int method)
	{
		if (NetworkFunctions.network.isServer)
		{
			ServerScript.gameSessions[sessionIndex].gameModeController.destroyPlayer(playerID, playerLeft);
		}
		else if (GameControllerScript.gameModeController != null)
		{
			GameControllerScript.gameModeController.destroyPlayer(playerID, playerLeft);
		}
		if (thePlayerController.operable != null && thePlayerController.operable.removePlayer(thePlayerController, playerLeft) && playerLeft && NetworkFunctions.network.isServer && isMine())
		{
			thePlayerController.operable.applyDamage(10000, string.Empty, ClientScript.serverID, 0);
		}
		if (NetworkFunctions.network.isServer)
		{
			thePlayerController.theCharacter.Despawn();
			UnityEngine.Object.Destroy(base.gameObject, 2f);
			yield break;
		}
		bool isCurrentPlayer = false;
		if (GameControllerScript.thePlayerController == thePlayerController || isMine())
		{
			isCurrentPlayer = true;
			GameControllerScript.setView(null);
			if (isMine())
			{
				Input.ResetInputAxes();
			}
		}
		if (theCharacterTransform != null && characterVisible)
		{
			if (isCurrentPlayer)
			{
				// The viewed player waits 0.1 s after the view is cleared before its character is
				// reactivated for the death.
				yield return new WaitForSeconds(0.1f);
			}
			if (!theCharacterTransform.gameObject.activeSelf)
			{
				theCharacterTransform.gameObject.SetActive(true);
			}
			thePlayerController.theCharacter.OnDeath(false, method);
		}
		if (ClientScript.teamCount != 0 && ClientScript.playerID == playerID)
		{
			ClientScript.theTypeID = -1;
		}
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public virtual void refillWeaponClips()
	{
		refillWeaponClips(false);
	}

	public virtual void refillWeaponClips(bool dontReload)
	{
		// On a server, refilling only clears the per-slot network totals.
		if (NetworkFunctions.network.isServer)
		{
			for (int slotIndex = 0; slotIndex < primaryNetworkTotalAmmoCount.Length; slotIndex++)
			{
				primaryNetworkTotalAmmoCount[slotIndex] = 0;
				secondaryNetworkTotalAmmoCount[slotIndex] = 0;
			}
			return;
		}
		WeaponScript[] slotWeapons = thePlayerController.weaponSlot;
		foreach (WeaponScript slotWeapon in slotWeapons)
		{
			// Clears the stored totals of every slot weapon. The dontReload flag then chooses
			// between refillClips and reloadClips.
			if ((bool)slotWeapon)
			{
				slotWeapon.primaryTotalAmmoCounter = 0;
				slotWeapon.secondaryTotalAmmoCounter = 0;
			}
		}
		if (dontReload)
		{
			theWeaponsController.refillClips();
		}
		else
		{
			theWeaponsController.reloadClips();
		}
	}

	public virtual void refillWeaponClips(int primaryAmmo, int secondaryAmmo)
	{
		// weaponIndex must be 0 to 2 for the server arrays created in Awake.
		int weaponIndex = thePlayerController.weaponIndex;
		if (NetworkFunctions.network.isServer)
		{
			// Totals are reduced and floored at 0; for example, 30 minus 40 leaves 0.
			primaryNetworkTotalAmmoCount[weaponIndex] -= primaryAmmo;
			if (primaryNetworkTotalAmmoCount[weaponIndex] < 0)
			{
				primaryNetworkTotalAmmoCount[weaponIndex] = 0;
			}
			secondaryNetworkTotalAmmoCount[weaponIndex] -= secondaryAmmo;
			if (secondaryNetworkTotalAmmoCount[weaponIndex] < 0)
			{
				secondaryNetworkTotalAmmoCount[weaponIndex] = 0;
			}
		}
		else
		{
			// The client applies the same floor to the active weapon's totals and then reloads.
			theWeaponsController.primaryTotalAmmoCounter -= primaryAmmo;
			if (theWeaponsController.primaryTotalAmmoCounter < 0)
			{
				theWeaponsController.primaryTotalAmmoCounter = 0;
			}
			theWeaponsController.secondaryTotalAmmoCounter -= secondaryAmmo;
			if (theWeaponsController.secondaryTotalAmmoCounter < 0)
			{
				theWeaponsController.secondaryTotalAmmoCounter = 0;
			}
			theWeaponsController.reload();
		}
	}

	public virtual void syncNetworkAllStates(NetworkUser player, Player thePlayer)
	{
		if ((bool)thePlayerController.operable)
		{
			// The ammo values stay 0 when the seat has no weapon.
			int primaryAmmoCounter = 0;
			int secondaryAmmoCounter = 0;
			int primaryTotalAmmoCounter = 0;
			int secondaryTotalAmmoCounter = 0;
			OperableSeat playerSeat = thePlayerController.operable.getPlayerSeat(thePlayerController);
			if ((bool)playerSeat && (bool)playerSeat.weapon)
			{
				primaryAmmoCounter = playerSeat.weapon.primaryAmmoCounter;
				secondaryAmmoCounter = playerSeat.weapon.secondaryAmmoCounter;
				primaryTotalAmmoCounter = playerSeat.weapon.primaryTotalAmmoCounter;
				secondaryTotalAmmoCounter = playerSeat.weapon.secondaryTotalAmmoCounter;
			}
			// Sends the seat, vehicle health and ammo to the single peer given as player.
			NetworkFunctions.network.RPC(GameNetworkCommand.SyncOperableSeat, player, new object[] { thePlayer.id, thePlayerController.operable.spawnable.id, thePlayerController.operable.getPlayerSeat(thePlayerController).index, thePlayerController.operable.spawnable.health, primaryAmmoCounter, secondaryAmmoCounter, primaryTotalAmmoCounter, secondaryTotalAmmoCounter });
		}
		// Slot 0 is not sent.
		if (weaponSlot != 0)
		{
			NetworkFunctions.network.RPC(GameNetworkCommand.SetWeapon, player, new object[] { thePlayer.id, weaponSlot });
		}
		// Every call also sends the remaining invincibility time.
		NetworkFunctions.network.RPC(GameNetworkCommand.SetInvincibleTime, player, new object[] { thePlayer.id, thePlayerController.getInvincibleTimeRemaining() });
	}

	public virtual void updateInterpolationTime(GameNetworkMessageInfo info)
	{
		// Restarts all three blends from now, using the sender's interpolation time.
		interpolationTime = info.interpolationTime;
		interpolatePositionTimer = Time.time;
		interpolateRotationTimer = Time.time;
		interpolateTargetPointTimer = Time.time;
	}

	public virtual void useItem(int itemID)
	{
		if (!NetworkFunctions.network.isServer)
		{
			return;
		}
		InventoryItem inventoryItem = InventoryController.itemList[itemID];
	}

	public virtual void deployObject(int networkID, int itemID, int health, Vector3 targetPoint, Quaternion targetRotation, int targetPlayerID)
	{
		thePlayerController.deployObject(networkID, itemID, health, targetPoint, targetRotation, targetPlayerID);
	}

	public virtual void resetEquipedStates()
	{
		// SendMessage reaches setRocketCamera on every component of this object that defines it.
		SendMessage("setRocketCamera", false, SendMessageOptions.DontRequireReceiver);
		networkCharacter.setEquipedWeapons();
	}

	public virtual void setEquipedState(int itemID, bool state)
	{
		// Only item 4 changes the rocket camera; other ids do nothing.
		if (itemID == 4)
		{
			SendMessage("setRocketCamera", state, SendMessageOptions.DontRequireReceiver);
		}
	}

	public virtual void setBoosts(Player p)
	{
		if (!networkCharacter || !networkCharacter.theCharacterController || !networkCharacter.theCharacterController.motor)
		{
			return;
		}
		float boostSpeed = p.getBoostSpeed();
		if (isMine())
		{
			LogMgr.Log("setSpeed: " + boostSpeed);
		}
		// Speeds below 1 are raised to 1, so 0.8 becomes 1, while 1.25 is passed through
		// unchanged.
		if (!(boostSpeed >= 1f))
		{
			boostSpeed = 1f;
		}
		networkCharacter.theCharacterController.motor.setSpeed(boostSpeed);
	}

	public virtual void equipWeapon(WeaponScript w, int slot)
	{
		if ((bool)w)
		{
			networkCharacter.theCharacterController.attachWeaponSlot(w, slot);
			// The equip coroutine and the bullet reset run only when the replaced slot is the one
			// currently held.
			if (slot == thePlayerController.weaponIndex)
			{
				int heldSlot = thePlayerController.weaponIndex;
				if (heldSlot == -1)
				{
					heldSlot = 0;
				}
				StartCoroutine(thePlayerController.equipWeapon(heldSlot));
				resetLocalBulletCount();
			}
			thePlayerController.setCurrentWeaponVisible(true);
		}
		else
		{
			LogMgr.LogWarning("Equip weapon failed! Weapon is null.");
		}
	}

	public virtual void setWeapon(int slot)
	{
		if (NetworkFunctions.network.isServer)
		{
			// A server only records the slot so it can later be sent to peers.
			weaponSlot = slot;
			return;
		}
		// Firing flags are cleared and the counters reset, so shots from the previous weapon are
		// not replayed on the new one.
		thePlayerController.isFiringPrimary = false;
		thePlayerController.isFiringSecondary = false;
		thePlayerController.changeWeapon(slot);
		resetLocalBulletCount();
	}

	public virtual int getServerWeaponSlot()
	{
		return weaponSlot;
	}

	public virtual bool firePrimaryWeapon(Vector3 target)
	{
		if (NetworkFunctions.network.isServer)
		{
			// A server records the time and reports false, so callers never count a server-side
			// shot as fired.
			primaryWeaponTimer = Time.time;
			return false;
		}
		// Aims at the given target for this one shot and then restores targetPoint; gunPoint keeps
		// the target.
		Vector3 previousTargetPoint = thePlayerController.targetPoint;
		thePlayerController.targetPoint = target;
		thePlayerController.gunPoint = target;
		bool fired = theWeaponsController.firePrimaryWeapon(true);
		thePlayerController.targetPoint = previousTargetPoint;
		return fired;
	}

	public virtual bool fireSecondaryWeapon(Vector3 target)
	{
		if (NetworkFunctions.network.isServer)
		{
			secondaryWeaponTimer = Time.time;
			return false;
		}
		Vector3 previousTargetPoint = thePlayerController.targetPoint;
		thePlayerController.targetPoint = target;
		thePlayerController.gunPoint = target;
		bool fired = theWeaponsController.fireSecondaryWeapon(true);
		thePlayerController.targetPoint = previousTargetPoint;
		return fired;
	}

	public virtual void reloadWeapons()
	{
		if (!NetworkFunctions.network.isServer && (bool)theWeaponsController)
		{
			theWeaponsController.waitForReload = false;
			reloadPrimaryWeapon(false);
			reloadSecondaryWeapon(false);
		}
	}

	public virtual void reloadPrimaryWeapon(bool fireLastRound)
	{
		if (!NetworkFunctions.network.isServer && (bool)theWeaponsController)
		{
			// When the local count is behind the total, one pending shot is fired before the
			// reload.
			if (fireLastRound && localPrimaryBulletCounter > -1 && localPrimaryBulletCounter < primaryTotalBulletCounter)
			{
				firePrimaryWeapon(thePlayerController.gunPoint);
			}
			theWeaponsController.waitForReload = false;
			theWeaponsController.reloadPrimary();
			// Back to -1 with a fresh timer, so replay waits at least 0.5 s for updateBulletCount
			// to seed the counter.
			localPrimaryBulletCounter = -1;
			resetLocalBulletTimer = Time.time;
		}
	}

	public virtual void reloadSecondaryWeapon(bool fireLastRound)
	{
		if (!NetworkFunctions.network.isServer && (bool)theWeaponsController)
		{
			if (fireLastRound && localSecondaryBulletCounter > -1 && localSecondaryBulletCounter < secondaryTotalBulletCounter)
			{
				fireSecondaryWeapon(thePlayerController.gunPoint);
			}
			theWeaponsController.waitForReload = false;
			theWeaponsController.reloadSecondary();
			localSecondaryBulletCounter = -1;
			resetLocalBulletTimer = Time.time;
		}
	}

	public virtual void syncNetwork_Position(Vector3 v, GameNetworkMessageInfo info)
	{
		if (NetworkFunctions.network.isServer)
		{
			// A server keeps the raw value without smoothing.
			targetPosition = v;
			return;
		}
		// The velocity is estimated from the step since the last target, smoothed 30% per message.
		// For example, a 1.5-unit step over 0.15 s gives 10 u/s, and the old velocity moves 30%
		// toward it. This must run before setTargetPosition replaces targetPosition.
		playerVelocity = Vector3.Lerp(playerVelocity, (v - targetPosition) / info.interpolationTime, 0.3f);
		// Speeds above 15 (squared 225) are scaled back to 15 in the same direction, so 20 becomes
		// 15.
		if (playerVelocity.sqrMagnitude > 225f)
		{
			playerVelocity = playerVelocity.normalized * 15f;
		}
		playerSpeed = playerVelocity.magnitude;
		// The timers restart before the new target is set.
		updateInterpolationTime(info);
		setTargetPosition(v);
	}

	public virtual void syncNetwork_Rotation(Quaternion q, GameNetworkMessageInfo info)
	{
		if (NetworkFunctions.network.isServer)
		{
			targetRotation = q;
			return;
		}
		updateInterpolationTime(info);
		setTargetRotation(q);
	}

	public virtual void syncNetwork_TargetPoint(Vector3 v, GameNetworkMessageInfo info)
	{
		if (NetworkFunctions.network.isServer)
		{
			targetPoint = v;
			return;
		}
		updateInterpolationTime(info);
		thePlayerController.targetPoint = v;
		targetPoint = v;
		// The next aim blend starts from the smoothed aim rather than the previous target.
		lastTargetPoint = currentTargetPoint;
	}

	public virtual void syncNetwork_setZooming(bool b)
	{
		if (NetworkFunctions.network.isServer)
		{
			// A server stores the state in boolValues[3].
			boolValues[3] = b;
		}
		else if (thePlayerController.zooming != b)
		{
			// A client toggles only on a real change; otherwise it refreshes the zoom when this is
			// the viewed player.
			StartCoroutine(thePlayerController.toggleZoom());
		}
		else if (GameControllerScript.thePlayerController == thePlayerController)
		{
			thePlayerController.updateZoom();
		}
	}
}
