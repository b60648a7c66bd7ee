using UnityEngine;

// The vehicles of a match (a tank, a helicopter, a jet), built from the project's own components
// with blank art: the operables' prefab list (game asset 1, DynamicObjects) that an operable item's
// download takes its prefab from (InventoryController.downloadItem), the server's bare spawnable
// that a spawned operable's behaviour is added to (ServerScript.createSpawnable), and the arenas'
// vehicle spawn zones.
public static class VehiclePrefabs
{
	// The operables' prefab list: the tank, the helicopter and the aircraft (the catalogue's VH_Tank,
	// VH_AttackHeli and VH_Jet).
	public static OperableController[] Operables ()
	{
		return new[] { Tank ("VH_Tank"), Helicopter ("VH_AttackHeli"), Aircraft ("VH_Jet") };
	}

	// A tracked tank (VehicleController with TrackedWheelController wheels): a hull on two wheels a
	// side, the treads and end wheels it animates, a turret with its barrel, the driver's seat (who
	// also aims the turret) and a passenger's.
	public static OperableController Tank (string objectName)
	{
		GameObject go = Body (objectName, 500f, new Vector3 (2.4f, 1.2f, 4f));

		VehicleController vehicle = go.AddComponent<VehicleController> ();
		vehicle.hasTracks = true;
		vehicle.numOfWheelsPerSide = 2;
		vehicle.dirtPS = new ParticleSystem[0];
		Side (go, "L", -1.3f);
		Side (go, "R", 1.3f);
		Part (go, "TreadLeft", new Vector3 (-1.3f, 0.5f, 0f)).AddComponent<MeshRenderer> ();
		Part (go, "TreadRight", new Vector3 (1.3f, 0.5f, 0f)).AddComponent<MeshRenderer> ();
		Part (go, "Spoked_Wheel_Front", new Vector3 (0f, 0.5f, 2f));
		Part (go, "Spoked_Wheel_Back", new Vector3 (0f, 0.5f, -2f));
		GameObject turret = Part (go, "PrimaryTurret", new Vector3 (0f, 2f, 0f));
		Part (turret, "PrimaryWeaponBarrel", new Vector3 (0f, 0.2f, 0f));

		return Operable (go, vehicle, Seat (go, "DriverSeat", SeatType.Driver), Seat (go, "PassengerSeat", SeatType.Passenger));
	}

	// An attack helicopter (HelicopterController, an AH64 with its tail stabilizer): its body, the
	// three main and two tail rotor models it switches between by rotor speed, the pilot's seat.
	public static OperableController Helicopter (string objectName)
	{
		GameObject go = Body (objectName, 2000f, new Vector3 (3f, 2f, 10f));
		// Its origin at the bottom of its body, which stands on the ground when landed (a pilot
		// getting out counts as bailing out with no ground under the origin, PlayerController).
		go.GetComponent<BoxCollider> ().center = Vector3.up;
		HelicopterController helicopter = go.AddComponent<HelicopterController> ();
		helicopter.type = HelicopterController.helicopterType.AH64;
		helicopter.heloBody = Part (go, "Body", Vector3.zero).transform;
		helicopter.stabilizer = Part (go, "Stabilizer", new Vector3 (0f, 1.5f, -5f)).transform;
		helicopter.main_Rotors = new[] { Part (go, "RotorStopped", Vector3.up * 2.2f).transform, Part (go, "RotorSlow", Vector3.up * 2.2f).transform, Part (go, "RotorFast", Vector3.up * 2.2f).transform };
		helicopter.tail_Rotors = new[] { Part (go, "TailStopped", new Vector3 (0.3f, 1.5f, -5f)).transform, Part (go, "TailFast", new Vector3 (0.3f, 1.5f, -5f)).transform };
		helicopter.groundedWheels = new GroundedWheel[0];
		return Operable (go, helicopter, Seat (go, "DriverSeat", SeatType.Driver));
	}

	// A jet (AircraftController): its body, the engine and intake it angles, the engine effects,
	// the landed, gear-up and cockpit renderers, the gear sound, the weapon tip its reticles are
	// drawn along, the pilot's seat.
	public static OperableController Aircraft (string objectName)
	{
		GameObject go = Body (objectName, 2000f, new Vector3 (8f, 2f, 12f));
		AircraftController aircraft = go.AddComponent<AircraftController> ();
		aircraft.aircraftBody = Part (go, "Body", Vector3.up).transform;
		aircraft.engine = Part (go, "Engine", new Vector3 (0f, 1f, -4f)).transform;
		aircraft.intake = Part (go, "Intake", new Vector3 (0f, 1f, 3f)).transform;
		aircraft.engineFX = Part (go, "EngineFX", new Vector3 (0f, 1f, -6f));
		aircraft.aircraftRenderer = new[] { Part (go, "Landed", Vector3.zero).AddComponent<MeshRenderer> (), Part (go, "GearUp", Vector3.zero).AddComponent<MeshRenderer> (), Part (go, "Hull", Vector3.zero).AddComponent<MeshRenderer> () };
		aircraft.gearSFX = Part (go, "GearSound", Vector3.zero).AddComponent<AudioSource> ();
		aircraft.contrails = new GameObject[0];
		aircraft.wheelColliders = new Collider[0];
		aircraft.primaryWeaponTip = Part (go, "PrimaryWeaponTip", new Vector3 (0f, 1f, 6f)).transform;
		aircraft.reticleGraphics = new Texture2D (1, 1);
		// taxi and flight forces, lift (at most about its weight), the ceiling, the gear's height
		aircraft.taxiSpeed = 20000f;
		aircraft.takeoffSpeed = 20f;
		aircraft.flightSpeed = 2000f;
		aircraft.liftMax = 5f;
		aircraft.liftMultiplier = 4000f;
		aircraft.maxElevation = 200f;
		aircraft.landingGearDistance = 5f;
		aircraft.gearCheckInterval = 0.5f;
		return Operable (go, aircraft, Seat (go, "DriverSeat", SeatType.Driver));
	}

	// A vehicle's root: its catalogue item and spawnable, a kinematic body of that mass (the driver
	// makes it physical), its sound and a box of that size standing on the ground.
	static GameObject Body (string objectName, float mass, Vector3 size)
	{
		GameObject go = new GameObject (objectName);
		go.transform.parent = MatchPrefabs.Holder ();
		ItemScript item = go.AddComponent<ItemScript> ();
		item.objectName = objectName;
		item.spawnable = go.AddComponent<SpawnableObject> ();
		Rigidbody body = go.AddComponent<Rigidbody> ();
		body.mass = mass;
		body.isKinematic = true;
		go.AddComponent<AudioSource> ();
		BoxCollider hull = go.AddComponent<BoxCollider> ();
		hull.center = new Vector3 (0f, size.y / 2f + 0.4f, 0f);
		hull.size = size;
		return go;
	}

	static OperableController Operable (GameObject go, MonoBehaviour behaviour, params OperableSeat[] seats)
	{
		OperableController operable = go.AddComponent<OperableController> ();
		operable.operableBehavior = behaviour;
		operable.seats = seats;
		return operable;
	}

	// A side's wheel group: axles WheelL1_Axle.. each holding its WheelJoint and the wheel mesh.
	// The axles face rearward, as the tank's drive expects (VehicleController turns its wheels at
	// -motorSpeed, the wheel rolling along its axle's forward).
	static void Side (GameObject go, string side, float x)
	{
		GameObject group = Part (go, "Wheels" + (side == "L" ? "Left" : "Right"), new Vector3 (x, 0.1f, 0f));
		for (int i = 1; i <= 2; i++)
		{
			GameObject axle = Part (group, "Wheel" + side + i + "_Axle", new Vector3 (0f, 0f, i == 1 ? 1.4f : -1.4f));
			axle.transform.localRotation = Quaternion.Euler (0f, 180f, 0f);
			axle.AddComponent<TrackedWheelController> ();
			Part (Part (axle, "WheelJoint", Vector3.zero), "Wheel" + side + i, Vector3.zero);
		}
	}

	static OperableSeat Seat (GameObject go, string name, SeatType type)
	{
		OperableSeat seat = Part (go, name, new Vector3 (0f, 1.5f, 0f)).AddComponent<OperableSeat> ();
		seat.type = type;
		seat.primaryPosition = Part (seat.gameObject, "PrimaryPosition", new Vector3 (0f, 1.2f, 0f)).transform;
		seat.secondaryPosition = Part (seat.gameObject, "SecondaryPosition", new Vector3 (0f, 4f, -9f)).transform;
		return seat;
	}

	static GameObject Part (GameObject parent, string name, Vector3 position)
	{
		GameObject go = MatchPrefabs.Child (parent, name);
		go.transform.localPosition = position;
		return go;
	}

	// The server's bare spawnable: the operable controller that keeps a spawned vehicle's seats is
	// on it, and goes where the spawned thing is no operable.
	public static SpawnableObject ServerSpawnable ()
	{
		SpawnableObject spawnable = MatchPrefabs.Spawnable ();
		spawnable.gameObject.AddComponent<OperableController> ();
		return spawnable;
	}

	// A vehicle spawn zone of an arena, beside a side's spawn area and out of the line of fire
	// between the sides: every vehicle class may be spawned at its centre by a player in it.
	public static void SpawnZone (GameObject root, Vector3 position)
	{
		GameObject go = Part (root, "VehicleSpawn", position);
		SpawnTrigger trigger = go.AddComponent<SpawnTrigger> ();
		trigger.operableTypes = OperableTypeAttribute.Everything;
		BoxCollider zone = go.AddComponent<BoxCollider> ();
		zone.isTrigger = true;
		zone.size = new Vector3 (16f, 6f, 16f);
	}
}
