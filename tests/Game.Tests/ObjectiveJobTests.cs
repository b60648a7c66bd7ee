using System.IO;
using Headless;
using UnityEngine;
using Xunit;

// Job M4 on a joined client: a player of an objective mode on the real `--server` process does the
// objective with its own input (the rules themselves run in GameModeTests). Capture the flag has
// no such test: no script of the project takes or carries a flag on a client.
public class ObjectiveJobTests
{
	[Fact]
	public void M4_APlayerWalksIntoTheCapturePointAndHoldsItUntilItIsCapturedForItsTeam ()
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
				Assert.True (Frames.Until (() =>
				{
					Vector3 at = point.transform.position;
					Explosives.Aim (new Vector3 (at.x, CameraControllerScript.theInstance.transform.position.y, at.z), "hold W 0.1\n");
					return point.playerEntered;
				}, 15), "in the zone " + me.networkPlayerController.theCharacterTransform.position);
				InputDriver.Load (new StringReader (""));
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
}
