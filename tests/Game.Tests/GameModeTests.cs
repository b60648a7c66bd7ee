using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Headless;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The rules of the game modes, on the dedicated game server's side. The server scene as
// Program builds it registers with the backend stand-in of this process and listens; the master's
// session is opened as the master opens it (ServerScript.addGameSession), the arena's objects reach
// the server as the arena's ArenaObjects send them (createObjectOnServer, then
// OnArenaObjectsInitialized), and players join as a connected client does (OnUserConnected,
// addPlayerToGameSession, GameSession.setPlayerInfo). Their links are not open, so what the server
// sends them is dropped. Kills go through the server's damage handler, captures, plants and
// defuses through the objectives' own calls; the session's Update runs the mode.
public class GameModeTests
{
	[Fact]
	public void Deathmatch_TheScoreLimitEndsTheMatch_InFreeForAllAndInTeams ()
	{
		using (ModeServer server = new ModeServer ())
		{
			// Free for all (the master's mode 0): a kill is a point, three points end the match.
			GameSession s = server.Open (0, 0, -1, 10, 3);
			Player a = server.Join ("Alpha", -1), b = server.Join ("Bravo", -1);
			server.Begin ();
			for (int i = 0; i < 3; i++)
			{
				Assert.True (s.gameStarted);
				server.Kill (b, a);
				server.Respawn (b);
			}
			server.Run (1f);
			Assert.Equal (3, a.score);
			Assert.Equal (3, b.deaths);
			Assert.False (s.gameStarted);
			Assert.Equal (1f, ModeServer.Stat (a, PlayerStatType.Wins));
			Assert.Equal (0f, ModeServer.Stat (b, PlayerStatType.Wins));
			Assert.Equal (-3, a.teamID);
		}
		using (ModeServer server = new ModeServer ())
		{
			// Team deathmatch (mode 1): kills count for the team; the team at the limit wins.
			GameSession s = server.Open (1, 2, -1, 10, 2);
			Player blue = server.Join ("Blue", 0), red = server.Join ("Red", 1);
			server.Begin ();
			server.Kill (red, blue);
			server.Respawn (red);
			server.Run (1f);
			Assert.True (s.gameStarted);
			Assert.Equal (1, s.teamScore [0]);
			server.Kill (red, blue);
			server.Run (1f);
			Assert.False (s.gameStarted);
			Assert.Equal (1f, ModeServer.Stat (blue, PlayerStatType.TeamWins));
			Assert.Equal (0f, ModeServer.Stat (red, PlayerStatType.TeamWins));
		}
	}

	// A ranked match's results as the master credits them: slot 25 of a player's first stats block
	// adds its thousands times 6 to the xp and honors reported.
	[Fact]
	public void Results_SlotTwentyFiveOfTheStatsAddsABonusToTheReportedXpAndHonors ()
	{
		int[] xp = new int[2], honors = new int[2];
		for (int run = 0; run < 2; run++)
		{
			using (ModeServer server = new ModeServer ())
			{
				GameSession s = server.Open (0, 0, -1, 10, 2, "");
				Player a = server.Join ("Alpha", -1), b = server.Join ("Bravo", -1);
				server.Begin ();
				server.Kill (b, a);
				server.Respawn (b);
				b.stats [0].values [25] = run * 2000f;
				server.Kill (b, a);
				server.Run (1f);
				Assert.False (s.gameStarted);
				Stopwatch waited = Stopwatch.StartNew ();
				while (xp [run] == 0 && waited.Elapsed.TotalSeconds < 10)
				{
					Thread.Sleep (20);
					lock (server.backend.Sync)
					{
						xp [run] = server.backend.State.ById (b.userID).Xp;
						honors [run] = server.backend.State.ById (b.userID).Honors;
					}
				}
			}
		}
		Assert.True (xp [0] > 0, "the results reached the master");
		Assert.Equal (xp [0] + 12, xp [1]);
		Assert.Equal (honors [0] + 12, honors [1]);
	}

	[Fact]
	public void Elimination_TheLastPlayerOrTeamStandingWins_AndSurvivorEndsByElimination ()
	{
		using (ModeServer server = new ModeServer ())
		{
			// One life each, no teams: once one player is left the server ends the match for it
			// (GameSession.isEliminated, the free-for-all branch).
			GameSession s = server.Open (ModeServer.LastManStanding, 0, 0, 10, 50);
			Player a = server.Join ("Alpha", -1), b = server.Join ("Bravo", -1), c = server.Join ("Charlie", -1);
			server.Begin ();
			server.Kill (b, a);
			server.Run (1f);
			Assert.True (s.gameStarted);
			server.Kill (c, a);
			server.Run (1f);
			Assert.False (s.gameStarted);
			Assert.Equal (1f, ModeServer.Stat (a, PlayerStatType.Wins));
		}
		using (ModeServer server = new ModeServer ())
		{
			// One life each in teams: the team left standing wins.
			GameSession s = server.Open (ModeServer.TeamElimination, 2, 0, 10, 50);
			Player blue = server.Join ("Blue", 0), red1 = server.Join ("Red1", 1), red2 = server.Join ("Red2", 1);
			server.Begin ();
			server.Kill (red1, blue);
			server.Run (1f);
			Assert.True (s.gameStarted);
			server.Kill (red2, blue);
			server.Run (1f);
			Assert.False (s.gameStarted);
			Assert.Equal (1f, ModeServer.Stat (blue, PlayerStatType.TeamWins));
		}
		using (ModeServer server = new ModeServer ())
		{
			// Survivor: each starts with the score limit (the mode scores inversely) and a second of
			// the match costs a point; a death costs the seconds left and drops a life; the last
			// survivor wins.
			GameSession s = server.Open (ModeServer.Survivor, 0, 0, 10, 100);
			server.ArenaObject ("ItemSpawn1", "ItemSpawn", new Vector3 (0f, 0f, 10f), false, string.Empty);
			server.ArenaObject ("ItemSpawn2", "ItemSpawn", new Vector3 (10f, 0f, 0f), false, string.Empty);
			server.ArenaObject ("ItemSpawn3", "ItemSpawn", new Vector3 (-10f, 0f, 0f), false, string.Empty);
			Player a = server.Join ("Alpha", -1), b = server.Join ("Bravo", -1);
			server.Begin ();
			int start = a.score;
			Assert.InRange (start, 98, 100);
			server.Run (3f);
			Assert.InRange (a.score, start - 4, start - 2);
			server.Kill (b, a);
			server.Run (1f);
			Assert.True (b.score < 0);
			Assert.False (s.gameStarted);
			Assert.Equal (1f, ModeServer.Stat (a, PlayerStatType.Wins));
			Assert.Equal (0f, ModeServer.Stat (b, PlayerStatType.Wins));
		}
	}

	[Fact]
	public void AttackAndDefend_TheRoundGoesOnWhileTheSiteStands_AndTheDefendersWinByElimination ()
	{
		using (ModeServer server = new ModeServer ())
		{
			GameSession s = server.Open (ModeServer.AttackAndDefend, 2, 0, 10, 5);
			server.ArenaObject ("SiteA", "PrimaryObjective", new Vector3 (0f, 0f, 40f), true, "DetonationSiteScript");
			Player blue = server.Join ("Blue", 0), red = server.Join ("Red", 1);
			server.Begin ();
			int attackers = s.getAttackingTeam (), defenders = s.getDefendingTeam ();
			Player attacker = blue.teamID == attackers ? blue : red, defender = attacker == blue ? red : blue;

			// The site is neither destroyed nor defended yet: the round goes on; nobody has won it.
			server.Run (5f);
			Assert.True (s.gameStarted);
			Assert.Equal (0, s.roundsPlayed);
			Assert.Equal (new[] { 0, 0 }, s.teamScore);

			// The attackers are wiped out: the round (a point) goes to the defenders, the sides swap.
			server.Kill (attacker, defender);
			server.Run (1f);
			Assert.Equal (1, s.roundsPlayed);
			Assert.Equal (s.gameMode.pointsPerKill + 1, s.teamScore [defenders]);
			Assert.Equal (0, s.teamScore [attackers]);
			Assert.Equal (attackers, s.getDefendingTeam ());
		}
		using (ModeServer server = new ModeServer ())
		{
			// A site that goes off in the round's last 5 seconds: the time runs out while the
			// explosion plays, and the round is still the attackers'.
			GameSession s = server.Open (ModeServer.AttackAndDefend, 2, 0, 2, 5);
			server.ArenaObject ("SiteA", "PrimaryObjective", new Vector3 (0f, 0f, 40f), true, "DetonationSiteScript");
			Player blue = server.Join ("Blue", 0), red = server.Join ("Red", 1);
			server.Begin ();
			int attackers = s.getAttackingTeam ();
			Player attacker = blue.teamID == attackers ? blue : red;
			server.Run (120f - ObjectiveBased_GameMode.completionTime - 3f);
			server.Objective ("PrimaryObjective").activateObjective (attacker.id);
			server.Run (ObjectiveBased_GameMode.completionTime + 8f);
			Assert.Equal (1, s.roundsPlayed);
			Assert.Equal (1, s.teamScore [attackers]);
		}
	}

	[Fact]
	public void SearchAndDestroy_TheBombIsCarriedPlantedAndDefused_OrGoesOff ()
	{
		using (ModeServer server = new ModeServer ())
		{
			GameSession s = server.Open (ModeServer.SearchAndDestroy, 2, -1, 10, 5);
			server.ArenaObject ("Bomb", "Bomb", new Vector3 (0f, 0f, -25f), true, "SpawnableBombScript");
			server.ArenaObject ("SiteA", "PrimaryObjective", new Vector3 (0f, 0f, 40f), true, "DetonationSiteScript");
			Player blue = server.Join ("Blue", 0), red = server.Join ("Red", 1);
			server.Begin ();
			int attackers = s.getAttackingTeam (), defenders = s.getDefendingTeam ();
			Player attacker = blue.teamID == attackers ? blue : red, defender = attacker == blue ? red : blue;
			ObjectiveObject bomb = server.Objective ("Bomb"), site = server.Objective ("PrimaryObjective");

			// A plant without the bomb does nothing.
			site.activateObjective (attacker.id);
			Assert.Equal (ObjectiveState.Inactive, site.objectiveState);
			// The attacker picks the bomb up and plants it at the site.
			bomb.activateObjective (attacker.id);
			Assert.Equal (attacker.id, SearchAndDestroy_GameMode.bombCarrier);
			site.activateObjective (attacker.id);
			// The site is armed; the bomb stays active (it was picked up) and has no carrier now.
			Assert.Equal (ObjectiveState.Activated, site.objectiveState);
			Assert.Equal (ObjectiveState.Activated, bomb.objectiveState);
			Assert.Equal (-1, SearchAndDestroy_GameMode.bombCarrier);
			server.Run (0.5f);
			Assert.Equal (0, s.roundsPlayed);
			// A defender defuses it: the round and a capture are the defenders'.
			site.cancelObjective (defender.id);
			server.Run (0.5f);
			Assert.Equal (1, s.roundsPlayed);
			Assert.Equal (1, s.teamScore [defenders]);
			Assert.Equal (10, defender.score);
			Assert.Equal (1f, ModeServer.Stat (defender, PlayerStatType.Captures));
		}
		using (ModeServer server = new ModeServer ())
		{
			GameSession s = server.Open (ModeServer.SearchAndDestroy, 2, -1, 10, 5);
			server.ArenaObject ("Bomb", "Bomb", new Vector3 (0f, 0f, -25f), true, "SpawnableBombScript");
			server.ArenaObject ("SiteA", "PrimaryObjective", new Vector3 (0f, 0f, 40f), true, "DetonationSiteScript");
			Player blue = server.Join ("Blue", 0), red = server.Join ("Red", 1);
			server.Begin ();
			int attackers = s.getAttackingTeam ();
			Player attacker = blue.teamID == attackers ? blue : red;
			ObjectiveObject bomb = server.Objective ("Bomb"), site = server.Objective ("PrimaryObjective");
			bomb.activateObjective (attacker.id);
			site.activateObjective (attacker.id);
			// The fuse (completionTime) burns down: the site is destroyed and, once the explosion
			// has played (5 s), the attackers have the round.
			server.Run (ObjectiveBased_GameMode.completionTime + 1f);
			Assert.Equal (ObjectiveState.Completed, site.objectiveState);
			Assert.Equal (10, attacker.score);
			Assert.Equal (0, s.roundsPlayed);
			server.Run (5f);
			Assert.Equal (1, s.roundsPlayed);
			Assert.Equal (1, s.teamScore [attackers]);
		}
	}

	[Fact]
	public void Territories_APointIsCapturedAndHeldUntilTheScoreLimit_AndAFlagCaptureScoresInCTF ()
	{
		using (ModeServer server = new ModeServer ())
		{
			GameSession s = server.Open (ModeServer.Territories, 2, -1, 10, 20);
			server.ArenaObject ("PointA", "CapturePoint", new Vector3 (0f, 0f, 0f), true, "ControlPoint");
			Player blue = server.Join ("Blue", 0), red = server.Join ("Red", 1);
			server.Begin ();
			ControlPoint point = (ControlPoint)server.Objective ("CapturePoint");

			// The blue player stands in the point (its trigger registers it): a second a step, ten
			// steps capture it for blue.
			point.registerPlayer (blue.id);
			server.Run (5f);
			Assert.InRange (point.blueProgress, 4, 6);
			Assert.Equal (ObjectiveState.Inactive, point.objectiveState);
			server.Run (6.5f);
			Assert.Equal (ObjectiveState.Activated, point.objectiveState);
			Assert.Equal ((int)ObjectiveObject.State.Team1, point.state);
			Assert.Equal (ControllingTeam.Team1, point.getControllingTeam ());
			Assert.Equal (10, blue.score);
			Assert.Equal (1f, ModeServer.Stat (blue, PlayerStatType.Captures));
			Assert.Equal (1, GameModeController.states ["blueCaptures"]);
			Assert.True (s.teamScore [0] >= 10);

			// Holding the point earns blue a point a second up to the limit.
			server.Run (12f);
			Assert.False (s.gameStarted);
			Assert.True (s.teamScore [0] >= 20);
			Assert.Equal (0, s.teamScore [1]);
			Assert.Equal (1f, ModeServer.Stat (blue, PlayerStatType.TeamWins));
		}
		using (ModeServer server = new ModeServer ())
		{
			// Capture the flag (the master's mode 2): a capture is 100 for the team and the flag
			// goes back; a return is 10.
			GameSession s = server.Open (2, 2, -1, 10, 200);
			server.ArenaObject ("RedFlag", "Flag", new Vector3 (30f, 0f, 0f), true, string.Empty);
			Player blue = server.Join ("Blue", 0), red = server.Join ("Red", 1);
			server.Begin ();
			ObjectiveObject flag = server.Objective ("Flag");
			flag.activateObjective (blue.id);
			Assert.Equal (100, s.teamScore [0]);
			Assert.Equal (ObjectiveState.Inactive, flag.objectiveState);
			flag.activateObjective (blue.id);
			server.Run (1f);
			Assert.False (s.gameStarted);
			Assert.Equal (200, s.teamScore [0]);
			Assert.Equal (1f, ModeServer.Stat (blue, PlayerStatType.TeamWins));
		}
	}

	[Fact]
	public void VoteKick_ThePlayersVoteAPlayerOutOfTheMatch ()
	{
		using (ModeServer server = new ModeServer ())
		{
			GameSession s = server.Open (1, 2, -1, 10, 50);
			Player[] p = new Player[9];
			for (int i = 0; i < p.Length; i++)
				p [i] = server.Join ("P" + i, i % 2);
			server.Begin ();
			// P0 asks to kick P1 (MatchGUI's kick button; the master checks P0's votes left and
			// tells the server to begin the vote).
			ServerScript.theInstance.requestVoteKick (p [0].serverID, p [1].userID, 0, "cheating", p [0].signedData.key);
			for (int i = 0; !ServerScript.theInstance.isVoting; i++)
			{
				Assert.True (i < 200, "the master begins the vote");
				Thread.Sleep (10);
				server.Run (0.05f);
			}
			Assert.Equal (p [1].userID, ServerScript.theInstance.playerToKick);
			// The kicked player cannot vote; one vote each for the others.
			ServerScript.theInstance.voteKick (p [1].serverID, false, p [1].signedData.key);
			Assert.Equal (0, ServerScript.theInstance.totalVotes);
			// Four of the seven others (60 %) carry it; a second vote counts for nothing.
			for (int i = 2; i < 6; i++)
				ServerScript.theInstance.voteKick (p [i].serverID, true, p [i].signedData.key);
			ServerScript.theInstance.voteKick (p [2].serverID, true, p [2].signedData.key);
			Assert.Equal (4, ServerScript.theInstance.votesToKick);
			Assert.Equal (4, ServerScript.theInstance.totalVotes);
			server.Run (8f);
			Assert.False (ServerScript.theInstance.isVoting);
			Assert.True (ServerScript.theInstance.isKicked (p [1].userID));
			Assert.False (ServerScript.theInstance.isKicked (p [0].userID));
		}
	}
}

// The dedicated game server's scene in this process, registered with a backend stand-in of its own;
// its game modes are those the master sends (the stand-in's game.json "modes").
sealed class ModeServer : IDisposable
{
	// The master's ids of the modes beyond deathmatch, team deathmatch and capture the flag.
	public const int LastManStanding = 20, TeamElimination = 21, Survivor = 22, AttackAndDefend = 23, SearchAndDestroy = 24, Territories = 25;

	public readonly Backend.Server backend;
	readonly Stopwatch clock = Stopwatch.StartNew ();
	int users, objects;
	public GameSession Session;

	public ModeServer ()
	{
		Backend.Log.Quiet = true;
		backend = new Backend.Server ();
		backend.GameServerPortBase = 0;
		Backend.Ports ports = backend.Start ();
		EngineSettings.HttpBase = "http://127.0.0.1:" + ports.Http;
		EngineSettings.DataDir = Path.Combine (Path.GetTempPath (), "modetest_" + Guid.NewGuid ().ToString ("N"));
		Environment.SetEnvironmentVariable ("GAME_MASTER_HOST", "127.0.0.1");
		Environment.SetEnvironmentVariable ("GAME_MASTER_PORT", ports.Master.ToString ());
		EngineLoop.Reset ();
		Statics.Reset (typeof (Scenes).Assembly);
		FeatureManager.LoadSettings ();
		Scenes.Register ();
		SceneManager.LoadScene (Scenes.Server);
		Stopwatch waited = Stopwatch.StartNew ();
		while (!(NetworkFunctions.network != null && NetworkFunctions.network.isServer && !ServerScript.theInstance.enabled && GameModeManager.items != null))
		{
			Assert.True (waited.Elapsed.TotalSeconds < 30, "the game server listens");
			Thread.Sleep (10);
			EngineLoop.Step (0.02f);
		}
		// The server's own idle rule (a session without players closes the process) is not what
		// these tests look at.
		ServerScript.theInstance.autoDisconnect = false;
	}

	// The session the master opens on this server (master command 0: ServerScript.addGameSession),
	// on arena 1, between players (not clans): private ("_P", unranked) unless the opponents are "".
	public GameSession Open (int gameType, int teams, int respawnLimit, int minutes, int scoreLimit, string opponents = "_P")
	{
		BinaryStream b = new BinaryStream ();
		b.WriteInt16 (0);
		b.WriteString ("Test match");
		b.WriteByte (1);
		b.WriteByte ((byte)gameType);
		b.WriteByte ((byte)teams);
		b.WriteInt16 (12);
		b.WriteInt16 ((short)respawnLimit);
		b.WriteInt32 (minutes);
		b.WriteInt16 ((short)scoreLimit);
		b.WriteBoolean (true);
		b.WriteBoolean (false);
		b.WriteByte (0);
		b.WriteString (opponents);
		b.WriteString (opponents);
		ServerScript.addGameSession (new BinaryStream (b.GetBytes ()));
		Session = ServerScript.gameSessions [0];
		Assert.NotNull (Session);
		Assert.Equal (gameType, Session.gameMode.id);
		return Session;
	}

	// An object of the arena, as its ArenaObject reports it to the server (persistent, so each
	// round makes it again).
	public void ArenaObject (string name, string tag, Vector3 position, bool objective, string controller)
	{
		NetworkFunctions.network.RPC (GameNetworkCommand.spawnObject, RPCMode.Server, name, ++objects, -1, tag, -1f, -1f, -1, (int)TeamType.None, 0, -1, -1,
			position, Quaternion.identity, controller, true, objective);
	}

	// A client connects and joins the session, then picks its team and deploys. The first client
	// to load the arena has reported the arena's objects, then their end: the mode's controller is
	// made then.
	public Player Join (string name, int team)
	{
		if (!Session.gameModeController)
		{
			NetworkFunctions.network.RPC (GameNetworkCommand.OnArenaObjectsInitialized, RPCMode.Server);
			Assert.NotNull (Session.gameModeController);
		}
		NetworkUser user = new NetworkUser (++users, new SimulatedConnection ());
		ServerScript.theInstance.OnUserConnected (user);
		Player p = null;
		foreach (Player q in ServerScript.players)
			if (q != null && q.networkPlayer == user)
				p = q;
		Assert.NotNull (p);
		int account;
		lock (backend.Sync)
			account = backend.State.NewAccount ("player" + users, "secret1", name, "player" + users + "@mail.example", 0, "").Id;
		ServerScript.theInstance.addPlayerToGameSession (0, p.serverID, account, FeatureManager.build, 0, new SignedData ());
		Assert.Equal (0, p.sessionID);
		Session.setPlayerInfo (p.id, name, string.Empty, 0, 0, team, 1);
		Assert.NotNull (p.networkPlayerController);
		return p;
	}

	public void Respawn (Player p)
	{
		Session.setPlayerInfo (p.id, p.playerName, p.clanName, p.typeID, p.infantryClass, p.teamID, p.level);
		Assert.NotNull (p.networkPlayerController);
	}

	// The match begins after the count-down.
	public void Begin ()
	{
		for (int i = 0; !(Session.gameStarted && Session.getCurrentGameTime () > 0.5f); i++)
		{
			Assert.True (i < 80, "the match begins and goes on");
			Run (0.5f);
		}
	}

	// A shot that kills, as the server takes it from the attacker's client; the attacker's spawn
	// protection is let run out first.
	public void Kill (Player victim, Player attacker)
	{
		int deaths = victim.deaths;
		while (victim.networkPlayerController != null && victim.networkPlayerController.thePlayerController.isInvincible ())
			Run (0.25f);
		ClientScript.theInstance.applyPlayerDamage2 (50, 0, victim.id, attacker.id, 0, Time.time);
		Assert.Equal (deaths + 1, victim.deaths);
	}

	public ObjectiveObject Objective (string tag)
	{
		foreach (ObjectiveObject o in GameModeController.objectives)
			if (o && o.tagName == tag)
				return o;
		Assert.Fail ("no objective " + tag);
		return null;
	}

	// Frames of the server for the given seconds of game time.
	public void Run (float seconds)
	{
		for (float t = 0f; t < seconds; t += 0.05f)
			EngineLoop.Step (0.05f);
	}

	public static float Stat (Player p, PlayerStatType type)
	{
		if (p.stats != null)
			foreach (PlayerStats block in p.stats)
				if (block.statsClass == PlayerStats.allClasses)
					return block.getStat (type);
		return 0f;
	}

	public void Dispose ()
	{
		EngineLoop.Reset ();
		backend.Stop ();
	}
}
