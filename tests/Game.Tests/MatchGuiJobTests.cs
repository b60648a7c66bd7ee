using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Headless;
using UnityEngine;
using Xunit;

// The match screens (the scoreboard, spectating and the vote kick; the vote's rules run in GameModeTests), the
// scoreboard's order, and the objectives of an objective mode on a joined client: a client through
// the client scene Program builds, joined to the dedicated game server (--server), its test AI
// players and other clients.
public class MatchGuiJobTests
{
	[Fact]
	public void TheMatchInfoKeyShowsTheScoreboard_EachTeamsPlayersWithTheirScores ()
	{
		using (LobbyClient client = Match.ClientAskingForAI (2))
		using (GameServerProcess server = new GameServerProcess (client.Server, true))
		{
			Match.Join (client, server, 0);
			Player enemy = Kill ();
			Player mate = Mate ();

			InputDriver.Load (new StringReader ("hold Tab 5\n"));
			Assert.True (Frames.Until (() => Scoreboard ("Blue Team: 1").Count == 2, 5), GUIDriver.DumpScreen ());
			Assert.Equal (new[] { "Tester 1 0 1", mate.playerName + " 0 0 0" }, Scoreboard ("Blue Team: 1"));
			Assert.Equal (new[] { enemy.playerName + " 0 1 0" }, Scoreboard ("Red Team: 0"));
			// While the key is held the HUD's own list shows them too, a team a column.
			HUDCtrl hud = HUDController.instance.hud;
			Assert.True (Frames.Until (() => hud.Team1List.players.Concat (hud.Team2List.players).Where (row => row.gameObject.activeInHierarchy).Select (row => row.nameText.text).SequenceEqual (new[] { "Tester", mate.playerName, enemy.playerName }), 2));
		}
	}

	[Fact]
	public void ADeadPlayerWatchesATeammateWithTheSpectateKey_NeverAnEnemy ()
	{
		using (LobbyClient client = Match.ClientAskingForAI (2))
		using (GameServerProcess server = new GameServerProcess (client.Server, true))
		{
			Player me = Match.Join (client, server, 0);
			Player mate = null;
			Assert.True (Frames.Until (() => (mate = Mate ()) != null && Match.Enemy () != null, 20));
			NetworkPlayerScript mine = me.networkPlayerController;
			// What a kill zone of the arena reports: the player dies by its own hand.
			Assert.True (Frames.Until (() =>
			{
				if (Frames.Every (1) && me.networkPlayerController != null)
					me.networkPlayerController.thePlayerController.applyPlayerDamage (200, "KillZone", ClientScript.playerID, -2);
				return me.deaths > 0;
			}, 20), "the death");
			Assert.Null (GameControllerScript.thePlayerController);
			// The death scene runs to its end: the dead soldier's object goes, its type is cleared.
			Assert.True (Frames.Until (() => mine == null && ClientScript.theTypeID == -1, 5));

			// The spectate key (Space; the first press may only end the death scene) puts the view
			// on the teammate; the camera follows it.
			Assert.True (Frames.Until (() =>
			{
				if (GameControllerScript.thePlayerController == mate.networkPlayerController.thePlayerController)
					return true;
				if (Frames.Every (0.5))
					InputDriver.Load (new StringReader ("key Space\n"));
				return false;
			}, 10));
			Frames.Step (30);
			Assert.True (GameControllerScript.IsSpectating ());
			Assert.Same (mate.networkPlayerController.thePlayerController, GameControllerScript.thePlayerController);
			Assert.True ((CameraControllerScript.theInstance.transform.position - mate.networkPlayerController.theCharacterTransform.position).magnitude < 5f, CameraControllerScript.theInstance.transform.position + " " + mate.networkPlayerController.theCharacterTransform.position);
			// In a team mode the next player is another teammate, never the enemy: there is none.
			InputDriver.Load (new StringReader ("key Space\n"));
			Frames.Step (5);
			Assert.Null (GameControllerScript.thePlayerController);
		}
	}

	[Fact]
	public void APlayerOpensAVoteKickOnTheDeployScreen_TheOthersVoteAndTheServerKicks ()
	{
		using (LobbyClient client = new LobbyClient ())
		{
			// The master's share of the voters that carries a kick: all here, so the four voters
			// (the fewest the server holds a vote for) carry it.
			lock (client.Server.Sync)
				client.Server.State.Data.Game ["voteKickLimit"] = 1f;
			using (GameServerProcess server = new GameServerProcess (client.Server, true))
			{
				Match.Join (client, server, 0);
				// The player to kick joins this player's team, four others the other team.
				List<GameProcess> others = new List<GameProcess> ();
				try
				{
					string[] names = { "Kickme", "Amy", "Ben", "Cat", "Dan" };
					foreach (string name in names)
						others.Add (GameProcess.SecondPlayer (client.Server, "wait 3\nclick PLAY\n", name.ToLower ()));
					// Each picks a team on its deploy screen (again while its pick has not landed).
					Assert.True (Frames.Until (() =>
					{
						bool all = true, again = Frames.Every (8);
						for (int i = 0; i < names.Length; i++)
							if (!ClientScript.players.Any (p => p != null && p.playerName == names [i] && p.teamID == (i == 0 ? 0 : 1)))
							{
								all = false;
								if (again)
									others [i].Input ("click TEAM " + (i == 0 ? 1 : 2) + "\n");
							}
						return all;
					}, 120), "the others join");

					// The menu key opens the deploy screen; its vote kick button shows the votes
					// left and turns on a kick button by each other player of the teams.
					InputDriver.Load (new StringReader ("key Escape\n"));
					Assert.True (Frames.Until (() => At (" 3") != null, 5), GUIDriver.DumpScreen ());
					InputDriver.Load (new StringReader ("click " + At (" 3") + "\n"));
					Assert.True (Frames.Until (() => GUIDriver.LastFrameTexts.Contains ("X"), 5));
					InputDriver.Load (new StringReader ("click X\n"));
					Assert.True (Frames.Until (() => GUIDriver.LastFrameTexts.Contains ("Hacking"), 5));
					// The reason, once the menu has slid open (a press outside it closes it).
					InputDriver.Load (new StringReader ("wait 0.5\nclick Hacking\n"));
					Assert.True (server.WaitFor ("Starting VoteKick...", 10));
					// The button shows one vote fewer.
					Assert.True (Frames.Until (() => At (" 2") != null, 5));

					// The voters' kick key.
					foreach (GameProcess voter in others.Skip (1))
						voter.Input ("wait 1\nkey F1\n");
					Assert.True (server.WaitFor ("VoteKick Ended: True (Y:4/4 N:0)", 20), server.Log);
					Assert.True (Frames.Until (() => GUIDriver.LastFrameTexts.Contains ("Kickme has been kicked from the match."), 10));
					Assert.True (Frames.Until (() => !ClientScript.players.Any (p => p != null && p.playerName == "Kickme"), 15));
					Assert.True (others [0].WaitFor ("Connection Lost to game server", 5));
				}
				finally
				{
					foreach (GameProcess other in others)
						other.Dispose ();
				}
			}
		}
	}

	// "@X,Y", the middle of the control of the last frame with that text, or null.
	static string At (string text)
	{
		Tuple<string, Rect, string> hit = LobbyClient.Controls ().FirstOrDefault (c => c.Item3 == text);
		return hit == null ? null : "@" + (int)hit.Item2.center.x + "," + (int)hit.Item2.center.y;
	}

	[Fact]
	public void Scoreboard_RanksEachTeamByScore_AndTheScoreHeaderTurnsTheOrder ()
	{
		using (LobbyClient client = Match.ClientAskingForAI (2))
		using (GameServerProcess server = new GameServerProcess (client.Server, true))
		{
			Match.Join (client, server, 0);
			Kill ();
			Player mate = Mate ();
			InputDriver.Load (new StringReader ("key Tab\n"));
			Assert.True (Frames.Until (() => Scoreboard ("Blue Team: 1").Count == 2, 5));
			Assert.Equal (new[] { "Tester", mate.playerName }, Names ("Blue Team: 1"));
			// The score column, picked, then picked again: lowest first.
			InputDriver.Load (new StringReader ("click Score\nclick Score\n"));
			Assert.True (Frames.Until (() => Names ("Blue Team: 1").FirstOrDefault () == mate.playerName, 5));
			Assert.Equal (new[] { mate.playerName, "Tester" }, Names ("Blue Team: 1"));
		}
	}

	[Fact]
	public void ObjectiveMode_AClientInCaptureTheFlagGetsTheArenasFlags_AndTheHUDMarksThem ()
	{
		using (LobbyClient client = new LobbyClient ())
		using (GameServerProcess server = new GameServerProcess (client.Server, true))
		{
			Match.Join (client, server, 0, null, 2);
			Assert.Equal (2, ClientScript.gameType);
			// The flags the arena holds, reported to the server and made by it for the session.
			Assert.True (Frames.Until (() => GameModeController.objectives != null && GameModeController.objectives.Length == 2, 10));
			Assert.All (GameModeController.objectives, flag => Assert.Equal ("Flag", flag.tagName));
			Assert.Equal (new[] { -5f, 5f }, GameModeController.objectives.Select (flag => flag.transform.position.x).OrderBy (x => x));
			// Each has its marker on the minimap.
			foreach (ObjectiveObject flag in GameModeController.objectives)
				Assert.Contains (HUDController.instance.hud.minimapObjectives, m => m.gameObject.activeSelf && m.hudObject != null && m.hudObject.transform.parent == flag.transform);
		}
	}

	// A headshot (what a bullet on the head collider reports) kills the enemy: a point.
	static Player Kill ()
	{
		Player enemy = null;
		int health = ClientScript.player.networkPlayerController.thePlayerController.maxHealth;
		Assert.True (Frames.Until (() => (enemy = Match.Enemy ()) != null && enemy.damage == health, 20), "an enemy");
		Assert.True (Frames.Until (() =>
		{
			if (Frames.Every (1) && enemy.networkPlayerController != null)
				enemy.networkPlayerController.thePlayerController.applyPlayerDamage (30, "Collision_9", ClientScript.playerID, 5);
			return enemy.deaths > 0 && ClientScript.player.score > 0;
		}, 20), "the kill");
		return enemy;
	}

	// The server's AI player on the local player's team.
	static Player Mate ()
	{
		foreach (Player p in ClientScript.players)
			if (p != null && p != ClientScript.player && p.networkPlayerController != null && p.teamID == ClientScript.player.teamID)
				return p;
		return null;
	}

	// The rows of a team's panel as the scoreboard drew them last frame (its header, the column
	// headers, then name, kills, deaths and score a row): "name kills deaths score".
	static List<string> Scoreboard (string header)
	{
		List<string> texts = GUIDriver.LastFrameTexts.ToList ();
		List<string> rows = new List<string> ();
		int at = texts.IndexOf (header);
		if (at < 0 || at + 6 > texts.Count || texts [at + 5] != "Score")
			return rows;
		int number;
		for (int i = at + 6; i + 3 < texts.Count && texts.Skip (i + 1).Take (3).All (t => int.TryParse (t, out number)); i += 4)
			rows.Add (string.Join (" ", texts.Skip (i).Take (4)));
		return rows;
	}

	static List<string> Names (string header)
	{
		return Scoreboard (header).Select (row => row.Substring (0, row.Length - row.Split (' ').Skip (row.Split (' ').Length - 3).Sum (n => n.Length + 1))).ToList ();
	}
}
