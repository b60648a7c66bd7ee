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
		// NetworkFunctions, ServerScript and ClientScript find GameNetwork on their own object.
		GameObject network = Scenes.Add<GameNetwork> ("Network").gameObject;
		network.AddComponent<NetworkFunctions> ();
		ServerScript server = network.AddComponent<ServerScript> ();
		server.isServerScene = true;
		network.AddComponent<ClientScript> ();
		Scenes.Add<InventoryController> ("InventoryController");
		Scenes.Add<SpawnableDataManager> ("SpawnableDataManager");
		Scenes.Add<DynamicObjectPooler> ("Pooler");
		Scenes.Wire (Scenes.root);
		Scenes.root.SetActive (true);
	}
}
