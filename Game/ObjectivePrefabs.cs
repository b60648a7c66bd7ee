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
		// Its marker on the HUD and the minimap.
		HUDObject hud = MatchPrefabs.Child (arenaObject.localObject.gameObject, "HUDObject").AddComponent<HUDObject> ();
		hud.mapObject = MatchPrefabs.Child (hud.gameObject, "MapObject").AddComponent<MeshRenderer> ();
		hud.minimapTransform = hud.mapObject.transform;
		return arenaObject;
	}
}
