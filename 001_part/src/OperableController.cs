using UnityEngine;
using System;

[Serializable]
public class OperableGunData {
	public int id;
	public OperableGunType type = OperableGunType.Cannon;
	public string name;
	public float rate = 0;
	public int capacity;
	public int magCount;
	public float reload;
	public int damage = 0;
	public int splashDamage = 0;
	public int distantDamage;
	public int effectiveRange;
	public int maxRange;
	public float accuracy;
	public float moveSpread;
	public float fireSpread;
	public float moveFireSpread;
	public float spreadSensitivity;
	public float recoveryRate;
	public float minSpread;
	public int fireMode; // semi or auto

	public OperableGunData() {}

	/// <summary>
	/// Copies field by field, which makes the new gun data independent of o, since every field is a
	/// value or a string.
	/// </summary>
	public OperableGunData(OperableGunData o){

        id = o.id;
        type = o.type;
        name = o.name;
        rate = o.rate;
        reload = o.reload;
		magCount = o.magCount;
        capacity = o.capacity;
		accuracy = o.accuracy;
        damage = o.damage;
        splashDamage = o.splashDamage;
		distantDamage = o.distantDamage;
        effectiveRange = o.effectiveRange;
        maxRange = o.maxRange;
        moveSpread = o.moveSpread;
		fireSpread = o.fireSpread;
		moveFireSpread = o.moveFireSpread;
		spreadSensitivity = o.spreadSensitivity;
		recoveryRate = o.recoveryRate;
		minSpread = o.minSpread;
		fireMode = o.fireMode;

	}
}

[Serializable]
public class OperableSeatData {
	public int id = 0;
	public SeatType type = SeatType.Driver;
	public int turnSpeed = 0;
	public float zoom;
	public float zoom2;
	public OperableGunData[] weapons = null;

	public OperableSeatData() {}

	public OperableSeatData(OperableSeatData o) {
		
		id = o.id;
		type = o.type;
		turnSpeed = o.turnSpeed;
		zoom = o.zoom;
		zoom2 = o.zoom2;

		// Each weapon is copied as new data, so changing one seat's weapons leaves the source
		// unchanged; a null list becomes an empty array, so weapons is never null after this copy.
		if(o.weapons != null){
			weapons = new OperableGunData[o.weapons.Length];
			for(var i = 0; i < weapons.Length; i++) weapons[i] = new OperableGunData(o.weapons[i]);
		}
		else weapons = new OperableGunData[0];

	}
}

/// <summary>
/// The owner of a vehicle or turret: its seats and the players in them, its damage, and the
/// movement of a vehicle that another player drives. What the vehicle does (driving, flying,
/// aiming) is its operableBehavior, an IOperable beside it, which this controller calls for every
/// taken seat: the operator calls for the local player's seat, updateNetworkOperator for the seats
/// of others. The server runs it disabled, with a bare behaviour (ServerScript.createObject), and
/// uses it only to keep the seats.
/// </summary>
[Serializable]
public class OperableController : MonoBehaviour {
	// in seat order; seat 0 is the driver's, which only the owner may take while the vehicle is
	// sound (NetworkFunctions.OnOperate)
	public OperableSeat[] seats = new OperableSeat[0];
	public MonoBehaviour operableBehavior;
	// ammo dumps refill nothing while this is set
	public bool dontRefillAmmo = false;
	// A new vehicle is spawn protected: the server turns damage to it away while it is empty and
	// tells joining players only when the protection is off (GameSession.spawnObject).
	public bool isInvincible = true;
	// the team of the players in it; -1 while it is empty
	public int teamID = -1;

	[NonSerialized]
	public OperableSeat driverSeat;
	[NonSerialized]
	public SpawnableObject spawnable;
	[NonSerialized]
	public Transform theTransform;
	// the colliders' box around the vehicle, in its own space (the HUD's health bar sits on it,
	// players get out beside it)
	[NonSerialized]
	public Bounds bounds;
	[NonSerialized]
	public int seatsTaken;
	// how far ahead of the vehicle the local player aims (the aircraft's reticles are drawn along it)
	[NonSerialized]
	public float currentTargetZ;
	// metres per second, measured from the frame's movement whoever moves it
	[NonSerialized]
	public Vector3 velocity;

	private IOperable operable;
	private OperableData operableData;
	private bool isInitialized;
	// where each seated player's object hung before it was seated, by seat
	private Transform[] formerParents = new Transform[0];

	// the driver's state as last received, for a vehicle that another player drives
	private Vector3 targetPosition;
	private Quaternion targetRotation;
	private Vector3 lastPosition;
	private Quaternion lastRotation;
	private Vector3 networkVelocity;
	private float lastTargetTime = -1;
	private float interpolationTimer;
	private float interpolationTime = 0.1f;
	private bool hasNetworkTarget;
	private float ignoreNetworkUntil;
	private Vector3 lastFramePosition;

	public virtual void Awake() {
		theTransform = transform;
		spawnable = (SpawnableObject)GetComponent(typeof(SpawnableObject));

		// A behaviour set in the inspector wins; otherwise the first IOperable beside this one.
		if (operableBehavior) setOperableBehavior(operableBehavior);
		else setOperableBehavior(GetComponent(typeof(IOperable)) as MonoBehaviour);

		initSeats();

		// The box is measured once, from the colliders, and kept in the vehicle's own space.
		bool found = false;
		Bounds box = new Bounds();
		foreach (Collider c in GetComponentsInChildren<Collider>(true)) {
			if (!found) box = c.bounds;
			else box.Encapsulate(c.bounds);
			found = true;
		}
		bounds = new Bounds(found ? theTransform.InverseTransformPoint(box.center) : Vector3.zero, box.size);

		resetNetworkState();
	}

	public virtual void Start() {
		initialize();
	}

	/// <summary>
	/// The behaviour sets itself up once, on a client, before its first seat is taken.
	/// </summary>
	private void initialize() {
		if (isInitialized || operable == null || NetworkFunctions.network.isServer) return;
		isInitialized = true;
		operable.OnInitialize();
		if (operableData != null) operable.updateStats(operableData);
	}

	public virtual void setOperableBehavior(MonoBehaviour script) {
		operableBehavior = script;
		operable = script as IOperable;
	}

	/// <summary>
	/// The stats go to the behaviour once it is set up; until then they are kept for it.
	/// </summary>
	public virtual void setOperableStats(OperableData data) {
		operableData = data;
		if (isInitialized && data != null) operable.updateStats(data);
	}

	private void initSeats() {
		driverSeat = null;
		for (int i = 0; i < seats.Length; i++) {
			if (!seats[i]) continue;
			seats[i].index = i;
			if (driverSeat == null && seats[i].type == SeatType.Driver) driverSeat = seats[i];
		}
		if (formerParents.Length != seats.Length) Array.Resize(ref formerParents, seats.Length);
	}

	/// <summary>
	/// The seat with that number. A controller with fewer seats (the server's bare one) grows to
	/// it, seat 0 being the driver's and the others passengers'.
	/// </summary>
	private OperableSeat getSeat(int index) {
		if (index < 0) return null;
		if (index >= seats.Length) {
			int oldLength = seats.Length;
			Array.Resize(ref seats, index + 1);
			for (int i = oldLength; i <= index; i++) {
				GameObject seatObject = new GameObject("Seat" + i);
				seatObject.transform.parent = theTransform;
				seatObject.transform.localPosition = Vector3.zero;
				seatObject.transform.localRotation = Quaternion.identity;
				seats[i] = (OperableSeat)seatObject.AddComponent(typeof(OperableSeat));
				seats[i].type = i == 0 ? SeatType.Driver : SeatType.Passenger;
			}
			initSeats();
		}
		return seats[index];
	}

	public virtual PlayerController getDriver() {
		if (driverSeat) return driverSeat.playerController;
		return null;
	}

	public virtual PlayerController getFirstPlayer() {
		foreach (OperableSeat seat in seats) {
			if (seat && seat.playerController) return seat.playerController;
		}
		return null;
	}

	public virtual PlayerController getLocalPlayer() {
		foreach (OperableSeat seat in seats) {
			if (seat && seat.playerController && seat.playerController.networkPlayerScript.isMine()) return seat.playerController;
		}
		return null;
	}

	public virtual OperableSeat getPlayerSeat(PlayerController p) {
		if (!p) return null;
		foreach (OperableSeat seat in seats) {
			if (seat && seat.playerController == p) return seat;
		}
		return null;
	}

	/// <summary>
	/// Seats the player, moving it from another seat of this vehicle when it has one. The player's
	/// object hangs under the seat until it leaves; the behaviour hears of it on a client, the
	/// driver's seat first activating it. A seat that someone else holds is not taken.
	/// </summary>
	public virtual void setOperable(PlayerController p, int seatIndex) {
		OperableSeat seat = getSeat(seatIndex);
		if (!seat || !p) return;
		if (seat.playerController == p) return;
		if (seat.playerController) {
			LogMgr.LogWarning("Seat " + seatIndex + " of " + name + " is taken");
			return;
		}

		bool isMine = p.networkPlayerScript.isMine();
		OperableSeat oldSeat = getPlayerSeat(p);
		Transform formerParent;
		if (oldSeat) {
			// a switch: the player keeps its place in the vehicle count
			formerParent = formerParents[oldSeat.index];
			oldSeat.playerController = null;
			formerParents[oldSeat.index] = null;
			if (isInitialized) operable.OnExit(oldSeat, isMine, false);
		}
		else {
			formerParent = p.networkPlayerScript.transform.parent;
			seatsTaken++;
		}

		seat.playerController = p;
		seat.timeEntered = Time.time;
		formerParents[seat.index] = formerParent;
		p.operable = this;

		// The player's object, and the character under it, ride in the seat.
		Transform playerTransform = p.networkPlayerScript.transform;
		playerTransform.parent = seat.transform;
		playerTransform.localPosition = Vector3.zero;
		playerTransform.localRotation = Quaternion.identity;
		if (p.networkPlayerScript.theCharacterTransform) {
			p.networkPlayerScript.setPosition(seat.transform.position);
			p.networkPlayerScript.setRotation(seat.transform.rotation);
		}

		teamID = p.networkPlayerScript.teamID;

		if (NetworkFunctions.network.isClient) {
			// A seat inside puts the character away until the player gets out (PlayerController.OnExit).
			if (!seat.characterVisible && p.theCharacter) p.theCharacter.gameObject.SetActive(false);
			initialize();
			if (isInitialized) {
				if (seat.type == SeatType.Driver) operable.OnActivate(this);
				operable.OnEnter(seat, isMine);
			}
			// a vehicle driven from here starts from where it stands, not from old network state
			if (isMine) resetNetworkState();
			if (getLocalPlayer()) HUDController.OnVehicleSeatsChanged(this);
		}
	}

	/// <summary>
	/// Frees the player's seat and hangs its object back where it was. bail is a driver jumping
	/// out of a moving vehicle: when nobody is left in it, the behaviour lets the vehicle run on
	/// and destroy itself, and this returns true, the vehicle being lost.
	/// </summary>
	public virtual bool removePlayer(PlayerController p, bool bail) {
		OperableSeat seat = getPlayerSeat(p);
		if (!seat) {
			if (p && p.operable == this) p.operable = null;
			return false;
		}

		seat.playerController = null;
		seatsTaken--;
		if (p.operable == this) p.operable = null;

		// A former parent that is gone (the seat of a vehicle this one replaced) leaves the player
		// at the top of the scene.
		Transform playerTransform = p.networkPlayerScript.transform;
		Transform formerParent = formerParents[seat.index];
		if (playerTransform.parent == seat.transform) playerTransform.parent = formerParent ? formerParent : null;
		formerParents[seat.index] = null;

		bool abandoned = bail && seatsTaken == 0;
		if (seatsTaken == 0) teamID = -1;
		if (isInitialized) operable.OnExit(seat, p.networkPlayerScript.isMine(), abandoned && seat.type == SeatType.Driver);
		if (NetworkFunctions.network.isClient && (p.networkPlayerScript.isMine() || getLocalPlayer())) HUDController.OnVehicleSeatsChanged(this);
		return abandoned;
	}

	/// <summary>
	/// Server: after the driver bailed out, the first passenger takes the wheel; everybody in the
	/// session is told as for any seat switch.
	/// </summary>
	public virtual void setNewDriver() {
		if (!driverSeat || driverSeat.playerController) return;
		foreach (OperableSeat seat in seats) {
			if (seat && seat.playerController) {
				NetworkFunctions.theInstance.switchSeat(seat.playerController.networkPlayerScript.playerID, driverSeat.index);
				return;
			}
		}
	}

	public virtual void setHealth(int health) {
		spawnable.health = health;
	}

	/// <summary>
	/// The seats' guns get their spare rounds back; a gun in a player's hands also has an empty
	/// magazine loaded.
	/// </summary>
	public virtual void refillWeapons() {
		WeaponsController weapons;
		foreach (OperableSeat seat in seats) {
			if (!seat || !seat.weapon) continue;
			seat.weapon.primaryTotalAmmoCounter = 0;
			seat.weapon.secondaryTotalAmmoCounter = 0;
			if (seat.playerController) {
				weapons = seat.playerController.getWeaponsController();
				if (weapons && weapons.currentGun == seat.weapon) {
					weapons.primaryTotalAmmoCounter = 0;
					weapons.secondaryTotalAmmoCounter = 0;
					weapons.refillClips();
				}
			}
		}
	}

	public virtual void applyDamage(int aDamage, string zone, int attackerServerID, int method) {
		applyDamage(aDamage, zone, attackerServerID, method, theTransform.position);
	}

	/// <summary>
	/// Damage from the local player (every caller passes ClientScript.serverID) goes to the server
	/// as damage to the vehicle's spawnable, which applies the team and spawn-protection rules.
	/// The zone (the collider hit) and the point are where it struck.
	/// </summary>
	public virtual void applyDamage(int aDamage, string zone, int attackerServerID, int method, Vector3 point) {
		if (!spawnable) return;
		spawnable.applyDamage(aDamage, method);
	}

	/// <summary>
	/// Called when a player in this vehicle is killed by another. The server counts a kill of the
	/// driver as a vehicle or aircraft kill for the killer (ClientScript counts passengers); a
	/// client shows the local killer the vehicle kill.
	/// </summary>
	public virtual void rewardOperableKill(Player attacker, Vector3 position) {
		if (attacker == null) return;
		if (NetworkFunctions.network.isServer) {
			if (operableBehavior is HelicopterController || operableBehavior is AircraftController)
				attacker.addStats(PlayerStatType.AircraftKills, 1f);
			else
				attacker.addStats(PlayerStatType.VehicleKills, 1f);
		}
		else if (attacker.id == ClientScript.playerID) {
			attacker.addReward(Language.getText("HUD", "Vehicle Kill!"), 0, 0, position);
		}
	}

	/// <summary>
	/// Server: the vehicle is destroyed, and whoever sits in it dies, killed by its destroyer.
	/// Anyone still seated after that (spawn protected) is put out, since the vehicle goes.
	/// </summary>
	public virtual void OnDeath_Server(AttackerInfo attackerInfo) {
		foreach (OperableSeat seat in seats) {
			if (seat && seat.playerController)
				ClientScript.theInstance.applyPlayerDamage2(100000, attackerInfo.sessionID, seat.playerController.networkPlayerScript.playerID, attackerInfo.attackerID, attackerInfo.method, Time.time);
		}
		releasePlayers();
	}

	/// <summary>
	/// Client: the server destroyed the vehicle (NetworkFunctions.destroyObject), or it destroyed
	/// itself after a bail-out; it blows up with the speed it had.
	/// </summary>
	public virtual void OnDeath(int attackerID) {
		releasePlayers();
		if (isInitialized) operable.OnDestruct(velocity);
	}

	private void releasePlayers() {
		foreach (OperableSeat seat in seats) {
			if (seat && seat.playerController) {
				PlayerController p = seat.playerController;
				p.OnExit(theTransform.position, theTransform.rotation, false);
				if (seat.playerController == p) removePlayer(p, false);
			}
		}
	}

	/// <summary>
	/// A pooled vehicle comes back empty, protected, and standing where it was put.
	/// </summary>
	public virtual void OnSpawn() {
		foreach (OperableSeat seat in seats) {
			if (seat) seat.playerController = null;
		}
		for (int i = 0; i < formerParents.Length; i++) formerParents[i] = null;
		seatsTaken = 0;
		teamID = -1;
		isInvincible = true;
		resetNetworkState();
	}

	/// <summary>
	/// The players still in it get out before it is put away, so they are not put away with it.
	/// </summary>
	public virtual void OnDespawn() {
		releasePlayers();
	}

	/// <summary>
	/// Client: a vehicle that another player drives moves toward the position and rotation last
	/// received from the driver, as the behaviour's serializer reads them.
	/// </summary>
	public virtual void setTargetPosition(Vector3 position, GameNetworkMessageInfo info) {
		if (Time.time < ignoreNetworkUntil) return;
		if (hasNetworkTarget && lastTargetTime >= 0 && info.timestamp > lastTargetTime)
			networkVelocity = (position - targetPosition) / (info.timestamp - lastTargetTime);
		lastTargetTime = info.timestamp;
		lastPosition = theTransform.position;
		lastRotation = theTransform.rotation;
		targetPosition = position;
		interpolationTime = info.interpolationTime > 0 ? info.interpolationTime : 0.1f;
		interpolationTimer = Time.time;
		hasNetworkTarget = true;
	}

	public virtual void setTargetRotation(Quaternion rotation, GameNetworkMessageInfo info) {
		if (Time.time < ignoreNetworkUntil) return;
		targetRotation = rotation;
	}

	/// <summary>
	/// Client: after a seat switch, driver updates that were sent before it are dropped for a while.
	/// </summary>
	public virtual void ignoreNetworkUpdate(float time) {
		ignoreNetworkUntil = Time.time + time;
	}

	private void resetNetworkState() {
		targetPosition = lastPosition = lastFramePosition = theTransform.position;
		targetRotation = lastRotation = theTransform.rotation;
		networkVelocity = velocity = Vector3.zero;
		lastTargetTime = -1;
		hasNetworkTarget = false;
	}

	/// <summary>
	/// The state of the player's seat, read or written by the behaviour for the player's network
	/// stream; false when the player has no seat here or the state is not to be sent.
	/// </summary>
	public virtual bool OnSerializeOperable(PlayerController p, BitSerializer stream, GameNetworkMessageInfo info, bool slowSync, int deltaID) {
		OperableSeat seat = getPlayerSeat(p);
		if (!seat || operable == null) return false;
		return operable.OnSerializeOperable(this, seat, stream, info, slowSync, deltaID);
	}

	private bool isDrivenHere() {
		PlayerController driver = getDriver();
		return driver && driver.networkPlayerScript.isMine();
	}

	public virtual void FixedUpdate() {
		if (!isInitialized) return;
		foreach (OperableSeat seat in seats) {
			if (!seat || !seat.playerController) continue;
			PlayerController p = seat.playerController;
			bool isMine = p.networkPlayerScript.isMine();
			operable.fixedUpdateOperator(seat, p.getCameraPrimaryPosition(), isMine ? p.targetPoint : p.networkPlayerScript.currentTargetPoint, false);
		}
	}

	public virtual void Update() {
		if (!isInitialized) return;

		// A vehicle with a driver elsewhere follows the driver's updates.
		if (seatsTaken > 0 && hasNetworkTarget && getDriver() && !isDrivenHere()) {
			float t = (Time.time - interpolationTimer) / interpolationTime;
			theTransform.position = Vector3.Lerp(lastPosition, targetPosition, t);
			theTransform.rotation = Quaternion.Slerp(lastRotation, targetRotation, t);
		}

		if (Time.deltaTime > 0) velocity = (theTransform.position - lastFramePosition) / Time.deltaTime;
		lastFramePosition = theTransform.position;

		foreach (OperableSeat seat in seats) {
			if (!seat || !seat.playerController) continue;
			PlayerController p = seat.playerController;
			if (p.networkPlayerScript.isMine()) {
				currentTargetZ = theTransform.InverseTransformPoint(p.targetPoint).z;
				operable.updateOperator(seat, p.getCameraPrimaryPosition(), p.targetPoint, false);
			}
			else {
				operable.updateNetworkOperator(seat, targetPosition, targetRotation, networkVelocity, p.getCameraPrimaryPosition(), p.networkPlayerScript.currentTargetPoint);
			}
		}

		if (CameraControllerScript.theInstance && CameraControllerScript.theInstance.mainCamera) operable.OnVisibleUpdate();
	}

	public virtual void OnGUI() {
		if (!isInitialized) return;
		foreach (OperableSeat seat in seats) {
			if (seat && seat.playerController && seat.playerController.networkPlayerScript.isMine())
				operable.OnOperatorGUI(seat, seat.playerController.getCameraPrimaryPosition());
		}
	}
}
