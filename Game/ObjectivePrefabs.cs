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
	// the first client reports to the server, with its objective as the arena holds it.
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

	// An objective's marker on the HUD and the minimap.
	static HUDObject Hud (SpawnableObject objective)
	{
		HUDObject hud = MatchPrefabs.Child (objective.gameObject, "HUDObject").AddComponent<HUDObject> ();
		hud.mapObject = MatchPrefabs.Child (hud.gameObject, "MapObject").AddComponent<MeshRenderer> ();
		hud.minimapTransform = hud.mapObject.transform;
		return hud;
	}
}
