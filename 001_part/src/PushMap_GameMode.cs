using UnityEngine;

/// <summary>
/// A line of control points, CapturePoint_A to CapturePoint_E (ControlPoint.CountrolPointTags).
/// Blue pushes from A and red from the far end: a team may work on a point only once it holds
/// every point before it on its side (ControlPoint.serverPushControl and clientPushControl read the
/// progress below). The team that holds the whole line wins; otherwise the score limit or the
/// clock decide, as in the other capture modes.
/// </summary>
[System.Serializable]
public class PushMap_GameMode : ObjectiveBased_GameMode {
	// how many points in a row each team holds from its own end, and how many points the line has
	public static int blueProgress;
	public static int redProgress;
	public static int controlPoints;

	public override void OnMatchAwake()
	{
		LogMgr.Log("OnMatchAwake");
		ObjectiveBased_GameMode.completionTime = 10;
		blueProgress = 0;
		redProgress = 0;
		controlPoints = 0;
	}

	public override void OnRoundBegin()
	{
		updateProgress();
		LogMgr.Log("OnRoundBegin: " + controlPoints + " points");
	}

	public override void OnMatchEnd(int winner)
	{
		LogMgr.Log("OnMatchEnd: " + winner);
		if(NetworkFunctions.network.isServer)
		{
			rewardPlayer(getPlayerIDByScore(0), "MVP Award", 20, 15);
			rewardPlayer(getPlayerIDByScore(1), "2nd Place Award", 10, 10);
			rewardPlayer(getPlayerIDByScore(2), "3rd Place Award", 5, 5);
		}
	}

	/// <summary>
	/// The progress is counted from the points' states on both sides, since the clients' control
	/// points mirror the server's gating. The server also ticks the points and ends the match.
	/// </summary>
	public override void OnUpdate()
	{
		updateProgress();

		if(!NetworkFunctions.network.isServer) return;

		foreach(ObjectiveObject o in GameModeController.objectives)
		{
			if(System.Array.IndexOf(ControlPoint.CountrolPointTags, o.tagName) >= 0) o.OnUpdate();
		}

		if(controlPoints > 0 && blueProgress == controlPoints)
			declareWinner(0);
		else if(controlPoints > 0 && redProgress == controlPoints)
			declareWinner(1);
		else if(isScoreLimit() || isTimeExpired())
			declareWinner(getTopScoringTeam());
	}

	/// <summary>
	/// Blue counts the points it holds from A on, red those it holds from the last point back;
	/// a point held by the other team or by nobody ends a team's run.
	/// </summary>
	public virtual void updateProgress()
	{
		string[] tags = ControlPoint.CountrolPointTags;
		ObjectiveObject[] line = new ObjectiveObject[tags.Length];
		int count = 0;
		int index;

		if(GameModeController.objectives != null)
		{
			foreach(ObjectiveObject o in GameModeController.objectives)
			{
				index = o ? System.Array.IndexOf(tags, o.tagName) : -1;
				if(index >= 0 && !line[index])
				{
					line[index] = o;
					count++;
				}
			}
		}

		controlPoints = count;
		blueProgress = 0;
		while(blueProgress < count && line[blueProgress] && line[blueProgress].state == (int)ObjectiveObject.State.Team1) blueProgress++;
		redProgress = 0;
		while(redProgress < count && line[count - 1 - redProgress] && line[count - 1 - redProgress].state == (int)ObjectiveObject.State.Team2) redProgress++;
	}

	/// <summary>
	/// A capture gives the point to the capturer's team: full progress on its side and the team's
	/// state (4 blue, 5 red).
	/// </summary>
	public override void OnObjectiveActivated(ObjectiveObject o)
	{
		LogMgr.Log("OnObjectiveActivated: " + o.id);
		Player player = findPlayer(o.playerActivated);
		ControlPoint point = o.GetComponent(typeof(ControlPoint)) as ControlPoint;
		if(player == null || !point || player.teamID < 0 || player.teamID > 1) return;

		if(NetworkFunctions.network.isClient)
		{
			GameControllerScript.printMessage(Language.getText("Game Mode", "^1 Captured by ^2").Replace("^1", Language.getText("Game Mode", point.captureName)).Replace("^2", GameControllerScript.theHudController.getTeamName(player.teamID)), player.teamID == 0 ? Color.blue : Color.red);
		}
		if(NetworkFunctions.network.isServer)
		{
			o.setValue(player.teamID == 0 ? 3 : 4, (int)ObjectiveBased_GameMode.completionTime);
			o.setValue(player.teamID == 0 ? 4 : 3, 0);
			o.setState(player.teamID == 0 ? (int)ObjectiveObject.State.Team1 : (int)ObjectiveObject.State.Team2);
		}
	}

	/// <summary>
	/// A cancel neutralises the point the other team held.
	/// </summary>
	public override void OnObjectiveCancelled(ObjectiveObject o)
	{
		LogMgr.Log("Capture Point " + o.id + " Canceled by " + o.playerCancelled);
		ControlPoint point = o.GetComponent(typeof(ControlPoint)) as ControlPoint;
		if(!point) return;

		if(NetworkFunctions.network.isClient)
		{
			GameControllerScript.printMessage(Language.getText("Game Mode", "^1 neutralized").Replace("^1", Language.getText("Game Mode", point.captureName)), Color.white);
		}
		if(NetworkFunctions.network.isServer)
		{
			o.setValue(4, 0);
			o.setValue(3, 0);
			o.setState((int)ObjectiveObject.State.Neutral);
		}
	}

	/// <summary>
	/// A dead or departed player stops counting in the points: the server unregisters it, clients
	/// let their points forget it.
	/// </summary>
	public override void OnDestroyPlayer(int p, bool left)
	{
		Player player = findPlayer(p);
		foreach(ObjectiveObject o in GameModeController.objectives)
		{
			ControlPoint point = o.GetComponent(typeof(ControlPoint)) as ControlPoint;
			if(!point || System.Array.IndexOf(ControlPoint.CountrolPointTags, o.tagName) < 0) continue;

			if(NetworkFunctions.network.isServer)
				point.unregisterPlayer(p);
			else if(player != null && player.networkPlayerController)
				point.playerDied(player.networkPlayerController.thePlayerController);
		}
	}
}
