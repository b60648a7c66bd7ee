using UnityEngine;

// The objective prefab of a match (InventoryController.genericObjective): what the server and the
// clients instantiate for an arena's objective (a capture point, a bomb site, a bomb, a flag)
// before the object's controller script is put on it. Kept beside MatchPrefabs, under its holder.
public static class ObjectivePrefabs
{
	public static ObjectiveObject Objective ()
	{
		GameObject go = new GameObject ("GenericObjective");
		go.transform.parent = MatchPrefabs.Holder ();
		return go.AddComponent<ObjectiveObject> ();
	}

	// A team's flag of an arena for Capture the flag (the master's mode 2): the arena object that
	// the first client reports to the server, with its objective as the arena holds it, where a
	// player of the other team takes it and one of its own team brings the other flag to
	// (FlagScript).
	public static ArenaObject Flag (GameObject root, int networkID, TeamType team, Vector3 position)
	{
		GameObject marker = MatchPrefabs.Child (root, team + "Flag");
		marker.transform.position = position;
		ArenaObject arenaObject = marker.AddComponent<ArenaObject> ();
		arenaObject.networkID = networkID;
		arenaObject.team = team;
		arenaObject.tagName = "Flag";
		arenaObject.supportedGameModes = new[] { 2 };
		arenaObject.localObject = MatchPrefabs.Child (marker, "Flag").AddComponent<ObjectiveObject> ();
		SphereCollider trigger = arenaObject.localObject.gameObject.AddComponent<SphereCollider> ();
		trigger.radius = 1.5f;
		trigger.isTrigger = true;
		arenaObject.localObject.gameObject.AddComponent<FlagScript> ();
		Hud (arenaObject.localObject);
		return arenaObject;
	}

	// The master's mode id of Territories (Territories_GameMode), which the capture points are in.
	public const int Territories = 25;

	// A capture point of an arena for Territories: its trigger area, where a player of the side
	// that stands in it alone captures it (ControlPoint; the server adds the same script by name).
	public static ArenaObject CapturePoint (GameObject root, int networkID, Vector3 position)
	{
		GameObject marker = MatchPrefabs.Child (root, "CapturePoint");
		marker.transform.position = position;
		ArenaObject arenaObject = marker.AddComponent<ArenaObject> ();
		arenaObject.networkID = networkID;
		arenaObject.tagName = "CapturePoint";
		arenaObject.supportedGameModes = new[] { Territories };
		GameObject area = MatchPrefabs.Child (marker, "CapturePoint");
		SphereCollider trigger = area.AddComponent<SphereCollider> ();
		trigger.radius = 4f;
		trigger.isTrigger = true;
		ControlPoint point = area.AddComponent<ControlPoint> ();
		point.controllerScriptName = "ControlPoint";
		point.teamIndicators = new Renderer[0];
		point.resupplyPoints = new ArenaObject[0];
		point.hudObject = Hud (point);
		arenaObject.localObject = point;
		return arenaObject;
	}

	// The master's mode ids of Attack & Defend and Search & Destroy, which the bomb sites are in (the
	// bomb in Search & Destroy only).
	public const int AttackAndDefend = 23, SearchAndDestroy = 24;

	// A bomb site of a mode: its trigger area, where an attacker holds the action key to plant the
	// bomb and a defender to defuse it (DetonationSiteScript; the server adds the same script by
	// name). In Search & Destroy only the bomb's carrier plants.
	public static void BombSite (GameObject root, int networkID, int mode, Vector3 position)
	{
		ObjectiveObject site = Placed (root, networkID, "PrimaryObjective", mode, position, "DetonationSiteScript");
		BoxCollider trigger = site.gameObject.AddComponent<BoxCollider> ();
		trigger.size = new Vector3 (12f, 6f, 8f);
		trigger.isTrigger = true;
		DetonationSiteScript script = site.gameObject.AddComponent<DetonationSiteScript> ();
		script.needBombCarrier = mode == SearchAndDestroy;
		script.explosionEffects = MatchPrefabs.Child (site.gameObject, "ExplosionEffects");
		script.detonationSite = MatchPrefabs.Child (site.gameObject, "DetonationSite");
		script.plantingSite = MatchPrefabs.Child (site.gameObject, "PlantingSite");
	}

	// The bomb of Search & Destroy: an attacker who walks into it takes it, a defender sends it back
	// (SpawnableBombScript; the server adds the same script by name).
	public static void Bomb (GameObject root, int networkID, Vector3 position)
	{
		ObjectiveObject bomb = Placed (root, networkID, "Bomb", SearchAndDestroy, position, "SpawnableBombScript");
		SphereCollider trigger = bomb.gameObject.AddComponent<SphereCollider> ();
		trigger.radius = 1.5f;
		trigger.isTrigger = true;
		bomb.gameObject.AddComponent<SpawnableBombScript> ();
	}

	// An arena object of one mode and its objective, which the server makes with the script named.
	static ObjectiveObject Placed (GameObject root, int networkID, string tag, int mode, Vector3 position, string script)
	{
		GameObject marker = MatchPrefabs.Child (root, tag);
		marker.transform.position = position;
		ArenaObject arenaObject = marker.AddComponent<ArenaObject> ();
		arenaObject.networkID = networkID;
		arenaObject.tagName = tag;
		arenaObject.supportedGameModes = new[] { mode };
		ObjectiveObject objective = MatchPrefabs.Child (marker, tag).AddComponent<ObjectiveObject> ();
		objective.controllerScriptName = script;
		arenaObject.localObject = objective;
		return objective;
	}

	// An objective's marker on the HUD and the minimap.
	static HUDObject Hud (SpawnableObject objective)
	{
		HUDObject hud = MatchPrefabs.Child (objective.gameObject, "HUDObject").AddComponent<HUDObject> ();
		hud.mapObject = MatchPrefabs.Child (hud.gameObject, "MapObject").AddComponent<MeshRenderer> ();
		hud.minimapTransform = hud.mapObject.transform;
		return hud;
	}
}
