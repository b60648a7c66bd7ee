using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Headless;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The dedicated server, joining, shooting and chat in a match, and the hit zones shooting rests on:
// the dedicated game server as Program starts it (--server), with the backend stand-in of this
// process on free ports, and a client through the client scene Program builds.
public class MatchJobTests
{
	[Fact]
	public void TheGameServerRegistersListensAndOpensTheSessionTheMasterSends ()
	{
		Backend.Log.Quiet = true;
		Backend.Server backend = new Backend.Server ();
		backend.GameServerPortBase = 0;
		Backend.Ports ports = backend.Start ();
		try
		{
			EngineSettings.HttpBase = "http://127.0.0.1:" + ports.Http;
			EngineSettings.DataDir = Path.Combine (Path.GetTempPath (), "servertest_" + Guid.NewGuid ().ToString ("N"));
			Environment.SetEnvironmentVariable ("GAME_MASTER_HOST", "127.0.0.1");
			Environment.SetEnvironmentVariable ("GAME_MASTER_PORT", ports.Master.ToString ());
			EngineLoop.Reset ();
			Statics.Reset (typeof (Scenes).Assembly);
			FeatureManager.LoadSettings ();
			Scenes.Register ();
			SceneManager.LoadScene (Scenes.Server);

			// Registered with the master, told where to listen (command 13), listening there.
			// OnServerReady turns the listener script off and tells the master the server runs.
			Assert.True (Frames.Until (() => NetworkFunctions.network.isServer && !ServerScript.theInstance.enabled, 30));
			int port = ServerScript.theInstance.serverPort;
			Assert.Equal (port, NetworkFunctions.network.listenPort);
			using (TcpClient probe = new TcpClient ("127.0.0.1", port))
				Assert.True (probe.Connected);

			// A player's quick match makes the master open a session on this server (command 0).
			lock (backend.Sync)
				backend.State.NewAccount ("host", "secret1", "Host", "host@mail.example", 0, "");
			MasterPlayer player = new MasterPlayer (ports.MasterLogin, "host", "secret1");
			BinaryStream join = player.QuickMatch (1, 1);
			Assert.NotNull (join);
			int sessionID = join.ReadInt16 ();
			Assert.Equal ("127.0.0.1", join.ReadString ());
			Assert.Equal (port, join.ReadInt32 ());
			Assert.True (Frames.Until (() => ServerScript.gameSessions [sessionID] != null, 10));
			GameSession session = ServerScript.gameSessions [sessionID];
			Assert.Equal (1, session.map);
			Assert.Equal (1, session.gameType);
			Assert.Equal (2, session.teamCount);
			Assert.Equal ("Team Deathmatch", session.gameMode.name);
			player.Close ();
		}
		finally
		{
			EngineLoop.Reset ();
			backend.Stop ();
		}
	}

	[Fact]
	public void AClientJoinsAMatchOnTheServerPicksATeamAndSpawns ()
	{
		using (LobbyClient client = new LobbyClient ())
		using (GameServerProcess server = new GameServerProcess (client.Server, false))
		{
			Player me = Match.Join (client, server, 0);
			Assert.Equal ("Tester", me.playerName);
			Assert.Equal (0, me.teamID);
			Assert.Equal (1, ClientScript.mapID);
			Assert.Equal ("Arena1", SceneObjects.ArenaName ());
			PlayerController controller = me.networkPlayerController.thePlayerController;
			Assert.True (me.networkPlayerController.isMine ());
			Assert.Same (controller, GameControllerScript.thePlayerController);
			// The blue team's spawn area of the arena.
			Assert.True (me.networkPlayerController.theCharacterTransform.position.x < -20f);
			Assert.True (server.WaitFor ("Tester Initialized", 10));
		}
	}

	[Fact]
	public void ShotsAtTheServersAIPlayerKillItScoreAndItRespawns ()
	{
		using (LobbyClient client = Match.ClientAskingForAI (2))
		using (GameServerProcess server = new GameServerProcess (client.Server, true))
		{
			// A deathmatch (mode 0): the AI joins on no team, as a client's player does.
			Player me = Match.Join (client, server, -1, null, 0);
			Player enemy = null;
			Assert.True (Frames.Until (() => (enemy = Match.Enemy ()) != null, 20));
			int health = enemy.damage;
			Assert.Equal (me.networkPlayerController.thePlayerController.maxHealth, health);

			// Aim with the mouse at the enemy's chest and fire until it falls.
			bool killed = Match.ShootAt (enemy, () => enemy.deaths > 0, 30);
			Assert.True (killed, killed ? "" : Match.State ());
			Assert.True (ClientScript.matchStats.shotsHit > 0);
			Assert.True (Frames.Until (() => me.score > 0, 10));
			Assert.True (server.WaitFor ("applyPlayerDamage", 5));

			// The server's AI comes back at full health.
			Assert.True (Frames.Until (() => enemy.networkPlayerController != null && enemy.damage == health, 20));
		}
	}

	[Fact]
	public void AGrenadeThrownWithGExplodesNearTheAIAndItsSplashHurtsIt ()
	{
		using (LobbyClient client = Match.ClientAskingForAI (2))
		using (GameServerProcess server = new GameServerProcess (client.Server, true))
		{
			// A grenade (item 26) bought in the lobby's store and put in the first quickbar slot, the
			// "Item 1" key; the grenade itself comes in its asset bundle.
			Player me = Match.Join (client, server, 0, () => Explosives.BuyAndEquip (client, 26));
			Player enemy = null;
			int health = me.networkPlayerController.thePlayerController.maxHealth;
			Assert.True (Frames.Until (() => (enemy = Match.Enemy ()) != null && enemy.damage == health, 20));
			Assert.True (Frames.Until (() => InventoryController.theInstance.masterItemList [26].spawnable is DeployableObject, 20), "the grenade's bundle");

			// Aim above the enemy (a lob that lands by it) and press G once.
			bool thrown = false;
			bool hurt = Frames.Until (() =>
			{
				if (enemy.networkPlayerController == null)
					return enemy.deaths > 0;
				Transform cam = CameraControllerScript.theInstance.transform;
				Vector3 to = enemy.networkPlayerController.theCharacterTransform.position - cam.position;
				float range = new Vector2 (to.x, to.z).magnitude;
				float lob = 0.5f * (float)Math.Asin (Mathf.Clamp (range * 0.9f * 9.81f / 625f, 0f, 1f)) * Mathf.Rad2Deg;
				float yaw = Mathf.DeltaAngle (Mathf.Atan2 (cam.forward.x, cam.forward.z) * Mathf.Rad2Deg, Mathf.Atan2 (to.x, to.z) * Mathf.Rad2Deg);
				float pitch = lob - (float)Math.Asin (Mathf.Clamp (cam.forward.y, -1f, 1f)) * Mathf.Rad2Deg;
				string script = "axis Mouse X " + (yaw * 0.1f).ToString (CultureInfo.InvariantCulture) + "\naxis Mouse Y " + (pitch * 0.1f).ToString (CultureInfo.InvariantCulture) + "\n";
				if (!thrown && Mathf.Abs (yaw) < 0.5f && Mathf.Abs (pitch) < 0.5f)
				{
					script += "key G\n";
					thrown = true;
				}
				InputDriver.Load (new StringReader (script));
				return enemy.damage < health || enemy.deaths > 0;
			}, 30);
			Assert.True (hurt, hurt ? "" : Match.State () + " thrown " + thrown);
			InputDriver.Load (new StringReader (""));
			// The splash, not a shot, hurt it; the server applied the damage.
			Assert.Equal (0, ClientScript.matchStats.shotsFired);
			Assert.True (server.WaitFor ("applyPlayerDamage", 5));
		}
	}

	[Fact]
	public void ChatTypedIntoTheHUDReachesTheOtherPlayer_TeamChatATeammate ()
	{
		using (LobbyClient client = new LobbyClient ())
		using (GameServerProcess server = new GameServerProcess (client.Server, true))
		{
			Match.Join (client, server, 0);
			// A second player, a client program of its own: logs in, plays the quick match, which
			// is the first player's session, and joins the first player's team.
			using (GameProcess second = GameProcess.SecondPlayer (client.Server, "wait 3\nclick PLAY\nwait 3\nclick TEAM 1\n"))
			{
				Assert.True (Frames.Until (() => ClientScript.players != null && Array.Exists (ClientScript.players, p => p != null && p.playerName == "Second" && p.teamID == 0), 60),
					"the second player joins the team");

				// Typed into the HUD's chat field: in the chat's mode, team chat by default, then
				// public chat (the mode the deploy screen's chat switches to with the arrow keys).
				Assert.True (Type ("for my team"));
				Assert.Equal ("Team Chat", HUDController.instance.hud.chatModeLabel.text);
				NetworkChatScript.chatMode = 0;
				Assert.True (Type ("hello everyone"));
				// The second player's screen, looked at every two seconds.
				Assert.True (Frames.Until (() =>
				{
					if (second.Count ("hello everyone") > 0 && second.Count ("for my team") > 0)
						return true;
					if (Frames.Every (2))
						second.Input ("screen\n");
					return false;
				}, 30));
				// The sender's name in the second player's HUD chat.
				Assert.Contains ("\"Tester: \" (Sender)", second.Log);
			}
		}
	}

	// Return opens the HUD's chat field, the text goes in, Return sends it and closes the field.
	static bool Type (string text)
	{
		UnityEngine.UI.InputField field = HUDController.instance.hud.chatInput;
		InputDriver.Load (new StringReader ("key Return\n"));
		if (!Frames.Until (() => field.isFocused, 5))
			return false;
		InputDriver.Load (new StringReader ("type " + text + "\nkey Return\n"));
		return Frames.Until (() => !field.isFocused && field.text == string.Empty, 5);
	}

	[Fact]
	public void TheMatchEndsAtItsScoreLimitTheMasterCreditsXpAndHonorsAndTheClientShowsTheResults ()
	{
		using (LobbyClient client = Match.ClientAskingForAI (2))
		{
			// A short match: the quick match's Team Deathmatch ends at two points.
			lock (client.Server.Sync)
				foreach (System.Text.Json.Nodes.JsonNode mode in client.Server.State.Data.Arr ("modes"))
					if ((int)mode ["id"] == 1)
						mode ["defaultScore"] = 2;
			using (GameServerProcess server = new GameServerProcess (client.Server, true))
			{
				Player me = Match.Join (client, server, 0);
				int xp, honors;
				lock (client.Server.Sync)
				{
					xp = client.Server.State.ByLogin ("tester").Xp;
					honors = client.Server.State.ByLogin ("tester").Honors;
				}
				Assert.Equal (2, ClientScript.scoreLimit);

				// Two headshots (what a bullet on the head collider reports) end it by the score limit.
				for (int kill = 1; kill <= 2; kill++)
				{
					Player enemy = null;
					int health = me.networkPlayerController.thePlayerController.maxHealth;
					Assert.True (Frames.Until (() => (enemy = Match.Enemy ()) != null && enemy.damage == health, 20), "a living enemy");
					int deaths = enemy.deaths;
					// A soldier just back is invincible for a while: shoot again until it falls.
					Assert.True (Frames.Until (() =>
					{
						if (Frames.Every (1) && enemy.networkPlayerController != null)
							enemy.networkPlayerController.thePlayerController.applyPlayerDamage (30, "Collision_9", ClientScript.playerID, 5);
						return enemy.deaths > deaths;
					}, 20));
				}

				// The client shows the game's results, then hears of the xp and honors the master credited.
				Assert.True (Frames.Until (() => MatchGUI.drawGameResults, 20), "the results screen");
				int newXp = 0, newHonors = 0;
				Assert.True (Frames.Until (() =>
				{
					lock (client.Server.Sync)
					{
						newXp = client.Server.State.ByLogin ("tester").Xp;
						newHonors = client.Server.State.ByLogin ("tester").Honors;
					}
					return newXp > xp && newHonors > honors;
				}, 20), "the master credits xp and honors");
				Assert.True (Frames.Until (() => ClientScript.xp == newXp && InventoryController.honorPoints == newHonors, 10));
				// The results' STATS tab totals the same: the kills and, after the subtotal, the win.
				InputDriver.Load (new StringReader ("click STATS\n"));
				List<string> texts = null;
				Assert.True (Frames.Until (() => (texts = GUIDriver.LastFrameTexts.ToList ()).Contains ("TOTAL"), 5), "the stats tab");
				int total = texts.IndexOf ("TOTAL");
				Assert.Equal (new[] { (newHonors - honors).ToString (), (newXp - xp).ToString () }, texts.Skip (total + 1).Take (2));
				// The match counts among the account's matches, with its battle time, in the results (command 1).
				lock (client.Server.Sync)
				{
					float[] all = client.Server.State.ByLogin ("tester").Stats [255];
					Assert.Equal (1f, all [1]);
					Assert.True (all [0] > 0f && all [0] < 600f);
				}
			}
		}
	}

	[Fact]
	public void HitZones_TwoBodyHitsLeaveASoldierStandingWhereAHeadshotKills ()
	{
		using (LobbyClient client = Match.ClientAskingForAI (2))
		using (GameServerProcess server = new GameServerProcess (client.Server, true))
		{
			Match.Join (client, server, 0);
			Player enemy = null;
			Assert.True (Frames.Until (() => (enemy = Match.Enemy ()) != null, 20));
			PlayerController target = enemy.networkPlayerController.thePlayerController;

			// What a bullet reports for the chest collider: the weapon's damage. Two such hits leave
			// the soldier standing (the clients hear of a kill only).
			for (int hit = 1; hit <= 2; hit++)
			{
				target.applyPlayerDamage (30, "ollision_10", ClientScript.playerID, 5);
				int landed = hit;
				Assert.True (Frames.Until (() => server.Count ("applyPlayerDamage: ") == landed, 10));
				Frames.Step (20);
				Assert.Equal (0, enemy.deaths);
			}

			// The head collider ("Collision_9") makes it a headshot: triple damage through the armour.
			target.applyPlayerDamage (30, "Collision_9", ClientScript.playerID, 5);
			Assert.True (Frames.Until (() => enemy.deaths == 1, 10));
		}
	}
}

// Frames of the engine at the pace of real time, as Program runs them (the servers answer over real
// sockets in real time).
static class Frames
{
	static readonly Stopwatch clock = Stopwatch.StartNew ();
	static double last;

	public static void Step (int count)
	{
		for (int i = 0; i < count; i++)
		{
			Thread.Sleep (10);
			double now = clock.Elapsed.TotalSeconds;
			EngineLoop.Step ((float)Math.Min (0.1, Math.Max (0.001, now - last)));
			last = now;
		}
	}

	// True once in each span of seconds.
	public static bool Every (double seconds)
	{
		if (clock.Elapsed.TotalSeconds < next)
			return false;
		next = clock.Elapsed.TotalSeconds + seconds;
		return true;
	}

	static double next;

	public static bool Until (Func<bool> done, double seconds)
	{
		Stopwatch waited = Stopwatch.StartNew ();
		while (!done ())
		{
			if (waited.Elapsed.TotalSeconds > seconds)
				return false;
			Step (1);
		}
		return true;
	}
}

static class SceneObjects
{
	public static string ArenaName ()
	{
		return LevelSettingsScript.theInstance.gameObject.name;
	}
}

// A player of the match: an account logged in through the client scene, a match from the home page's
// PLAY or the match browser's create page, a team picked on the deploy screen, the spawn.
static class Match
{
	public static LobbyClient ClientAskingForAI (int count)
	{
		Environment.SetEnvironmentVariable ("GAME_TEST_AI", count.ToString ());
		try
		{
			return new LobbyClient ();
		}
		finally
		{
			Environment.SetEnvironmentVariable ("GAME_TEST_AI", null);
		}
	}

	// inLobby runs once logged in, before the match (of the mode given, Team Deathmatch by
	// default).
	public static Player Join (LobbyClient client, GameServerProcess server, int team, Action inLobby = null, int mode = 1)
	{
		Assert.True (server.Ready.Wait (30000), "the game server is ready");
		// The spawn points of an arena this process loaded before are gone, as in a new process
		// (Statics.Reset keeps a UnityScript Array as it is).
		SpawnPoint.cleanUp ();
		lock (client.Server.Sync)
		{
			client.Server.State.NewAccount ("tester", "secret1", "Tester", "tester@mail.example", 0, "");
			client.Server.State.ByLogin ("tester").LastDaily = DateTime.UtcNow.ToString ("yyyy-MM-dd");
		}
		Assert.True (client.Run ("click idField\ntype tester\nclick pwField\ntype secret1\nclick LOGIN\n", () => LobbyController.isLoggedIn));
		inLobby?.Invoke ();
		if (mode == 0)
		{
			// The home page's PLAY (MENU goes back to it from the lobby's pages): with no match open,
			// the master opens the first arena's first mode.
			if (!client.Screen.Contains ("\"PLAY\""))
				Assert.True (client.Run ("click MENU\n", () => client.Screen.Contains ("\"PLAY\"")));
			Assert.True (client.Run ("click PLAY\n", () => true));
		}
		else
		{
			// The match browser's create page (the first arena), the mode picked with its right arrow.
			Assert.True (client.Run ("click BROWSE\nwait 1\nclick CREATE\n", () => client.Screen.Contains ("\"Every player for themselves: the most kills wins.\"")));
			Setting modes = ((MatchMakerGUI)UnityEngine.Object.FindObjectsOfType (typeof (MatchMakerGUI)) [0]).modeOption;
			Rect arrow = modes.GetAlignedPos ();
			for (int i = 0; i < modes.values.Length && modes.values [modes.selected] != GameModeManager.getItem (mode).name.ToUpper (); i++)
				Assert.True (client.Run ("wait 0.5\nclick @" + (int)(arrow.xMax - 2) + "," + (int)arrow.center.y + "\n", () => true));
			Assert.True (client.Run ("wait 0.5\nclick CREATE\n", () => true));
		}
		Assert.True (Frames.Until (() => NavMenuViewController.menuState == MenuState.MatchDeploy && ClientScript.playerID != -1, 40), "the deploy screen");
		// The deploy screen's team button (TEAM 1 is team 0), or JOIN where there are no teams.
		string button = team < 0 ? "JOIN" : "TEAM " + (team + 1);
		Assert.True (client.Until (() => client.Screen.Contains ("\"" + button + "\"")), "no " + button + "\n" + client.Screen);
		Assert.True (client.Run ("click " + button + "\n", () => ClientScript.player != null && ClientScript.player.networkPlayerController != null, 20), "the spawn");
		if (!server.Test)
			return ClientScript.player;
		// A test server begins the match at once; once it runs, the menu key closes the deploy screen.
		Assert.True (Frames.Until (() => ClientScript.getDeployState () == DeployState.InProgress, 30));
		if (NavMenuViewController.IsVisible ())
		{
			InputDriver.Load (new StringReader ("key Escape"));
			Frames.Step (3);
		}
		Assert.False (NavMenuViewController.IsVisible ());
		return ClientScript.player;
	}

	public static Player Enemy ()
	{
		if (ClientScript.players == null || ClientScript.player == null)
			return null;
		foreach (Player p in ClientScript.players)
			if (p != null && p != ClientScript.player && p.networkPlayerController != null && (p.teamID != ClientScript.player.teamID || p.teamID == -1))
				return p;
		return null;
	}

	public static string State ()
	{
		PlayerController me = ClientScript.player.networkPlayerController.thePlayerController;
		return "keys " + GameControllerScript.allowKeyInput + " mouse " + GameControllerScript.allowMouseInput + " menu " + NavMenuViewController.IsVisible ()
			+ " view " + (GameControllerScript.thePlayerController == me) + " target " + me.targetPoint + " camera " + CameraControllerScript.theInstance.transform.forward
			+ " at " + ClientScript.player.networkPlayerController.theCharacterTransform.position + " spawn " + ClientScript.player.networkPlayerController.spawnLocation
			+ " points " + SpawnPoint.spawnPoints_Blue.length + " mode " + (GameControllerScript.gameModeController != null)
			+ " gun " + me.weaponsControllerScript.currentGun + " shots " + ClientScript.matchStats.shotsFired + " axis " + Input.GetAxis ("Mouse X");
	}

	// Turns the view with the mouse onto the target's chest and clicks the fire button while the aim
	// is on it, until done.
	public static bool ShootAt (Player target, Func<bool> done, double seconds)
	{
		return AimAt (() => target.networkPlayerController != null ? target.networkPlayerController.theCharacterTransform.position + Vector3.up * 1.3f : (Vector3?)null, true, done, seconds);
	}

	// Turns the view with the mouse onto a point (while there is one) and, with fire, clicks the fire
	// button while the aim is on it, until done.
	public static bool AimAt (Func<Vector3?> point, bool fire, Func<bool> done, double seconds)
	{
		Stopwatch waited = Stopwatch.StartNew ();
		int frame = 0;
		while (!done ())
		{
			if (waited.Elapsed.TotalSeconds > seconds)
				return false;
			StringBuilder script = new StringBuilder ();
			Vector3? at = point ();
			if (at != null)
			{
				Transform cam = CameraControllerScript.theInstance.transform;
				Vector3 to = at.Value - cam.position;
				float yaw = Mathf.DeltaAngle (Mathf.Atan2 (cam.forward.x, cam.forward.z) * Mathf.Rad2Deg, Mathf.Atan2 (to.x, to.z) * Mathf.Rad2Deg);
				float pitch = Mathf.Atan2 (to.y, new Vector2 (to.x, to.z).magnitude) * Mathf.Rad2Deg - (float)Math.Asin (Mathf.Clamp (cam.forward.y, -1f, 1f)) * Mathf.Rad2Deg;
				script.Append ("axis Mouse X ").Append ((yaw * 0.1f).ToString (CultureInfo.InvariantCulture)).Append ('\n');
				script.Append ("axis Mouse Y ").Append ((pitch * 0.1f).ToString (CultureInfo.InvariantCulture)).Append ('\n');
				if (fire && Mathf.Abs (yaw) < 0.5f && Mathf.Abs (pitch) < 0.5f && frame % 5 == 0)
					script.Append ("key Mouse0\n");
			}
			InputDriver.Load (new StringReader (script.ToString ()));
			Frames.Step (1);
			frame++;
		}
		InputDriver.Load (new StringReader (""));
		return true;
	}
}

// The program as it starts (the game server with --server, else a client), a child process on
// loopback that talks to the backend stand-in of this process, with settings NAME=value; its
// scripted input comes from its standard input.
class GameProcess : IDisposable
{
	readonly Process process;
	readonly StringBuilder log = new StringBuilder ();
	readonly string dataDir = Path.Combine (Path.GetTempPath (), "gameprocess_" + Guid.NewGuid ().ToString ("N"));

	public GameProcess (Backend.Server backend, string arguments, params string[] settings)
	{
		Directory.CreateDirectory (dataDir);
		ProcessStartInfo start = new ProcessStartInfo ("dotnet", "\"" + typeof (ServerScript).Assembly.Location + "\" " + arguments)
		{
			RedirectStandardError = true, RedirectStandardOutput = true, RedirectStandardInput = true, UseShellExecute = false, WorkingDirectory = dataDir
		};
		start.Environment ["GAME_MASTER_HOST"] = "127.0.0.1";
		start.Environment ["GAME_MASTER_PORT"] = backend.Ports.Master.ToString ();
		start.Environment ["GAME_HTTP"] = "http://127.0.0.1:" + backend.Ports.Http;
		start.Environment ["GAME_DATA_DIR"] = dataDir;
		foreach (string setting in settings)
			start.Environment [setting.Substring (0, setting.IndexOf ('='))] = setting.Substring (setting.IndexOf ('=') + 1);
		process = Process.Start (start);
		process.ErrorDataReceived += OnLine;
		process.OutputDataReceived += OnLine;
		process.BeginErrorReadLine ();
		process.BeginOutputReadLine ();
	}

	protected virtual void OnLine (object sender, DataReceivedEventArgs e)
	{
		if (e.Data != null)
			lock (log)
				log.AppendLine (e.Data);
	}

	public string Log
	{
		get { lock (log) return log.ToString (); }
	}

	// How often the program has printed text.
	public int Count (string text)
	{
		string all = Log;
		int count = 0;
		for (int i = all.IndexOf (text, StringComparison.Ordinal); i >= 0; i = all.IndexOf (text, i + 1, StringComparison.Ordinal))
			count++;
		return count;
	}

	// Waits (running the frames of the client in this process) until the program has printed text.
	public bool WaitFor (string text, double seconds)
	{
		return Frames.Until (() => Log.Contains (text), seconds);
	}

	// Scripted input, one command a line.
	public void Input (string lines)
	{
		process.StandardInput.Write (lines);
		process.StandardInput.Flush ();
	}

	// A second player, a client program of its own: a new account (login "second" unless given,
	// its name capitalized) that has had its daily reward logs in, then the program follows the
	// input given.
	public static GameProcess SecondPlayer (Backend.Server backend, string then, string login = "second")
	{
		lock (backend.Sync)
		{
			backend.State.NewAccount (login, "secret1", char.ToUpper (login [0]) + login.Substring (1), login + "@mail.example", 0, "");
			backend.State.ByLogin (login).LastDaily = DateTime.UtcNow.ToString ("yyyy-MM-dd");
		}
		GameProcess second = new GameProcess (backend, "--seconds 300");
		second.Input ("wait 2\nclick idField\ntype " + login + "\nclick pwField\ntype secret1\nclick LOGIN\n" + then);
		return second;
	}

	public void Dispose ()
	{
		try
		{
			process.Kill ();
			process.WaitForExit (5000);
		}
		catch (Exception)
		{
		}
		File.WriteAllText (Path.Combine (dataDir, "output.log"), Log);
		Console.Error.WriteLine ("game process output: " + Path.Combine (dataDir, "output.log"));
	}
}

// The dedicated game server (GAME_SERVER_TEST=1: a test server, which begins a match with one player).
sealed class GameServerProcess : GameProcess
{
	public readonly ManualResetEventSlim Ready = new ManualResetEventSlim ();
	public readonly bool Test;

	public GameServerProcess (Backend.Server backend, bool test) : base (Free (backend), "--server --seconds 300", "GAME_SERVER_TEST=" + (test ? "1" : ""))
	{
		Test = test;
	}

	// The master hands the server a free port of this machine.
	static Backend.Server Free (Backend.Server backend)
	{
		backend.GameServerPortBase = 0;
		return backend;
	}

	protected override void OnLine (object sender, DataReceivedEventArgs e)
	{
		base.OnLine (sender, e);
		if (e.Data != null && e.Data.Contains ("Server initialized and ready"))
			Ready.Set ();
	}
}

// A player's own link to the master server, as the client opens it (login, then commands): what a
// player elsewhere does when the test needs only the master's answer.
sealed class MasterPlayer
{
	readonly TcpClient tcp;
	readonly Backend.Peer peer;
	readonly System.Collections.Concurrent.BlockingCollection<Tuple<int, byte[]>> received = new System.Collections.Concurrent.BlockingCollection<Tuple<int, byte[]>> ();

	public MasterPlayer (int loginPort, string user, string password)
	{
		tcp = new TcpClient ("127.0.0.1", loginPort);
		peer = new Backend.Peer (tcp);
		new Thread (() => peer.Run ((p, command, payload) => received.Add (Tuple.Create (command, payload)), p => received.CompleteAdding ())) { IsBackground = true }.Start ();
		peer.Send (0, new Backend.Writer ().Byte (1).Str (user).Str (password).I16 (FeatureManager.build).Str ("device").Str ("sig").Str ("127.0.0.1").Str ("").Str (""));
		Assert.NotNull (Await (56));
	}

	// Master command 6 (match type + 1, arena); the answer is command 4 (the session to join).
	public BinaryStream QuickMatch (int type, int map)
	{
		peer.Send (6, new Backend.Writer ().Byte (type + 1).Byte (map));
		byte[] reply = Await (4);
		return reply == null ? null : new BinaryStream (reply);
	}

	// Master command 3 (a new match: name, arena, mode, teams, players, respawns, minutes, score,
	// radar, infantry only, pool, clan); the answer is command 4 (the session to join).
	public BinaryStream NewMatch (int map, int type, int players)
	{
		peer.Send (3, new Backend.Writer ().Str ("").Byte (map).Byte (type).Byte (0).I16 (players).I16 (-1).I32 (30).I16 (10).Bool (true).Bool (false).Byte (0).Str (""));
		byte[] reply = Await (4);
		return reply == null ? null : new BinaryStream (reply);
	}

	byte[] Await (int command)
	{
		Tuple<int, byte[]> next;
		while (received.TryTake (out next, 10000))
			if (next.Item1 == command)
				return next.Item2;
		return null;
	}

	public void Close ()
	{
		peer.Close ();
	}
}
