/*
 * Runs one server-side match on a Unity object. init fixes rules, team arrays and opponents; the
 * per-frame Update waits for enough players, calls beginGame to start the countdown and clock,
 * drives late-join, upkeep and the mode controller, and completeGame settles each round or match
 * and schedules the next. addPlayer replays the current world to a joining client, setPlayerInfo
 * puts the player on a team and spawns them, and removePlayer parks them in disconnectedPlayers so
 * a rejoin by userID restores progress. Players, team counters and scores, and dynamicObjects are
 * shared by all steps; the controller from OnMatchReady receives match, round and update events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GameSession : MonoBehaviour
{
	/// <summary>
	/// Stays -1 until init assigns the session ID; removeGameSession calls and master-server
	/// updates identify the session by it.
	/// </summary>
	public int id = -1;
	/// <summary>
	/// Read from playerList.items in init and indexed by player.id, so a slot is null when free and
	/// every loop over it skips nulls.
	/// </summary>
	[NonSerialized] public Player[] players;
	[NonSerialized] public GameNetwork serverNetwork;
	public string sessionName;
	/// <summary>
	/// playerList.add hands out the slot index that becomes player.id, and playerList.remove frees
	/// it when the player leaves.
	/// </summary>
	public GenericList<Player> playerList;
	public int map;
	public int gameType;
	public int teamCount;
	public int playerLimit;
	/// <summary>
	/// Kept from init so clients receive the configured limit in ClientInitGameInfo, while
	/// playerLimit itself is read by addPlayer and getMaxPlayers.
	/// </summary>
	public int originalPlayerLimit;
	/// <summary>
	/// A value of -1 makes isEliminated always false; elsewhere a player whose deaths are at or
	/// below this still counts as remaining.
	/// </summary>
	public int respawnLimit;
	/// <summary>
	/// Minutes; the timer arithmetic multiplies it by 60, so 10 gives a 600-second match.
	/// </summary>
	public int gameTime;
	public int scoreLimit;
	public int[] teamScore;
	/// <summary>
	/// Players per team; rebuilt from scratch by isEnoughPlayersInMatch, incremented in
	/// setPlayerInfo, decremented in removePlayer and zeroed when a match ends.
	/// </summary>
	public int[] teamCounter;
	/// <summary>
	/// Players who left this match, kept so setPlayerInfo and addPlayer can restore stats,
	/// achievements and cooldowns for a returning userID and so their scores are still submitted;
	/// replaced with an empty list after each full match.
	/// </summary>
	public List<Player> disconnectedPlayers;
	public bool hasRadar;
	public bool infantryOnly;
	public int rankPool;
	public string opponent1;
	public string opponent2;
	/// <summary>
	/// Counts human players only, since AI are skipped on add and remove; beginGame recounts it,
	/// and reaching 0 on a map other than 14 removes the session.
	/// </summary>
	public int playerCount;
	/// <summary>
	/// Players that have gone past the -2 state; addPlayer recounts it, setPlayerInfo raises it,
	/// removePlayer lowers it, and Update uses it for idle shutdown.
	/// </summary>
	public int inGamePlayerCount;
	/// <summary>
	/// Time of the last master-server update; Update and addPlayer refresh the master server once
	/// this is at least 10 seconds old (15 on map 14).
	/// </summary>
	private float updateMasterServerTimer = -15f;
	/// <summary>
	/// Reference point for the idle and lifetime shutdown checks in Update; reset when a match
	/// begins, ends or an idle check fires.
	/// </summary>
	private float timeSinceGameStarted = 0f;
	/// <summary>
	/// Whole seconds left, written by Update only when the value changes and read back through
	/// getTimeRemaining and isTimeExpired.
	/// </summary>
	public int lastTimeRemaining;
	/// <summary>
	/// Time at which the match clock starts; beginGame sets it in the future by the countdown
	/// length, so getCurrentGameTime is negative during the countdown.
	/// </summary>
	public float gameTimer;
	public bool gameStarted;
	/// <summary>
	/// Earliest time a new match or round may begin; completeGame pushes it 10 seconds ahead, or 70
	/// when the session is closing.
	/// </summary>
	public float allowBeginGame;
	/// <summary>
	/// Set once late joiners have been refused; setPlayerInfo then rejects players still at -2 or
	/// -3 and players with no respawns left.
	/// </summary>
	public bool dontAllowLateJoiners;
	public GenericList<DynamicObject> dynamicObjects;
	/// <summary>
	/// Next spawn slot per team, indexed by teamID+1 so index 0 serves teamless (-1) players; ten
	/// entries cap usable team IDs at 8, and endGame zeroes them after a full match.
	/// </summary>
	private int[] spawnIndex = new int[10];
	public GameModeController gameModeController;
	public GameMode gameMode;
	public int roundsPlayed;
	public bool isGameRanked;
	private float closeGameTimer;
	private bool isGameReady;
	/// <summary>
	/// Full matches completed; past 15 the session shuts down when the next start is due, and past
	/// 25 completeGame announces closing right away.
	/// </summary>
	private int matchCount;
	private int gameWinner = -1;
	/// <summary>
	/// Team 0 or 1 in round-based modes; flips every round and is randomised again after each
	/// match.
	/// </summary>
	private int defendingTeam = -1;
	private float serverIdleTime;
	/// <summary>
	/// Replaced in init: 2 when both opponents are "_P", otherwise the game mode's minPlayers.
	/// </summary>
	private int minPlayersRequired = 6;

	/// <summary>
	/// Must run before any other method, because it builds the players, score and dynamic-object
	/// containers that every later call indexes. teamScore and teamCounter are sized from
	/// teamCount, so team IDs used later must stay within 0..teamCount-1.
	/// </summary>
	public void init(int sessionID, string theName, int theMap, int theGameType, int theTeamCount, int thePlayerLimit, int theRespawnLimit, int theGameTime, int thescoreLimit, bool radar, bool infantryOnlyOption, int theRankPool, string opponent1, string opponent2)
	{
		sessionName = theName;
		map = theMap;
		id = sessionID;
		gameType = theGameType;
		gameMode = GameModeManager.getItem(gameType);
		teamCount = theTeamCount;
		ClientScript.teamCount = teamCount;
		playerLimit = thePlayerLimit;
		originalPlayerLimit = playerLimit;
		respawnLimit = theRespawnLimit;
		gameTime = theGameTime;
		hasRadar = radar;
		infantryOnly = infantryOnlyOption;
		scoreLimit = thescoreLimit;
		rankPool = theRankPool;
		this.opponent1 = opponent1;
		this.opponent2 = opponent2;
		
		teamScore = new int[teamCount];
		teamCounter = new int[teamCount];
		
		// Places the earliest begin time a minute in the past so Update may call beginGame as soon
		// as enough players are present.
		allowBeginGame = Time.time-60;
		
		serverNetwork = NetworkFunctions.network;
		playerList = new GenericList<Player>();
		dynamicObjects = new GenericList<DynamicObject>(2000); // 2000 might be a record amount...
		
		players = playerList.items;
		disconnectedPlayers = new List<Player>();
		
		updateMasterServerTimer = Time.time;
		timeSinceGameStarted = Time.time;
		
		// Test servers always defend with team 0; otherwise a random team in 0..teamCount-1, since
		// integer Random.Range excludes the upper bound.
		if ( ServerScript.theInstance.isTest ) { defendingTeam = 0; }
		else { defendingTeam = UnityEngine.Random.Range(0, teamCount); }
		
		// Unless opponent1 is "_P", a coin flip swaps the two opponents, which decides whose clan
		// setPlayerInfo puts on team 0.
		if ( this.opponent1 != "_P" && UnityEngine.Random.Range(0,2) == 0 ) {
			var temp = this.opponent1;
			this.opponent1 = opponent2;
			this.opponent2 = temp;
		}
		if ( this.opponent1 == "_P" && this.opponent2 == "_P" ) { minPlayersRequired = 2; }
		else { minPlayersRequired = gameMode.minPlayers; }
		
		LogMgr.Log("Match type: " + this.opponent1 + " vs " + this.opponent2);
		
		GameModeController.initStates();
		// Ranked achievements apply unless both opponents are "_P".
		AchievementController.isGameRanked = !( this.opponent1 == "_P" && this.opponent2 == "_P" );
	}
	
	/// <summary>
	/// Creates a new GameObject carrying the mode's controller: the base GameModeController when
	/// gameMode.objectName is empty, otherwise the component type resolved from that name. The
	/// controller receives this session before OnMatchAwake, and Update does nothing until the
	/// controller exists.
	/// </summary>
	public void OnMatchReady() {
		LogMgr.Log("Game Mode: " + gameMode.name);
		if ( gameMode != null ) {
			var go = new GameObject();
			go.name = gameMode.name;
			if ( gameMode.objectName == String.Empty ) { gameModeController = go.AddComponent<GameModeController>(); }
			else { gameModeController = (GameModeController)go.AddComponent(Type.GetType(gameMode.objectName)); }
			if ( gameModeController ) {
				gameModeController.setGameSession(this);
				gameModeController.OnMatchAwake();
			}
		}
	}
	
	/// <summary>
	/// Unity calls this when the object is destroyed; scores of current and departed players are
	/// submitted only if the collections still exist, and destructor nulls them after its own
	/// submission.
	/// </summary>
	public void OnDestroy() {
		if ( players != null ) { submitScoresToServer(this.players); }
		if ( disconnectedPlayers != null ) { submitScoresToServer(this.disconnectedPlayers); }
	}
	
	/// <summary>
	/// Submits scores, disconnects and removes every networked player, destroys spawned objects and
	/// drops the references so OnDestroy finds nothing left to submit, then destroys the mode
	/// controller's object.
	/// </summary>
	public void destructor() 
	{	
		submitScoresToServer(this.players);
		submitScoresToServer(this.disconnectedPlayers);
		
		Player p = null;
		for (var i=0; i<this.players.Length; i++) {
			p = this.players[i];
			if ( p != null && p.networkPlayer != null ) {
				ServerScript.disconnectPlayer(p);
				removePlayer(p);
				p.networkPlayerController = null;
			}
		}
		removeDynamicObjects();
		this.players = null;
		this.playerList = null;
		this.serverNetwork = null;
		this.dynamicObjects = null;
		this.disconnectedPlayers = null;
		if ( gameModeController ) { Destroy(gameModeController.gameObject); }
		gameModeController = null;
		
		LogMgr.Log("Session Closed");
	}
	
	/// <summary>
	/// Destroys the spawned object of every dynamic entry, first calling OnExit for each seated
	/// player at the operable's position and rotation so their controllers are taken out before it
	/// goes. The DynamicObject entries themselves remain in the list.
	/// </summary>
	public void removeDynamicObjects() {
		if ( this.dynamicObjects == null ) { return; }
		PlayerController thePlayerController = null;
		OperableController theOperableController = null;
		Transform operableTransform = null;
		DynamicObject obj = null;
		for (var i=0; i<this.dynamicObjects.items.Length; i++) {
			obj = this.dynamicObjects.items[i];
			if ( obj != null && obj.spawnable ) {
				theOperableController = obj.spawnable.GetComponent<OperableController>();
				if ( theOperableController ) {
					operableTransform = theOperableController.transform;
					foreach ( OperableSeat theOperableSeat in theOperableController.seats ) {
						if ( theOperableSeat ) {
							thePlayerController = theOperableSeat.playerController;
							if ( thePlayerController != null ) { thePlayerController.OnExit(operableTransform.position, operableTransform.rotation, true); }
						}
					}
				}
				Destroy(obj.spawnable.gameObject);
			}
		}
	}
	
	public void Start() {
		// Start runs before the first Update, so the idle time and ready flag are set before any
		// per-frame check.
		serverIdleTime = Time.time;
		isGameReady = true;
	}
	
	/// <summary>
	/// Checked in priority order: server shutdown, an idle session with at most one in-game player
	/// for more than 10 minutes outside map 14, then a guard that waits for players and the
	/// controller. Map 14 runs with no begin or end; elsewhere a started match with players ticks
	/// the clock, and otherwise the session waits to begin.
	/// </summary>
	public void Update()
	{
		if ( ServerScript.isShuttingDown ) {
			ServerScript.removeGameSession(this.id, true);
		}
		else
		if ( inGamePlayerCount <= 1 && map != 14 && ServerScript.theInstance.autoDisconnect && Time.time-timeSinceGameStarted>10*60 ) {
			// Resetting the timer before removal keeps the same condition from firing again on the
			// next frame if the session is still updating.
			timeSinceGameStarted = Time.time;
			ServerScript.removeGameSession(this.id, true);
		}
		else
		if ( players == null || !gameModeController ) { return; }
		else {
			if ( map == 14 ) { // test map
				if ( !gameStarted ) {
					gameStarted = true;
					gameTimer = Time.time;
					timeSinceGameStarted = Time.time;
					updateMasterServerTimer = Time.time;
				}
				dontAllowLateJoiners = false;
				
				// On map 14 the master server is refreshed every 15 seconds.
				if ( Time.time-updateMasterServerTimer>=15 ) {
					updateMasterServer();
				}
			}
			else
			if ( gameStarted && playerCount > 0 ) {
				// Example: gameTime 10 with a 15-second countdown just started gives 600 - (-15) =
				// 615, so the value exceeds the full length until play starts and then falls to 0.
				int timeRemaining = (int)(gameTime*60 - (Time.time - gameTimer));
				if ( timeRemaining < 0 ) { timeRemaining = 0; }
				// The inner block runs at most once per whole second, when the truncated value
				// changes.
				if ( timeRemaining != lastTimeRemaining && timeRemaining >= 0 ) {
					lastTimeRemaining = timeRemaining;
					
					// In modes without late joining, once more than 5 seconds of play have passed
					// every player still at -2 or -3 is told late joining is refused, and the flag
					// stops this repeating.
					if ( !gameMode.lateJoining && !dontAllowLateJoiners && (gameTime*60 - timeRemaining)>5 ) {
						foreach ( Player p in players ) {
							if ( p != null ) {
								if ( p.teamID == -2 || p.teamID == -3 ) { serverNetwork.RPC(GameNetworkCommand.ClientDenyLateJoin, p.networkPlayer); } 
							}
						}
						dontAllowLateJoiners = true;
					}
					else
					if ( gameMode.lateJoining && gameMode.rounds == 0 && (gameTime*60 - timeRemaining)>5 && timeRemaining < 120 && !dontAllowLateJoiners ) {
						foreach ( Player p in players ) {
							if ( p != null ) {
								if ( p.teamID == -2 || p.teamID == -3 ) { serverNetwork.RPC(GameNetworkCommand.ClientDenyLateJoin, p.networkPlayer); } 
							}
						}
						dontAllowLateJoiners = true;
					}
					
					if ( Time.time-updateMasterServerTimer>=10 ) { updateMasterServer(); kickUnresponsivePlayers(); }
				}
				// Negative during the countdown, so play-time tracking and the controller's
				// OnUpdate start only when the clock begins.
				if ( getCurrentGameTime() >= 0 ) {
					// track player time
					if ( timeRemaining > 1 ) {
						// Starts a play-time timer for each placed player whose timer is cleared
						// (below 1); submitTimePlayed later measures from it.
						foreach ( Player p in players ) {
							if ( p != null && p.teamID != -2 && p.teamID != -3 && p.timePlayedTimer < 1 ) {
								p.timePlayedTimer = Time.time;
							}
						}
					}
					
					gameModeController.OnUpdate();
				}
				// objectRespawnTimer is only reset inside checkForObjectRespawns, so both checks
				// run together once every 10 seconds.
				if ( Time.time-objectRespawnTimer>=10 ) { // destroy unused operable objects after 10 seconds
					checkforAbandonedOperables();
					checkForObjectRespawns();
				} 
			}
			else {
				// After more than 15 matches the session closes once the next begin time arrives,
				// except on test servers.
				if ( Time.time>allowBeginGame && !ServerScript.theInstance.isTest && matchCount > 15) {
					ServerScript.removeGameSession(this.id, true);
					return;
				}
				// Test servers begin regardless of player count; beginGame itself still rechecks
				// the per-team minimums elsewhere.
				if ( getPlayersInMatch() >= minPlayersRequired && Time.time>allowBeginGame ) { beginGame(); }
				else if ( ServerScript.theInstance.isTest && Time.time>allowBeginGame ) { beginGame(); }
				if (inGamePlayerCount == 0 || !gameStarted ) {
					// A session that has not started, or has nobody in game, is removed after 15
					// minutes when autoDisconnect is on.
					if ( ServerScript.theInstance.autoDisconnect && Time.time-timeSinceGameStarted>15*60 ) {
						ServerScript.removeGameSession(this.id, true);
					}
				}
			}
			// Map 14 sessions close after 2 hours, or after 30 minutes with 4 or fewer players.
			if ( map == 14 && ServerScript.theInstance.autoDisconnect && Time.time-timeSinceGameStarted>120*60 ) {
				ServerScript.removeGameSession(this.id, true);
			}
			if ( map == 14 && playerCount <= 4 && ServerScript.theInstance.autoDisconnect && Time.time-timeSinceGameStarted>30*60 ) {
				ServerScript.removeGameSession(this.id, true);
			}
		}
	}
	
	/// <summary>
	/// Ends the whole match with a single winner, a player ID in free-for-all and a team ID
	/// otherwise, and clears the round counter for the next match.
	/// </summary>
	public void declareWinner(int winner, bool ignoreRoundEndEvent)
	{
		completeGame(winner, -1, -1, false, ignoreRoundEndEvent);
		lastTimeRemaining = 0;
		GameModeController.round = 0;
		
	}
	
	/// <summary>
	/// Free-for-all podium form; -1 marks a place nobody took.
	/// </summary>
	public void declareWinner(int winner1st, int winner2nd, int winner3rd, bool ignoreRoundEndEvent)
	{
		completeGame(winner1st, winner2nd, winner3rd, false, ignoreRoundEndEvent);
		lastTimeRemaining = 0;
		GameModeController.round = 0;
	}
	
	/// <summary>
	/// Ends one round. completeGame only raises matchCount when it finishes a full match, so an
	/// unchanged count means the match continues and the round counter advances; if ending this
	/// round also ended the match, the counter is left untouched here.
	/// </summary>
	public void declareRoundWinner(int winner) {
		var matchCountTemp = this.matchCount;
		completeGame(winner, -1, -1, true, false);
		lastTimeRemaining = 0;
		if ( matchCount == matchCountTemp  ) { GameModeController.round++; }
		
		LogMgr.Log("Round: "+(GameModeController.round+1));
	}
	
	/// <summary>
	/// Returns the whole seconds stored by the last Update tick, not a live value.
	/// </summary>
	public float getTimeRemaining() { return lastTimeRemaining; }
	
	public float getCurrentGameTime() { return Time.time-gameTimer; }
	
	/// <summary>
	/// Free-for-all counts every player past -2 and -3 against minPlayersRequired; team modes need
	/// each team to reach minPlayersRequired/teamCount by integer division, so 7 required over 2
	/// teams means 3 each. Team mode rebuilds teamCounter as a side effect, which isEliminated then
	/// reads.
	/// </summary>
	public bool isEnoughPlayersInMatch() {
		int playerCount = 0;
		if ( teamCount == 0 ) {
			foreach ( Player p in players )  {
				if ( p != null && p.teamID != -2 && p.teamID != -3 ) { playerCount++; }
			}
			if ( playerCount >= minPlayersRequired ) { return true; }
		}
		else {
			teamCounter = new int [teamCount];
			foreach ( Player p in players )  {
				if ( p != null && p.teamID >= 0 ) { teamCounter[p.teamID]++; }
			} 
			
			int actualMinPlayersRequired = (int)Mathf.Floor( (minPlayersRequired/teamCount) );
			for ( int i=0; i<teamCount; i++ ) {
				if ( teamCounter[i] < actualMinPlayersRequired ) {
					return false;
				}
			}
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// True only with a respawn limit, time left and enough players: in team modes when at most one
	/// team still has eligible players while the first two team counters are both non-zero, and in
	/// free-for-all when at most one player remains.
	/// </summary>
	public bool isEliminated() {
		if ( !(this.respawnLimit == -1) && this.isTimeExpired() == false && this.isEnoughPlayersInMatch() == true ) {
			if ( this.teamCount > 1 ) {
				if ( this.getRemainingTeams() <= 1 && this.teamCounter[0] > 0 && this.teamCounter[1] > 0 ) { return true; }
			}
			else if ( this.teamCount == 0 ) {
				if ( this.getRemainingPlayers() <= 1 ) { return true; }
			}
		}
		return false;
	}
	
	public bool isTimeExpired() {
		return getTimeRemaining() <= 0;
	}
	
	/// <summary>
	/// Returns the index of the highest strictly positive team score, the first one on ties; -1
	/// when all scores are 0 or there are no teams.
	/// </summary>
	public int getTopScoringTeam() {
		int score = 0;
		var index = -1;
		if ( teamCount > 0 ) {
			for ( int i=0; i<teamScore.Length; i++ ) { 
				if ( teamScore[i] > score ) {
					score = teamScore[i];
					index = i;
				}
			}
			return index;
		}
		else {
			return -1;
		}
	}
	
	/// <summary>
	/// Returns the player ID at the given rank after PlayerScoreSorter orders the copies by
	/// sortOrder, or -1 if the rank is past the player count. In team modes players not on a team
	/// have 20000 subtracted from their sort key.
	/// </summary>
	public int getPlayerIDByScore(int index) {
		
		var arr = new List<Player>();
		for ( int i=0; i<this.players.Length; i++ ) { 
			if ( this.players[i] != null ) {
				this.players[i].sortOrder = this.players[i].score;
				if ( this.teamCount > 0 && this.players[i].teamID < 0 ) { this.players[i].sortOrder -= 20000; }
				arr.Add(this.players[i]); 
			}
		}
		
		Player[] sortedArray = null;
		sortedArray = arr.ToArray();
		Array.Sort(sortedArray, new PlayerScoreSorter());
		return ( index >= sortedArray.Length ? -1 : sortedArray[index].id );
	}
	
	/// <summary>
	/// Returns the score to reach: the largest of scoreLimit, minScoreDifference and a target set
	/// whenever a new leader is found less than minScoreDifference ahead of the previous one.
	/// Example: team scores [10, 12], difference 5, limit 20: 10 leads 0 by 10 (no target), 12
	/// leads 10 by 2 so the target is 15, and the result is max(15, 20, 5) = 20.
	/// </summary>
	public int getScoreLimit(int minScoreDifference) {
		var topScore = 0;
		var scoreToReach = 0;
		if ( teamCount > 0 ) {
			for ( int i=0; i<teamScore.Length; i++ ) { 
				if ( teamScore[i] > topScore ) {
					if ( teamScore[i]-topScore < minScoreDifference ) scoreToReach = topScore + minScoreDifference;
					topScore = teamScore[i]; 
				}
			}
		}
		else {
			foreach ( Player p in this.players ) {
				if ( p != null && p.score > topScore ) {
					if ( p.score-topScore < minScoreDifference ) scoreToReach = topScore + minScoreDifference;
					topScore = p.score;
				}
			}
		}
		return Mathf.Max(scoreToReach, this.scoreLimit, minScoreDifference);
	}
	
	/// <summary>
	/// &amp;&amp; binds tighter than ||, so this is true when either opponent is neither empty nor
	/// "_P".
	/// </summary>
	public bool isClanMatch() {
		return ( opponent1 != "_P" && opponent1 != String.Empty || opponent2 != "_P" && opponent2 != String.Empty )? true : false;
	}
	
	/// <summary>
	/// Same scan as getScoreLimit, returning whether the top score reaches that limit. Example:
	/// players scoring 28 then 30 with difference 5 and limit 25: 30 leads 28 by only 2, so the
	/// target becomes 33 and 30 is not enough.
	/// </summary>
	public bool isScoreLimit(int minScoreDifference) {
		var topScore = 0;
		var scoreToReach = 0;
		if ( teamCount > 0 ) {
			for ( int i=0; i<teamScore.Length; i++ ) { 
				if ( teamScore[i] > topScore ) {
					if ( teamScore[i]-topScore < minScoreDifference ) scoreToReach = topScore + minScoreDifference;
					topScore = teamScore[i]; 
				}
			}
		}
		else {
			foreach ( Player p in this.players ) {
				if ( p != null && p.score > topScore ) {
					if ( p.score-topScore < minScoreDifference ) scoreToReach = topScore + minScoreDifference;
					topScore = p.score;
				}
			}
		}
		return topScore >= Mathf.Max(scoreToReach, this.scoreLimit, minScoreDifference);
	}
	
	/// <summary>
	/// In free-for-all scorer is a player slot; in team modes it indexes teamScore and must be a
	/// valid team.
	/// </summary>
	public void addScore(int scorer, int points) {
		if ( teamCount == 0 ) {
			Player player = this.players[scorer];
			if ( player != null) { player.addScore(points); }
		}
		else {
			this.teamScore[scorer] += points;
		}
	}
	
	public void addPlayerScore(int playerID, int points)
	{
		Player player = this.players[playerID];
		if ( player != null) { player.addScore(points); }
	}
	
	public void addPlayerCapture(int playerID, int points)
	{
		Player player = this.players[playerID];
		if ( player != null) { player.addStats(PlayerStatType.Captures, 1); }
	}
	
	private float objectRespawnTimer;
	/// <summary>
	/// Respawns each server object that is respawnable, has no live spawned instance and no health,
	/// and has waited past respawnTime since respawnTimer, initialising it and sending it to all
	/// players.
	/// </summary>
	public void checkForObjectRespawns() {
		DynamicObject obj = null;
		for ( var i = 0; i < ServerScript.dynamicServerObjects.Count; i++ ) {
			obj = ServerScript.dynamicServerObjects[i];
			if ( obj.isRespawnable && !obj.spawnable && obj.health <= 0 && Time.time-obj.respawnTimer>obj.respawnTime ) {
				// spawn object
				ServerScript.initDynamicObject(obj, this);
				ServerScript.spawnObjectForAllPlayers(obj, this);
			}
		}
		objectRespawnTimer = Time.time;
	}
	
	/// <summary>
	/// Looks for operables that are alive, registered (id not -1), have no one seated and have been
	/// out longer than autoDestructTime since respawnTimer.
	/// </summary>
	public void checkforAbandonedOperables() {
		DynamicObject obj = null;
		OperableController operable = null;
		for ( var i = 0; i < dynamicObjects.items.Length; i++) {
			obj = dynamicObjects.items[i];
			if ( obj != null && obj.health > 0 && obj.id != -1 && obj.spawnable && Time.time-obj.respawnTimer >= obj.autoDestructTime ) {
				operable = obj.spawnable.GetComponent<OperableController>();
				if ( operable && operable.seatsTaken == 0 ) {
					// Unowned operables more than 80 units from where they started are left in
					// place; 6400 is 80 squared, matching sqrMagnitude.
					if ( obj.owner == -1 && (obj.spawnable.transform.position-obj.originalPosition).sqrMagnitude >= 6400 ) {
						continue; 
					}
					// Backdating by half the respawn time makes the respawn check treat it as due
					// after half the wait; with respawnTime 60 it is due about 30 seconds later.
					obj.respawnTimer = Time.time - obj.respawnTime*0.5f; // make sure this spawns faster
					dynamicObjects.remove(obj.id);
					obj.health = 0;
					// The eject message goes out while obj.id still names the object; the ID is
					// cleared afterwards so this entry no longer passes the registered test.
					foreach ( Player p in players ) {
						if ( p != null && !p.isAI ) {
							serverNetwork.RPC(GameNetworkCommand.OperableEjectPlayer, p.networkPlayer, obj.id, -1, false);
						}
					}
					obj.id = -1;
					Destroy(obj.spawnable.gameObject);
				}
			}
		}
	}
	
	/// <summary>
	/// Sends one human player the full state of one spawned object: the instantiate call with
	/// transform, ownership, health, state, age and objective flag, then every non-zero value slot,
	/// every registration key, the vulnerability flag, and ObjectableInit last. AI players receive
	/// nothing.
	/// </summary>
	public void spawnObject(DynamicObject obj, Player thePlayer) {
		if ( obj.spawnable == null ) { LogMgr.LogWarning("obj.spawnable is null. Cannot spawn object!"); }
		else {
			if ( thePlayer.isAI ) { return; }
			Transform transform = obj.spawnable.transform;
			var itemID = -1;
			if ( obj.item != null ) { itemID = obj.item.id; }
			var objectiveState = 0;
			// Objective state is read only when obj.objective is set, casting the spawnable to
			// ObjectiveObject.
			if ( obj.objective ) { objectiveState = (int)(obj.spawnable as ObjectiveObject).objectiveState; }
			serverNetwork.RPC(GameNetworkCommand.ClientInstantiateObject, thePlayer.networkPlayer, 
				transform.position, transform.rotation, obj.id, obj.networkID, itemID, obj.tag, obj.owner, obj.health, obj.teamID, obj.spawnable.state, objectiveState, Time.time-obj.spawnable.timeAlive, obj.objective);
			for ( int i=0; i<obj.spawnable.values.Length; i++ ) { 
				if ( obj.spawnable.values[i] != 0 ) serverNetwork.RPC(GameNetworkCommand.ObjectableSetValue, thePlayer.networkPlayer, obj.spawnable.id, i, obj.spawnable.values[i] );
			}
			var dic = default(KeyValuePair<int, bool>);
			int key;
			// Copies registrationList into an ArrayList and forwards only KeyValuePair<int,bool>
			// entries, sending each key.
			var alreadyRegistered = new ArrayList(obj.spawnable.registrationList);
			for ( int i=0; i<alreadyRegistered.Count; i++ ) { 
				if ( alreadyRegistered[i] != null && alreadyRegistered[i].GetType() == typeof(KeyValuePair<int, bool>) ) {
					dic = (KeyValuePair<int, bool>)alreadyRegistered[i];
					key = dic.Key;
					serverNetwork.RPC(GameNetworkCommand.ObjectableRegister, thePlayer.networkPlayer, obj.spawnable.id, key, false );
				}
			}
			
			OperableController operableOwner = null;
			operableOwner = obj.spawnable.GetComponent<OperableController>();
			// Only operables that are not invincible get this message, sent with false.
			if ( operableOwner != null && !operableOwner.isInvincible ) {
				NetworkFunctions.network.RPC(GameNetworkCommand.ObjectableSetInvincible, thePlayer.networkPlayer, obj.spawnable.id, false );
			}
			
			serverNetwork.RPC(GameNetworkCommand.ObjectableInit, thePlayer.networkPlayer, obj.spawnable.id );
		}
	}
	
	public void updateMasterServer() {
		MSConnectionServerSide.updateGameSessionTime(this);
		updateMasterServerTimer = Time.time;
	}
	
	/// <summary>
	/// Disconnects players silent for more than 300 seconds (5 minutes); players at -2 and -3 are
	/// skipped, and the loop runs from the last slot down.
	/// </summary>
	public void kickUnresponsivePlayers() {
		Player p = null;
		for ( var i=players.Length-1; i>-1; i-- ) {
			p = players[i];
			if ( p != null && p.teamID >= -1 && Time.time-p.lastResponse > 300 ) {
				ServerScript.disconnectPlayer(p);
			}
		}
	}
	
	/// <summary>
	/// Ignores out-of-range IDs and entries with type -1; otherwise records the pickup for the
	/// player's user, removes the entry and tells every human player the object ID.
	/// </summary>
	public void pickupPackage(int objectID, Player p)
	{
		if ( objectID < 0 || objectID >= dynamicObjects.items.Length ) return;
		DynamicObject obj = dynamicObjects.items[objectID];
		if ( obj != null && obj.type != -1 ) {
			MSConnectionServerSide.pickUpItem(p.userID, obj.type, 1);
			dynamicObjects.remove(objectID);
			Player thePlayer = null;
			for ( var i=0; i<players.Length; i++ ) {
				thePlayer = players[i];
				if ( thePlayer != null && !thePlayer.isAI ) {
					serverNetwork.RPC(GameNetworkCommand.PlayerPickupPackage, thePlayer.networkPlayer, objectID);
				}
			}
		}
	}
	
	/// <summary>
	/// Runs the main join first; if that left the player with a network connection, a NetworkView
	/// with the given view ID is added that observes it with unreliable state synchronization.
	/// </summary>
	public void addPlayer(Player player, int version, NetworkViewID viewID1) {
		addPlayer(player, version);
		if ( player.networkConnection != null ) {
			player.networkConnection.networkView1 = player.networkConnection.gameObject.AddComponent<NetworkView>();
			player.networkConnection.networkView1.observed = player.networkConnection;
			player.networkConnection.networkView1.stateSynchronization = NetworkStateSynchronization.Unreliable;
			player.networkConnection.networkView1.viewID = viewID1;
		}
	}
	
	/// <summary>
	/// Rejects the join when human players reach playerLimit+4, with map 14 and admins exempt, by
	/// telling the client the game is full and closing its connection. Otherwise the player takes a
	/// slot ID and starts at team -2, and a human client receives game settings, everyone already
	/// in play, restored data, mode states, opponents and, once started, every dynamic object.
	/// </summary>
	private void addPlayer(Player player, int version) 
	{
		if ( this.playerCount >= playerLimit + 4 && map != 14 && player.adminRole == PlayerAdminRole.None ) {
			serverNetwork.RPC(GameNetworkCommand.ClientOnGameFull, player.networkPlayer);
			serverNetwork.CloseConnection(player.networkPlayer, true);
		}
		else {
			if ( !player.isAI ) { this.playerCount++; }
			player.id = this.playerList.add(player);
			player.sessionID = id;
			player.teamID = -2;
			player.version = version;
			if ( gameMode.inverseScoring ) {
				player.score = scoreLimit;
			}
			Player p = null;
			int i;
			if ( !player.isAI ) {
				serverNetwork.RPC(GameNetworkCommand.ClientInitGameInfo, player.networkPlayer, player.id, gameType, teamCount, originalPlayerLimit, 
					respawnLimit, scoreLimit, hasRadar, map, infantryOnly, opponent1, opponent2);
				
				// Recounted from scratch; the newcomer is at -2 and so not counted.
				inGamePlayerCount = 0;
				for ( i=0; i<this.players.Length; i++ ) { 
					p = this.players[i];
					if ( p != null && p.teamID != -2 ) {
						inGamePlayerCount++;
						// For a newcomer on a LegacyNetworkConnection socket, players without a
						// networkView1 are skipped entirely, including their mod icon, equipment
						// and character.
						if (player.networkPlayer.socket.GetType() == typeof(LegacyNetworkConnection) ) {
							if ( p.networkConnection != null && p.networkConnection.networkView1 != null ) {
								serverNetwork.RPC(GameNetworkCommand.ClientInitPlayerInfoWithView, player.networkPlayer, 
									p.id, p.playerName, p.clanName, p.teamID, p.score, p.kills, p.deaths, p.userID, p.networkConnection.networkView1.viewID, p.level);
							}
							else { continue; }
						}
						else {
							serverNetwork.RPC(GameNetworkCommand.ClientInitPlayerInfo, player.networkPlayer, 
								p.id, p.playerName, p.clanName, p.teamID, p.score, p.kills, p.deaths, p.userID, p.level);
						}
						if ( p.adminRole > PlayerAdminRole.None ) { serverNetwork.RPC(GameNetworkCommand.DisplayModIcon, player.networkPlayer, p.id, p.adminRole); }
						updatePlayerEquipedItems(p, player);
						
						if ( p.networkPlayerController != null ) {
							serverNetwork.RPC(GameNetworkCommand.InstantiateCharacter, player.networkPlayer, id, p.id, p.networkPlayerController.theCharacterTransform.position, p.networkPlayerController.theCharacterTransform.rotation, p.networkPlayerController.spawnIndex, 
								p.playerName, p.clanName, p.typeID, p.infantryClass, p.teamID, p.damage, false);
						}
					}
				}
				// Achievements and cooldowns carry over from the departed entry with the same
				// userID; stats wait until setPlayerInfo, which also removes that entry.
				for ( i=0; i<disconnectedPlayers.Count; i++ ) {
					p = disconnectedPlayers[i];
					if ( p != null && p.userID == player.userID ) {
						if ( p.playerAchievements != null ) player.playerAchievements = p.playerAchievements;
						if ( p.itemCoolDowns != null ) {
							player.itemCoolDowns = p.itemCoolDowns;
							player.sendItemCoolDowns();
						}
						break;
					}
				}
				if ( gameModeController != null ) {
					var dic = default(KeyValuePair<string, int>);
					// init non persistent states
					string stateName;
					int stateValue;
					// Each state list is copied into an ArrayList before sending; non-persistent
					// states go with false and persistent ones with true.
					var stateList = new ArrayList(GameModeController.states);
					for ( i=0; i<stateList.Count; i++ ) { 
						dic = (KeyValuePair<string, int>)stateList[i];
						stateName = dic.Key;
						stateValue = dic.Value;
						serverNetwork.RPC(GameNetworkCommand.GameModeSetState, player.networkPlayer, stateName, stateValue, false );
					}
					// init persistent states
					stateList = new ArrayList(GameModeController.persistentStates);
					for ( i=0; i<stateList.Count; i++ ) { 
						dic = (KeyValuePair<string, int>)stateList[i];
						stateName = dic.Key;
						stateValue = dic.Value;
						serverNetwork.RPC(GameNetworkCommand.GameModeSetState, player.networkPlayer, stateName, stateValue, true );
					}
				}
				if ( gameMode.rounds > 0 ) serverNetwork.RPC(GameNetworkCommand.ClientUpdateRanks, player.networkPlayer, defendingTeam);
				serverNetwork.RPC(GameNetworkCommand.ClientInitGameOpponents, player.networkPlayer, opponent1, opponent2, GameModeController.round);
				if ( gameStarted ) {
					DynamicObject dyn = null;
					for ( i=0; i<dynamicObjects.items.Length; i++ ) { 
						dyn = dynamicObjects.items[i];
						if ( dyn != null ) { spawnObject(dyn, player); }
					}
				}
			}
			// send master server update for client to join game
			if ( !gameStarted || playerCount <= 0 || Time.time-updateMasterServerTimer >= 10 ) {
				MSConnectionServerSide.updateGameSessionTime(this);
				updateMasterServerTimer = Time.time;
			}
			
			if (!isGameRanked) {
				// Counts the newcomer as one more; once enough players are present and the
				// opponents are not both "_P" the game becomes ranked, and nothing here sets it
				// back to false.
				isGameRanked = ( inGamePlayerCount+1 >= minPlayersRequired && !(opponent1 == "_P" && opponent2 == "_P") ) ? true : false;
			}
			
			// Every player, AI included, gets a network connection object parented under the
			// session.
			player.networkConnection = Instantiate(ClientScript.theInstance.player_NetworkView);
			player.networkConnection.transform.parent = transform;
			player.networkConnection.version = version;
			player.networkConnection.setPlayer(player);
			player.networkConnection.gameObject.SetActive(true);
			
			if ( !player.isAI ) {
				for ( i=0; i<players.Length; i++ ) {
					p = players[i];
					if ( p != null ) {
						// Sends the newcomer the full state of every active character.
						if ( p.teamID != -2 && p.networkPlayerController != null ) { p.networkPlayerController.syncNetworkAllStates(player.networkPlayer, p); }
					}
				}
				
				serverNetwork.RPC(GameNetworkCommand.ClientInitCameras, player.networkPlayer, dontAllowLateJoiners, (gameModeController != null));
				player.networkPlayer.SetReady();
				// Outside test servers, newcomers are warned the session is closing once more than
				// 15 matches have run.
				if ( !ServerScript.theInstance.isTest && matchCount > 15) serverNetwork.RPC(GameNetworkCommand.ClientGameAboutToClose, player.networkPlayer);
				// The departed entry's team is sent to the rejoining client as its forced last
				// team.
				for ( i=0; i<disconnectedPlayers.Count; i++ ) {
					p = disconnectedPlayers[i];
					if ( p != null && p.userID == player.userID ) {
						serverNetwork.RPC(GameNetworkCommand.ForceLastActiveTeamForPlayer, player.networkPlayer, p.teamID);
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Ignores null or out-of-range IDs. Frees the slot, and for a player who had entered play
	/// ejects them from any operable, destroys their character, tells the others, decrements the
	/// team counter and releases their dynamic objects to owner -1 with an OnOwnerLeft message. The
	/// player then submits achievements and time, is reset to id -1 and stored in
	/// disconnectedPlayers.
	/// </summary>
	public void removePlayer(Player p) 
	{
		if ( p == null ) { return; }
		if ( p.id < 0 || p.id >= players.Length) return;
			
		int i;
		serverIdleTime = Time.time;
		
		if (!p.isAI) { this.playerCount--; }
		playerList.remove(p.id);
		
		if ( p.teamID != -2 ) {
			inGamePlayerCount--;
			DynamicObject dObj = null;
			
			if (p.networkPlayerController != null) {
				PlayerController player = p.networkPlayerController.thePlayerController;
				
				if (player.operable) {
					int tempID;
					tempID = player.operable.spawnable.id;
					dObj = dynamicObjects.items[tempID];
					NetworkFunctions.theInstance.exitOperable(p.serverID, player.operable.transform.position, player.operable.transform.position, player.operable.transform.rotation, true);
				}
				
				var playerTransform = p.networkPlayerController.transform;
				// Characters with no parent are placed under the session before destruction.
				if (!playerTransform.parent) playerTransform.parent = transform;
				
				p.networkPlayerController.destructorImmediate(true, -2);
			}
			
			Player other = null;
			for ( i=0; i<players.Length; i++ ) {
				other = players[i];
				if ( other != null && !other.isAI ) {
					serverNetwork.RPC(GameNetworkCommand.ClientRemovePlayer, other.networkPlayer, p.id);
				}
			}
			
			if (p.teamID > -1) teamCounter[p.teamID]--;
			
			for (i=dynamicObjects.items.Length-1; i>=0; i--)
			{
				dObj = dynamicObjects.items[i];
				if (dObj != null && dObj.owner == p.id) 
				{
					dObj.owner = -1;
					if ( dObj.spawnable ) { dObj.spawnable.SendMessage("OnOwnerLeft", SendMessageOptions.DontRequireReceiver); }
				}
			}
		}
		
		submitAchievements(p);
		p.unregisterMissions();
		p.cleanUpAchievements();
		p.stopBattleTime();
		p.id = -1;
		p.networkPlayerController = null;
		p.networkConnection = null;
		p.clearAttackers();
		this.disconnectedPlayers.Add(p);
		// Outside map 14 an empty session is removed; with one human left the master server is
		// refreshed under the same throttle as addPlayer.
		if (map != 14)
		{
			if (playerCount == 0) { ServerScript.removeGameSession(id, true); }
			else if (playerCount == 1) {
				if ( !gameStarted || playerCount <= 0 || Time.time-updateMasterServerTimer >= 10 ) {
					MSConnectionServerSide.updateGameSessionTime(this);
					updateMasterServerTimer = Time.time;
				}
			}
		}
		
		// Runs after id is cleared, reading only isAI, userID and the play-time timer.
		this.submitTimePlayed(p);
	}
	
	/// <summary>
	/// Places a player on a team and spawns their character. Returns early for unknown IDs, for
	/// players refused after late joining closed, for team IDs outside 0..teamCount-1 in team modes
	/// and for team IDs past the spawn table. A current team wins over the requested one, and clan
	/// matches force sides by clan.
	/// </summary>
	public void setPlayerInfo(int playerID, string playerName, string clanName, int typeID, int infantryClass, int requestedTeamID, int level) {
		Player p = null;
		Player player = null;
		if ( playerID < 0 || playerID >= this.players.Length ) { return; }
		player = this.players[playerID];
		
		if ( player != null ) {
			var teamID = player.teamID;
			// Only players not yet on a team (negative IDs) take the requested team.
			if ( teamID < 0 ) { teamID = requestedTeamID; }
			
			if ( this.dontAllowLateJoiners ) { if ( player.teamID < -1 || !player.hasRespawns(this.respawnLimit) ) { return; } }
			
			if ( isClanMatch() ) {
				// Example: opponent1 "A" and opponent2 "_P": a player of clan "A" goes to team 0,
				// while any other player fails the first three tests and goes to team 1.
				if (opponent1 != String.Empty && opponent1 != "_P" && opponent1 == clanName) { teamID = 0; }
				else if (opponent2 != String.Empty && opponent2 != "_P" && opponent2 == clanName) { teamID = 1; }
				else if (opponent1 == String.Empty || opponent1 == "_P") { teamID = 0; }
				else if (opponent2 == String.Empty || opponent2 == "_P") { teamID = 1; }
			}
			
			if ( this.teamCount > 0 && (teamID < 0 || teamID >= this.teamCount) ) { return; }
			if ( teamID+1 >= spawnIndex.Length ) { return; }
			
			player.playerName = playerName;
			player.clanName = clanName;
			player.level = level;
			
			player.typeID = typeID;
			player.infantryClass = infantryClass;
			if ( player.characterHealth == -1 ) { player.characterHealth = ServerScript.playerHealth; }
			player.damage = player.characterHealth;
			
			var oldPlayerStatsAvailable = false;
			int i;
			// Restores stats from a departed entry with the same userID and removes that entry so
			// it is not restored twice.
			for ( i = 0; i<disconnectedPlayers.Count; i++) {
				p = disconnectedPlayers[i];
				if ( p != null && p.userID == player.userID ) {
					player.xpEarned = p.xpEarned;
					player.honorsEarned = p.honorsEarned;
					player.score = p.score;
					player.kills = p.kills;
					player.deaths = p.deaths;
					player.streak = p.streak;
					player.suicides = p.suicides;
					player.totalSuicides = p.totalSuicides;
					player.headStreak = p.headStreak;
					player.knifeStreak = p.knifeStreak;
					if ( p.stats != null ) player.stats = p.stats;
					disconnectedPlayers.RemoveAt(i);
					oldPlayerStatsAvailable = true;
					break;
				}
			}
			
			// Players at -2 or -3 are the ones needing a team; -2 additionally announces the
			// player to everyone and requests their equipment.
			if ( player.teamID == -2 || player.teamID == -3 ) {
				if ( player.teamID == -2 ) {
					this.inGamePlayerCount++;
					
					for ( i = 0; i<players.Length; i++ ) {
						p = players[i];
						if ( p != null && !p.isAI && p.networkPlayer != null ) {
							if ( p.networkPlayer.socket.GetType() == typeof(LegacyNetworkConnection) ) {
								if ( player.networkConnection != null && player.networkConnection.networkView1 != null ) {
									serverNetwork.RPC(GameNetworkCommand.ClientInitNewPlayerInfoWithView, p.networkPlayer, 
										playerID, playerName, clanName, teamID, player.userID, player.networkConnection.networkView1.viewID, level);
								}
								else { continue; }
							}
							else {
								serverNetwork.RPC(GameNetworkCommand.ClientInitNewPlayerInfo, p.networkPlayer, 
									playerID, playerName, clanName, teamID, player.userID, level ); 
							}
							if ( player.adminRole > PlayerAdminRole.None ) 
								serverNetwork.RPC(GameNetworkCommand.DisplayModIcon, p.networkPlayer, playerID, player.adminRole); 
						}
					}
					
					MSConnectionServerSide.getPlayerEquipedItems(player);
				}
				
				if ( this.teamCount > 0) {
					// For -3 players every client is told about the forced team.
					if ( player.teamID == -3 ) { 
						for ( i = 0; i<players.Length; i++ ) {
							p = players[i];
							if ( p != null && p.networkPlayer != null && !p.isAI ) {
								serverNetwork.RPC(GameNetworkCommand.ForceNewTeamPlayer, p.networkPlayer, teamID); 
							}
							
						}
					}
					player.teamID = teamID;
					// The earlier range check keeps this index within teamCounter.
					this.teamCounter[teamID]++;
				}
				else {
					player.teamID = -1;
				}
			}
			
			// Example: team 1 uses spawnIndex[2], so successive team-1 players get slots 0, 1, 2.
			// A player owning a mobile spawn point spawns there instead, passed as the object's ID
			// negated.
			var spawnPointIndex = teamID+1;
			if ( spawnPointIndex < 0 ) { spawnPointIndex = 0; }
			var mobileSpawnIndex = findMobileSpawnByPlayerID(playerID);
			if ( mobileSpawnIndex == -1 ) {
				mobileSpawnIndex = spawnIndex[spawnPointIndex];
				spawnIndex[spawnPointIndex]++;
			}
			else { mobileSpawnIndex *= -1; }
			
			ClientScript.theInstance.instantiateNewNetworkPlayer(id, playerID, mobileSpawnIndex, playerName, clanName, typeID, infantryClass, teamID, player.characterHealth, false);
			 
			for ( i = 0; i<players.Length; i++ ) {
				p = players[i];
				if ( p != null && p.networkPlayer != null && !p.isAI ) {
					serverNetwork.RPC(GameNetworkCommand.InstantiateNewCharacter, p.networkPlayer, id, playerID, mobileSpawnIndex, playerName, clanName, typeID, infantryClass, teamID, player.characterHealth, false);
					
					// Restored stats are synced only to clients at version 24 or later.
					if ( oldPlayerStatsAvailable && p.version >= 24 ) { 
						serverNetwork.RPC(GameNetworkCommand.ClientSyncPlayerStats, p.networkPlayer,
							player.id, player.xpEarned, player.honorsEarned, player.score, player.kills, player.deaths, player.streak, player.headStreak, player.knifeStreak);
					}
				} 
			}
		}
	}
	
	/// <summary>
	/// Returns the ID of the first dynamic object owned by this player whose item is named "Mobile
	/// Spawn Point", or -1 when none is found or the list is gone.
	/// </summary>
	public int findMobileSpawnByPlayerID(int playerID) {
		if ( this.dynamicObjects == null ) { return -1; }
		DynamicObject obj = null;
		for ( var i=0; i<this.dynamicObjects.items.Length; i++ ) {
			obj = this.dynamicObjects.items[i];
			if ( obj != null && obj.owner == playerID && obj.item != null && obj.item.objectName == "Mobile Spawn Point" ) {
				return obj.id;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Acts only on map 14, broadcasting the weapon change to every player in the session.
	/// </summary>
	public void setPlayerWeapon(Player thePlayer, int itemID) 
	{
		if ( map != 14 ) { return; } // disable this since it's a cheat
		LogMgr.Log("setPlayerWeapon: "+itemID);
		Player p = null;
		for ( int i=0; i<this.players.Length; i++ ) {
			p = this.players[i];
			if ( p != null ) {
				serverNetwork.RPC(GameNetworkCommand.UpdatePlayerWeapons, p.networkPlayer, thePlayer.id, itemID);
			}
		}
	}
	
	/// <summary>
	/// Sends one player's equipment to every player in the session, that player included.
	/// </summary>
	public void updatePlayerEquipedItems(Player thePlayer)
	{
		if ( thePlayer.equipedItemData != null ) {
			Player p = null;
			for ( int i=0; i<this.players.Length; i++ ) {
				p = this.players[i];
				if ( p != null ) { updatePlayerEquipedItems(thePlayer, p); }
			}
		}
	}
	
	/// <summary>
	/// Base64-encodes the raw equipment bytes so they travel as a string; AI recipients are
	/// skipped.
	/// </summary>
	public void updatePlayerEquipedItems(Player thePlayer, Player sendToPlayer)
	{
		if ( sendToPlayer.isAI ) { return; }
		if ( thePlayer.equipedItemData != null ) {
			var data = Convert.ToBase64String(thePlayer.equipedItemData);
			serverNetwork.RPC(GameNetworkCommand.UpdatePlayerEquipedItems, sendToPlayer.networkPlayer, thePlayer.id, data);
		}
	}
	
	/// <summary>
	/// Clears per-match scores for present and departed players and zeroes team scores;
	/// inverse-scoring modes start each player at scoreLimit instead of 0, matching addPlayer.
	/// </summary>
	public void resetKills() 
	{
		Player player = null;
		int i;
		for ( i=0; i<players.Length; i++ ) {
			player = players[i];
			if ( player != null ) {
				player.xpEarned = 0;
				player.honorsEarned = 0;
				if ( gameMode.inverseScoring ) 
					player.score = scoreLimit;
				else 
					player.score = 0;
				player.kills = 0;
				player.suicides = 0;
				player.deaths = 0;
				player.streak = 0;
				player.headStreak = 0;
				player.knifeStreak = 0;
				player.clearAttackers();
			}
		}
		for ( i=0; i<disconnectedPlayers.Count; i++ ) {
			player = disconnectedPlayers[i];
			if ( player != null ) {
				player.xpEarned = 0;
				player.honorsEarned = 0;
				if ( gameMode.inverseScoring ) 
					player.score = scoreLimit;
				else 
					player.score = 0;
				player.kills = 0;
				player.suicides = 0;
				player.deaths = 0;
				player.streak = 0;
				player.headStreak = 0;
				player.knifeStreak = 0;
			}
		}
		if ( teamCount > 0 ) {
			for ( i=0; i<this.teamScore.Length; i++ ) {
				teamScore[i] = 0;
			}
		}
	}
	
	/// <summary>
	/// Two-team only: the attacker is whichever of 0 and 1 is not defending, or -1 if unset.
	/// </summary>
	public int getAttackingTeam() { return ( defendingTeam != -1 ? ( defendingTeam == 0 ? 1 : 0 ) : -1 ); }
	
	public int getDefendingTeam() { return ( defendingTeam != -1 ? defendingTeam : -1 ); }
	
	/// <summary>
	/// Counts teams with at least one eligible player, meaning one with an active character or with
	/// deaths not past respawnLimit; free-for-all always reports 1.
	/// </summary>
	public int getRemainingTeams() {
		int teamTotal = 0;
		if ( teamCount != 0 ) { 
			var teams = new int[teamCount];
			Player thePlayer = null;
			int i;
			for ( i=0; i<this.players.Length; i++ ) {
				thePlayer = this.players[i];
				if ( thePlayer != null && thePlayer.teamID > -1 && (thePlayer.networkPlayerController != null || thePlayer.deaths <= respawnLimit) ) {
					teams[thePlayer.teamID]++;
				}
			}
			for ( i=0; i<teams.Length; i++ ) {
				if ( teams[i] > 0 ) { teamTotal++; }
			}
		}
		else { teamTotal = 1; }
		return teamTotal;
	}
	
	/// <summary>
	/// Team of the first eligible player by the same test, or -1 if none.
	/// </summary>
	public int getRemainingTeam() {
		Player thePlayer = null;
		for ( int i=0; i<this.players.Length; i++ ) {
			thePlayer = this.players[i];
			if ( thePlayer != null && thePlayer.teamID > -1 && (thePlayer.networkPlayerController != null || thePlayer.deaths <= respawnLimit) ) {
				return thePlayer.teamID;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Counts players past the -2 and -3 states, whether or not they have a character.
	/// </summary>
	public int getPlayersInMatch() {
		int count = 0;
		Player thePlayer = null;
		for ( int i=0; i<this.players.Length; i++ ) {
			thePlayer = this.players[i];
			if ( thePlayer != null && thePlayer.teamID != -2 && thePlayer.teamID != -3 ) {
				count++;
			}
		}
		return count;
	}
	
	public int getRemainingPlayers() {
		int count = 0;
		Player thePlayer = null;
		for ( int i=0; i<this.players.Length; i++ ) {
			thePlayer = this.players[i];
			if ( thePlayer != null && thePlayer.teamID != -2 && thePlayer.teamID != -3 && (thePlayer.networkPlayerController != null || thePlayer.deaths <= respawnLimit)) {
				count++;
			}
		}
		return count;
	}
	
	/// <summary>
	/// Counts only team members with an active character.
	/// </summary>
	public int getPlayersInTeam(int teamID) {
		int count = 0;
		Player thePlayer = null;
		for ( int i=0; i<this.players.Length; i++ ) {
			thePlayer = this.players[i];
			if ( thePlayer != null && thePlayer.teamID == teamID && thePlayer.networkPlayerController != null ) {
				count++;
			}
		}
		return count;
	}
	
	public Player getRemainingPlayer() {
		Player thePlayer = null;
		for ( int i=0; i<this.players.Length; i++ ) {
			thePlayer = this.players[i];
			if ( thePlayer != null && thePlayer.teamID != -2 && thePlayer.teamID != -3 && (thePlayer.networkPlayerController != null || thePlayer.deaths <= respawnLimit) ) {
				return thePlayer;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Team 0 if opponent1 is a clan, else team 1 if opponent2 is, else -1.
	/// </summary>
	public int getClanTeam() {
		return ( opponent1 != String.Empty && opponent1 != "_P" ) ? 0 : opponent2 != String.Empty && opponent2 != "_P" ? 1 : -1;
	}
	
	/// <summary>
	/// Clan matches size to twice the clan team's active players but not below minPlayersRequired;
	/// 4 clan players with a minimum of 6 gives 8.
	/// </summary>
	public int getMaxPlayers() {
		return ( !isClanMatch() ? playerLimit : Mathf.Max(minPlayersRequired, getPlayersInTeam( getClanTeam() )*2) );
	}
	
	/// <summary>
	/// Closes a round or match: stops timers, fires the controller's round or match event, rewards
	/// and submits scores, moves placed players to -3 at match end, flips or re-randomises the
	/// defenders, tears down characters and objects, resets through endGame and schedules the next
	/// begin. When rounds run out or the score limit is hit it hands off to the controller's
	/// declareWinner and returns early.
	/// </summary>
	public void completeGame(int winner, int winner2nd, int winner3rd, bool roundsRemain, bool ignoreRoundEndEvent) 
	{
		Player thePlayer = null;
		int i;
		isGameReady = false;
		
		// Wraps players in a UnityScript array for the overload that submits time and clears each
		// timer.
		submitTimePlayed(new UnityScript.Lang.Array(players));
		
		// stop battle timers
		for ( i=0; i<players.Length; i++ ) {
			thePlayer = players[i];
			if ( thePlayer != null ) {
				thePlayer.stopBattleTime();
			}
		}
		
		if ( teamCount == 0 ) {
			if ( roundsRemain ) {
				gameModeController.OnRoundEnd(winner);
				roundsPlayed++;
				if ( gameMode.rounds > 0 ) {
					if ( roundsPlayed >= gameMode.rounds || gameModeController.isScoreLimit() ) {
						// The controller's getPlayerIDByScore supplies the top three player IDs
						// for the podium.
						gameModeController.declareWinner(gameModeController.getPlayerIDByScore(0), gameModeController.getPlayerIDByScore(1), gameModeController.getPlayerIDByScore(2), true);
						return;
					}
				}
			}
			else {
				if ( gameMode.rounds > 0 && !ignoreRoundEndEvent) { gameModeController.OnRoundEnd(winner); }
				gameModeController.OnMatchEnd(winner); 
			}
			
			// In free-for-all, rewards and score submission run on every call, round or match,
			// unlike the team branch below.
			for ( i=0; i<players.Length; i++ ) {
				thePlayer = players[i];
				if ( thePlayer != null ) {
					if ( winner == thePlayer.id ) { thePlayer.reward_Wins(0); }
					else if ( winner2nd == thePlayer.id && winner2nd != -1 ) { thePlayer.reward_Wins(1); }
					else if ( winner3rd == thePlayer.id && winner3rd != -1 ) { thePlayer.reward_Wins(2); }
				}
			}
			submitScoresToServer_FFA(players, winner, winner2nd, winner3rd);
			submitScoresToServer_FFA(disconnectedPlayers, winner, winner2nd, winner3rd);
			for ( i=0; i<players.Length; i++ ) {
				thePlayer = players[i];
				if ( thePlayer != null ) { 
					if ( thePlayer.teamID != -2 ) { thePlayer.teamID = -3; } 
					if ( !thePlayer.isAI ) { serverNetwork.RPC(GameNetworkCommand.ClientOnGameCompleteFFA, thePlayer.networkPlayer, winner, winner2nd, winner3rd); }
				}
			}
		}
		else if ( teamCount > 0 ) {
			if ( roundsRemain ) {
				gameModeController.OnRoundEnd(winner);
				roundsPlayed++;
				if ( gameMode.rounds > 0 ) {
					if ( roundsPlayed >= gameMode.rounds || gameModeController.isScoreLimit() ) {
						gameModeController.declareWinner(gameModeController.getTopScoringTeam(), true);
						return;
					}
				}
			}
			else {
				if ( gameMode.rounds > 0 && !ignoreRoundEndEvent) { gameModeController.OnRoundEnd(winner); }
				gameModeController.OnMatchEnd(winner); 
			}
			if ( !roundsRemain ) {
				if ( winner >= 0 ) {
					for ( i=0; i<players.Length; i++ ) {
						thePlayer = players[i];
						if ( thePlayer != null && !thePlayer.isAI && thePlayer.teamID == winner ) {
							thePlayer.reward_Wins(3);
						}
					}
				}
				submitScoresToServer_Team(players, winner);
				// Departed players are submitted with winner -1000, which no teamID equals, so all
				// get the losing result.
				submitScoresToServer_Team(disconnectedPlayers, -1000);
			}
			for ( i=0; i<players.Length; i++ ) {
				thePlayer = players[i];
				if ( thePlayer != null ) { 
					if ( !roundsRemain && thePlayer.teamID != -2 ) { thePlayer.teamID = -3; } 
					if ( !thePlayer.isAI ) { serverNetwork.RPC(GameNetworkCommand.ClientOnGameComplete, thePlayer.networkPlayer, winner, roundsRemain); }
				}
			}
		}
		
		if ( !roundsRemain ) {
			for ( i=0; i<teamCounter.Length; i++ ) { teamCounter[i] = 0; }
			this.disconnectedPlayers = new List<Player>();
		}
		
		if ( !roundsRemain ) {
			// The defender is picked afresh for the next match, and the opponents swap sides
			// unless opponent1 is "_P".
			this.defendingTeam = UnityEngine.Random.Range(0, teamCount);
			if (opponent1 != "_P") {
				var temp = opponent1;
				opponent1 = opponent2;
				opponent2 = temp;
			}
		}
		else {
			// Between rounds teams 0 and 1 trade defence.
			if ( this.defendingTeam == 0 ) { this.defendingTeam = 1; }
			else { this.defendingTeam = 0; }
		}
		
		for ( i=0; i<players.Length; i++ ) {
			thePlayer = players[i];
			if ( thePlayer != null ) { 
				if ( !roundsRemain && thePlayer.teamID != -2 ) { thePlayer.teamID = -3; }
				if ( !thePlayer.isAI && gameMode.rounds > 0 ) { serverNetwork.RPC(GameNetworkCommand.ClientUpdateRanks, thePlayer.networkPlayer, this.getDefendingTeam()); }
				if ( !roundsRemain && !thePlayer.isAI ) { serverNetwork.RPC(GameNetworkCommand.ClientInitGameOpponents, thePlayer.networkPlayer, this.opponent1, this.opponent2, 0); }
				// Characters are torn down here so the next round or match spawns fresh ones
				// through setPlayerInfo.
				if ( thePlayer.networkPlayerController ) { thePlayer.networkPlayerController.destructorImmediate(true, -2); thePlayer.networkPlayerController = null; }
				if ( !roundsRemain ) { thePlayer.cleanUpAchievements(); }
				thePlayer.resetCoolDowns();
			}
		}
		
		for ( i=0; i<this.disconnectedPlayers.Count; i++ ) {
			thePlayer = this.disconnectedPlayers[i];
			if ( thePlayer != null ) thePlayer.resetCoolDowns();
		}
		
		removeDynamicObjects();
		
		endGame(roundsRemain);
		
		Resources.UnloadUnusedAssets();
		
		// Example: the 26th completed match raises matchCount to 26, over 25, so the next start
		// moves 70 seconds out, players are warned and the master server drops the session;
		// otherwise a 10-second gap and the deploy screen follow.
		if ( !roundsRemain ) matchCount++;
		if ( !ServerScript.theInstance.isTest && matchCount > 25) {
			allowBeginGame = Time.time+70;
			notifyMatchIsClosing();
			MSConnectionServerSide.removeGameSession(this.id);
		}
		else {
			allowBeginGame = Time.time+10;
			StartCoroutine(showDeployScreenForPlayers(allowBeginGame));
		}
	}
	
	/// <summary>
	/// Coroutine that waits frame by frame until deployTime, then shows every human player the
	/// deploy screen with the defending team.
	/// </summary>
	public IEnumerator showDeployScreenForPlayers(float deployTime) {
		while ( Time.time < deployTime ) { yield return null; }
		Player thePlayer = null;
		for (var i=0; i<players.Length; i++) {
			thePlayer = players[i];
			if ( thePlayer != null && !thePlayer.isAI ) serverNetwork.RPC(GameNetworkCommand.ClientShowDeployScreen, thePlayer.networkPlayer, this.defendingTeam);
		}
	}
	
	public void notifyMatchIsClosing() {
		Player thePlayer = null;
		for ( var i=0; i<players.Length; i++ ) {
			thePlayer = players[i];
			if ( thePlayer != null && !thePlayer.isAI ) serverNetwork.RPC(GameNetworkCommand.ClientGameAboutToClose, thePlayer.networkPlayer);
		}
	}
	
	/// <summary>
	/// Submits time for humans with at least one second recorded, then clears the timer to 0 so
	/// Update restarts it when play resumes.
	/// </summary>
	public void submitTimePlayed(UnityScript.Lang.Array thePlayers)
	{
		Player p = null;
		for ( var i=0; i<thePlayers.length; i++) {
			p = thePlayers[i] as Player;
			if ( p != null && !p.isAI && p.getTimePlayed() >= 1 ) {
				submitTimePlayed(p);
				p.timePlayedTimer = 0;
			}
		}
	}
	
	/// <summary>
	/// Submits only while the timer is running and restarts it at the current time, so the next
	/// submission counts from here.
	/// </summary>
	public void submitTimePlayed(Player p)
	{
		if ( !p.isAI && p.timePlayedTimer >= 1 ) {
			MSConnectionServerSide.submitTimePlayed(p.userID, p.getTimePlayed());
			p.timePlayedTimer = Time.time;
		}
	}
	
	/// <summary>
	/// For each achievement the player holds, submits the objectives whose rule is per-session.
	/// </summary>
	public void submitAchievements(Player p) {
		if ( p.playerAchievements == null ) return;
		for ( var i = 0; i<p.playerAchievements.Length; i++) {
			if ( p.playerAchievements[i] != null ) {
				AchievementObjective theObjective = null;
				var playerAchievement = p.playerAchievements[i];
				var objectiveCount = playerAchievement.achievement.objectives.Count;
				for (var j = 0; j<objectiveCount; j++ ) {
					theObjective = playerAchievement.achievement.objectives[j];
					if ( theObjective.submissionRule == ObjectiveSubmissionRule.Session ) { 
						AchievementController.OnSubmitAchievement(p.serverID, playerAchievement, j, false);
					}
				}
			}
		}
	}
	
	public void submitScoresToServer(Player[] thePlayers) {
		for ( var i=0; i<thePlayers.Length; i++ ) {
			submitScoresToServer(thePlayers[i]);
		}
	}
	
	public void submitScoresToServer(List<Player> thePlayers) {
		for ( var i=0; i<thePlayers.Count; i++ ) {
			submitScoresToServer(thePlayers[i]);
		}
	}
	
	/// <summary>
	/// Only ranked games and players who entered play are submitted, and AI only have their
	/// earnings cleared. Humans submit with the NoPlay result, and clearing xp and honors
	/// afterwards keeps a later submission from repeating the same amounts.
	/// </summary>
	public void submitScoresToServer(Player p) {
		if ( p != null && p.teamID != -2 && p.teamID != -3 && isGameRanked ) {
			if ( !p.isAI ) {
				MSConnectionServerSide.submitProfileStats(p.userID, (int)PlayerRankingResult.NoPlay, map, gameMode.id, p.xpEarned, p.honorsEarned, p);
				submitAchievements(p);
			}
			p.xpEarned = 0;
			p.honorsEarned = 0;
		}
	}
	
	public void submitScoresToServer_FFA(Player[] thePlayers, int winner, int winner2nd, int winner3rd) {
		for ( var i=0; i<thePlayers.Length; i++ ) submitScoresToServer_FFA(thePlayers[i], winner, winner2nd, winner3rd);
	}
	
	public void submitScoresToServer_FFA(List<Player> thePlayers, int winner, int winner2nd, int winner3rd) {
		for ( var i=0; i<thePlayers.Count; i++ ) submitScoresToServer_FFA(thePlayers[i], winner, winner2nd, winner3rd);
	}
	
	/// <summary>
	/// Streaks of 4 or more also record a kill achievement. First, second and third submit full
	/// earnings; others submit earnings scaled by losingPenaltyRatio and rounded up, so 0.5 on 45
	/// xp gives 23. Exceptions are logged instead of thrown, so one failing player does not stop
	/// the rest of the loop.
	/// </summary>
	public void submitScoresToServer_FFA(Player p, int winner, int winner2nd, int winner3rd) {
		try {
			if ( p != null && p.teamID != -2 && p.teamID != -3 && isGameRanked ) {
				if ( !p.isAI ) {
					if ( p.streak>=4 ) MSConnectionServerSide.addKillAchievement(p.userID, p.streak, p.headStreak, p.knifeStreak, map, gameMode.id, p.getClassStats());
					if ( p.id == winner ) { MSConnectionServerSide.submitProfileStats(p.userID, (int)PlayerRankingResult.WinFFA, map, gameMode.id, p.xpEarned, p.honorsEarned, p); }
					else if ( p.id == winner2nd ) { MSConnectionServerSide.submitProfileStats(p.userID, (int)PlayerRankingResult.Second, map, gameMode.id, p.xpEarned, p.honorsEarned, p); }
					else if ( p.id == winner3rd ) { MSConnectionServerSide.submitProfileStats(p.userID, (int)PlayerRankingResult.Third, map, gameMode.id, p.xpEarned, p.honorsEarned, p); }
					else { MSConnectionServerSide.submitProfileStats(p.userID, (int)PlayerRankingResult.LoseFFA, map, gameMode.id, 
																	 (int)Mathf.Ceil(p.xpEarned*gameMode.losingPenaltyRatio), 
																	 (int)Mathf.Ceil(p.honorsEarned*gameMode.losingPenaltyRatio), p); }
					submitAchievements(p);
				}
				p.xpEarned = 0;
				p.honorsEarned = 0;
			}
		}
		catch (Exception) { // prevent crashes
			LogMgr.LogWarning("Exception error in submitScoresToServer_FFA");
		}
	}
	
	public void submitScoresToServer_Team(Player[] thePlayers, int winner) {
		for ( var i=0; i<thePlayers.Length; i++ ) submitScoresToServer_Team(thePlayers[i], winner);
	}
	
	public void submitScoresToServer_Team(List<Player> thePlayers, int winner) {
		for ( var i=0; i<thePlayers.Count; i++ ) submitScoresToServer_Team(thePlayers[i], winner);
	}
	
	/// <summary>
	/// Same rules as the free-for-all form, with members of the winning team getting full earnings
	/// and everyone else the scaled-down losing amounts.
	/// </summary>
	public void submitScoresToServer_Team(Player p, int winner) {
		try {
			if ( p != null && p.teamID != -2 && p.teamID != -3 && isGameRanked ) {
				if ( !p.isAI ) {
					if ( p.streak>=4 ) MSConnectionServerSide.addKillAchievement(p.userID, p.streak, p.headStreak, p.knifeStreak, map, gameMode.id, p.getClassStats());
					if ( p.teamID == winner ) { MSConnectionServerSide.submitProfileStats(p.userID, (int)PlayerRankingResult.WinTeam, map, gameMode.id, p.xpEarned, p.honorsEarned, p); }
					else { MSConnectionServerSide.submitProfileStats(p.userID, (int)PlayerRankingResult.LoseTeam, map, gameMode.id, 
																	 (int)Mathf.Ceil(p.xpEarned*gameMode.losingPenaltyRatio), 
																	 (int)Mathf.Ceil(p.honorsEarned*gameMode.losingPenaltyRatio), p); }
					submitAchievements(p);
				}
				p.xpEarned = 0;
				p.honorsEarned = 0;
			}
		}
		catch (Exception) { // prevent crashes
			LogMgr.LogWarning("Exception error in submitScoresToServer_Team");
		}
	}
	
	/// <summary>
	/// Starts a match or round and returns whether it began. From round 2 on, team players without
	/// a character are placed again. Outside map 14 it refuses when already started or, except on
	/// test servers, when any team has fewer than minPlayersRequired/teamCount active players. It
	/// then resets scores on the first round, rebuilds and broadcasts dynamic objects, starts the
	/// countdown and clock, and fires the controller's begin events.
	/// </summary>
	public bool beginGame() {
		Player p = null;
		int i;
		if ( GameModeController.round > 0 ) {
			for ( i=0; i<players.Length; i++ ) {
				p = players[i];
				if ( p != null && p.teamID >= 0 && p.networkPlayerController == null ) {
					setPlayerInfo(p.id, p.playerName, p.clanName, p.typeID, p.infantryClass, p.teamID, p.level);
				}
			}
		}
		
		if ( map != 14 ) {
			if ( gameStarted ) { return false; }
			if ( !ServerScript.theInstance.isTest ) {
				if ( teamCount > 0 ) {
					int actualMinPlayersRequired = (int)Mathf.Floor( (minPlayersRequired/teamCount) );
					for ( i=0; i<teamCount; i++ ) {
						if ( getPlayersInTeam(i) < actualMinPlayersRequired ) {
							return false;
						}
					}
				}
				else {
					if ( getPlayersInMatch() < minPlayersRequired ) {
						return false;
					}
				}
			}
		}
		
		LogMgr.Log("beginGame");
		
		isGameReady = true;
		if ( roundsPlayed == 0 ) resetKills();
		removeDynamicObjects();
		// The object set is rebuilt each time, so objects from the previous round never carry
		// over.
		this.dynamicObjects = ServerScript.initDynamicObjects(this);
		GameModeController.initStates(this.dynamicObjects.items);
		
		for ( i=0; i<players.Length; i++ ) {
			p = players[i];
			if ( p != null && !p.isAI ) {
				serverNetwork.RPC(GameNetworkCommand.ClientOnGameBeginCountDown, p.networkPlayer);
			}
		}
		
		DynamicObject dyn = null;
		for ( i=0; i<this.dynamicObjects.items.Length; i++ ) { 
			dyn = this.dynamicObjects.items[i];
			if ( dyn != null ) { ServerScript.spawnObjectForAllPlayers(dyn, this); }
		}
		
		float timer;
		// Countdown is the configured wait minus time already spent since allowBeginGame, never
		// below countDownDuration; waitBetweenMatches 30 after 12 seconds with countDownDuration
		// 10 gives 18.
		if ( GameModeController.round <= 0 )
			timer = ServerScript.theInstance.waitBetweenMatches-(Time.time-allowBeginGame);
		else
			timer = ServerScript.theInstance.waitBetweenRounds-(Time.time-allowBeginGame);
		timer = Mathf.Max(timer, ServerScript.theInstance.countDownDuration);
		
		// Recounted from the humans present; on map 14 it stays at 0.
		playerCount = 0;
		if ( map != 14 ) {
			for ( i=0; i<players.Length; i++ ) {
				p = players[i];
				if ( p != null && !p.isAI ) {
					playerCount++;
					// Clients get the full length plus countdown, and the full length alone.
					serverNetwork.RPC(GameNetworkCommand.ClientStartGameTimer, p.networkPlayer, gameTime*60f+timer, gameTime*60f);
				}
			}
		}
		gameTimer = Time.time+timer;
		timeSinceGameStarted = Time.time;
		gameStarted = true;
		updateMasterServerTimer = Time.time;
		
		if (map != 14) {
			if ( gameMode.rounds == 0 || GameModeController.round == 0 ) gameModeController.OnMatchBegin();
			if ( gameMode.rounds > 0 ) { gameModeController.OnRoundBegin(); }
		}
		
		AIPlayer.spawnPlayers();
		
		return true;
	}
	
	/// <summary>
	/// Outside map 14 resets the clock and flags; between rounds it clears deaths and death state
	/// when respawns are limited, and after a match it resets roundsPlayed and the spawn slots.
	/// </summary>
	public void endGame(bool roundsRemain) {
		//reset variables
		if ( map == 14 ) { return; }
		
		// Sets the full length, 600 for a 10-minute match, so isTimeExpired reads false until
		// Update writes a new value.
		lastTimeRemaining = gameTime*60;
		gameWinner = -1;
		gameStarted = false;
		dontAllowLateJoiners = false;
		timeSinceGameStarted = Time.time;
		
		int i;
		if ( roundsRemain ) {
			if ( respawnLimit > 0 ) {
				Player p = null;
				for (i = 0; i<players.Length; i++) {
					p = players[i];
					if ( p != null ) { p.isDead = false; p.deaths = 0; }
				}
			}
		}
		else {
			roundsPlayed = 0;
			for ( i=0; i<spawnIndex.Length; i++) { spawnIndex[i] = 0; }
		}
	}
	
	/// <summary>
	/// Sends a client joining a running match the ranks, opponents and the remaining clock,
	/// gameTime*60 minus the time since gameTimer.
	/// </summary>
	public void initializeClient(Player p) {
		if ( map != 14 && gameStarted ) {
			if ( gameMode.rounds > 0 ) serverNetwork.RPC(GameNetworkCommand.ClientUpdateRanks, p.networkPlayer, defendingTeam);
			serverNetwork.RPC(GameNetworkCommand.ClientInitGameOpponents, p.networkPlayer, opponent1, opponent2, GameModeController.round);
			serverNetwork.RPC(GameNetworkCommand.ClientStartGameTimer, p.networkPlayer, gameTime*60-(Time.time-gameTimer), gameTime*60f);
			LogMgr.Log("Initialized Player: "+p.playerName);
		}
	}
}
