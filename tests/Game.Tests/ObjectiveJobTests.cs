using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

// Job M4 on a joined client: a player of an objective mode on the real `--server` process does the
// objective with its own input (the rules themselves run in GameModeTests).
public class ObjectiveJobTests
{
	[Fact]
	public void M4_APlayerWalksIntoTheCapturePointAndHoldsItUntilItIsCapturedForItsTeam ()
	{
		using (LobbyClient client = new LobbyClient ())
		{
			// Territories, with a score limit no capture reaches, on the quick match's arena.
			lock (client.Server.Sync)
			{
				client.Server.State.Data.Arr ("modes").Add (JsonNode.Parse ("{\"id\": " + ObjectivePrefabs.Territories + ", \"name\": \"Territories\", \"objectName\": \"Territories_GameMode\", \"infantryOnly\": false, "
					+ "\"maxPlayers\": 16, \"minPlayers\": 2, \"maxTime\": 30.0, \"minTime\": 5.0, \"respawns\": -1, \"teams\": 2, \"rounds\": 0, \"radar\": true, \"pointsPerKill\": 0, "
					+ "\"pointsPerDeath\": 0, \"maxScore\": 500, \"minScore\": 10, \"xpReward\": 80, \"honorReward\": 150, \"lateJoining\": true, \"minScoreDifference\": 0, "
					+ "\"defaultPlayers\": 12, \"defaultTime\": 10.0, \"defaultScore\": 500, \"inverseScoring\": false, \"losingPenaltyRatio\": 0.5}"));
				foreach (JsonNode arena in client.Server.State.Data.Arr ("arenas"))
					if ((int)arena ["id"] == 1)
						arena ["modes"].AsArray ().Add (ObjectivePrefabs.Territories);
			}
			using (GameServerProcess server = new GameServerProcess (client.Server, true))
			{
				Player me = Match.Join (client, server, 0, null, ObjectivePrefabs.Territories);
				ControlPoint point = null;
				Assert.True (Frames.Until (() => (point = (ControlPoint)System.Array.Find (GameModeController.objectives ?? new ObjectiveObject[0], o => o is ControlPoint)) != null, 10), "the capture point");

				// The soldier runs into the point: it enters the zone, and the server counts it there.
				Assert.True (Frames.Until (() =>
				{
					Vector3 at = point.transform.position;
					Explosives.Aim (new Vector3 (at.x, CameraControllerScript.theInstance.transform.position.y, at.z), "hold W 0.1\n");
					return point.playerEntered;
				}, 15), "in the zone " + me.networkPlayerController.theCharacterTransform.position);
				Explosives.Aim (point.transform.position, "");
				Assert.True (Frames.Until (() => point.hudObject.team1Count == 1, 5), "registered by the server");

				// Ten seconds in it capture it for blue: the team's 10 points, the player's own 10 and
				// the capture, and the point held by blue on the client.
				Assert.True (Frames.Until (() => point.state == (int)ObjectiveObject.State.Team1, 20), "captured " + point.blueProgress);
				Assert.Equal (ControllingTeam.Team1, point.getControllingTeam ());
				Assert.True (Frames.Until (() => ClientScript.teamScore [0] >= 10 && me.score >= 10, 5), "the score " + ClientScript.teamScore [0] + " " + me.score);
				Assert.Equal (0, ClientScript.teamScore [1]);
				Assert.True (server.WaitFor ("Blue Activate on Server", 1));
			}
		}
	}
}
