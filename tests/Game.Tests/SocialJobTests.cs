using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Headless;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The social pages (friends, mail, lobby chat, clans, leaderboards and profile, achievements, helpdesk,
// platform log-ins, analytics) in the client scene against the backend stand-in in this process; a
// second player is a plain link to the stand-in. Then the rules the jobs rest on.
public class SocialJobTests : IDisposable
{
	readonly Backend.Server backend = new Backend.Server ();
	readonly Backend.Ports ports;
	readonly string dataDir = Path.Combine (Path.GetTempPath (), "soctest_" + Guid.NewGuid ().ToString ("N"));
	readonly List<Peer> peers = new List<Peer> ();
	Backend.Account alice, bob;

	public SocialJobTests ()
	{
		Backend.Log.Quiet = true;
		ports = backend.Start ();
	}

	public void Dispose ()
	{
		foreach (Peer p in peers)
			p.Dispose ();
		EngineLoop.Reset ();
		backend.Stop ();
	}

	// ---------------------------------------------------------------- the session

	// The client as Program starts it, with Alice and Bob's accounts; prepare changes them first.
	void Start (Action<Backend.State> prepare = null)
	{
		EngineSettings.HttpBase = "http://127.0.0.1:" + ports.Http;
		EngineSettings.DataDir = dataDir;
		Environment.SetEnvironmentVariable ("GAME_MASTER_HOST", "127.0.0.1");
		Environment.SetEnvironmentVariable ("GAME_MASTER_PORT", ports.Master.ToString ());
		Db (s =>
		{
			alice = s.NewAccount ("alice", "secret1", "Alice", "alice@example.org", 0, "");
			bob = s.NewAccount ("bobby", "secret2", "Bobby", "bob@example.org", 0, "");
			// No daily-reward box over the menus.
			alice.LastDaily = bob.LastDaily = DateTime.UtcNow.ToString ("yyyy-MM-dd");
			prepare?.Invoke (s);
			return 0;
		});
		EngineLoop.Reset ();
		Statics.Reset (typeof (Scenes).Assembly);
		Scenes.Register ();
		SceneManager.LoadScene (BuildTargetController.theInstance.clientSceneName);
		Assert.True (Until (() => MSConnectionClientSide.theInstance != null && MSConnectionClientSide.theInstance.hasAllInfo (), 30), "game data");
	}

	// Alice logs in the way the log-in form does once filled in.
	void LogIn (Action<Backend.State> prepare = null)
	{
		Start (prepare);
		MSConnectionClientSide.theInstance.doLogin ("alice", "secret1");
		Assert.True (Until (() => LobbyController.isLoggedIn), "log-in");
		Until (() => false, 0.3);
	}

	T Db<T> (Func<Backend.State, T> read)
	{
		lock (backend.Sync) return read (backend.State);
	}

	// Frames at the pace of real time (the stand-in answers over real sockets) until done.
	static bool Until (Func<bool> done, double seconds = 10)
	{
		Stopwatch clock = Stopwatch.StartNew ();
		while (!done ())
		{
			if (clock.Elapsed.TotalSeconds > seconds)
				return false;
			EngineLoop.Step (1f / 30);
			Thread.Sleep (2);
		}
		return true;
	}

	// Scripted input (the program's --input commands), run to its end.
	static void Input (string script)
	{
		InputDriver.Load (new StringReader (script.Replace ("; ", "\n")));
		Assert.True (Until (() => InputDriver.Finished, 30), "input: " + script);
	}

	// A tab of the social page, opened as the menu's social buttons open it.
	static void Social (string tab)
	{
		NavMenuViewController.OnSocialPage (tab);
		Until (() => false, 0.3);
	}

	static bool OnScreen (string text)
	{
		return GUIDriver.LastFrameTexts.Any (t => t.Contains (text));
	}

	// The last control drawn with exactly this text (its line of the screen dump).
	static string Control (string text)
	{
		return GUIDriver.DumpScreen ().Split ('\n').LastOrDefault (l => l.EndsWith ("] \"" + text + "\""));
	}

	// The centre of that control, as "X,Y".
	static string At (string text)
	{
		string line = Control (text);
		Assert.True (line != null, "no " + text + "\n" + GUIDriver.DumpScreen ());
		float[] r = line.Substring (line.IndexOf ('[') + 1, line.IndexOf (']') - line.IndexOf ('[') - 1).Split (',').Select (v => float.Parse (v, CultureInfo.InvariantCulture)).ToArray ();
		return (r [0] + r [2] / 2).ToString (CultureInfo.InvariantCulture) + "," + (r [1] + r [3] / 2).ToString (CultureInfo.InvariantCulture);
	}

	// A friend's or member's pop-up menu as a player opens it: the mouse on the row, the right button,
	// then the mouse on the entry and a click there.
	static void Menu (string row, string entry)
	{
		Input ("move @" + At (row) + "; key Mouse1; wait 0.3");
		string at = At (entry);
		Input ("move @" + at + "; click @" + at + "; wait 0.5");
	}

	// A message of the game's alert window.
	static bool Alert (string text)
	{
		return WindowManager.IsWindowOpen () && OnScreen (text);
	}

	// Bob (or a game server) on a link of its own.
	Peer Bob ()
	{
		Peer p = Link (ports.MasterLogin);
		p.Send (0, new Backend.Writer ().Byte (255).Str ("bobby").Str ("secret2"));
		Assert.True (Until (() => p.Has (56)), "Bob's log-in");
		return p;
	}

	Peer Link (int port)
	{
		Peer p = new Peer (port);
		peers.Add (p);
		return p;
	}

	// A plain link speaking the command framing: Byte command, UInt16 length, payload.
	sealed class Peer : IDisposable
	{
		readonly TcpClient tcp;
		readonly NetworkStream stream;
		readonly ConcurrentQueue<KeyValuePair<int, byte[]>> queue = new ConcurrentQueue<KeyValuePair<int, byte[]>> ();
		readonly List<KeyValuePair<int, byte[]>> got = new List<KeyValuePair<int, byte[]>> ();

		public Peer (int port)
		{
			tcp = new TcpClient ("127.0.0.1", port);
			stream = tcp.GetStream ();
			new Thread (() =>
			{
				try
				{
					while (true)
					{
						byte[] head = Read (3);
						queue.Enqueue (new KeyValuePair<int, byte[]> (head [0], Read (BitConverter.ToUInt16 (head, 1))));
					}
				}
				catch (Exception) { }
			}) { IsBackground = true }.Start ();
		}

		byte[] Read (int n)
		{
			byte[] b = new byte[n];
			for (int i = 0; i < n;)
			{
				int k = stream.Read (b, i, n - i);
				if (k <= 0) throw new EndOfStreamException ();
				i += k;
			}
			return b;
		}

		public void Send (int command, Backend.Writer w)
		{
			byte[] p = w.ToArray ();
			byte[] frame = new Backend.Writer ().Byte (command).Raw (BitConverter.GetBytes ((ushort)p.Length)).Raw (p).ToArray ();
			stream.Write (frame, 0, frame.Length);
		}

		public bool Has (int command)
		{
			while (queue.TryDequeue (out var kv)) got.Add (kv);
			return got.Any (kv => kv.Key == command);
		}

		// The first command of that number not yet taken.
		public Backend.Reader Take (int command)
		{
			Assert.True (Until (() => Has (command)), "command " + command);
			int i = got.FindIndex (kv => kv.Key == command);
			byte[] p = got [i].Value;
			got.RemoveAt (i);
			return new Backend.Reader (p);
		}

		public void Dispose () { tcp.Close (); }
	}

	// ---------------------------------------------------------------- friends

	[Fact]
	public void FindAddPresenceMuteRemoveAFriend ()
	{
		LogIn ();
		Peer b = Bob ();
		Social ("friends");
		Input ("click +Add; wait 0.3; type 100-0002; click Find; wait 1");
		Assert.True (OnScreen ("Bobby") && OnScreen ("100-0002"), "Bob's profile from the search");
		Input ("click Add as Friend; wait 0.5; click OK; wait 0.3");
		Backend.Mail request = Db (s => s.Db.Mail.Single (m => m.Type == 1));
		Assert.Equal (alice.Id, request.From);
		b.Send (13, new Backend.Writer ().I32 (request.Id).I32 (alice.Id));
		Assert.True (Until (() => SocialController.getFriend (bob.Id) != null), "Bob in the friend list");
		Player friend = SocialController.getFriend (bob.Id);
		Assert.True (friend.isOnline);
		Assert.Contains (bob.Id, Db (s => s.ById (alice.Id).Friends));

		Social ("friends");
		b.Dispose ();
		Assert.True (Until (() => !friend.isOnline), "Bob went offline");
		Assert.True (Until (() => Control ("Bobby") != null), "listed offline");
		b = Bob ();
		Assert.True (Until (() => friend.isOnline), "Bob came online");
		// The game Bob plays in shows on his row (what "Join Game" joins).
		b.Send (18, new Backend.Writer ().Bool (true).Str ("127.0.0.1").I32 (25000).I32 (4).Byte (1).Byte (2));
		Assert.True (Until (() => friend.activeGame != null), "Bob's game");
		Assert.Equal (25000, friend.activeGame.port);
		Assert.Equal (1, friend.activeGame.map);

		// The row's pop-up menu: mute (Bob stays listed, online; his client hears it), then remove.
		Menu ("Bobby", "Mute");
		Assert.False (friend.enabled);
		Assert.True (Until (() => Db (s => s.ById (alice.Id).Muted.Contains (bob.Id))), "mute reached the server");
		Assert.Equal (alice.Id, b.Take (16).I32 ());
		Assert.True (friend.isOnline && Control ("Bobby") != null, "a muted friend stays listed");

		Menu ("Bobby", "Remove Friend");
		Assert.True (Until (() => Db (s => !s.ById (bob.Id).Friends.Contains (alice.Id))), "friendship removed");
		Assert.Null (SocialController.getFriend (bob.Id));
	}

	// Bob plays a quick match on the game server (a client program of his own); the master tells Alice
	// of his game and she joins it from her friends list ("Join Game").
	[Fact]
	public void JoinAFriendsGameOnTheServer ()
	{
		using (GameServerProcess server = new GameServerProcess (backend, false))
		{
			LogIn (s =>
			{
				alice.Friends.Add (bob.Id);
				bob.Friends.Add (alice.Id);
				s.NewAccount ("host", "secret3", "Host", "host@example.org", 0, "").Role = 1;
			});
			Assert.True (Frames.Until (() => server.Ready.IsSet, 30), "the game server is ready");
			// Someone's match on an arena Bob has not reached opens first: Bob's is session 1.
			MasterPlayer host = new MasterPlayer (ports.MasterLogin, "host", "secret3");
			Assert.Equal (0, host.QuickMatch (1, 3).ReadInt16 ());
			using (GameProcess bobby = new GameProcess (backend, "--seconds 300"))
			{
				bobby.Input ("wait 2\nclick idField\ntype bobby\nclick pwField\ntype secret2\nclick LOGIN\nwait 3\nclick PLAY\n");
				Assert.True (bobby.WaitFor ("Game State Loaded", 60), "Bob in his match");
				Player friend = SocialController.getFriend (bob.Id);
				Assert.Equal (1, friend.activeGame.sessionID);
				Assert.Equal (1, friend.activeGame.map);

				SpawnPoint.cleanUp ();
				Social ("friends");
				Menu ("Bobby", "Join Game");
				Assert.True (Frames.Until (() => NavMenuViewController.menuState == MenuState.MatchDeploy && ClientScript.playerID != -1, 40), "Alice in Bob's match");
				Assert.Equal (1, ClientScript.sessionID);
				Assert.Contains ("Joining session: 1 ", bobby.Log);
			}
			host.Close ();
		}
	}

	// ---------------------------------------------------------------- mail

	[Fact]
	public void ListReadReplyRefuseEmptyAndDeleteMail ()
	{
		LogIn ();
		Peer b = Bob ();
		b.Send (10, new Backend.Writer ().I32 (alice.Id).Byte (0).Str ("Hello from Bob"));
		Social ("mail");
		Assert.True (Until (() => SocialController.mailList.length == 1), "mail listed");
		Input ("click Bobby; wait 0.5");
		Assert.Equal ("Hello from Bob", ((MailMessage)SocialController.mailList [0]).message);
		Assert.True (OnScreen ("Hello from Bob"));
		Assert.True (Db (s => s.Db.Mail.Single (m => m.To == alice.Id).Read));

		Input ("click Reply; wait 0.3; type Thanks Bob; click Send; wait 0.5");
		b.Take (11);
		Assert.Equal ("Thanks Bob", Db (s => s.Db.Mail.Single (m => m.To == bob.Id).Text));

		// An empty message is refused on the client and never sent.
		Input ("click Bobby; wait 0.3; click Reply; wait 0.3; type ; click Send; wait 0.5");
		Assert.True (Alert ("Please enter a message to send."), "empty message refused");
		Assert.Equal (1, Db (s => s.Db.Mail.Count (m => m.To == bob.Id)));
		Input ("click OK; wait 0.5; click Cancel; wait 0.3");

		Input ("click Bobby; wait 0.3; click Delete; wait 0.5");
		Assert.Equal (0, SocialController.mailList.length);
		Assert.True (Until (() => Db (s => !s.Db.Mail.Any (m => m.To == alice.Id))), "mail deleted");
	}

	[Fact]
	public void AcceptAFriendRequestAGiftAndAClanInvitation ()
	{
		LogIn (s => bob.Honors = 5000);
		Peer b = Bob ();
		Social ("mail");

		b.Send (12, new Backend.Writer ().I32 (alice.Id));
		Assert.True (Until (() => SocialController.mailList.length == 1), "friend request");
		Input ("click Friend Request; wait 0.3; click Accept; wait 0.5");
		Assert.True (Until (() => SocialController.getFriend (bob.Id) != null), "friend added");
		Assert.Contains (alice.Id, Db (s => s.ById (bob.Id).Friends));

		int coins = Db (s => s.ById (alice.Id).Coins);
		b.Send (19, new Backend.Writer ().I32 (alice.Id).Byte (0).I32 (100));
		Assert.True (Until (() => SocialController.mailList.length == 1), "gift");
		Input ("click You received a gift; wait 0.5");
		Assert.True (OnScreen ("Bobby sent you 100 Coins!"));
		Input ("click Accept; wait 0.5");
		Assert.True (Until (() => InventoryController.credits == coins + 100), "coins credited");
		Assert.Equal (coins + 100, Db (s => s.ById (alice.Id).Coins));

		b.Send (42, new Backend.Writer ().Str ("Wolves").Byte (0).Bool (false));
		Assert.True (b.Take (38).Bool ());
		Peer clan = Link (ports.Clan);
		clan.Send (0, new Backend.Writer ().Str ("Wolves").I32 (bob.Id));
		clan.Take (0);
		clan.Send (13, new Backend.Writer ().I32 (alice.Id));
		Assert.True (Until (() => SocialController.mailList.length == 1), "clan invitation");
		Input ("click Clan Invitation; wait 0.5");
		Assert.True (OnScreen ("Bobby invited you to join Wolves!"));
		Input ("click Accept; wait 0.5");
		Assert.True (Until (() => ClanController.getMember (bob.Id) != null), "in Bob's clan");
		Assert.Equal ("Wolves", ClientScript.clanName);
		Assert.Equal (3, Db (s => s.ClanByName ("Wolves").Members [alice.Id]));

		// A gift of an item she already has (her starter weapon, item 1) is not taken: the mail stays.
		b.Send (19, new Backend.Writer ().I32 (alice.Id).Byte (1).I32 (1));
		Assert.True (Until (() => SocialController.mailList.length == 1), "item gift");
		Input ("click You received a gift; wait 0.5; click Accept; wait 0.5");
		Assert.True (OnScreen ("You already have that item equipped!"));
		Assert.Equal (1, SocialController.mailList.length);
		Assert.Contains (Db (s => s.Db.Mail), m => m.To == alice.Id && m.Type == 2 && m.Attachment == 1);
	}

	// ---------------------------------------------------------------- lobby chat

	[Fact]
	public void FriendsPrivateAndClanChat ()
	{
		LogIn (s =>
		{
			alice.Friends.Add (bob.Id);
			bob.Friends.Add (alice.Id);
			bob.Honors = 5000;
		});
		Peer b = Bob ();
		Social ("friends");
		Input ("click friendChatEntry; type Hi friends; click Send; wait 0.5");
		Backend.Reader r = b.Take (7);
		Assert.Equal (MSLogicProtocol.MSG_AUTO, r.Byte ());
		Assert.Equal (alice.Id, r.I32 ());
		Assert.Equal ("Alice", r.Str ());
		Assert.Equal ("Hi friends", r.Str ());
		b.Send (15, new Backend.Writer ().Str ("Hello all").I16 (1).I32 (alice.Id));
		Assert.True (Until (() => SocialController.messageList.ToBuiltin (typeof (object)).Cast<Message> ().Any (m => m.name == "Bobby" && m.text == "Hello all")), "friends chat");

		Player friend = SocialController.getFriend (bob.Id);
		Menu ("Bobby", "Private Message");
		Input ("click friendChatEntry; type Just you; click Send; wait 0.5");
		r = b.Take (7);
		Assert.Equal (MSLogicProtocol.MSG_PRIVATE, r.Byte ());
		b.Send (7, new Backend.Writer ().I32 (alice.Id).Byte (2).Str ("Just you too"));
		Assert.True (Until (() => friend.messages.ToBuiltin (typeof (object)).Cast<Message> ().Any (m => m.text == "Just you too")), "private chat");
		SocialController.setPrivateChatUser (null);

		// Bob's clan, which Alice finds and asks to join; Bob approves her on the clan server.
		b.Send (42, new Backend.Writer ().Str ("Wolves").Byte (0).Bool (false));
		b.Take (38);
		Peer clan = Link (ports.Clan);
		clan.Send (0, new Backend.Writer ().Str ("Wolves").I32 (bob.Id));
		clan.Take (0);
		Social ("clan");
		Input ("click Join Clan; wait 0.3; type Wol; click Find; wait 1; click Wolves; wait 0.3; click Join; wait 0.5; click OK; wait 0.3");
		Assert.True (Until (() => Db (s => s.ClanByName ("Wolves").Members.GetValueOrDefault (alice.Id, -1) == ClanController.ROLE_UNAPPROVED)), "join request pending");
		clan.Send (3, new Backend.Writer ().I32 (alice.Id).Bool (true));
		Assert.True (Until (() => ClanController.getMember (bob.Id) != null && ClanController.getMember (bob.Id).isOnline), "clan joined");

		Social ("clan");
		Input ("click Members; wait 0.3; click friendChatEntry; type Hello clan; click Send; wait 0.5");
		r = clan.Take (6);
		Assert.Equal (1, r.Byte ());
		Assert.Equal (alice.Id, r.I32 ());
		Assert.Equal ("Hello clan", r.Str ());
		clan.Send (2, new Backend.Writer ().Str ("Welcome").I16 (0));
		Assert.True (Until (() => ClanController.messageList.ToBuiltin (typeof (object)).Cast<Message> ().Any (m => m.name == "Bobby" && m.text == "Welcome")), "clan chat");
	}

	// ---------------------------------------------------------------- clans

	[Fact]
	public void CreateApprovePromotePostCommentDonateBuySlotsKickInviteLeave ()
	{
		LogIn (s =>
		{
			alice.Honors = 5000;
			alice.Friends.Add (bob.Id);
			bob.Friends.Add (alice.Id);
		});
		Social ("clan");
		Input ("click Create Clan; wait 0.3; type Wolves; click Create; wait 0.5; click Honor Points; click Buy; wait 1; click OK; wait 0.3");
		Assert.True (Until (() => ClanController.isConnected () && ClanController.role == ClanController.ROLE_CAPTAIN), "clan created and joined");
		Assert.Equal ("Wolves", ClientScript.clanName);
		Assert.Equal (3000, Db (s => s.ById (alice.Id).Honors));

		// A captain sees a friend (online) once, not again as an applicant.
		Peer b = Bob ();
		Social ("friends");
		Assert.True (Until (() => SocialController.getFriend (bob.Id).isOnline), "Bob online");
		Assert.Single (GUIDriver.DumpScreen ().Split ('\n'), l => l.EndsWith ("] \"Bobby\""));

		Social ("clan");
		b.Send (43, new Backend.Writer ().Str ("wol"));
		Backend.Reader found = b.Take (40);
		Assert.Equal (1, found.Byte ());
		Assert.Equal ("Wolves", found.Str ());
		b.Send (44, new Backend.Writer ().Str ("Wolves"));
		Assert.True (Until (() => ClanController.getMember (bob.Id) != null), "join request");
		Assert.Equal (ClanController.ROLE_UNAPPROVED, ClanController.getMember (bob.Id).role);

		// The members' pop-up menus: the applicant's Approve, then Promote to Admin.
		Menu ("Bobby", "Approve");
		Assert.True (Until (() => ClanController.getMember (bob.Id).role == 3), "approved");
		Menu ("Bobby", "Promote to Admin");
		Assert.True (Until (() => ClanController.getMember (bob.Id).role == ClanController.ROLE_ADMIN), "promoted");
		Assert.Equal (ClanController.ROLE_ADMIN, Db (s => s.ClanByName ("Wolves").Members [bob.Id]));

		Social ("clan");
		Input ("click News; wait 0.3; click New Post; wait 0.3; click newPost; type Training tonight; click newPostBody; type Meet at nine.; click Post; wait 1");
		Assert.True (Until (() => ClanController.postings.length == 1), "post");
		Input ("click Comment; wait 0.3; type Count me in; click Comment; wait 1");
		Assert.True (Until (() => ((Posting)ClanController.postings [0]).comments.length == 1), "comment");
		Assert.Equal ("Count me in", Db (s => s.ClanByName ("Wolves").Posts [0].Comments [0].Value));

		Input ("click Donate; wait 0.3; click Donate; wait 1");
		Assert.True (Until (() => ClanController.coins == 250), "donation");
		Assert.Equal (250, Db (s => s.ById (alice.Id).Coins));
		int slots = Db (s => s.ClanByName ("Wolves").Slots);
		ClanController.showBuySlotsWindow = true;
		Input ("wait 0.3; click Buy; wait 1");
		Assert.True (Until (() => ClanController.coins == 150), "slots bought");
		Assert.Equal (slots + 4, Db (s => s.ClanByName ("Wolves").Slots));

		Input ("click Members; wait 0.3");
		Menu ("Bobby", "Kick from Clan");
		Assert.True (Until (() => ClanController.getMember (bob.Id) == null), "kicked");
		LobbyController.showProfile (bob.Id);
		Input ("wait 1; click Invite to Clan; wait 1; click OK; wait 0.3");
		Assert.Equal ("Wolves", Db (s => s.Db.Mail.Single (m => m.To == bob.Id && m.Type == MailMessage.CLAN_INVITATION).Text));

		Social ("clan");
		Input ("click Leave Clan; wait 0.3; click OK; wait 1");
		Assert.True (Until (() => ClientScript.clanName == string.Empty), "left");
		Assert.Null (Db (s => s.ClanByName ("Wolves")));
	}

	// ---------------------------------------------------------------- leaderboards and profile

	[Fact]
	public void LeaderboardsAndProfileWithStats ()
	{
		LogIn (s =>
		{
			alice.Xp = 1500;
			bob.Xp = 900;
			alice.Friends.Add (bob.Id);
			bob.Friends.Add (alice.Id);
			alice.Stats [PlayerStats.allClasses] = new float[25];
			alice.Stats [PlayerStats.allClasses] [(int)PlayerStatType.Kills] = 42;
		});
		Social ("leaderboard");
		Assert.True (Until (() => OnScreen ("Global Ranking") && OnScreen ("900 XP")), "leaderboards");
		string[] texts = GUIDriver.LastFrameTexts.ToArray ();
		Assert.True (Array.IndexOf (texts, "Alice") < Array.IndexOf (texts, "Bobby"), "ranked by xp");
		Assert.True (OnScreen ("Friend Ranking"));

		// A game server sends the results of a match this month: 5 kills (master command 1).
		Peer server = Link (ports.Master);
		server.Send (0, new Backend.Writer ().Str ("gameserver").I32 (0));
		server.Take (21);
		Backend.Writer result = new Backend.Writer ().Byte ((int)PlayerRankingResult.WinFFA).I32 (alice.Id).I16 (0).I16 (0).I16 (1).I16 (0).Byte (1).Byte (255).Byte (26);
		for (int i = 0; i < 26; i++)
			result.F32 (i == (int)PlayerStatType.Kills ? 5 : 0);
		server.Send (1, result);
		Assert.True (Until (() => Db (s => alice.Stats [255] [(int)PlayerStatType.Matches] == 1)), "results");

		Social ("profile");
		Assert.True (Until (() => OnScreen ("100-0001") && OnScreen ("Kills")), "own profile");
		Assert.Equal (1500, LobbyController.profileXP);
		string[] shown = GUIDriver.LastFrameTexts.ToArray ();
		Assert.Equal ("47", shown [Array.IndexOf (shown, "Kills") + 1]);
		// The Recent tab: the month's statistics.
		Input ("click Recent; wait 0.5");
		shown = GUIDriver.LastFrameTexts.ToArray ();
		Assert.Equal ("5", shown [Array.IndexOf (shown, "Kills") + 1]);
	}

	// ---------------------------------------------------------------- achievements

	[Fact]
	public void DefinitionsProgressAndMissions ()
	{
		LogIn ();
		Assert.Equal (Db (s => s.Data.Achievements.Values.Count (a => (int)a ["type"] == 0)), AchievementController.achievements.Count);
		Assert.Equal (Db (s => s.Data.Achievements.Values.Count (a => (int)a ["type"] == 1)), AchievementController.missions.Count);

		// A game server reports progress on "Marksman" (10 then 50 kills); the record comes back.
		Peer server = Link (ports.Master);
		server.Send (0, new Backend.Writer ().Str ("gameserver").I32 (0));
		server.Take (21);
		server.Send (24, new Backend.Writer ().I32 (alice.Id).I16 (2).Byte (0).I32 (12).Byte (0));
		Assert.True (Until (() => AchievementController.GetPlayerAchievement (2) != null), "progress");
		PlayerAchievement marksman = AchievementController.GetPlayerAchievement (2);
		Assert.Equal (12, marksman.objectiveProgress [0]);
		Assert.Equal (1, marksman.Rank);
		Assert.Equal (0, marksman.RankAchieved);
		Assert.False (marksman.IsCompleted);
		Assert.Equal (10, marksman.GetTotalPointsAchieved ());

		// The profile's achievements page lists them under their category (MISC), with the progress.
		Social ("profile");
		Input ("click Achievements; wait 0.5; click MISC; wait 0.5");
		Assert.True (OnScreen ("First Blood") && OnScreen ("Part 2/2"), "listed under MISC");
		Input ("click Marksman; wait 0.3");
		Assert.True (OnScreen ("Kills (12/50)"), "progress of the selected one");

		// Its missions view: start "Victor" and "Survivor", then stop Victor from its active slot.
		Input ("click MISSIONS; wait 0.5; click Victor; wait 0.3; click START MISSION; wait 1");
		Assert.Equal (3, AchievementViewController.instance.selectedMissionID);
		Assert.True (Until (() => AchievementController.activeMissions.Count == 1 && AchievementController.activeMissions [0].achievement.id == 3), "mission active");
		Assert.True (Db (s => s.ById (alice.Id).Achievements.Single (a => a.Id == 3).Active));
		Input ("click Survivor; wait 0.3; click START MISSION; wait 1");
		Assert.True (Until (() => AchievementController.activeMissions.Count == 2), "two missions active");
		Input ("click Victor; wait 0.3; click STOP MISSION; wait 1");
		Assert.True (Until (() => Db (s => !s.ById (alice.Id).Achievements.Single (a => a.Id == 3).Active)), "mission stopped");
		Assert.Equal (4, AchievementController.activeMissions.Single ().achievement.id);
	}

	// ---------------------------------------------------------------- helpdesk

	[Fact]
	public void FaqAndARequest ()
	{
		// Signed out, from the home page: the FAQ, then a request by login ID.
		Start ();
		Input ("wait 1; click HELP DESK; wait 0.5; click FAQ; wait 1");
		Assert.True (OnScreen ("How do I join a clan?"), "FAQ text");
		const string request = "click FEEDBACK; wait 0.3; click BUG REPORT; wait 0.3; click scrollableOutline; "
			+ "type The match list stays empty after I press refresh in the lobby.; click SEND; wait 1.5";
		Input ("key Escape; wait 1; click helpdeskIdField; type alice; click email; type alice@example.org; " + request);
		Backend.Ticket t = Db (s => s.Db.Tickets.Single ());
		Assert.Equal (("alice", "", "Bug Report"), (t.LoginId, t.GamerId, t.Subject));
		Assert.True (Alert ("Message Sent."), "sent");

		// Signed in: the account gives the gamer ID and the email.
		MSConnectionClientSide.theInstance.doLogin ("alice", "secret1");
		Assert.True (Until (() => LobbyController.isLoggedIn), "log-in");
		Input ("wait 0.5; click OK; wait 0.5; click HELP DESK; wait 0.5; " + request);
		t = Db (s => s.Db.Tickets.Last ());
		Assert.Equal ((alice.Id.ToString (), "alice@example.org"), (t.GamerId, t.Email));
	}

	// ---------------------------------------------------------------- platform log-ins

	// The hosting page's part: what its script does with GetUnity().SendMessage('NetworkController', ...),
	// by the scripted input's command for it.
	static void Page (string method, string value)
	{
		Input ("sendmessage NetworkController " + method + " " + value);
	}

	[Theory]
	[InlineData ("Kongregate", "portal7:777")]
	[InlineData ("VK", "vk:555")]
	[InlineData ("Bigpoint", "portal9:bp1")]
	[InlineData ("MySpace", "myspace:ms1")]
	[InlineData ("China", "portal13:cn1")]
	[InlineData ("FaceBook", "fb:fb42")]
	public void APlatformLogInReachesTheMasterWithItsCode (string platform, string account)
	{
		Start ();
		switch (platform)
		{
		case "Kongregate": Page ("LoginKongregate", "777|KongPlayer|token"); break;
		case "VK": Page ("setUserID_vk", "555"); Page ("LoginVK", "token"); break;
		case "Bigpoint": Page ("setBigpointID", "bp1"); Page ("setBigpointName", "BigP"); Page ("DoBigpointLogin", "session"); break;
		case "MySpace": Page ("setMySpaceID", "ms1"); Page ("DoMySpaceLogin", "SpacePlayer"); break;
		case "China": Page ("login7k7k", "userid=cn1&username=ChinaP&flag=f&time=1&server_id=2&isAdult=1"); break;
		case "FaceBook":
			// The network's sign-in: a code from the web API, approved for the social ID, traded for a token.
			using (HttpClient http = new HttpClient ())
			{
				string web = "http://127.0.0.1:" + ports.Http + "/";
				string code = http.GetStringAsync (web + "requestlogin.php").Result.Split (',') [0];
				backend.ApproveSocialLogin (code, "fb42", "FaceP");
				string token = Encoding.UTF8.GetString (Convert.FromBase64String (http.GetStringAsync (web + "verifylogin.php?code=" + code).Result.Split (',') [1]));
				FBController.theInstance.SendMessage ("DoFacebookLoginVerification", token);
			}
			break;
		}
		Assert.True (Until (() => LobbyController.isLoggedIn, 20), "platform log-in");
		Assert.Equal (platform, LobbyController.loginMode.ToString ());
		Assert.Equal (ClientScript.playerName, Db (s => s.ByPortal (account).Name));
	}

	// The EVA portals: the proxy has the network's vars (outside a web page its own, the OK network's,
	// at the start; then the page's); the profile comes from that network's API and the log-in reaches
	// the master with EVA's code and the network's portal.
	[Theory]
	[InlineData ("", "portal10-1:1234567890")]
	[InlineData ("api_url=http%3A%2F%2Fapi.vk.com%2Fapi.php&api_id=7&viewer_id=4242&auth_key=A&sid=S&secret=SS", "portal10-0:4242")]
	[InlineData ("app_id=7&vid=4242&session_key=S&authentication_key=A", "portal10-2:4242")]
	public void EVALogInThroughTheProxyReachesTheMaster (string vars, string account)
	{
		Environment.SetEnvironmentVariable ("GAME_PLATFORM", "EVA");
		try
		{
			Start ();
			Assert.True (Until (() => LobbyController.isLoggedIn, 20), "EVA log-in at the start");
			if (vars != "")
				Page ("LoadUrlVars", vars);
			Assert.True (Until (() => ClientScript.playerName == Db (s => s.ByPortal (account)?.Name), 20), "EVA log-in");
		}
		finally { Environment.SetEnvironmentVariable ("GAME_PLATFORM", null); }
		Assert.Equal (LoginMode.EVA, LobbyController.loginMode);
		Assert.Equal (ClientScript.playerName, Db (s => s.ByPortal (account).Name));
	}

	// ---------------------------------------------------------------- analytics

	[Fact]
	public void DataPointsAndProgressStepsReachTheAnalytics ()
	{
		LogIn (s => alice.Xp = 0);
		Assert.True (Until (() => Db (s => s.Db.Events.Any (e => e.Contains ("progress=0&label=LoggedIn&userid=" + alice.Id)))), "progress step of a new player");
		Assert.Contains (Db (s => s.Db.Events), e => e.Contains ("datapoint=0&label=Launched_App"));
		AnalyticsManager.logProgress (AnalyticsManager.GameProgress.SessionJoined);
		AnalyticsManager.logProgress (AnalyticsManager.GameProgress.SessionJoinedBaseCamp);   // not above the last step: dropped
		MSConnectionClientSide.theInstance.kickAntiHack (DataPointType.KnifeRadius, true);
		Assert.True (Until (() => Db (s => s.Db.Events.Any (e => e.Contains ("label=KnifeRadius")))), "data point");
		Assert.Contains (Db (s => s.Db.Events), e => e.Contains ("progress=13&label=SessionJoined&userid=" + alice.Id));
		Assert.DoesNotContain (Db (s => s.Db.Events), e => e.Contains ("label=SessionJoinedBaseCamp"));
	}

	// ---------------------------------------------------------------- the rules

	static BinaryStream Stream (Action<BinaryStream> write)
	{
		BinaryStream w = new BinaryStream ();
		write (w);
		return new BinaryStream (w.GetBytes ());
	}

	static void Member (BinaryStream w, int id, string name, bool online, int role)
	{
		w.WriteInt32 (id);
		w.WriteString (name);
		w.WriteBoolean (online);
		w.WriteInt32 (100);
		w.WriteByte ((byte)role);
	}

	[Fact]
	public void ClanRoles_OwnRecordSetsTheRole_AndAnApprovedMemberIsAnnounced ()
	{
		LogIn ();
		// The member list: the player's own record gives the role and is not listed.
		ClanController.receivedMemberList (Stream (w =>
		{
			w.WriteInt16 (3);
			Member (w, alice.Id, "Alice", true, ClanController.ROLE_ADMIN);
			Member (w, bob.Id, "Bobby", false, ClanController.ROLE_UNAPPROVED);
			Member (w, 99, "Carol", true, 3);
		}));
		Assert.Equal (ClanController.ROLE_ADMIN, ClanController.role);
		Assert.Equal (2, ClanController.memberList.length);
		Assert.Null (ClanController.getMember (alice.Id));
		// An approved member (role 3) is announced; one coming online has at least the member role.
		ClanController.receivedNewMember (Stream (w => Member (w, bob.Id, "Bobby", false, 3)));
		Assert.Equal (3, ClanController.getMember (bob.Id).role);
		Assert.Contains (ClanController.messageList.ToBuiltin (typeof (object)).Cast<Message> (), m => m.name == "Bobby is now a member");
	}

	static void Mail (BinaryStream w, int id, bool read, int type, int attachment)
	{
		w.WriteInt32 (id);
		w.WriteBoolean (read);
		w.WriteInt32 (1000002);
		w.WriteString ("Bobby");
		w.WriteByte ((byte)type);
		w.WriteInt32 (attachment);
	}

	[Fact]
	public void Mail_NewestFirstAndGiftAttachments ()
	{
		LogIn ();
		Social ("mail");   // the tab asks for the (empty) list once; these records stand in for the answer
		Until (() => false, 0.5);
		SocialController.receivedMailList (Stream (w =>
		{
			w.WriteByte (2);
			Mail (w, 1, true, MailMessage.NORMAL_MSG, 0);
			Mail (w, 2, false, MailMessage.FRIEND_REQUEST, 0);
		}));
		SocialController.newMailCount = 1;
		SocialController.receivedNewMail (Stream (w => Mail (w, 3, false, MailMessage.COIN_GIFT, -250)));
		Assert.Equal (new[] { 3, 1, 2 }, SocialController.mailList.ToBuiltin (typeof (object)).Cast<MailMessage> ().Select (m => m.id));
		Assert.Equal (2, SocialController.newMailCount);
		SocialController.receivedMail (Stream (w => { w.WriteInt32 (3); w.WriteString ("250 coins"); }));
		Assert.Equal (1, SocialController.newMailCount);

		// A gift's attachment: a negative one is coins, shown as the amount.
		Input ("click You received a gift; wait 0.3");
		Assert.True (OnScreen ("Bobby sent you 250 Coins!"));
		// The friend request and the gift are answered with Accept, a plain message with Delete.
		Assert.True (OnScreen ("Accept"));
		Input ("click Friend Request; wait 0.3");
		Assert.True (OnScreen ("Accept") && OnScreen ("Deny"));
	}

	[Fact]
	public void AchievementConditionsAndRanks ()
	{
		// A condition's comparison is its "rule"; Equal without one.
		RequireVehicle notInATank = new RequireVehicle ();
		notInATank.FromDictionary (new Dictionary<string, object> { { "rule", (long)ComparisonType.NotEqual }, { "vehicle", (long)ItemType.Tank } });
		Assert.Equal (ComparisonType.NotEqual, notInATank.comparison);
		RequireVehicle inATank = new RequireVehicle ();
		inATank.FromDictionary (new Dictionary<string, object> { { "vehicle", (long)ItemType.Tank } });
		Assert.Equal (ComparisonType.Equal, inATank.comparison);
		PlayerEventInfo e = new PlayerEventInfo ();
		Assert.False (notInATank.CheckCondition (e) || inATank.CheckCondition (e));   // on foot: no vehicle to compare
		e.playerOperableItemID = 7;
		e.playerOperableType = ItemType.Tank;
		Assert.True (inATank.CheckCondition (e));
		Assert.False (notInATank.CheckCondition (e));
		e.playerOperableType = ItemType.AttackHelicopter;
		Assert.True (notInATank.CheckCondition (e));
		Assert.False (inATank.CheckCondition (e));

		// Ranks of "Marksman" (10, then 50 kills: 10 and 25 points).
		LogIn ();
		Achievement marksman = AchievementController.GetAchievement (2);
		Assert.Equal (0, marksman.CalculateCurrentRank (new[] { 12 }));
		Assert.Equal (1, marksman.CalculateCurrentRank (new[] { 50 }));
		Assert.True (marksman.Verify (new[] { 12 }, 0));
		Assert.False (marksman.Verify (new[] { 12 }));
		Assert.Equal (10, marksman.GetTotalPointsAchieved (1, false));
		Assert.Equal (35, marksman.GetTotalPointsAchieved (1, true));

		// The player's record as the master server sends it: the last rank completed.
		int date = 1700000000;
		PlayerAchievement pa = new PlayerAchievement (Stream (w =>
		{
			w.WriteInt16 (2); w.WriteByte (1); w.WriteBoolean (true); w.WriteBoolean (false);
			w.WriteInt32 (date); w.WriteInt32 (-1); w.WriteByte (1); w.WriteInt32 (50);
		}));
		Assert.Same (marksman, pa.achievement);
		Assert.True (pa.IsCompleted);
		Assert.Equal (1, pa.RankAchieved);
		Assert.Equal (35, pa.GetTotalPointsAchieved ());
		Assert.Equal (Achievement.GenerateDateAchieved (date), pa.dateAchieved);
		Assert.Equal (-1, pa.GetTimeRemaining ());

		// Lists are ordered by category, then subcategory, then id.
		Achievement a = new Achievement { id = 9, filterCategory = AchievementFilterCategory.Arena, filterSubcategory = 2 };
		Achievement b = new Achievement { id = 4, filterCategory = AchievementFilterCategory.Arena, filterSubcategory = 3 };
		Achievement c = new Achievement { id = 1, filterCategory = AchievementFilterCategory.Misc, filterSubcategory = 0 };
		List<Achievement> list = new List<Achievement> { c, b, a };
		list.Sort (new AchievementComparer ());
		Assert.Equal (new[] { 9, 4, 1 }, list.Select (x => x.id));
	}

	[Fact]
	public void ChatLimits_TwoHundredCharactersOnlineFriendsAndFloodControl ()
	{
		LogIn (s =>
		{
			alice.Friends.Add (bob.Id);
			bob.Friends.Add (alice.Id);
		});
		Peer b = Bob ();
		Assert.True (Until (() => SocialController.getFriend (bob.Id).isOnline), "Bob online");
		MSConnectionClientSide.sendChatToPlayers (SocialController.friendList, new string ('x', 250));
		Backend.Reader r = b.Take (7);
		r.Byte (); r.I32 (); r.Str ();
		Assert.Equal (200, r.Str ().Length);

		// A muted (disabled) friend is left out; with nobody left nothing is sent.
		SocialController.getFriend (bob.Id).enabled = false;
		MSConnectionClientSide.sendChatToPlayers (SocialController.friendList, "anyone?");
		SocialController.getFriend (bob.Id).enabled = true;
		MSConnectionClientSide.sendChatToPlayers (SocialController.friendList, "now");
		r = b.Take (7);
		r.Byte (); r.I32 (); r.Str ();
		Assert.Equal ("now", r.Str ());

		// Flood control: more than 7 actions in the window are refused.
		for (int i = 0; i < 7; i++)
			Assert.True (MSConnectionClientSide.checkAntiFlood ());
		Assert.False (MSConnectionClientSide.checkAntiFlood ());
		Until (() => false, 0.3);
		Assert.True (Alert ("Flood control"), "flood alert");
	}
}
