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
}
