using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Headless;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

// The lobby: the client started as Program starts it, driven by scripted input against
// the backend stand-in, which runs in this process on free ports.
public class LobbyJobTests
{
	const string CreateAlice = "click NEW ACCOUNT\nclick idField\ntype alice\nclick pwField\ntype secret1\nclick dNameField\ntype Alice\n" +
		"click emailField\ntype alice@mail.example\nclick CREATE ACCOUNT\nclick ACCEPT\n";

	[Fact]
	public void TheLoginScreenShowsOnceTheServerListAndTheAddressAreFetched ()
	{
		using (var client = new LobbyClient ())
		{
			Assert.True (client.Until (() => client.Screen.Contains ("\"FORGOT PASSWORD?\"") && client.Master.masterServerPort != MSConnectionClientSide.defaultServerPort));
			Assert.Equal (new[] { "127.0.0.1" }, client.Master.serverList);
			Assert.Equal ("127.0.0.1", client.Master.masterServerIP);
			Assert.False (LobbyController.isLoggedIn);
			Assert.Contains ("name=idField", client.Screen);
		}
	}

	[Fact]
	public void ANewAccountLogsInAndOut ()
	{
		using (var client = new LobbyClient ())
		{
			Assert.True (client.Run (CreateAlice, () => client.Server.State.ByLogin ("alice") != null));
			// A returning player: today's daily reward is taken, so the home menu comes up.
			lock (client.Server.Sync) client.Server.State.ByLogin ("alice").LastDaily = DateTime.UtcNow.ToString ("yyyy-MM-dd");
			Assert.True (client.Run ("click LOGIN\n", () => LobbyController.isLoggedIn && client.Screen.Contains ("\"LOGOUT\"")));
			Assert.Equal (client.Server.State.ByLogin ("alice").Id, ClientScript.userID);
			Assert.True (client.Run ("click LOGOUT\n", () => !LobbyController.isLoggedIn && client.Screen.Contains ("\"NEW ACCOUNT\"")));
		}
	}

	[Fact]
	public void AGuestLogsIn ()
	{
		using (var client = new LobbyClient ())
		{
			Assert.True (client.Run ("click PLAY AS GUEST\n", () => LobbyController.isLoggedIn && client.Screen.Contains ("\"DAILY REWARD\"")));
			Assert.True (client.Server.State.ById (ClientScript.userID).Guest);
		}
	}

	[Fact]
	public void AWrongPasswordAndAnEmptyNameAreRefused ()
	{
		using (var client = new LobbyClient ())
		{
			Assert.True (client.Run ("click LOGIN\n", () => client.Screen.Contains ("Please enter your login ID and your password")));
			Assert.True (client.Run ("click OK\nwait 1\n" + CreateAlice + "wait 1\nclick pwField\ntype wrongpw\nclick LOGIN\n",
				() => client.Screen.Contains ("Login failed: Failed to login. Please check your Login ID and Password.")));
			Assert.False (LobbyController.isLoggedIn);
		}
	}

	[Fact]
	public void APasswordResetIsMailed ()
	{
		using (var client = new LobbyClient ())
		{
			Assert.True (client.Run (CreateAlice + "click FORGOT PASSWORD?\nclick loginField\ntype alice\nclick RESET\n",
				() => client.Server.State.Db.Events.Any (e => e.EndsWith ("password reset mail to alice@mail.example for " + client.Server.State.ByLogin ("alice").Id))));
			Assert.Contains ("An email has been sent to the address listed on your account", client.Screen);
		}
	}

	[Fact]
	public void AnAccountIsMadeWithTheMailedVerificationCode ()
	{
		Environment.SetEnvironmentVariable ("GAME_EMAIL_AS_LOGIN", "1");
		try
		{
			using (var client = new LobbyClient ())
			{
				Assert.True (client.Run ("click NEW ACCOUNT\nclick loginEmailField\ntype bob@mail.example\nclick GET CODE\n",
					() => client.Screen.Contains ("A verification code has been sent")));
				string code = client.Server.State.Db.Events.Select (e => e.Split (' ')).First (w => w [1] == "verification" && w [5] == "bob@mail.example") [3];
				Assert.True (client.Run ("click OK\nwait 1\nclick pwField\ntype secret1\nclick dNameField\ntype Bobby\nclick veriCodeField\ntype " + code + "\nclick CREATE ACCOUNT\nclick ACCEPT\n",
					() => client.Server.State.ByLogin ("bob@mail.example") != null));
				Assert.True (client.Run ("wait 1\nclick pwField\ntype secret1\nclick LOGIN\n", () => LobbyController.isLoggedIn));
			}
		}
		finally
		{
			Environment.SetEnvironmentVariable ("GAME_EMAIL_AS_LOGIN", null);
		}
	}

	[Fact]
	public void ASavedSettingIsKeptAfterARestartAndTheDefaultApplies ()
	{
		using (var client = new LobbyClient ())
		{
			Assert.True (client.Run (CreateAlice, () => client.Server.State.ByLogin ("alice") != null));
			lock (client.Server.Sync) client.Server.State.ByLogin ("alice").LastDaily = DateTime.UtcNow.ToString ("yyyy-MM-dd");
			const string settings = "click LOGIN\nwait 2\nclick SETTINGS\nwait 1\nclick GAMEPLAY\nwait 0.5\n";
			// The graphics tab: the quality's next level (HIGH) and depth of field on.
			Assert.True (client.Run ("click LOGIN\nwait 2\nclick SETTINGS\nwait 1\n", () => client.Screen.Contains ("\"GRAPHICS\" on")));
			SettingsGUI page = (SettingsGUI)UnityEngine.Object.FindObjectsOfType (typeof (SettingsGUI)) [0];
			UnityEngine.Rect quality = page.quality.GetAlignedPos (), dof = page.depthOfFieldOn.GetAlignedPos ();
			Assert.True (client.Run ("click @" + (int)(quality.xMax - 2) + "," + (int)quality.center.y + "\nwait 0.5\nclick @" + (int)dof.center.x + "," + (int)dof.center.y
				+ "\nwait 0.5\n" + "click GAMEPLAY\nwait 0.5\nclick ON\nclick SAVE\n",
				() => GameSettingsController.inverseLook && !client.Screen.Contains ("\"SAVE\"")));
			Assert.Equal (2, UnityEngine.QualitySettings.GetQualityLevel ());
			Assert.True (GameSettingsController.depthOfField);

			client.Start ();
			Assert.False (GameSettingsController.inverseLook);
			Assert.True (client.Run ("click pwField\ntype secret1\n" + settings, () => client.Screen.Contains ("\"GAMEPLAY\" on")));
			Assert.True (GameSettingsController.inverseLook);
			Assert.Equal (2, GameSettingsController.qualitySetting);
			Assert.True (GameSettingsController.depthOfField);
			Assert.Matches ("\"INVERT MOUSE\"\ndraw \\[[^]]*\\] \"ON\" on", client.Screen);
			Assert.True (client.Run ("click DEFAULT\nclick OK\nwait 0.5\nclick APPLY\n", () => !GameSettingsController.inverseLook));
			Assert.Matches ("\"INVERT MOUSE\"\ndraw \\[[^]]*\\] \"ON\"\ndraw \\[[^]]*\\] \"OFF\" on", client.Screen);
			Assert.True (client.Run ("click GRAPHICS\nwait 0.5\nclick DEFAULT\nclick OK\nwait 0.5\nclick APPLY\n", () => !GameSettingsController.depthOfField));
			Assert.Equal (1, UnityEngine.QualitySettings.GetQualityLevel ());
		}
	}

	// The home page (news, tips, promotions) and the match maker; a stand-in game
	// server on the master's side hosts the matches that the browser lists.
	// Alice, a returning player (today's daily reward taken), logged in on the home menu.
	static void HomeMenu (LobbyClient client)
	{
		Assert.True (client.Run (CreateAlice, () => client.Server.State.ByLogin ("alice") != null));
		lock (client.Server.Sync) client.Server.State.ByLogin ("alice").LastDaily = DateTime.UtcNow.ToString ("yyyy-MM-dd");
		Assert.True (client.Run ("click LOGIN\n", () => LobbyController.isLoggedIn && client.Screen.Contains ("\"BROWSE\"")));
	}

	[Fact]
	public void TheHomePageShowsTheNewsPagedByKeyTheTipsAndThePromotions ()
	{
		using (var client = new LobbyClient ())
		{
			HomeMenu (client);
			NewsPage news = (NewsPage)UnityEngine.Object.FindObjectsOfType (typeof (NewsPage)) [0];
			// news_eng.txt: the two active items, each with its own image; the inactive one is left out.
			FieldInfo infos = typeof (NewsPage).GetField ("newsInfo", BindingFlags.Instance | BindingFlags.NonPublic);
			Assert.True (client.Until (() => infos.GetValue (news) is NewsInfo[] items && items.Length == 2 && items.All (i => i.image != null && i.image.width == 64)));
			Assert.Equal (2, news.newsArea.pageCount);
			Assert.Contains ("\"NEWS\"", client.Screen);

			// The Right key turns the page and stops the automatic cycling.
			int page = news.newsArea.curPage;
			string next = ((NewsInfo[])infos.GetValue (news)) [1 - page].title;
			Assert.True (client.Run ("key RightArrow\nwait 8\n", () => true));
			Assert.Equal (1 - page, news.newsArea.curPage);
			Assert.Contains ("\"" + next + "\"", client.Screen);
			Assert.DoesNotContain ("Old news", client.Screen);

			// The loading tips, fetched after the log-in.
			Assert.Contains ("Hold the aim key to steady your shots.", NavMenuViewController.gameTips);

			// Master command 47: the featured tiles and the paged promotions of the landing page.
			Assert.True (client.Run ("click CHARACTER\n", () => client.Screen.Contains ("\"BEST VALUE PACKAGE\"") && client.Screen.Contains ("\"STARTER PACK\"")));
			Assert.Equal (4, PromoController.items.Length);
			Assert.Contains ("\"BATTLE RIFLE\"", client.Screen);
			Assert.Contains ("\"-25%\"", client.Screen);
		}
	}

	[Fact]
	public void TheMatchMakerListsSortsRefreshesAndJoinsAMatch ()
	{
		using (var client = new LobbyClient ())
		using (var server = new MasterSideGameServer (client.Server))
		{
			server.Host ("Harbor DM", 1, 0);
			server.Host ("Harbor TDM", 1, 1);
			HomeMenu (client);

			// Master command 48, answered with 3: both matches, in the order they came.
			Assert.True (client.Run ("click BROWSE\n", () => Rows (client).Length == 2));
			// The mode header sorts, and a second click reverses the order.
			Assert.True (client.Run ("click MODE\n", () => Rows (client).SequenceEqual (new[] { "Deathmatch", "Team Deathmatch" })));
			Assert.True (client.Run ("click MODE\n", () => Rows (client).SequenceEqual (new[] { "Team Deathmatch", "Deathmatch" })));

			// Refresh asks the master again and shows a match opened since.
			server.Host ("Harbor CTF", 1, 2);
			Assert.True (client.Run ("click REFRESH\n", () => Rows (client).Length == 3));

			// A row selected and joined: the client connects to the game server the master named.
			Assert.True (client.Run ("click @300,410\nclick JOIN\n", () => ClientScript.serverPort == server.Port));
			Assert.Equal ("127.0.0.1", ClientScript.serverAddress);
			// The top row, Team Deathmatch (the order stays reversed), is the game server's session 1.
			Assert.Equal (1, ClientScript.sessionID);
		}
	}

	[Fact]
	public void CreateAndQuickMatchHaveTheMasterOpenASessionToConnectTo ()
	{
		using (var client = new LobbyClient ())
		using (var server = new MasterSideGameServer (client.Server))
		{
			HomeMenu (client);
			// Master command 3: the match as the create page sets it; the master opens it on the game
			// server and answers with command 4, the session to join.
			// The create page describes the mode picked (Deathmatch, the first) from the web API's mode texts.
			Assert.True (client.Run ("click BROWSE\nwait 1\nclick CREATE\n", () => client.Screen.Contains ("\"Every player for themselves: the most kills wins.\"")));
			// A private match: the game server hears of both opponents as "_P" (private, unranked).
			Assert.True (client.Run ("wait 1\nclick PUBLIC\nwait 0.5\nclick PRIVATE\nwait 0.5\nclick CREATE\n", () => server.Opened.Count == 1 && ClientScript.serverPort == server.Port));
			Assert.Equal ("Alice's match (_P vs _P)", server.Opened [0]);
			// The loading screen, with a tip.
			Assert.True (client.Until (() => NavMenuViewController.gameTips.Any (t => client.Screen.Contains ("\"" + t + "\""))));
		}
		using (var client = new LobbyClient ())
		using (var server = new MasterSideGameServer (client.Server))
		{
			server.Host ("Harbor DM", 1, 0);
			HomeMenu (client);
			// Master command 6: the quick match joins the open match.
			Assert.True (client.Run ("click PLAY\n", () => ClientScript.serverPort == server.Port && ClientScript.sessionID == 0));
			Assert.Empty (server.Opened);
		}
	}

	[Fact]
	public void AModeFilterHidesTheMatchesOfOtherModes ()
	{
		using (var client = new LobbyClient ())
		using (var server = new MasterSideGameServer (client.Server))
		{
			server.Host ("Harbor DM", 1, 0);
			server.Host ("Harbor TDM", 1, 1);
			HomeMenu (client);
			Assert.True (client.Run ("click BROWSE\n", () => Rows (client).Length == 2));
			// The mode dropdown (the second "ALL"), then Team Deathmatch.
			MatchMakerGUI browser = (MatchMakerGUI)UnityEngine.Object.FindObjectsOfType (typeof (MatchMakerGUI)) [0];
			UnityEngine.Rect mode = browser.modeDropdown.GetAlignedPos ();
			Assert.True (client.Run ("click @" + (int)mode.center.x + "," + (int)mode.center.y + "\nclick TEAM DEATHMATCH\n", () => Rows (client).Length == 1));
			Assert.Equal (new[] { "Team Deathmatch" }, Rows (client));
		}
	}

	// The mode column of the match list's rows, top to bottom.
	static string[] Rows (LobbyClient client)
	{
		return client.Screen.Split ('\n').Where (l => l.StartsWith ("label [") && (l.EndsWith ("\"Deathmatch\"") || l.EndsWith ("\"Team Deathmatch\"") || l.EndsWith ("\"Capture the Flag\"")))
			.Select (l => l.Substring (l.IndexOf ('"') + 1).TrimEnd ('"')).ToArray ();
	}
}

// A game server as the master sees it: its link to the master (log-in, then a session record for each
// match it hosts, command 7), and the sessions the master asks it to open (command 0). Its game port
// takes connections and says nothing, so a client that joins gets as far as connecting.
sealed class MasterSideGameServer : IDisposable
{
	readonly System.Net.Sockets.TcpClient tcp;
	readonly Backend.Peer peer;
	System.Net.Sockets.TcpListener game;
	readonly List<System.Net.Sockets.TcpClient> players = new List<System.Net.Sockets.TcpClient> ();
	public int Port;
	public readonly List<string> Opened = new List<string> ();

	// Logs in, asks for its port (command 12; the master answers with 13, a free port here), listens
	// there and reports itself running (16).
	public MasterSideGameServer (Backend.Server backend)
	{
		backend.GameServerPortBase = 0;
		ManualResetEventSlim listening = new ManualResetEventSlim ();
		tcp = new System.Net.Sockets.TcpClient ("127.0.0.1", backend.Ports.Master);
		peer = new Backend.Peer (tcp);
		new Thread (() => peer.Run ((p, command, payload) =>
		{
			if (command == 13)
			{
				Port = BitConverter.ToInt32 (payload, 0);
				game = new System.Net.Sockets.TcpListener (System.Net.IPAddress.Loopback, Port);
				game.Start ();
				new Thread (Accept) { IsBackground = true }.Start ();
				listening.Set ();
			}
			else if (command == 0)
			{
				// The match's name and its opponents, past the settings between them.
				BinaryStream b = new BinaryStream (payload.Skip (2).ToArray ());
				string name = b.ReadString ();
				for (int i = 0; i < 16; i++)
					b.ReadByte ();
				lock (Opened) Opened.Add (name + " (" + b.ReadString () + " vs " + b.ReadString () + ")");
			}
		}, p => { })) { IsBackground = true }.Start ();
		peer.Send (0, new Backend.Writer ().Str ("AUTH_TOKEN_PLACEHOLDER").I32 (0));
		peer.Send (12, new Backend.Writer ());
		Assert.True (listening.Wait (10000));
		peer.Send (16, new Backend.Writer ());
	}

	void Accept ()
	{
		try
		{
			while (true)
			{
				System.Net.Sockets.TcpClient player = game.AcceptTcpClient ();
				lock (players) players.Add (player);
			}
		}
		catch (Exception)
		{
		}
	}

	// A match with the mode's usual limits: 12 players, 10 minutes, 25 points, radar on.
	public void Host (string name, int map, int mode)
	{
		peer.Send (7, new Backend.Writer ().I32 (Port).Str (name).Byte (map).Byte (mode).Byte (mode == 0 ? 0 : 2).I16 (12).I16 (-1).I32 (600).I16 (25)
			.Bool (true).Bool (false).Byte (0));
		Thread.Sleep (100);
	}

	public void Dispose ()
	{
		peer.Close ();
		game?.Stop ();
		lock (players)
			foreach (System.Net.Sockets.TcpClient player in players)
				player.Close ();
	}
}

// The client as Program starts it (the scene builders registered, the client scene loaded), with a
// data folder of its own and the backend stand-in on free ports of this process.
sealed class LobbyClient : IDisposable
{
	public readonly Backend.Server Server = new Backend.Server ();
	readonly string dataDir = Path.Combine (Path.GetTempPath (), "lobbytest_" + Guid.NewGuid ().ToString ("N"));

	public LobbyClient ()
	{
		Backend.Log.Quiet = true;
		Backend.Ports ports = Server.Start ();
		EngineSettings.HttpBase = "http://127.0.0.1:" + ports.Http;
		EngineSettings.DataDir = dataDir;
		Environment.SetEnvironmentVariable ("GAME_MASTER_HOST", "127.0.0.1");
		Environment.SetEnvironmentVariable ("GAME_MASTER_PORT", ports.Master.ToString ());
		Start ();
	}

	public MSConnectionClientSide Master { get { return MSConnectionClientSide.theInstance; } }

	public string Screen { get { return GUIDriver.DumpScreen (); } }

	static readonly System.Text.RegularExpressions.Regex ControlLine = new System.Text.RegularExpressions.Regex ("^(\\w+) \\[([-0-9.]+),([-0-9.]+),([-0-9.]+),([-0-9.]+)\\] \"(.*)\"( name=\\S*)?( on)?( disabled)?$");

	// The controls of the last frame: kind, rect, text.
	public static List<Tuple<string, UnityEngine.Rect, string>> Controls ()
	{
		var list = new List<Tuple<string, UnityEngine.Rect, string>> ();
		foreach (string l in GUIDriver.DumpScreen ().Split ('\n'))
		{
			System.Text.RegularExpressions.Match m = ControlLine.Match (l);
			if (!m.Success)
				continue;
			Func<int, float> f = i => float.Parse (m.Groups [i].Value, System.Globalization.CultureInfo.InvariantCulture);
			list.Add (Tuple.Create (m.Groups [1].Value, new UnityEngine.Rect (f (2), f (3), f (4), f (5)), m.Groups [6].Value));
		}
		return list;
	}

	// A start of the program: what the last one left in memory is gone, what it saved is kept.
	public void Start ()
	{
		EngineLoop.Reset ();
		Statics.Reset (typeof (Scenes).Assembly);
		FeatureManager.LoadSettings ();
		Scenes.Register ();
		SceneManager.LoadScene (BuildTargetController.theInstance.clientSceneName);
	}

	// Frames at the pace of real time (the backend answers over real sockets) until done or the time
	// is up.
	public bool Until (Func<bool> done, double seconds = 20)
	{
		Stopwatch clock = Stopwatch.StartNew ();
		double last = 0;
		while (!done ())
		{
			if (clock.Elapsed.TotalSeconds > seconds)
				return false;
			Thread.Sleep (10);
			double now = clock.Elapsed.TotalSeconds;
			EngineLoop.Step ((float)Math.Min (0.1, now - last));
			last = now;
		}
		return true;
	}

	// Feeds a script once the login forms are up, then runs until done.
	public bool Run (string script, Func<bool> done, double seconds = 30)
	{
		if (!Until (() => Screen.Contains ("textfield [") || LobbyController.isLoggedIn))
			return false;
		InputDriver.Load (new StringReader (script));
		return Until (() => InputDriver.Finished && done (), seconds);
	}

	public void Dispose ()
	{
		EngineLoop.Reset ();
		Statics.Reset (typeof (Scenes).Assembly);
		Server.Stop ();
	}
}

// What a new process has: the static fields of the game's own types as they stood before any test
// ran (taken when this assembly loads), collections as fresh copies of their first contents.
static class Statics
{
	static readonly List<KeyValuePair<FieldInfo, object>> first = new List<KeyValuePair<FieldInfo, object>> ();

	[ModuleInitializer]
	internal static void Take ()
	{
		foreach (Type t in typeof (Scenes).Assembly.GetTypes ())
		{
			if (t.ContainsGenericParameters)
				continue;
			try
			{
				RuntimeHelpers.RunClassConstructor (t.TypeHandle);
				foreach (FieldInfo f in t.GetFields (BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral)
						first.Add (new KeyValuePair<FieldInfo, object> (f, Copy (f.GetValue (null))));
			}
			catch (TypeInitializationException)
			{
			}
		}
	}

	public static void Reset (Assembly assembly)
	{
		foreach (KeyValuePair<FieldInfo, object> p in first)
		{
			if (p.Key.DeclaringType.Assembly != assembly)
				continue;
			if (!p.Key.IsInitOnly)
				p.Key.SetValue (null, Copy (p.Value));
			else if (p.Key.GetValue (null) is IList list && !list.IsFixedSize)
			{
				list.Clear ();
				foreach (object o in (IList)p.Value)
					list.Add (o);
			}
			else if (p.Key.GetValue (null) is IDictionary map)
			{
				map.Clear ();
				foreach (DictionaryEntry e in (IDictionary)p.Value)
					map.Add (e.Key, e.Value);
			}
		}
	}

	static object Copy (object value)
	{
		if (value is Array array)
			return array.Clone ();
		if (!(value is ICollection))
			return value;
		PropertyInfo comparer = value.GetType ().GetProperty ("Comparer");
		try
		{
			return comparer != null ? Activator.CreateInstance (value.GetType (), value, comparer.GetValue (value)) : Activator.CreateInstance (value.GetType (), value);
		}
		catch (MissingMethodException)
		{
			return value;
		}
	}
}
