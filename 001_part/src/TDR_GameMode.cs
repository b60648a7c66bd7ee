/*
 * Runs a capture-point mode where captures feed per-team counters and the match ends on the score
 * limit or on time. Each frame the server updates every CapturePoint and then checks both end
 * conditions. Free-for-all ranks the top three players, and team play takes the top team. An
 * activation stamps the capturing team's value slot with completionTime and moves the point to
 * that team's state. A cancellation returns the point to neutral and takes one capture from the
 * other team's counter.
 */
using UnityEngine;

[System.Serializable]
public class TDR_GameMode : ObjectiveBased_GameMode {
	public int blueCaptures;
	public int redCaptures;
	
	private float tick;
	
	public TDR_GameMode()
	{
		
	}
	
	public override void OnMatchAwake()
	{
		LogMgr.Log("OnMatchAwake");
		if(NetworkFunctions.network.isServer == true)
		{	
			// Server and client both use 10 seconds, so when both flags are set, both branches
			// write the same value.
			ObjectiveBased_GameMode.completionTime = 10;
		}
		
		if(NetworkFunctions.network.isClient == true)
		{	
			ObjectiveBased_GameMode.completionTime = 10;
		}
	}
	
	public override void OnMatchBegin()
	{
		LogMgr.Log("OnMatchBegin");
	}
	
	public override void OnRoundBegin()
	{
		
		LogMgr.Log("OnRoundBegin");
	}
	
	public override void OnRoundEnd(int winner)
	{
		LogMgr.Log("OnRoundEnd: "+winner);
	}
	
	public override void OnMatchEnd(int winner)
	{
		LogMgr.Log("OnMatchEnd: "+winner);
		if(NetworkFunctions.network.isServer == true)
		{
			rewardPlayer(getPlayerIDByScore(0), "MVP Award", 20, 15);
			rewardPlayer(getPlayerIDByScore(1), "2nd Place Award", 10, 10);
			rewardPlayer(getPlayerIDByScore(2), "3rd Place Award", 5, 5);
		}
	}

	public override void OnUpdate()
	{	
		if(NetworkFunctions.network.isServer == true)
		{
			if(GameModeController.objectives.Length > 0)
			{
				foreach(ObjectiveObject o in GameModeController.objectives)
				{
					if(o.tagName == "CapturePoint")
					{
						// Only the server ticks capture points in this method.
						o.OnUpdate();
					}
				}
			}
					
			// Both end conditions choose the winner the same way; only the trigger differs.
			if(isScoreLimit() == true)
			{
				if(gameMode.teams == 0)
				{
					declareWinner(getPlayerIDByScore(0), getPlayerIDByScore(1), getPlayerIDByScore(2));
				}
				else
				{
					declareWinner(getTopScoringTeam());
				}
			}
			else if(isTimeExpired() == true)
			{
				if(gameMode.teams == 0)
				{
					declareWinner(getPlayerIDByScore(0), getPlayerIDByScore(1), getPlayerIDByScore(2));
				}
				else
				{
					declareWinner(getTopScoringTeam());
				}
			}
		}
	}
	
	public override void OnObjectiveActivated(ObjectiveObject o)
	{
		LogMgr.Log("OnObjectiveActivated: "+o.id);
		Player player = findPlayer(o.playerActivated);
		ControlPoint obj = o.GetComponent(typeof(ControlPoint)) as ControlPoint;
		// Team 0 is announced in blue. Slot 3 takes its capture time and slot 4 is cleared, state
		// 4 marks the point as team 0's, and blueCaptures goes up by one.
		if(player.teamID == 0)
		{
			if(NetworkFunctions.network.isClient == true)
			{
				GameControllerScript.printMessage(Language.getText("Game Mode", "^1 Captured by ^2").Replace("^1", Language.getText("Game Mode", obj.captureName)).Replace("^2", GameControllerScript.theHudController.getTeamName(player.teamID)), Color.blue );
			}
			if(NetworkFunctions.network.isServer == true)
			{
				o.setValue(3, (int)ObjectiveBased_GameMode.completionTime);
				o.setValue(4, 0);
				o.setState(4);
				incrementState("blueCaptures");
			}
		}
		else if(player.teamID == 1)
		{
			if(NetworkFunctions.network.isClient == true)
			{
				GameControllerScript.printMessage(Language.getText("Game Mode", "^1 Captured by ^2").Replace("^1", Language.getText("Game Mode", obj.captureName)).Replace("^2", GameControllerScript.theHudController.getTeamName(player.teamID)), Color.red);
			}
			if(NetworkFunctions.network.isServer == true)
			{
				// Mirrors team 0 with the slots swapped: slot 4, state 5 and redCaptures.
				o.setValue(4, (int)ObjectiveBased_GameMode.completionTime);
				o.setValue(3, 0);
				o.setState(5);
				incrementState("redCaptures");
			}
		}
	}
	
	public override void OnObjectiveCancelled(ObjectiveObject o)
	{
		LogMgr.Log("Capture Point "+o.id+" Canceled by "+o.playerCancelled);
		Player player = findPlayer(o.playerCancelled);
		ControlPoint obj = o.GetComponent(typeof(ControlPoint)) as ControlPoint ;
		// A cancel by team 0 counts against team 1: both slots are cleared, state 0 makes the
		// point neutral, and redCaptures drops by one. Team 1's cancel below takes from
		// blueCaptures.
		if(player.teamID == 0)
		{
			if(NetworkFunctions.network.isClient == true)
			{
				GameControllerScript.printMessage(Language.getText("Game Mode", "^1 neutralized").Replace("^1", Language.getText("Game Mode", obj.captureName)) , Color.white);
			}
			if(NetworkFunctions.network.isServer == true)
			{
				o.setValue(4, 0);
				o.setValue(3, 0);
				o.setState(0);
				decrementState("redCaptures");
			}
		}
		else if(player.teamID == 1)
		{
			if(NetworkFunctions.network.isClient == true)
			{
				GameControllerScript.printMessage(Language.getText("Game Mode", "^1 neutralized").Replace("^1", Language.getText("Game Mode", obj.captureName)) , Color.white);
			}
			if(NetworkFunctions.network.isServer == true)
			{
				o.setValue(4, 0);
				o.setValue(3, 0);
				o.setState(0);
				decrementState("blueCaptures");
			}
		}
	}
	
	public override void OnObjectiveCompleted(ObjectiveObject o)
	{
	
	}
	
	public override void OnObjectiveFailed(ObjectiveObject o)
	{
		LogMgr.Log("OnObjectiveFailed: "+o.id);
	}
	
	public override void OnObjectiveRestarted(ObjectiveObject o)
	{
		LogMgr.Log("OnObjectiveRestarted: "+o.id);
	}
	
	public override void OnStateChanged(string name, int state)
	{
		LogMgr.Log("OnStateChanged: "+name+", "+state);
	}
	
	public override void OnDestroyPlayer(int p, bool left)
	{
		if(GameModeController.objectives.Length > 0)
		{
			foreach(ObjectiveObject o in GameModeController.objectives)
			{
				if(o.tagName == "CapturePoint")
				{
					ControlPoint theControlPoint = o.GetComponent(typeof(ControlPoint)) as ControlPoint;
					if(theControlPoint)
					{
						// Clients remove the player from the point by controller, and the server
						// unregisters the player by id.
						if( NetworkFunctions.network.isClient == true)
						{
							theControlPoint.playerDied(findPlayer(p).networkPlayerController.thePlayerController);
						}
						if ( NetworkFunctions.network.isServer == true)
						{
							theControlPoint.unregisterPlayer(p);
						}
					}
					// Only deaths are logged; a player leaving the game is not.
					if(left == false)
					{
						if( NetworkFunctions.network.isClient == true)
						{
							LogMgr.Log(findPlayer(p).playerName+" Died in Zone");
						}
					}
				}
			}
		}		
	}
}
