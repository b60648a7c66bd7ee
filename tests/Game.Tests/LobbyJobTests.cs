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

// Jobs L1, L2, L3 and L5: the client started as Program starts it, driven by scripted input against
// the backend stand-in, which runs in this process on free ports.
public class LobbyJobTests
{
	const string CreateAlice = "click NEW ACCOUNT\nclick idField\ntype alice\nclick pwField\ntype secret1\nclick dNameField\ntype Alice\n" +
		"click emailField\ntype alice@mail.example\nclick CREATE ACCOUNT\nclick ACCEPT\n";

	[Fact]
	public void L1_TheLoginScreenShowsOnceTheServerListAndTheAddressAreFetched ()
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
	public void L2_ANewAccountLogsInAndOut ()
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
	public void L2_AGuestLogsIn ()
	{
		using (var client = new LobbyClient ())
		{
			Assert.True (client.Run ("click PLAY AS GUEST\n", () => LobbyController.isLoggedIn && client.Screen.Contains ("\"DAILY REWARD\"")));
			Assert.True (client.Server.State.ById (ClientScript.userID).Guest);
		}
	}

	[Fact]
	public void L2_AWrongPasswordAndAnEmptyNameAreRefused ()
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
	public void L3_APasswordResetIsMailed ()
	{
		using (var client = new LobbyClient ())
		{
			Assert.True (client.Run (CreateAlice + "click FORGOT PASSWORD?\nclick loginField\ntype alice\nclick RESET\n",
				() => client.Server.State.Db.Events.Any (e => e.EndsWith ("password reset mail to alice@mail.example for " + client.Server.State.ByLogin ("alice").Id))));
			Assert.Contains ("An email has been sent to the address listed on your account", client.Screen);
		}
	}

	[Fact]
	public void L3_AnAccountIsMadeWithTheMailedVerificationCode ()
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
	public void L5_ASavedSettingIsKeptAfterARestartAndTheDefaultApplies ()
	{
		using (var client = new LobbyClient ())
		{
			Assert.True (client.Run (CreateAlice, () => client.Server.State.ByLogin ("alice") != null));
			lock (client.Server.Sync) client.Server.State.ByLogin ("alice").LastDaily = DateTime.UtcNow.ToString ("yyyy-MM-dd");
			const string settings = "click LOGIN\nwait 2\nclick SETTINGS\nwait 1\nclick GAMEPLAY\nwait 0.5\n";
			Assert.True (client.Run (settings + "click ON\nclick SAVE\n", () => GameSettingsController.inverseLook && !client.Screen.Contains ("\"SAVE\"")));

			client.Start ();
			Assert.False (GameSettingsController.inverseLook);
			Assert.True (client.Run ("click pwField\ntype secret1\n" + settings, () => client.Screen.Contains ("\"GAMEPLAY\" on")));
			Assert.True (GameSettingsController.inverseLook);
			Assert.Matches ("\"INVERT MOUSE\"\ndraw \\[[^]]*\\] \"ON\" on", client.Screen);
			Assert.True (client.Run ("click DEFAULT\nclick OK\nwait 0.5\nclick APPLY\n", () => !GameSettingsController.inverseLook));
			Assert.Matches ("\"INVERT MOUSE\"\ndraw \\[[^]]*\\] \"ON\"\ndraw \\[[^]]*\\] \"OFF\" on", client.Screen);
		}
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
