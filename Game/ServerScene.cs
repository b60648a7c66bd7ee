using Headless;
using UnityEngine;

// The dedicated game server's scene, made in code (see Scenes).
public static class ServerScene
{
	// Item ids the server knows: the catalogue's and the default weapons'
	// (InventoryController.getWeaponSlot), up to the ids the code names (Survivor's life pickup, 651).
	public const int ItemSlots = 700;
	// Weapon kinds a placeholder gun exists for (ItemScript.weaponType, getWeaponSlot uses 0..7).
	public const int WeaponKinds = 9;

	// The dedicated game server's scene.
	public static void Build ()
	{
		Scenes.root = new GameObject ("Server");
		Scenes.root.SetActive (false);
		Scenes.Add<FeatureManager> ("Features");
		MSConnectionServerSide master = Scenes.Add<MSConnectionServerSide> ("MasterServer");
		master.masterServerIP = Scenes.MasterHost;
		master.masterServerPort = Scenes.MasterPort;
		// NetworkFunctions, ServerScript and ClientScript find GameNetwork on their own object.
		// GameNetwork comes last, so that at quit ClientScript still sees a server (a client's quit
		// ends the process).
		GameObject network = Scenes.Add<NetworkFunctions> ("Network").gameObject;
		ServerScript server = network.AddComponent<ServerScript> ();
		server.isServerScene = true;
		// A test server begins a match with one player (GAME_SERVER_TEST=1), for a client that plays
		// against the server's test AI.
		server.isTest = System.Environment.GetEnvironmentVariable ("GAME_SERVER_TEST") == "1";
		server.gameSession = MatchPrefabs.Session ();
		ClientScript client = network.AddComponent<ClientScript> ();
		client.playerPrefab = MatchPrefabs.Player ();
		client.player_NetworkView = MatchPrefabs.PlayerNetworkView ();
		network.AddComponent<GameNetwork> ();
		Camera camera = Scenes.Add<Camera> ("Main Camera");
		camera.gameObject.tag = "MainCamera";
		InventoryController inventory = Scenes.Add<InventoryController> ("InventoryController");
		inventory.genericItem = MatchPrefabs.Item ("GenericItem");
		inventory.genericSpawnable = VehiclePrefabs.ServerSpawnable ();
		inventory.genericObjective = ObjectivePrefabs.Objective ();
		inventory.masterItemList = new ItemScript[ItemSlots];
		inventory.placeHolderWeapons = new ItemScript[WeaponKinds];
		for (int i = 0; i < WeaponKinds; i++)
			inventory.placeHolderWeapons [i] = MatchPrefabs.Weapon ("PlaceHolderWeapon" + i, (WeaponType)i);
		Scenes.Add<SpawnableDataManager> ("SpawnableDataManager");
		Scenes.Add<AchievementController> ("AchievementController");
		Scenes.Add<DynamicObjectPooler> ("Pooler");
		// The chat's relay: a player's message goes on to the others of the session
		// (NetworkChatScript.sendChat on the server).
		Scenes.Add<NetworkChatScript> ("Chat");
		Scenes.Wire (Scenes.root);
		Scenes.root.SetActive (true);
	}
}
