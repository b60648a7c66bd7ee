/*
 * Runs a Search and Destroy round from the server. Attackers pick up the bomb, carry it to a
 * primary objective and arm it. Defenders win by defusing it, by outlasting the clock, or by
 * eliminating the attackers before a plant. The static bombCarrier holds the only player id
 * allowed to arm a site: it is set on pickup and cleared on arming, on reset or when the carrier
 * dies. Once the fuse has run, OnUpdate completes the site, OnObjectiveCompleted sets
 * completedTime five seconds ahead, and only after that does OnUpdate give the round to the
 * attackers.
 */
using UnityEngine;

[System.Serializable]
public class SearchAndDestroy_GameMode : ObjectiveBased_GameMode {
	public int pointsPerObjective;
	[System.NonSerialized]
	public static int bombCarrier = -1;
	public ObjectiveObject bomb;
	public float completedTime;
	public SpawnableObject[] bombSiteSpawners;
		
	public override void OnUpdate()
	{	
		if(NetworkFunctions.network.isServer == true)
		{
			// Counts the primary objectives armed this frame. Zero means no bomb is ticking, and
			// the time-out and elimination checks below rely on that.
			int foundObjective = 0;
			
			if(GameModeController.objectives.Length > 0)
			{
				foreach(ObjectiveObject o in GameModeController.objectives)
				{
					if(o.tagName == "PrimaryObjective")
					{
						if(o.objectiveState == ObjectiveState.Activated)
						{
							foundObjective += 1;
							// Example: a site armed at 30 s with completionTime 60 completes on
							// the first frame after 90 s.
							if(Time.time > o.timeActivated + ObjectiveBased_GameMode.completionTime)
							{
								completeObjective(o.id);
							}
						}
					}
				}
				
				if(gameMode.teams > 0)
				{					
					// The target is capped by the number of objectives. With objectivesRequired 1
					// and three sites, one destroyed site is enough.
					if(GameModeController.objectivesCompleted == Mathf.Min(objectivesRequired, GameModeController.objectives.Length))
					{
						if(Time.time > completedTime)
						{
							declareRoundWinner(getAttackingTeam());
						}
						// Returning here keeps the time-out and elimination checks from ending the
						// round during the five-second wait after the explosion.
						return;
					}
					else if (GameModeController.objectivesFailed == Mathf.Min(objectivesRequired, GameModeController.objectives.Length))
					{
						declareRoundWinner(getDefendingTeam());
						return;
					}
				}
			}
			
			if(getTimeRemaining() <= 0)
			{
				if(GameModeController.objectives.Length == 0)
				{
					declareRoundWinner(getDefendingTeam());
					return;
				}
				// While a bomb is armed, the clock running out does not end the round; the fuse
				// decides it.
				if(foundObjective == 0)
				{
					declareRoundWinner(getDefendingTeam());
					return;
				}
			}
				
			if(isEliminated() == true )
			{
				if(gameMode.teams > 0)
				{
					// Remaining attackers win outright. Remaining defenders win only if no bomb is
					// armed, so killing every attacker after a plant still leaves the bomb to be
					// defused.
					if(getRemainingTeam() == getAttackingTeam())
					{
						declareRoundWinner(getRemainingTeam());
					}
					else if(GameModeController.objectives.Length == 0)
					{
						declareRoundWinner(getRemainingTeam());
					}
					else if(foundObjective == 0)
					{
						declareRoundWinner(getRemainingTeam());
					}
				}
				else
				{
					Player remaining = getRemainingPlayer();
					if(remaining != null)
					{
						declareRoundWinner(remaining.id);
					}
					else
					{
						declareWinner(getPlayerIDByScore(0), getPlayerIDByScore(1), getPlayerIDByScore(2));
					}
				}
			}
		}
	}
	
	public override void OnMatchAwake()
	{
		LogMgr.Log("OnMatchAwake");
		// Sixty seconds is both the fuse that OnUpdate checks and the countdown shown on clients.
		ObjectiveBased_GameMode.completionTime = 60;
		objectivesRequired = 1;
		pointsPerObjective = 1;
		// -1 means no bomb is counting down. Match start and round start reset it again.
		ObjectiveBased_GameMode.bombExplodingTime = -1;
	}
	
	public override void OnMatchBegin()
	{
		ObjectiveBased_GameMode.bombExplodingTime = -1;
		LogMgr.Log("OnMatchBegin");
	}
	
	public override void OnRoundBegin()
	{
		ObjectiveBased_GameMode.bombExplodingTime = -1;
		LogMgr.Log("objectives: "+GameModeController.objectives.Length);
		bomb = findObjectiveObjectByTag("Bomb");
		
		if(NetworkFunctions.network.isServer == true)
		{
			bombSiteSpawners = findSpawnableObjectsByTag("SpawnController");
			bomb.setState(0);
			restartObjective(bomb.id);
			foreach(SpawnableObject sp in bombSiteSpawners)
			{
				// The integer Random.Range excludes its upper bound, so each spawner gets a state
				// from 0 to 254.
				sp.setState(Random.Range(0,255));
			}
		}
		
		if(NetworkFunctions.network.isClient == true)
		{
			Player thePlayer = findPlayer(ClientScript.playerID);
			if(thePlayer != null)
			{
				if(getAttackingTeam() == thePlayer.teamID)
				{
					GameControllerScript.printMessage(Language.getText("Game Mode", "Your team is ATTACKING!"), Color.yellow );
				}
				
				if(getDefendingTeam() == thePlayer.teamID)
				{
					GameControllerScript.printMessage(Language.getText("Game Mode", "Your team is DEFENDING!"), Color.yellow );
				}
			}
			else
			{
				// A local player with no Player record is told only which team attacks.
				GameControllerScript.printMessage(Language.getText("Game Mode", "^0 is ATTACKING!").Replace("^0", GameControllerScript.theHudController.getTeamName(getAttackingTeam())), Color.yellow );
			}
		}
		LogMgr.Log("OnRoundBegin");
	}
	
	public override void OnRoundEnd(int winner)
	{
		LogMgr.Log("OnRoundEnd: "+winner);
		if(NetworkFunctions.network.isServer == true)
		{
			addScore(winner, pointsPerObjective);
		}
		
		if(NetworkFunctions.network.isClient == true)
		{
			HUDController.OnEndGame();
		}
	}
	
	public override void OnMatchEnd(int winner)
	{
		LogMgr.Log("OnMatchEnd: "+winner);
	}
	
	public override void OnObjectiveActivated(ObjectiveObject o)
	{
		LogMgr.Log("Search & Destroy Activate Object "+o.tagName);
		SpawnableBombScript theBombScript = bomb.GetComponent(typeof(SpawnableBombScript)) as SpawnableBombScript;
		
		if(o.tagName == "PrimaryObjective")
		{
			// Only the current carrier can arm a site. Anyone else's activation is undone on the
			// server.
			if(o.playerActivated != bombCarrier)
			{
				if(NetworkFunctions.network.isServer == true)
				{
					restartObjective(o.id);
				}
				return;
			}
			
			bombCarrier = -1;	
			
			if(NetworkFunctions.network.isServer == true)
			{
				bomb.setOwner(-1);
			}
			
			if(NetworkFunctions.network.isClient == true)
			{
				GameControllerScript.printMessage(Language.getText("Game Mode", "Bomb Armed!"), Color.red );
				// Clients keep the fuse as an absolute end time for the HUD countdown.
				ObjectiveBased_GameMode.bombExplodingTime = Time.time + ObjectiveBased_GameMode.completionTime;
				HUDController.OnPlantedBomb(Time.time + ObjectiveBased_GameMode.completionTime);
			}
		}
		
		if(o.tagName == "Bomb")
		{
			Player thePlayer = findPlayer(o.playerActivated);
			if(thePlayer != null)
			{
				// An attacker touching the bomb takes it. A defender touching it resets the bomb
				// to its start and clears the carrier.
				if(getAttackingTeam() == thePlayer.teamID)
				{
					bombCarrier = o.playerActivated;
					if(NetworkFunctions.network.isServer == true)
					{
						o.setOwner(o.playerActivated);
					}
					LogMgr.Log("OnObjectiveActivated: "+o.id+" by " + findPlayer(o.playerActivated));
				}
				else
				{
					bombCarrier = -1;
					if(theBombScript)
					{
						theBombScript.resetBomb();
					}
					
					if(NetworkFunctions.network.isServer == true)
					{
						o.setOwner(-1);
						restartObjective(o.id);
					}
					LogMgr.Log("Bomb reset by "+findPlayer(o.playerActivated));
				}
			}
		}
		
	}
	
	public override void OnObjectiveCancelled(ObjectiveObject o)
	{
		LogMgr.Log("OnObjectiveCancelled: "+o.id);
		// A cancel by an attacker is ignored. Only a defender's cancel fails the objective, which
		// then goes on to OnObjectiveFailed.
		if(getAttackingTeam() == findPlayer(o.playerCancelled).teamID )
		{
			return; 
		}
		if(NetworkFunctions.network.isServer == true)
		{
			failObjective(o.id);
		}
	}
	
	public override void OnObjectiveCompleted(ObjectiveObject o)
	{
		LogMgr.Log("OnObjectiveCompleted: "+o.id);
		if(NetworkFunctions.network.isClient == true)
		{
			GameControllerScript.printMessage(Language.getText("Game Mode", "Bomb Exploding!"), Color.red );
		}
		
		if(NetworkFunctions.network.isServer == true)
		{
			// Holds back the attackers' round win by five seconds; OnUpdate waits for this time.
			completedTime = Time.time + 5;
			addPlayerCapture(o.playerActivated, 1);
			rewardPlayer(o.playerActivated, "Target Destroyed", 10, 10);
			addPlayerScore(o.playerActivated, 10);
		}
	}
	
	public override void OnObjectiveFailed(ObjectiveObject o)
	{
		LogMgr.Log("OnObjectiveFailed: "+o.id);
		if(NetworkFunctions.network.isServer == true)
		{
			addPlayerCapture(o.playerCancelled, 1);
			// A failed objective is a defusal, and it ends the round for the defenders at once.
			declareRoundWinner(getDefendingTeam()); 
			rewardPlayer(o.playerCancelled, "Bomb Disarmed", 10, 10);
			addPlayerScore(o.playerCancelled, 10);
		}
		else
		{
			GameControllerScript.printMessage(Language.getText("Game Mode", "Bomb Defused!"), Color.red );
		}
	}
	
	public override void OnObjectiveRestarted(ObjectiveObject o)
	{
		LogMgr.Log("OnObjectiveRestarted: "+o.id);
	}
	
	public override void OnStateChanged(string name, int state)
	{
		LogMgr.Log("OnStateChanged: "+name+", "+state);
	}
	
	public override void OnDestroyPlayer( int p, bool left )
	{
		if(bomb)
		{
			SpawnableBombScript bombScript = bomb.GetComponent(typeof(SpawnableBombScript)) as SpawnableBombScript;
			// If the carrier dies or leaves, the bomb is dropped and the server restarts the bomb
			// objective so it can be picked up again.
			if(p == bombCarrier)
			{
				if(bombScript)
				{
					bombScript.dropBomb();
				}
				
				if(NetworkFunctions.network.isServer == true)
				{
					restartObjective(bomb.id);
				}
			}
		}
		
		if(NetworkFunctions.network.isClient == true)
		{
			if(GameModeController.objectives.Length > 0)
			{
				DetonationSiteScript theDetonationSiteScript;
				// Every detonation site is told the player exited, so a dead or departed player is
				// no longer counted as standing on it.
				foreach(ObjectiveObject o in GameModeController.objectives)
				{
					if(o.tagName == "PrimaryObjective")
					{
						theDetonationSiteScript = o.GetComponent(typeof(DetonationSiteScript)) as DetonationSiteScript;
						theDetonationSiteScript.playerExit(findPlayer(p).networkPlayerController.thePlayerController);
					}
				}
			}
		}
	}
}
