/*
 * Runs a free-for-all survival mode on the server, where score works as remaining life time. Every
 * second, each player in play loses one point, or takes 5 damage once already at zero. Every 60
 * seconds, uncollected LifePickup items are replaced with two new ones at ItemSpawn points. Any
 * pickup found in state 1 gives 15 points to the player id in its value slot 0. A death drops a
 * LifePickupDrop at the body and costs points equal to the time left. The match ends when one or
 * no player remains, or when time runs out without teams.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
public class Survivor_GameMode : GameModeController {  
	private float nextGameTime;
	private float nextSpawnTime;
	private float tick;
	
	private int lastIndex;
	
	private SpawnableObject[] spawnLocations;
	private SpawnableObject[] lifePickups;
	
	public Survivor_GameMode()
	{
		// -1 matches no real index, so the first spawn is never shifted.
		lastIndex = -1;
	}
	
	public override void OnMatchAwake()
	{
		LogMgr.Log("OnMatchAwake");
	}
	
	public override void OnMatchBegin()
	{	
		LogMgr.Log("OnMatchBegin");
		
		if(NetworkFunctions.network.isServer == true)
		{
			spawnLocations = findSpawnableObjectsByTag("ItemSpawn");
			lifePickups = findSpawnableObjectsByTag("LifePickup");
		}
	}
	
	public override void OnMatchEnd(int winner)
	{
		LogMgr.Log("OnMatchEnd: "+winner);
		if(NetworkFunctions.network.isServer == true)
		{
			rewardPlayer(getPlayerIDByScore(0), "MVP Award", 20, 15);
			rewardPlayer(getPlayerIDByScore(1), "2nd Place Award", 10, 10);
			rewardPlayer(getPlayerIDByScore(2), "3rd Place Award", 5, 5);
			lifePickups = findSpawnableObjectsByTag("LifePickup").Concat(findSpawnableObjectsByTag("LifePickupDrop")).ToArray();
			if(lifePickups.Length > 0)
			{
				for(int i = 0; i < lifePickups.Length; i++)
				{
					SpawnableObject p = lifePickups[i];
					if(p != null)
					{
						if(p.tagName == "LifePickup" || p.tagName == "LifePickupDrop" )
						{
							p.destroyObject();
							lifePickups[i] = null;
						}
					}
				}
			}
		}
	}
	
	public override void OnUpdate()
	{
		if(NetworkFunctions.network.isServer == true)
		{
			if(isEliminated() == true )
			{
				Player remaining = getRemainingPlayer();
				if(remaining != null)
				{
					declareWinner(remaining.id, -1, -1);
				}
				else
				{
					declareWinner(-1, -1, -1);
				}
			}
			else if(getTimeRemaining() <= 0 && gameMode.teams == 0)
			{
					// The clock only ends a match in free-for-all; with teams, play goes on until
					// elimination.
					declareWinner(getPlayerIDByScore(0), getPlayerIDByScore(1), getPlayerIDByScore(2));
			}
			else
			{
				foreach(Player p in ServerScript.players)
				{
					if(p != null)
					{
						if(p.networkPlayerController != null)
						{
							// nextGameTime is advanced only after this loop, so every player takes
							// the same one-second tick in the same frame.
							if(Time.time > nextGameTime)
							{
								if(p.score <= 0)
								{
									applyPlayerDamage(p.id, 5, -1);
								}
							
								if(p.score > 0)
								{
									addScore(p.id, -1);
								}
							}
						}
					}
				}
				
				if(Time.time > nextGameTime)
				{
					nextGameTime = Time.time+1;
				}
				
				if(Time.time > nextSpawnTime)
				{
					
					int index = 0;
					Transform s;
					
					// Uncollected pickups from the last wave are removed before the new wave,
					// while dropped LifePickupDrop items stay.
					lifePickups = findSpawnableObjectsByTag("LifePickup");
					if(lifePickups.Length > 0)
					{
						for(int j = 0; j < lifePickups.Length; j++)
						{
							SpawnableObject p = lifePickups[j];
							if(p != null)
							{
								if(p.tagName == "LifePickup" )
								{
									p.destroyObject();
									lifePickups[j] = null;
								}
							}
						}
					}
				
					for(int i = 0; i < 2; i++)
					{
						// The integer overload excludes its upper bound, so the draw covers 0 to
						// Length-2, and the wrap below is how the last location gets used.
						// Example: with 5 locations and lastIndex 3, drawing 3 again gives 4.
						index = Random.Range(0, spawnLocations.Length-1);
						
						if(lastIndex == index)
						{
							// Repeating the last index moves the spawn on to the next location.
							index = (index + 1) % spawnLocations.Length;
						}
				
						s = spawnLocations[index].transform;
						LogMgr.Log(s.name+" "+s.position);
						spawnItem(651, "LifePickup", s.position, s.rotation);
						lastIndex = index;
					}
					
					nextSpawnTime = Time.time+60;
				}
				
				// Runs every frame and checks both spawned and dropped pickups, so a collection is
				// scored without waiting for the next wave.
				lifePickups = findSpawnableObjectsByTag("LifePickup").Concat(findSpawnableObjectsByTag("LifePickupDrop")).ToArray();
				if(lifePickups.Length > 0)
				{
					for(int k = 0; k < lifePickups.Length; k++)
					{
						SpawnableObject p = lifePickups[k];
						if(p != null)
						{
							if(p.tagName == "LifePickup" || p.tagName == "LifePickupDrop" )
							{
								if(p.state == 1)
								{
									addScore(p.values[0], 15);
									p.destroyObject();
									lifePickups[k] = null;
								}
							}
						}
					}
				}
			}
		}
	}
	
	public override void OnObjectiveActivated(ObjectiveObject o)
	{
		LogMgr.Log("OnObjectiveActivated: "+o.id);
	}
	
	public override void OnObjectiveCancelled(ObjectiveObject o)
	{
		LogMgr.Log("OnObjectiveCancelled: "+o.id);
	}
	
	public override void OnObjectiveCompleted(ObjectiveObject o)
	{
		LogMgr.Log("OnObjectiveCompleted: "+o.id);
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
		if(left == false)
		{
			if(NetworkFunctions.network.isServer == true)
			{
				spawnItem(651, "LifePickupDrop", findPlayer(p).networkPlayerController.theCharacterTransform.position, findPlayer(p).networkPlayerController.theCharacterTransform.rotation);
				lifePickups = findSpawnableObjectsByTag("LifePickupDrop");
				// The cast truncates: with 90.7 seconds left, the player loses 90 points.
				addScore(p, (int)(-getTimeRemaining()));
			}
		}
	}
}
