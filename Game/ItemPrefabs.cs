using UnityEngine;

// What the match items' asset bundles hold, registered with the engine stand-in by the items' names
// (the catalogue's objectName): the med kit, the airdrop (the jet and the crate it drops) and
// Survivor's life pickup; and the ammo dump an arena holds.
public static class ItemPrefabs
{
	public static void Register ()
	{
		Headless.BundleContents.Register ("CO_MedKit", MedKit);
		Headless.BundleContents.Register ("CO_Airdrop", Airdrop);
		Headless.BundleContents.Register ("SP_LifePickup", LifePickup);
	}

	static GameObject Prefab (string name)
	{
		GameObject go = new GameObject (name);
		go.transform.parent = MatchPrefabs.Holder ();
		return go;
	}

	// The item and the deployable the soldier holds through the deploy animation; the server runs
	// the consumable behaviour named.
	static DeployableObject Deployable (string name, string consumeScript)
	{
		GameObject go = Prefab (name);
		ItemScript item = go.AddComponent<ItemScript> ();
		go.AddComponent<AudioSource> ();
		DeployableObject deployable = go.AddComponent<DeployableObject> ();
		deployable.deployAnimation = new AnimationClip { name = "deploy", length = 0.5f };
		deployable.deployOtherAnimation = new AnimationClip { name = "deployOther", length = 0.5f };
		deployable.consumableScriptName = consumeScript;
		item.spawnable = deployable;
		return deployable;
	}

	// Used on its owner (or a team mate): heals on the server.
	static GameObject MedKit ()
	{
		DeployableObject deployable = Deployable ("CO_MedKit", "MedKit");
		deployable.consumableBehavior = deployable.gameObject.AddComponent<MedKit> ();
		return deployable.gameObject;
	}

	// Called in at the point aimed at: the server makes the package (a dynamic object of its own),
	// a jet of the caller's side flies over and drops the crate, which the first soldier to touch
	// it picks up.
	static GameObject Airdrop ()
	{
		DeployableObject deployable = Deployable ("CO_Airdrop", "Airdrop");
		deployable.createInstanceOnServer = true;
		deployable.allowWhileFalling = true;
		GameObject go = deployable.gameObject;
		AirDropJetScript jet = go.AddComponent<AirDropJetScript> ();
		jet.deployable = deployable;
		jet.f16 = MatchPrefabs.Child (go, "F16");
		jet.mig27 = MatchPrefabs.Child (go, "Mig27");
		jet.airDrop = Crate ();
		return go;
	}

	// The crate: it falls under two parachutes (a character controller moves it), and its trigger
	// is where a soldier picks it up.
	static AirDropScript Crate ()
	{
		GameObject go = Prefab ("AirdropCrate");
		// Not on the default layer, so the soldiers' wall-glitch triggers take it for no wall.
		go.layer = RCUtils.IgnoreRaycastLayer;
		CharacterController body = go.AddComponent<CharacterController> ();
		body.height = 1f;
		body.radius = 0.5f;
		body.center = new Vector3 (0f, 0.5f, 0f);
		SphereCollider reach = go.AddComponent<SphereCollider> ();
		reach.isTrigger = true;
		reach.radius = 1.5f;
		reach.center = new Vector3 (0f, 0.5f, 0f);
		AirDropScript crate = go.AddComponent<AirDropScript> ();
		crate.parachute = new[] { MatchPrefabs.Child (go, "Parachute0").transform, MatchPrefabs.Child (go, "Parachute1").transform };
		crate.crateTypes = new[] { MatchPrefabs.Child (go, "Crate0"), MatchPrefabs.Child (go, "Crate1") };
		return crate;
	}

	// Survivor's medicine (item 651): the box on the ground, and the syringe the soldier who
	// touches it injects.
	static GameObject LifePickup ()
	{
		GameObject go = Prefab ("SP_LifePickup");
		ItemScript item = go.AddComponent<ItemScript> ();
		go.AddComponent<Rigidbody> ().isKinematic = true;
		SphereCollider reach = go.AddComponent<SphereCollider> ();
		reach.isTrigger = true;
		reach.radius = 1.5f;
		AddTimePickup pickup = go.AddComponent<AddTimePickup> ();
		pickup.values = new int[1];
		pickup.healthBox = MatchPrefabs.Child (go, "HealthBox");
		pickup.syringe = MatchPrefabs.Child (go, "Syringe");
		pickup.syringe.SetActive (false);
		pickup.injectionAnimation = new AnimationClip { name = "injection", length = 1f };
		item.spawnable = pickup;
		return go;
	}

	// An ammo dump of the arena (editor data: an arena object holding its spawnable), with the
	// trigger a soldier or a vehicle takes ammo from and its marker on the HUD.
	public static ArenaObject AmmoDump (GameObject root, int networkID, Vector3 position, RefillType type)
	{
		GameObject marker = MatchPrefabs.Child (root, "AmmoDump" + networkID);
		marker.transform.position = position;
		ArenaObject arenaObject = marker.AddComponent<ArenaObject> ();
		arenaObject.networkID = networkID;
		GameObject go = MatchPrefabs.Child (marker, "AmmoDumpObject");
		SpawnableObject spawnable = go.AddComponent<SpawnableObject> ();
		go.AddComponent<Rigidbody> ().isKinematic = true;
		SphereCollider reach = go.AddComponent<SphereCollider> ();
		reach.isTrigger = true;
		reach.radius = 2.5f;
		AmmoDumpScript dump = go.AddComponent<AmmoDumpScript> ();
		dump.ammoType = type;
		dump.spawnable = spawnable;
		HUDObject hud = MatchPrefabs.Child (go, "HUDObject").AddComponent<HUDObject> ();
		hud.mapObject = MatchPrefabs.Child (hud.gameObject, "MapObject").AddComponent<MeshRenderer> ();
		hud.minimapTransform = hud.mapObject.transform;
		dump.hudObject = hud;
		arenaObject.localObject = spawnable;
		return arenaObject;
	}
}
