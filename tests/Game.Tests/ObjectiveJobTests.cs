using System;
using System.IO;
using Headless;
using UnityEngine;
using Xunit;

// The objective modes on a joined client: a player of an objective mode on the real `--server` process does the
// objective with its own input, and a player of the other side, a client program of its own, undoes
// it (the rules themselves run in GameModeTests).
public class ObjectiveJobTests
{
	[Fact]
	public void APlayerTakesTheEnemyFlagCarriesItHomeAndScoresACapture_ItGoesHomeWhenHeDies ()
	{
		using (LobbyClient client = new LobbyClient ())
		using (GameServerProcess server = new GameServerProcess (client.Server, true))
		{
			Player me = Match.Join (client, server, 0, null, 2);
			ObjectiveObject red = null, blue = null;
			Assert.True (Frames.Until (() => (red = Array.Find (GameModeController.objectives ?? new ObjectiveObject[0], o => o.teamID == 1)) != null
				&& (blue = Array.Find (GameModeController.objectives, o => o.teamID == 0)) != null, 10), "the flags");
			Vector3 redHome = red.transform.position;

			// Blue's soldier runs into red's flag and takes it: the flag rides with him, until he
			// dies (as a kill zone of the arena reports it), when it goes home.
			Assert.True (Walk (redHome, () => red.state == me.id + 1, 40), "taken " + me.networkPlayerController.theCharacterTransform.position);
			Assert.True (Frames.Until (() => red.transform.position != redHome, 2));
			Assert.True (Frames.Until (() =>
			{
				if (Frames.Every (1) && me.networkPlayerController != null)
					me.networkPlayerController.thePlayerController.applyPlayerDamage (200, "KillZone", ClientScript.playerID, -2);
				return me.deaths > 0 && red.state == 0;
			}, 10), "home after the death");
			Assert.Equal (redHome, red.transform.position);

			// Back in through the deploy screen (the fire button opens it, JOIN), he takes it again
			// and, at his own flag, scores the capture: 100 for blue, and red's flag goes home.
			Assert.True (Frames.Until (() =>
			{
				if (Frames.Every (1))
					InputDriver.Load (new StringReader ("key Mouse0\n"));
				return client.Screen.Contains ("\"JOIN\"");
			}, 20), "the deploy screen\n" + client.Screen);
			Assert.True (client.Run ("click JOIN\n", () => me.networkPlayerController != null && !NavMenuViewController.IsVisible ()), "back in\n" + client.Screen);
			Assert.True (Walk (redHome, () => red.state == me.id + 1, 40), "taken again " + me.networkPlayerController.theCharacterTransform.position);
			Assert.Equal (0, ClientScript.teamScore [0]);
			Assert.True (Walk (blue.transform.position, () => ClientScript.teamScore [0] == 100, 20), "captured " + me.networkPlayerController.theCharacterTransform.position);
			Assert.True (server.WaitFor ("Flag Captured", 5));
			Assert.True (Frames.Until (() => red.state == 0 && red.transform.position == redHome, 5), "red's flag at home");
			Assert.Equal (ObjectiveState.Inactive, red.objectiveState);
		}
	}

	[Fact]
	public void APlayerWalksIntoTheCapturePointAndHoldsItUntilItIsCapturedForItsTeam ()
	{
		using (LobbyClient client = new LobbyClient ())
		{
			// Territories on the quick match's arena, as the master serves it: its default score
			// limit (500) is far above what the capture and a few seconds of holding earn.
			using (GameServerProcess server = new GameServerProcess (client.Server, true))
			{
				Player me = Match.Join (client, server, 0, null, ObjectivePrefabs.Territories);
				ControlPoint point = null;
				Assert.True (Frames.Until (() => (point = (ControlPoint)System.Array.Find (GameModeController.objectives ?? new ObjectiveObject[0], o => o is ControlPoint)) != null, 10), "the capture point");

				// The soldier runs into the point: it enters the zone, and the server counts it there.
				Assert.True (Walk (point.transform.position, () => point.playerEntered, 15), "in the zone " + me.networkPlayerController.theCharacterTransform.position);
				Assert.True (Frames.Until (() => point.hudObject.team1Count == 1, 5), "registered by the server");

				// Ten seconds in it capture it for blue: the point is blue's on the client, the team
				// has its 10 points (and then a point a second for holding it), the player its own 10.
				Assert.True (Frames.Until (() => point.state == (int)ObjectiveObject.State.Team1, 20), "captured " + point.blueProgress);
				Assert.Equal (ControllingTeam.Team1, point.getControllingTeam ());
				Assert.True (Frames.Until (() => ClientScript.teamScore [0] >= 10 && me.score >= 10, 5), "the score " + ClientScript.teamScore [0] + " " + me.score);
				Assert.Equal (0, ClientScript.teamScore [1]);
				Assert.True (server.WaitFor ("Blue Activate on Server", 1));
			}
		}
	}

	[Fact]
	public void AnAttackerTakesTheBombAndPlantsItAtTheSite_ADefenderOfItsOwnProgramDefusesIt ()
	{
		using (LobbyClient client = new LobbyClient ())
		using (GameServerProcess server = new GameServerProcess (client.Server, true))
		{
			using (GameProcess second = GameProcess.SecondPlayer (client.Server, ""))
			{
				// Search & Destroy: a test server has blue (0) defend first, so this player, red, attacks;
				// the defender, a client program of its own, joins blue.
				Player me = Match.Join (client, server, 1, null, ObjectivePrefabs.SearchAndDestroy);
				second.Input ("click PLAY\nwait 3\nclick TEAM 1\n");
				Player defender = null;
				ObjectiveObject bomb = null, site = null;
				Assert.True (Frames.Until (() => (bomb = Objective ("Bomb")) != null && (site = Objective ("PrimaryObjective")) != null, 10), "the bomb and the site");

				// The attacker walks into the bomb and carries it, then into the site, and holds E there
				// (the defender joins meanwhile).
				Assert.True (Walk (bomb.transform.position, () => SearchAndDestroy_GameMode.bombCarrier == me.id, 15), "the bomb taken");
				Assert.True (Walk (site.transform.position, () => Inside (site, me), 15), "at the site " + site.transform.position + " " + me.networkPlayerController.theCharacterTransform.position);
				InputDriver.Load (new StringReader ("hold E 3\n"));
				Assert.True (Frames.Until (() => site.objectiveState == ObjectiveState.Activated, 6), "planted " + site.state);
				Assert.Equal (-1, SearchAndDestroy_GameMode.bombCarrier);
				Assert.True (ObjectiveBased_GameMode.bombExplodingTime > Time.time);
				Assert.True (server.WaitFor ("Search & Destroy Activate Object PrimaryObjective", 5));
				Assert.True (Frames.Until (() => (defender = Array.Find (ClientScript.players, p => p != null && p.playerName == "Second" && p.teamID == 0 && p.networkPlayerController != null)) != null, 30), "the defender spawns");

				// The defender walks ahead (-z) into the site and holds E there: the round is blue's.
				Assert.True (Frames.Until (() =>
				{
					bool inside = Inside (site, defender);
					bool far = defender.networkPlayerController.theCharacterTransform.position.z > site.transform.position.z + 6f;
					if (Frames.Every (inside ? 4 : far ? 1 : 0.4))
						second.Input (inside ? "hold E 3\n" : far ? "hold W 1\n" : "hold W 0.2\n");
					return site.objectiveState == ObjectiveState.Failed;
				}, 25), "defused " + site.state + " " + defender.networkPlayerController?.theCharacterTransform.position);
				Assert.True (server.WaitFor ("OnObjectiveFailed", 5));
				Assert.True (Frames.Until (() => ClientScript.teamScore [0] == 1, 5), "the round to blue");
			}
		}
	}

	static ObjectiveObject Objective (string tag)
	{
		return Array.Find (GameModeController.objectives ?? new ObjectiveObject[0], o => o && o.tagName == tag);
	}

	// A player stands well in a site (its trigger reaches 6 m to either side, 4 m ahead and behind).
	static bool Inside (ObjectiveObject site, Player player)
	{
		Vector3 d = player.networkPlayerController.theCharacterTransform.position - site.transform.position;
		return Mathf.Abs (d.x) < 5.5f && Mathf.Abs (d.z) < 3f;
	}

	// Runs toward a point until done, then stops.
	static bool Walk (Vector3 to, Func<bool> done, double seconds)
	{
		bool there = Frames.Until (() =>
		{
			if (done ())
				return true;
			Explosives.Aim (new Vector3 (to.x, CameraControllerScript.theInstance.transform.position.y, to.z), "hold W 0.1\n");
			return false;
		}, seconds);
		InputDriver.Load (new StringReader (""));
		return there;
	}
}
