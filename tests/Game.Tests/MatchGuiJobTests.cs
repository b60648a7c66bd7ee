using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Headless;
using UnityEngine;
using Xunit;

// Job M8 (the scoreboard and spectating; the vote kick runs in GameModeTests), the scoreboard's
// order, and the objectives of an objective mode on a joined client: a client through the client
// scene Program builds, joined to the dedicated game server (--server) and its test AI players.
public class MatchGuiJobTests
{
	[Fact]
	public void M8_TheMatchInfoKeyShowsTheScoreboard_EachTeamsPlayersWithTheirScores ()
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
	public void M8_ADeadPlayerWatchesATeammateWithTheSpectateKey_NeverAnEnemy ()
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
			Assert.Equal (new[] { -40f, 40f }, GameModeController.objectives.Select (flag => flag.transform.position.x).OrderBy (x => x));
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
