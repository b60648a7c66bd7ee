using Headless;
using UnityEngine;

// The arenas, made in code: a built-in arena is loaded by build index, arena id + 1
// (LobbyController.loadLevelAsset), so the arena scenes follow the client scene in the build. An
// arena holds only what the match code cannot run without: the level settings it waits for with
// the camera's reference point, the spawn points of each side, and ground to stand on.
public static class ArenaScene
{
	// Arena ids 0..14 (14 is the base camp).
	public const int Count = 15;

	public static string Name (int id)
	{
		return "Arena" + id;
	}

	// Registers the arenas at build indices 1..Count, after the client scene.
	public static void Register ()
	{
		for (int i = 0; i < Count; i++)
		{
			int id = i;
			EngineLoop.RegisterScene (Name (id), () => Build (id));
		}
	}

	public static void Build (int id)
	{
		GameObject root = new GameObject (Name (id));
		root.SetActive (false);
		LevelSettingsScript level = root.AddComponent<LevelSettingsScript> ();
		level.cameraReference = Child (root, "CameraReference", new Vector3 (0f, 12f, -30f)).transform;

		BoxCollider ground = Child (root, "Ground", new Vector3 (0f, -0.5f, 0f)).AddComponent<BoxCollider> ();
		ground.size = new Vector3 (400f, 1f, 400f);

		// One area of spawn points for each side; the sphere is the area they are spread over.
		SpawnArea (root, TeamType.None, new Vector3 (0f, 0f, 30f));
		// The base camp (14) spawns everyone in one area (SpawnPoint) and holds the camp's grounds.
		if (id == 14)
		{
			BaseCampScene.Build (root);
			root.SetActive (true);
			return;
		}
		SpawnArea (root, TeamType.Blue, new Vector3 (-30f, 0f, 0f));
		SpawnArea (root, TeamType.Red, new Vector3 (30f, 0f, 0f));
		SpawnArea (root, TeamType.Attacker, new Vector3 (0f, 0f, -30f));
		SpawnArea (root, TeamType.Defender, new Vector3 (0f, 0f, 5f));
		// A vehicle spawn zone beside each side's spawn area.
		VehiclePrefabs.SpawnZone (root, new Vector3 (-30f, 0f, -20f));
		VehiclePrefabs.SpawnZone (root, new Vector3 (30f, 0f, -20f));
		// An ammo dump beside each side's spawn area.
		ItemPrefabs.AmmoDump (root, 9001, new Vector3 (-30f, 0f, 12f), RefillType.All);
		ItemPrefabs.AmmoDump (root, 9002, new Vector3 (30f, 0f, 12f), RefillType.All);
		// Each side's flag on its half, either side of the middle (in Capture the flag only).
		ObjectivePrefabs.Flag (root, 9101, TeamType.Blue, new Vector3 (-5f, 0f, 0f));
		ObjectivePrefabs.Flag (root, 9102, TeamType.Red, new Vector3 (5f, 0f, 0f));
		// A capture point beside the blue spawn area (in Territories only).
		ObjectivePrefabs.CapturePoint (root, 9201, new Vector3 (-40f, 0f, -10f));
		// A bomb site between the attacker and defender spawn areas, a short walk from each (in each
		// bomb mode), and the bomb before it (in Search & Destroy only).
		ObjectivePrefabs.BombSite (root, 9301, ObjectivePrefabs.AttackAndDefend, new Vector3 (0f, 0f, -10f));
		ObjectivePrefabs.BombSite (root, 9302, ObjectivePrefabs.SearchAndDestroy, new Vector3 (0f, 0f, -10f));
		ObjectivePrefabs.Bomb (root, 9303, new Vector3 (0f, 0f, -20f));
		root.SetActive (true);
	}

	static GameObject Child (GameObject parent, string name, Vector3 position)
	{
		GameObject go = new GameObject (name);
		go.transform.parent = parent.transform;
		go.transform.position = position;
		return go;
	}

	static void SpawnArea (GameObject root, TeamType team, Vector3 position)
	{
		GameObject go = Child (root, "SpawnPoint_" + team, position);
		go.transform.rotation = Quaternion.LookRotation (-new Vector3 (position.x, 0f, position.z).normalized);
		SpawnPoint point = go.AddComponent<SpawnPoint> ();
		point.team = team;
		SphereCollider area = go.AddComponent<SphereCollider> ();
		area.radius = 6f;
		area.isTrigger = true;
	}
}
