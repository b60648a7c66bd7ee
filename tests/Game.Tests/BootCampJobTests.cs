using System;
using System.IO;
using Headless;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The boot camp (arena 14, mode 6), there and back, from the client scene of the build with the base camp
// (GAME_BASE_CAMP=1). The lobby's boot camp asks for a link inside this process (GameNetwork.Connect,
// simulated); with no game server here the link itself answers as the game server does for the
// camp, so nothing runs beside the client and the backend. Then the rules the camp rests on: the
// firing range's scoring and the simulated link.
public class BootCampJobTests
{
	[Fact]
	public void ANewPlayerJoinsTheBootCampTrainsAndScoresOnTheFiringRange ()
	{
		using (LobbyClient client = BootCamp.Client ())
		{
			BootCamp.Join (client);
			Player me = ClientScript.player;
			Assert.Equal (14, ClientScript.mapID);
			Assert.Equal ("Arena14", SceneObjects.ArenaName ());
			Assert.True (me.networkPlayerController.isMine ());

			// Basic training starts with the player: the camp asks first whether to go on with it.
			Assert.True (Frames.Until (() => client.Screen.Contains ("Continue with Basic Training?"), 10), client.Screen);
			InputDriver.Load (new StringReader ("click OK\n"));
			Assert.True (Frames.Until (() => !client.Screen.Contains ("Continue with Basic Training?"), 5));
			TrainingArea training = (TrainingArea)UnityEngine.Object.FindObjectsOfType (typeof (TrainingArea)) [0];
			// After the intro: look at the target, shoot it, aim down the sights, reload.
			Assert.True (Frames.Until (() => client.Screen.Contains ("Look at the target."), 10), client.Screen);
			Assert.True (Match.AimAt (() => training.lookTarget.position, false, () => client.Screen.Contains ("Shoot the target."), 10), client.Screen);
			Assert.True (Match.AimAt (() => training.lookTarget.position, true, () => client.Screen.Contains ("Aim down your sights."), 10), Match.State ());
			InputDriver.Load (new StringReader ("hold Mouse1 1\n"));
			Assert.True (Frames.Until (() => client.Screen.Contains ("Reload your weapon."), 5), client.Screen);
			InputDriver.Load (new StringReader ("key R\n"));
			Assert.True (Frames.Until (() => training.door.doorOpen, 5));

			// Through the training's door and the range's gate: the targets come up.
			ShootingRange range = (ShootingRange)UnityEngine.Object.FindObjectsOfType (typeof (ShootingRange)) [0];
			TargetScript[] targets = range.targets.GetComponentsInChildren<TargetScript> ();
			Transform view = CameraControllerScript.theInstance.transform;
			Assert.True (Match.AimAt (() => view.position + new Vector3 (0f, 0f, -20f), false, () => Mathf.Abs (view.forward.x) < 0.02f, 5));
			InputDriver.Load (new StringReader ("hold W 20\n"));
			Assert.True (Frames.Until (() => me.networkPlayerController.theCharacterTransform.position.z < 17f, 20), "at " + me.networkPlayerController.theCharacterTransform.position);
			InputDriver.Load (new StringReader (""));
			Assert.True (targets [0].GetComponent<MeshRenderer> ().enabled);

			// Each target shot scores; at pointsToWin the range's exit opens.
			for (int i = 0; i < targets.Length; i++)
			{
				TargetScript target = targets [i];
				int points = range.curPoints;
				Assert.True (Match.AimAt (() => target.transform.position, true, () => range.curPoints > points || range.exit.doorOpen, 10), Match.State ());
			}
			Assert.True (Frames.Until (() => range.exit.doorOpen, 2));
			Assert.Contains ("Congratulations on completing this training.", client.Screen);

			// The menu's Leave takes the recruit back to the lobby's home page.
			InputDriver.Load (new StringReader ("key Escape\nwait 0.5\nclick LEAVE\n"));
			Assert.True (Frames.Until (() => !NetworkFunctions.network.isClient && client.Screen.Contains ("\"PLAY\""), 15), client.Screen);
		}
	}

	[Fact]
	public void FiringRange_TargetsScoreFromTheGateOnUntilPointsToWin_ThenTheExitOpens ()
	{
		using (LobbyClient client = new LobbyClient ())
		{
			SceneManager.LoadScene (ArenaScene.Name (14));
			Frames.Step (3);
			ShootingRange range = (ShootingRange)UnityEngine.Object.FindObjectsOfType (typeof (ShootingRange)) [0];
			TargetScript[] targets = range.targets.GetComponentsInChildren<TargetScript> ();
			Assert.False (targets [0].GetComponent<MeshRenderer> ().enabled);

			// Past the entrance gate (DoorScript's message) the targets show.
			range.entrance.SendMessageUpwards ("EnteredRange", SendMessageOptions.DontRequireReceiver);
			Assert.True (targets [0].GetComponent<MeshRenderer> ().enabled);

			// A target with health scores once the shots have used it up; a rifle bullet (id 2)
			// deals a tenth of its damage.
			targets [0].hasHealth = true;
			targets [0].healthPoints = targets [0].maxHealth = 20;
			Shoot (targets [0], 100);
			Assert.Equal (0, range.curPoints);
			Shoot (targets [0], 100);
			Assert.Equal (1, range.curPoints);
			Shoot (targets [1], 30);
			Frames.Step (1);
			Assert.Equal (2, range.curPoints);
			Assert.False (range.exit.doorOpen);

			// pointsToWin (3): the exit opens and scoring stops, with the targets down and healed.
			Shoot (targets [2], 30);
			Frames.Step (1);
			Assert.True (range.exit.doorOpen);
			Assert.True (range.exit.GetComponent<Collider> ().isTrigger);
			Assert.False (range.canScore);
			Assert.Equal (0, range.curPoints);
			Assert.False (targets [1].GetComponent<Collider> ().enabled);
			Assert.Equal (20, targets [0].healthPoints);
			Shoot (targets [1], 30);
			Assert.Equal (0, range.curPoints);
		}
	}

	[Fact]
	public void SimulatedLink_ReachesTheServerInThisProcess_CarriesCallsBothWays_AndClosesBothEnds ()
	{
		EngineLoop.Reset ();
		try
		{
			Calls onServer = new Calls (), onClient = new Calls ();
			GameNetwork server = new GameObject ("Server").AddComponent<GameNetwork> ();
			GameNetwork client = new GameObject ("Client").AddComponent<GameNetwork> ();
			server.RegisterNetworkMethods (onServer);
			client.RegisterNetworkMethods (onClient);
			NetworkUser joined = null, left = null;
			server.InitializeServer (4, 0, () => { }, u => joined = u, u => left = u, (s, i, id) => false, (u, s, i, slow) => false);
			int port = server.listenPort;
			bool connected = false, disconnected = false;
			client.Connect ("localhost", port, () => connected = true, r => disconnected = true, (s, i, id) => false, (s, i, id) => false, true);

			// The link stays in this process; the server welcomes the client.
			Assert.Equal (typeof (SimulatedConnection), client.ConnectionType);
			Assert.True (Frames.Until (() => connected && joined != null, 5));
			Assert.True (SimulatedConnection.IsActive);

			// A call by name to the server (the base camp's weapon), a command back to the user.
			client.RPC ("setPlayerWeapon", RPCMode.Server, 7, 11);
			Assert.True (Frames.Until (() => onServer.weapon == 11, 5));
			Assert.Equal (7, onServer.serverID);
			server.RPC (GameNetworkCommand.SERVERID, joined, 7);
			Assert.True (Frames.Until (() => onClient.serverID == 7, 5));

			// The server closes the link: both ends see it gone.
			server.CloseConnection (joined, true);
			Assert.True (Frames.Until (() => disconnected && left == joined, 5));
			Assert.False (SimulatedConnection.IsActive);
			Assert.False (client.isClient);

			// A simulated link asked for where no server of this process listens plays the camp's server.
			server.Disconnect ();
			connected = false;
			client.Connect ("127.0.0.1", port, () => connected = true, r => { }, (s, i, id) => false, (s, i, id) => false, true);
			Assert.Equal (typeof (SimulatedConnection), client.ConnectionType);
			Assert.True (Frames.Until (() => connected, 5));
		}
		finally
		{
			EngineLoop.Reset ();
		}
	}

	// What a rifle bullet does to a target it hits (ArtillerySmallCaliber).
	static void Shoot (TargetScript target, int damage)
	{
		target.ApplyDamage (damage, 2);
		target.ApplyScore ();
	}

	// Handlers of the calls the test sends.
	class Calls
	{
		public int serverID = -1, weapon = -1;

		[RPC]
		public void setPlayerWeapon (int serverID, int weapon)
		{
			this.serverID = serverID;
			this.weapon = weapon;
		}

		public void SetServerInfo (int serverID)
		{
			this.serverID = serverID;
		}
	}
}

// The boot camp as a new player reaches it: the client scene of the build with the base camp.
static class BootCamp
{
	public static LobbyClient Client ()
	{
		Environment.SetEnvironmentVariable ("GAME_BASE_CAMP", "1");
		try
		{
			return new LobbyClient ();
		}
		finally
		{
			Environment.SetEnvironmentVariable ("GAME_BASE_CAMP", null);
		}
	}

	// A new account logs in; its first PLAY sends it to basic training (NavMenuViewController,
	// OnQuickmatchButton); the player spawns in the camp.
	public static void Join (LobbyClient client)
	{
		SpawnPoint.cleanUp ();
		lock (client.Server.Sync)
		{
			client.Server.State.NewAccount ("recruit", "secret1", "Recruit", "recruit@mail.example", 0, "");
			client.Server.State.ByLogin ("recruit").LastDaily = DateTime.UtcNow.ToString ("yyyy-MM-dd");
		}
		Assert.True (client.Run ("click idField\ntype recruit\nclick pwField\ntype secret1\nclick LOGIN\n", () => LobbyController.isLoggedIn));
		Assert.True (client.Run ("wait 1\nclick PLAY\n", () => ClientScript.mapID == 14, 10), client.Screen);
		Assert.True (Frames.Until (() => ClientScript.player != null && ClientScript.player.networkPlayerController != null, 40), "the spawn");
	}
}
