using Headless;
using UnityEngine;

// The dedicated game server's scene, made in code (see Scenes).
public static class ServerScene
{
	// The dedicated game server's scene.
	public static void Build ()
	{
		Scenes.root = new GameObject ("Server");
		Scenes.root.SetActive (false);
		Scenes.Add<FeatureManager> ("Features");
		MSConnectionServerSide master = Scenes.Add<MSConnectionServerSide> ("MasterServer");
		master.masterServerIP = Scenes.MasterHost;
		master.masterServerPort = Scenes.MasterPort;
		Scenes.Add<GameNetwork> ("GameNetwork");
		Scenes.Add<NetworkFunctions> ("NetworkFunctions");
		ServerScript server = Scenes.Add<ServerScript> ("ServerScript");
		server.isServerScene = true;
		Scenes.Add<ClientScript> ("ClientScript");
		Scenes.Add<InventoryController> ("InventoryController");
		Scenes.Add<SpawnableDataManager> ("SpawnableDataManager");
		Scenes.Add<DynamicObjectPooler> ("Pooler");
		Scenes.Wire (Scenes.root);
		Scenes.root.SetActive (true);
	}
}
