/*
 * Runs a control-point mode in which the team holding more points earns score every second. The
 * server owns scoring and shared state, and clients print capture and neutralize messages. Capture
 * and neutralize events update per-point timers and state codes, team scores, per-player rewards,
 * and the redCaptures and blueCaptures counts. OnStateChanged turns those counts into Majority: 2
 * for red, 1 for blue and 0 for a tie. OnUpdate reads Majority every frame. The server ends the
 * match on the score limit or when time expires, and rewards the top three players.
 */
using UnityEngine;

using UnityScript.Lang;
[System.Serializable]
public class Territories_GameMode : ObjectiveBased_GameMode         
{
	public int redCaptures;           
	public int blueCaptures;           
	private  float tick ;        	
	
	public override void OnMatchAwake()         
	{
		LogMgr.Log(("OnMatchAwake"));
		if (NetworkFunctions.network.isServer)
		{
			// The same completion time is set on both server and client, so both sides agree on
			// capture duration.
			completionTime = 10;
		}
		if( NetworkFunctions.network.isClient)
		{
			completionTime = 10;
		}
	}
	
	public override void OnMatchBegin()         
	{
		// Copies the shared capture counts into the public fields when the match begins.
		redCaptures = getState("redCaptures");
		blueCaptures = getState("blueCaptures");
		
		LogMgr.Log(("OnMatchBegin"));
	}
	
	public override void OnRoundBegin()         
	{
		LogMgr.Log(("OnRoundBegin"));
	}
	
	public override void OnRoundEnd( int winner )         
	{
		LogMgr.Log(("OnRoundEnd: ") + winner);
	}
	
	public override void OnMatchEnd( int winner )         
	{
		LogMgr.Log(("OnMatchEnd: ") + winner);
		
		if( NetworkFunctions.network.isServer)
		{
			// Only the server hands out placement awards. The last two numbers shrink with rank:
			// 20/15, 10/10 and 5/5.
			rewardPlayer( getPlayerIDByScore(0), "MVP Award", 20, 15);
			rewardPlayer( getPlayerIDByScore(1), "2nd Place Award", 10, 10);
			rewardPlayer( getPlayerIDByScore(2), "3rd Place Award", 5, 5);
		}
	}
	
	public override void OnUpdate()         
	{	
		if (NetworkFunctions.network.isServer)
		{
			string type;
			ObjectiveObject o;
	            	
	            	
			// Only the server updates points, and only objectives whose tagName starts with
			// "CapturePoint" count. That prefix is 12 characters long, which is why names are cut
			// to 12.
			if (UnityScript.Lang.Extensions.get_length(GameModeController.objectives) > 0)
			{
				type = null;
				ObjectiveObject[] data = GameModeController.objectives;	
				for (int num = 0; num < data.Length; num++)
				{
					o = data[num];
					// The length check keeps Substring from throwing on shorter names.
					if(UnityScript.Lang.Extensions.get_length(o.tagName) <= 12)	
						type = o.tagName;
					else 			
						type = o.tagName.Substring(0,12);
						
					if(type == "CapturePoint")		
						o.OnUpdate();		
				}
			}
			
						
			// In free-for-all (teams == 0) the top three players win on the score limit; otherwise
			// the top team wins. Time expiry always uses the top team.
			if (isScoreLimit())
			{
				if(gameMode.teams == 0)
					declareWinner(getPlayerIDByScore(0),getPlayerIDByScore(1),getPlayerIDByScore(2));		
				else
					declareWinner(getTopScoringTeam());		
						
				return;
			}
	            		
						
			if (isTimeExpired())
			{	
				declareWinner(getTopScoringTeam());
				return;
			}
		}
		
             	// The majority team earns its capture count every second. For example, red holding
             	// 3 points while blue holds 1 gives red +3 per second. Every peer advances tick,
             	// but only the server adds score.
             	if(getState("Majority") == 2)
	     	{
             		if(tick < Time.time)
             		{
             			if (NetworkFunctions.network.isServer)
       					addScore(1,getState("redCaptures"));                    	
             			tick = Time.time + 1;
             		}
	     	}			
	        else if(getState("Majority") == 1)
	     	{
             		if(tick < Time.time)
             		{	
             			if (NetworkFunctions.network.isServer)
       					addScore(0,getState("blueCaptures"));     
             			tick = Time.time + 1;
             		}
	        }
	}
	
	public override void OnObjectiveActivated( ObjectiveObject o )         
	{
		LogMgr.Log(("OnObjectiveActivated: ") + o.id);
	
		Player player				= findPlayer(o.playerActivated);		
		ControlPoint cp 			= o as ControlPoint;
		int[] registrationList		= null;

		
		// team blue
		if(player.teamID == 0)
		{
			// tell players segment has been captured;
			if(NetworkFunctions.network.isClient)
			{
				// The message template's ^1 is replaced by the point's localized name and ^2 by
				// the team name.
				GameControllerScript.printMessage (Language.getText("Game Mode","^1 Captured by ^2").Replace ("^1", Language.getText("Game Mode",cp.captureName)).Replace ("^2", GameControllerScript.theHudController.getTeamName(player.teamID)), Color.blue);
			}
		
			// update players on who owns the segment and what time it was captured
			if (NetworkFunctions.network.isServer)
			{
				// A blue capture sets slot 3 to the completion time, clears slot 4 and sets state
				// 4. A red capture mirrors this, with the slots swapped and state 5.
				o.setValue(3, (int)completionTime);		// time capped to server
				o.setValue(4,0);						// other timer is 0
				o.setState(4);
		
				addScore(0,10);
				
				// Each registered player of the capturing team gets one capture, the "Control
				// Points" reward and 10 score.
				registrationList = o.getRegistrationList(0);
				if (registrationList != null)
				{
					for (int index = 0; index < registrationList.Length; index++)
					{
						// give capture credit
						addPlayerCapture(registrationList[index], 1);
						
						// give per capture reward
						rewardPlayer(registrationList[index], "Control Points", 3, 5);

						// give per capture score
						addPlayerScore(registrationList[index], 10);
					}
				}
		
				// OnStateChanged reacts to this state name by recomputing Majority.
				incrementState("blueCaptures");
			}
		}

		// team red
		else if(player.teamID == 1)
		{
			if(NetworkFunctions.network.isClient)
			{
				GameControllerScript.printMessage (Language.getText("Game Mode","^1 Captured by ^2").Replace ("^1", Language.getText("Game Mode",cp.captureName)).Replace ("^2", GameControllerScript.theHudController.getTeamName(player.teamID)), Color.red);
			}
	
			if (NetworkFunctions.network.isServer)
			{
				o.setValue(4,(int)completionTime);
				o.setValue(3,0);
				o.setState(5);
				
				addScore(1,10);
			
				registrationList = o.getRegistrationList(1);
				if (registrationList != null)
				{
					for (int index = 0; index < registrationList.Length; index++)
					{
						// give capture credit
						addPlayerCapture(registrationList[index], 1);
						
						// give per capture reward
						rewardPlayer(registrationList[index], "Control Points", 3, 5);
						
						// give per capture score
						addPlayerScore(registrationList[index],10);
					}
				}
	
				incrementState("redCaptures");
			}
		}
	}
	
	public override void OnObjectiveCancelled( ObjectiveObject o )         
	{
		LogMgr.Log(((((object)(("Capture Point ") + o.id)) + " Canceled by ")) + o.playerCancelled);
	
		Player playerCancelled			= findPlayer(o.playerCancelled);		
		ControlPoint cp 				= o as ControlPoint;
		int[] registrationList			= null;
		
		// team blue
		if(playerCancelled.teamID == 0)
		{
			// tell players segment has been neutralized
			if(NetworkFunctions.network.isClient)
			{
				GameControllerScript.printMessage (Language.getText("Game Mode","^1 neutralized").Replace ("^1", Language.getText("Game Mode",cp.captureName)), Color.white);
			}
		
			// reset the segment's owner timers and state
			if (NetworkFunctions.network.isServer)
			{
				// Neutralizing clears both timer slots and returns the point to state 0.
				o.setValue(3, 0);
				o.setValue(4, 0);
				o.setState(0);
				
				// A blue neutralize takes 10 from red's team score and lowers redCaptures, which
				// undoes a red capture's +10 and increment.
				addScore(1,-10);
				
				// Blue players registered on the point each earn 10 score for the neutralize.
				registrationList = o.getRegistrationList(0);
				if (registrationList != null)
				{
					for (int index = 0; index < registrationList.Length; index++)
					{
						// give per neutralize score
						addPlayerScore(registrationList[index], 10);
					}
				}
		
				decrementState("redCaptures");
			}
		}


		// team red
		else if(playerCancelled.teamID == 1)
		{
			// tell players segment has been neutralized
			if(NetworkFunctions.network.isClient)
			{
				GameControllerScript.printMessage (Language.getText("Game Mode","^1 neutralized").Replace ("^1", Language.getText("Game Mode",cp.captureName)), Color.white);
			}
		
			// reset the segment's owner timers and state
			if (NetworkFunctions.network.isServer)
			{
				o.setValue(3, 0);
				o.setValue(4, 0);
				o.setState(0);
				
				// A red neutralize mirrors the blue case: blue loses 10 team score and
				// blueCaptures drops by one.
				addScore(0,-10);
				
				registrationList = o.getRegistrationList(1);
				if (registrationList != null)
				{
					for (int index = 0; index < registrationList.Length; index++)
					{
						// give per neutralize score
						addPlayerScore(registrationList[index], 10);
					}
				}
		
				decrementState("blueCaptures");
			}
		}
	}
	
	public override void OnObjectiveCompleted( ObjectiveObject o )         
	{
	}
	
	public override void OnObjectiveFailed( ObjectiveObject o )         
	{
		LogMgr.Log(("OnObjectiveFailed: ") + o.id);
	}
	
	public override void OnObjectiveRestarted( ObjectiveObject o )         
	{
		LogMgr.Log(("OnObjectiveRestarted: ") + o.id);
	}
	
	public override void OnStateChanged( string name, int state )         
	{
		LogMgr.Log((((object)(("OnStateChanged: ") + name)) + ", ") + state);
		
		// Only the server writes Majority, but every peer refreshes its local copies of the
		// counts.
		if(name == "redCaptures" || name == "blueCaptures")
		{
			// set majority
			if(getState("redCaptures") > getState("blueCaptures"))
			{
				if (NetworkFunctions.network.isServer)
				{
				setState("Majority", 2);
				}
			}
			else if(getState("blueCaptures") > getState("redCaptures"))
			{
				if (NetworkFunctions.network.isServer)
				{
				setState("Majority", 1);
				}
			}
			else
			{
				if (NetworkFunctions.network.isServer)
				{
				setState("Majority", 0);
				}
			}
		
			// record value
			redCaptures = getState("redCaptures");
			blueCaptures = getState("blueCaptures");
		}
		LogMgr.Log(((getState("redCaptures") + " ")) + getState("blueCaptures"));
	}
	
	/// <summary>
	/// Runs when a player is removed. For each capture point, clients report the death to the point
	/// and the server unregisters the player. A log line is written when it is the local player.
	/// </summary>
	public override void OnDestroyPlayer( int p, bool left )         
	{
		string type;
		ObjectiveObject o;
           	
		if (UnityScript.Lang.Extensions.get_length(GameModeController.objectives) > 0)
		{
			type = null;
			ObjectiveObject[] data = GameModeController.objectives;		
			for (int num = 0; num < data.Length; num++)
			{
				o = data[num];
				
				if(UnityScript.Lang.Extensions.get_length(o.tagName) <= 12)	
					type = o.tagName;
				else 			
					type = o.tagName.Substring(0,12);
					
				if(type == "CapturePoint")		
				{	
					ControlPoint cp;
					cp = (ControlPoint)o.GetComponent(typeof(ControlPoint));
		           				        
					// Objectives without a ControlPoint component are skipped even when their tag
					// matches.
					if(cp != null)
				        {
				        	if(NetworkFunctions.network.isClient)
				                cp.playerDied(findPlayer(p).networkPlayerController.thePlayerController);   
				        if( NetworkFunctions.network.isServer)
				        	cp.unregisterPlayer(p);
		            
						if(p == ClientScript.playerID)
					            	LogMgr.Log((((object)(findPlayer(p).playerName)) + " Died in Zone"));
				        }	
			        }
		        }
		}
	}
}
