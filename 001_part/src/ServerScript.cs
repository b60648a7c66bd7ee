/*
 * Runs the server side of a Unity multiplayer match. It starts the network listener and tracks
 * connected players in static tables, indexed both by server ID and by network user ID. It holds
 * up to 30 game sessions and answers client RPCs for joining, items, spawned objects, missions and
 * vote kicks, while also streaming scores to clients. Awake sets the singleton and lookup tables,
 * and Start (only in the server scene) allocates sessions and the player list, so static members
 * must not run before both. LaunchServer opens the listener with callbacks, and OnServerReady then
 * disables this component. Most handlers act on session slot 0.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class ServerScript : MonoBehaviour
{
	// =========================================================================
	// === Vars ================================================================

	public static ServerScript theInstance;

	// Listener Data
	public bool isServerScene = false;
	public bool isTest = false;
	/// <summary>
	/// When set together with incrementPorts, Start moves serverPort on by one; LaunchServer clears
	/// it.
	/// </summary>
	public bool autoStart = false;
	/// <summary>
	/// When false, removeGameSession returns at once, so sessions are neither reported to the
	/// master connection nor end the process.
	/// </summary>
	public bool autoDisconnect = true;
	public bool disableGUI = false;
	/// <summary>
	/// With autoStart, Start advances the port and wraps after 25050: 25049 becomes 25050, but
	/// 25050 becomes 25051, which is over the limit and resets to 25000.
	/// </summary>
	public bool incrementPorts = true; 
	public int serverPort = 25000;
	public string serverAddress = string.Empty;
	/// <summary>
	/// Copied into GameNetwork.sendRate when the server launches.
	/// </summary>
	public int playerUpdateRates = 6;

	/// <summary>
	/// Incremented by OnUserConnected and addPlayer; removePlayer decrements it first, before
	/// checking whether the player is valid.
	/// </summary>
	public static int playerCount;
	/// <summary>
	/// Taken in Start from the player prefab's PlayerController.maxHealth.
	/// </summary>
	public static int playerHealth;

	public GameSession gameSession;
	/// <summary>
	/// Thirty slots allocated in Start, filled by addGameSession at the session ID read from the
	/// message.
	/// </summary>
	public static GameSession[] gameSessions;
	/// <summary>
	/// Persistent objects, kept across sessions: initDynamicObjects replays them into a new
	/// session, and createObjectOnServer uses them to reject a repeated networkID.
	/// </summary>
	public static List<DynamicObject> dynamicServerObjects;

	// Server Info
	public int maxConnections = 200;
	public string serverName = "New Server";

	/// <summary>
	/// Set by Update just before it quits an idle server.
	/// </summary>
	public static bool isShuttingDown = false;

	// Match Settings
	public float countDownDuration = 15; // How long in seconds the intro should last
	public float waitBetweenMatches = 60; // How long in seconds the scoreboard is shown after a match (used for server controller to auto restart next match)
	public float waitBetweenRounds = 20; // How long in seconds the scoreboard is shown in between rounds (just DM right now)

	// Secret Key
	public string secretKey;

	// VoteKick Vars
	public bool isVoting = false;
	public int playerToKick;
	public int totalVotes = 0;
	public int votesToKick = 0;
	/// <summary>
	/// Count of yes votes needed; computed in requestVoteKick and compared against votesToKick in
	/// timeOutVoteKick.
	/// </summary>
	private int votesRequired;
	public string voteKickReason;
	public int voteKickReasonID = 0;
	/// <summary>
	/// Fraction applied to player counts when computing votesRequired.
	/// </summary>
	public float voteKickLimit;
	/// <summary>
	/// Seconds a vote stays open before timeOutVoteKick closes it.
	/// </summary>
	public float voteKickTime;
	/// <summary>
	/// Index of the latest entry written to playersKicked; -1 before any kick, so isKicked scans
	/// nothing.
	/// </summary>
	private int playersKicked_itr = -1;
	/// <summary>
	/// Ring of kicked user IDs (200 entries from Awake); kickPlayer wraps the write index back to 0
	/// at the end.
	/// </summary>
	public int[] playersKicked;
	/// <summary>
	/// Next Time.time at which OnSerializeNetworkView sends scores, keeping that send to about once
	/// every 0.5 seconds.
	/// </summary>
	private float lastUpdate;

	// Match System Required
	string[] gameTypes;

	Vector2 scrollPosition;

	/// <summary>
	/// Set by OnServerReady; while false, Update quits the process 60 seconds after start.
	/// </summary>
	private bool isServerStarted;
	/// <summary>
	/// Server-wide cooldown for vote kick requests, pushed 2 seconds ahead on each accepted
	/// request.
	/// </summary>
	private float allowVoteKickTime;
	/// <summary>
	/// One cached ConsumableBehavior per item ID, sized to InventoryController.itemList in Start
	/// and filled lazily by server_useItem.
	/// </summary>
	private ConsumableBehavior[] consumableBehaviors;
	/// <summary>
	/// Reference time for the idle-shutdown check in Update.
	/// </summary>
	private float timeSinceGameStarted;
	/// <summary>
	/// Lets OnArenaObjectsInitialized call OnMatchReady only once.
	/// </summary>
	private bool isReady;

	/// <summary>
	/// Hands out server IDs through add and frees them through remove; players is taken from its
	/// items array once in Start.
	/// </summary>
	private static GenericList<Player> playerList;
	public static Player[] players;
	/// <summary>
	/// Direct lookup from NetworkUser.id to Player, with 10000 slots filled by OnUserConnected and
	/// cleared by OnUserDisconnected.
	/// </summary>
	private static Player[] playerByNetworkID;

	[NonSerialized]
	public GameNetwork network;


	// First is called
	public virtual void Awake ()
	{
		// Set first so the static helpers can reach this component.
		theInstance = this;
		dynamicServerObjects = new List<DynamicObject> ();
		playersKicked = new int[200];
		// Starts the 60-second idle window that Update checks.
		timeSinceGameStarted = Time.time;
		network = GetComponent (typeof(GameNetwork)) as GameNetwork;
		// Lifts the frame cap here; Start and LaunchServer set their own rates later.
		Application.targetFrameRate = -1;
		// Allocated for every scene, because getPlayer indexes it without a null check.
		playerByNetworkID = new Player[10000];
		// Registers this component's RPC methods with the network layer.
		NetworkFunctions.network.RegisterNetworkMethods (this);
	}

	public virtual void Start ()
	{
		// Client scenes stop here, leaving gameSessions and players null, so the handlers below
		// expect the server scene.
		if (!isServerScene)
			return;
     
		gameSessions = new GameSession[30];
		playerList = new GenericList<Player> ();
		// Handlers index this array directly by the server ID sent from clients.
		players = playerList.items;

		Camera.main.backgroundColor = new Color (0.3f, 0.3f, 0.3f);

		gameTypes = new string[5];
		gameTypes [0] = "Free For All";
		gameTypes [1] = "Last Man Standing";
		gameTypes [2] = "Team Deathmatch";
		gameTypes [3] = "Attack & Defend";
		gameTypes [4] = "Demolition";

		// Indexed by item ID, so it has the same length as the item list.
		consumableBehaviors = new ConsumableBehavior[InventoryController.itemList.Length];

		playerHealth = ((PlayerController) ClientScript.theInstance.playerPrefab.GetComponent (typeof(PlayerController))).maxHealth;

		// Keeps the server cheap while idle; LaunchServer raises it to 40 once serving.
		Application.targetFrameRate = 20;
		QualitySettings.currentLevel = QualityLevel.Fastest;

		if (autoStart && incrementPorts) {
			serverPort++;
			if (serverPort > 25050)
				serverPort = 25000;
		}

		Resources.UnloadUnusedAssets();
	}

	public virtual void Update() 
	{
		// Quits when the server scene has not reached OnServerReady within 60 seconds; the reset
		// timestamp avoids repeating the check every frame while quitting.
		if(isServerScene && !isServerStarted && Time.time - timeSinceGameStarted > 60)
		{
			timeSinceGameStarted = Time.time;
			isShuttingDown = true;
			Debug.Log("Shuting Down...");
			Application.Quit();

		}
	}

	public virtual void LaunchServer ()
	{
		Physics.solverIterationCount = 0;
		Time.fixedDeltaTime = 0.02f;
		Application.targetFrameRate = 40;

		// Player state is sent at playerUpdateRates per second.
		GameNetwork.sendRate = playerUpdateRates;

		// Cleared so a later Start does not increment the port again.
		autoStart = false;

		// Initialize netowrk listener
		network.InitializeServer (maxConnections, serverPort, 
			new GameNetworkEventListener (OnServerReady),
			new GameNetworkUserConnectionEventListener (OnUserConnected), 
			new GameNetworkUserConnectionEventListener (OnUserDisconnected), 
			new GameNetworkStateUpdateEventListener (OnSerializeNetwork), 
			new GameNetworkUserStateUpdateEventListener (OnSerializeNetworkUser));

		// Prepares the pool of player objects from the same prefab whose health Start read.
		DynamicObjectPooler.InitPlayerPool ((PlayerController) ClientScript.theInstance.playerPrefab.GetComponent (typeof(PlayerController)), true);

		// With disableGUI, rendering is turned off on a headless-style server.
		if (disableGUI && Camera.main != null)
			Camera.main.enabled = false;

		Resources.UnloadUnusedAssets();
	}

	// Senders
	public virtual void OnServerReady ()
	{
		// Disabling the component stops Update, so the idle shutdown can no longer fire once the
		// server is ready.
		enabled = false;
		isServerStarted = true;
		LogMgr.Log ("Server initialized and ready");

		// Tells the master connection that this server is up.
		MSConnectionServerSide.sendServerStarted();
	}

	public virtual void OnUserConnected (NetworkUser user)
	{
		LogMgr.Log ("User Connected: " + user.id);
		playerCount++;
		Player p = new Player (user);
		// The slot index returned by playerList becomes the server ID that clients send back in
		// later RPCs.
		p.serverID = playerList.add (p);
		playerByNetworkID [user.id] = p;
		// Tells the client its server ID.
		network.RPC (GameNetworkCommand.SERVERID, user, (p.serverID));
	}

	public virtual void OnUserDisconnected (NetworkUser user)
	{
		LogMgr.Log ("User Disconnected: " + user.id);
		// removePlayer accepts null, so a user with no entry here only changes playerCount.
		removePlayer (playerByNetworkID [user.id]);
		playerByNetworkID [user.id] = null;
	}

	public static void disconnectPlayer(Player p) 
	{
		// AI players and players without a network endpoint are skipped; for others the client is
		// asked to close first, then the server closes the connection.
		if (p != null && !p.isAI && p.networkPlayer != null) {
			theInstance.network.RPC (GameNetworkCommand.REQUEST_CLOSE_CONNECTION, p.networkPlayer);
			theInstance.network.CloseConnection (p.networkPlayer, true);
		}
	}

	public static void removePlayer (Player p)
	{
		playerCount--;
		// A player whose serverID is already NO_ID has been removed before, so a repeated call
		// frees nothing a second time.
		if (p != null && p.serverID != GameConfigs.NO_ID) {
			if (p.serverID < 0 || p.serverID >= players.Length)
				return;

			{
				// Unlinks the connection object from the player before destroying it.
				if (p.networkConnection != null) {
					p.networkConnection.setPlayer (null);
					Destroy (p.networkConnection.gameObject);
				}
			}

			// The player is taken out of its session first, and its server ID is freed last.
			if (p.id != GameConfigs.NO_ID && p.sessionID >= 0 && p.sessionID < gameSessions.Length) {
				GameSession gs = gameSessions [p.sessionID];
				if (gs != null)
					gs.removePlayer (p);
			}


			playerList.remove (p.serverID);
			// Marking the ID as NO_ID lets later calls recognise the player as already removed.
			p.serverID = GameConfigs.NO_ID;
		}
	}

	public virtual void addPlayer(Player p) 
	{
		if (p != null) {
			playerCount++;
			// Registers a player without a network user, so it gets a server ID but no
			// playerByNetworkID entry and getPlayer cannot find it.
			p.id = -2;
			p.serverID = playerList.add (p);
		}
	}
		
	// COORDINATED SUBMIT FROM SERVER TO CLIENT
	public virtual void OnSerializeNetworkView (BitStream stream, NetworkMessageInfo info)
	{
		// Only the writing server sends. Each call writes a flag, and only every 0.5 seconds is it
		// true and followed by data. Teams then go as a char count plus int scores, and session
		// player slots as a char count plus int scores, with 0 for empty slots.
		if(Network.isServer && stream.isWriting)
		{
			GameSession gs = gameSessions[0];
			bool checking = false;

			// Readers must check the flag before reading anything more.
			if (Time.time > lastUpdate) {
				lastUpdate = Time.time + 0.5f;
				checking = true;
			}

			stream.Serialize(ref checking);

			if (checking) {
				int i = 0;
				int teams = 0;
				char teamCount = '0';
				int pla = 0;

				teams = gs.teamScore.Length;
				teamCount = (char) teams;
				stream.Serialize(ref teamCount);
				for(i = 0; i < teams; i++) {
					pla = gs.teamScore[i];
					stream.Serialize(ref pla);
				}

				Player p = null;
				teams = gs.players.Length;
				teamCount = (char)teams;
				stream.Serialize(ref teamCount);
				for(i = 0; i < teams; i++) {
					p = gs.players[i];
					if(p != null)
						pla = p.score;
					else
						pla = 0;
					stream.Serialize(ref pla);
				}
			}
		}
	}

	/// <summary>
	/// Writes the session 0 scores with per-field delta keys and returns false when there is no
	/// session or a delta write fails. For example, with 2 teams and slots 0 and 3 occupied, it
	/// writes 2, team0@deltaID, team1@deltaID+1, true, 0, score@deltaID+4, true, 3,
	/// score@deltaID+5, false.
	/// </summary>
	public virtual bool OnSerializeNetwork(BitSerializer stream, GameNetworkMessageInfo info, int deltaID) 
	{
		if (network.isServer && stream.isWriting) {
			GameSession gs = gameSessions [0];
			if (gs) {
				byte teams = 0;
				byte teamCount = 0;
				short pla = 0;

				teamCount = (byte)gs.teamScore.Length;
				stream.Serialize (ref teamCount);
				for (teams = 0; teams < teamCount; teams++) {
					pla = (short)gs.teamScore [teams];
					if (!stream.Serialize (ref pla, (deltaID + teams)))
						return false;
				}

				Player p = null;
				teamCount = (byte)gs.players.Length;
				bool exists = true;
				// Player delta keys start at deltaID + 4, leaving four keys for team scores.
				int pi = deltaID + 4;
				for (teams = 0; teams < teamCount; teams++) {
					p = gs.players [teams];
					// Empty slots and players whose id is -1 are left out; each sent entry carries
					// its slot index so the reader can place it.
					if (p != null && p.id != -1) {
						pla = (short)p.score;
						stream.Serialize (ref exists);
						stream.Serialize (ref teams);
						if (!stream.Serialize (ref pla, pi))
							return false;
						pi++;
					}
				}

				// The false flag ends the player list for the reader.
				exists = false;
				stream.Serialize (ref exists);
				return true;
			}
		}
		return false;
	}

	public virtual bool OnSerializeNetworkUser (NetworkUser user,
		BitSerializer stream,
		GameNetworkMessageInfo info,
		bool isSlowSyncing)
	{
		// Unknown users produce no data.
		Player p = null;
		p = getPlayer (user);
		if (p == null)
			return false;

		// The player ID is written first, and on reading it must match this user's player, so data
		// cannot be applied to another player.
		if (stream.isWriting) {
			// server write
			stream.WriteInt16 ((short)p.id);
		}
		else 
		{
			short pID = stream.ReadInt16 ();
			if (pID == GameConfigs.NO_ID || pID != p.id)
				return false;
		}

		if (!stream.Serialize (ref info.timestamp, 0))
			return false;

		// Incoming data older than the user's last applied timestamp is skipped, yet the method
		// still returns true; writing always goes through to the player's connection object.
		if (stream.isWriting || info.timestamp > user.lastUpdate) {
			if (stream.isReading)
				user.lastUpdate = info.timestamp;
			if (p.networkConnection == null)
				return false;

			if (!p.networkConnection.OnSerializeNetworkObject (stream, info, isSlowSyncing, 1))
				return false;

		} else if (stream.isWriting)
			return false;
		
		return true;
	}

	// Data Observer
	public static void removeGameSession (int id)
	{
		// Non-forced removal.
		removeGameSession (id, false);
	}

	public static void removeGameSession (int id, bool force)
	{
		// The forced path quits the whole process. The non-forced path asks the master connection
		// to remove the session, unless a connected player has adminRole 4, in which case nothing
		// happens.
		if (!theInstance.autoDisconnect)
			return;

		if (!force) {	
			foreach (Player p in ServerScript.players) {
				if (p != null && p.adminRole == 4)
					return;
			}
		}

		if (force)
			Application.Quit ();
		else
			MSConnectionServerSide.removeGameSession (id);
	}

	public static void logToClient (string log)
	{
		NetworkFunctions.theInstance.logToClient (log);
	}

	public static void addGameSession (BinaryStream b)
	{
		// Negative values are not checked here; IDs at or above 30 are ignored.
		int sessionID = b.ReadInt16();
		if (sessionID >= gameSessions.Length)
			return;
		else if (gameSessions [sessionID])
			removeGameSession (sessionID, true);

		GameSession gs = Instantiate(theInstance.gameSession);
		// C# evaluates arguments left to right, so this argument list fixes the order in which
		// fields are read from the stream.
		gs.init (sessionID, b.ReadString (), b.ReadByte(), b.ReadByte(), b.ReadByte(),
            b.ReadInt16(), b.ReadInt16(), b.ReadInt32 (), b.ReadInt16(), b.ReadBoolean (), 
			b.ReadBoolean (), b.ReadByte(), b.ReadString (),
			b.ReadString ());
		gameSessions [sessionID] = gs;
		gs.gameObject.name = "GameSession";
	}

	public static void updatePlayerEquipedItems (BinaryStream b, int dataSize)
	{
		// The 4-byte server ID comes first, so the item payload is dataSize - 4 bytes.
		int serverID = b.ReadInt32 ();

		if (serverID >= players.Length)
			return;

		int dataStart = b.position;

		Player p = players [serverID];
		if (p != null) {
			int sessionID = p.sessionID;
			if (sessionID < 0 || sessionID >= gameSessions.Length)
				return;
			GameSession gs = gameSessions [sessionID];
			if (gs) {
				// A raw copy of the payload is stored on the player, then the stream is rewound so
				// InventoryController parses the same bytes.
				p.equipedItemData = b.Read (dataSize - 4);
				b.position = dataStart;
				InventoryController.theInstance.updatePlayerEquipedItems (p, b);
				gs.updatePlayerEquipedItems (p);
				// Time played is submitted only once getTimePlayed reaches 1.
				if (p.getTimePlayed () >= 1f) {
					gs.submitTimePlayed (p);
				}
			}
		}
	}

	public virtual void useItem_ACK (BinaryStream b)
	{
		// Acknowledges an item use. The slot becomes usable again, and its count is replaced with
		// the value in the message.
		int serverID = b.ReadInt32();
		int equipmentID = b.ReadInt16();
		int slotID = b.ReadByte();
		int newInventoryCount = b.ReadInt16();

		if (serverID >= players.Length || serverID < 0)
			return;

		Player p = players [serverID];

		if (p == null)
			return;

		// slotID is not range-checked against the player's slot arrays.
		p.isEquippedItemReady [slotID] = true;
		p.equipedItems [slotID].count = newInventoryCount;
	}

	public virtual bool isKicked (int userID)
	{
		int i = 0;
		for (; i <= playersKicked_itr; i++) {
			if (playersKicked [i] == userID)
				return true;
		}
		return false;
	}

	public virtual void kickPlayer (int sessionID, int userID)
	{
		// The user is recorded in the kick ring before the session is checked, so joins are
		// refused even when no session matches.
		playersKicked_itr++;
		if (playersKicked_itr == playersKicked.Length) {
			playersKicked_itr = 0;
		}
		playersKicked [playersKicked_itr] = userID;

		if (sessionID < 0 || sessionID >= gameSessions.Length)
			return;
		GameSession gs = gameSessions [sessionID];
		// Every connection in the session that belongs to this user ID is closed.
		foreach (Player p in gs.players) {
			if (p != null && p.userID == userID) {
				network.CloseConnection (p.networkPlayer, true);
			}
		}
	}

	public virtual void startVoteKick(int serverID, int userID) {
		// An initiator with an admin role kicks at once, through the master connection and locally
		// in session 0, without a vote.
		if (serverID < 0 || serverID >= players.Length)
			return;

		Player initPlayer = players[serverID];

		LogMgr.Log("Starting VoteKick...");

		if (initPlayer.adminRole > PlayerAdminRole.None) {
			MSConnectionServerSide.kickPlayer(userID, initPlayer.userID, voteKickReason);
			kickPlayer(0, userID);
			return;
		}

		// The initiator counts as having voted.
		initPlayer.voted = true;

		playerToKick = userID;

		isVoting = true;

		Player p = null;

		for (int i = 0; i < players.Length; i++) {		
			p = players [i];
			if (p != null && !p.isAI && p.teamID != -2) {
				if (p.userID == userID) {
					// The target is excluded from the vote and protected from new requests for 300
					// seconds.
					p.allowVoteKickTime = Time.time + 300;
					continue;
				}

				// Human players whose teamID is not -2 are told who started the vote, the target,
				// the reason ID, the votes needed and the duration.
				network.RPC (GameNetworkCommand.VOTEKICK_BEGIN, p.networkPlayer, initPlayer.id, playerToKick, voteKickReasonID, votesRequired, voteKickTime);
			}
		}

		// The coroutine decides the result.
		StartCoroutine(timeOutVoteKick(initPlayer.userID));
	}

	public virtual IEnumerator timeOutVoteKick(int initiatorGamerID)
	{
		LogMgr.Log ("TimeoutVoteKick()");

		float timestamp;

		timestamp = Time.time;

		// Checks once a second and ends early as soon as enough yes votes arrive.
		while (Time.time - timestamp < voteKickTime && votesToKick < votesRequired) {
			yield return new WaitForSeconds(1);
		}

		GameSession gameSession = gameSessions[0];

		// Example: with votesRequired 4 and votesToKick 4, the kick passes even if time remained.
		bool votedToKick = (votesToKick >= votesRequired);

		LogMgr.Log ("VoteKick Ended: "+votedToKick+" ("+"Y:"+votesToKick+"/"+votesRequired + " N:"+(totalVotes-votesToKick)+")");

		// The master connection is told only when session 0 has no opponent1 or opponent2 set; the
		// local kick below still happens.
		if (votedToKick && gameSession.opponent1 == string.Empty && gameSession.opponent2 == string.Empty)
			MSConnectionServerSide.kickPlayer (playerToKick, initiatorGamerID, voteKickReason);

		Player[] players = gameSession.players;
		Player p = null;

		int i = 0;
		for (; i < players.Length; i++) {		
			p = players [i];
			if (p != null && !p.isAI) {
				// Voting flags are cleared for all humans; the result goes to everyone except the
				// target and players whose teamID is -2.
				p.voted = false;
				if(p.teamID != -2 && p.userID != playerToKick)
					network.RPC (GameNetworkCommand.VOTEKICK_END, p.networkPlayer, votedToKick);
			}
		}

		// The target ID is copied before the state is reset, because the kick runs 5 seconds
		// later.
		int lastPlayerKicked = playerToKick;
		isVoting = false;
		votesToKick = 0;
		totalVotes = 0;
		playerToKick = GameConfigs.NO_ID;

		if (votedToKick) {
			yield return new WaitForSeconds(5);
			kickPlayer(0, lastPlayerKicked);
		}
	}

	public virtual void submitObjectiveProgressToClient (int serverID, int achievementID, int objectiveID, int progress)
	{
		// serverID is not range-checked here.
		Player p = players [serverID];
		if (p == null)
			return;
		NetworkFunctions.network.RPC (GameNetworkCommand.SUBMIT_OBJECTIVE_PROGRESS, p.networkPlayer, 
			achievementID, objectiveID, progress);
	}

	[RPC]
	public virtual void submitObjectiveProgressToServer(int userID, int achievementID, int objectiveID, int progress, bool isFailed, GameNetworkMessageInfo info)
	{
		GameSession gameSession = gameSessions [0];

		// userID is used as the slot index in session 0, and the message must come from that
		// slot's own connection.
		Player p = gameSession.players [userID];
		if (p == null || !info.IsFrom(p.networkPlayer))
			return;

		PlayerAchievement pa = p.GetOrAddPlayerAchievement (achievementID);

		if (pa == null)
			return;

		// Only objectives owned by the client may be advanced from the client.
		if (pa.achievement.objectives [objectiveID].owner != ObjectiveControl.Client)
			return;

		pa.objectiveProgress [objectiveID] = progress;

		MSConnectionServerSide.submitObjectiveProgress (userID, pa, objectiveID, isFailed);
	}

	[RPC]
	public virtual void requestVoteKick (int serverID, int kickGamerID, int reasonID, string reason, string key)
	{
		// Requests are declined while a vote runs or during the 2-second cooldown. Requests whose
		// key does not match the sender's signed data are dropped without reply.
		Player initPlayer = players [serverID];
		if (isVoting) {
			if(initPlayer != null)
				network.RPC (GameNetworkCommand.VOTEKICK_DECLINED, initPlayer.networkPlayer, ((int) VoteKickZippedData.VOTE_IN_PROGRESS));
		} else if (Time.time < allowVoteKickTime) {
			if(initPlayer != null)
				network.RPC (GameNetworkCommand.VOTEKICK_DECLINED, initPlayer.networkPlayer, ((int) VoteKickZippedData.REQUESTED_TOO_SOON));
		} else if (initPlayer != null && initPlayer.signedData.key == key) {
			if (initPlayer.teamID == -2)
				return;
			// More than 10 attempts from the same player are silently ignored.
			initPlayer.voteKickAttempts++;
			if (initPlayer.voteKickAttempts > 10)
				return;
			Player p;
			bool playerExists = false;

			// Counts eligible human voters other than the initiator and the target, whose voted
			// flag is set so they cannot vote. Players whose teamID is -2 are skipped.
			votesRequired = 0;
			int i;
			for (i = 0; i < players.Length; i++) {
				p = players [i];
				// reset the voting
				if (p != null && !p.isAI) {

					if (p.teamID == -2)
						continue;

					if (p.userID == kickGamerID) {
						playerExists = true;

						// Admins and targets still inside their 300-second protection are refused.
						if (p.adminRole > PlayerAdminRole.None || Time.time < p.allowVoteKickTime) {
							network.RPC (GameNetworkCommand.VOTEKICK_DECLINED, initPlayer.networkPlayer, ((int) VoteKickZippedData.PLAYER_NOT_REQUESTABLE));
							return;
						}

						p.voted = true;

					} else if (p.id != initPlayer.id) {
						votesRequired++;
						p.voted = false;
					}
				}
			}

			GameSession session = gameSessions [0];
			// The larger of ceil(limit × minPlayers − 2) and floor(limit × voters) is used. For
			// example, limit 0.5, minPlayers 8 and 9 voters give max(2, 4) = 4, which is allowed;
			// 6 voters give max(2, 3) = 3, which is declined below.
			votesRequired = ((int)Mathf.Max(Mathf.Ceil(voteKickLimit * session.gameMode.minPlayers - 2), Mathf.Floor (voteKickLimit * votesRequired)));
			if (votesRequired < 4) {
				network.RPC (GameNetworkCommand.VOTEKICK_DECLINED, initPlayer.networkPlayer, ((int) VoteKickZippedData.NOT_ENOUGH_PLAYERS));
			} else {
				// If the target is not on the server, the request ends without a reply.
				if (!playerExists)
					return;

				LogMgr.Log ("VoteKick Requested for "+kickGamerID);

				allowVoteKickTime = Time.time + 2f;
				// The vote is handed to the master connection; the reason is kept for the kick and
				// the announcements.
				MSConnectionServerSide.voteKick (serverID, initPlayer.userID, kickGamerID);
				voteKickReason = reason;
				voteKickReasonID = reasonID;
			}
		}
	}


	[RPC]
	public virtual void voteKick (int serverID, bool decision, string key)
	{
		// Each player may vote once per vote, enforced by the voted flag, and must present their
		// signed key.
		if(!isVoting)
			return;

		Player p = players [serverID];
		if (p == null || p.voted || p.signedData.key != key)
			return;

		p.voted = true;
		totalVotes++;

		if (decision)
			votesToKick++;

		GameSession gameSession = gameSessions [0];
		Player[] sessionPlayers = gameSession.players;
		foreach (Player i in sessionPlayers) {
			// The updated yes and no counts go to every human except the target and players whose
			// teamID is -2.
			if (i != null && !i.isAI && i.teamID != -2 && i.userID != playerToKick) {
				network.RPC (GameNetworkCommand.VOTEKICK_COUNT, i.networkPlayer, votesToKick, totalVotes - votesToKick);
			}
		}
	}

	[RPC]
	public virtual void OnArenaObjectsInitialized ()
	{
		// Clients ignore this call, and on the server it triggers OnMatchReady only once.
		if(isReady || network.isClient)
			return;

		isReady = true;
		gameSessions[0].OnMatchReady();
	}
		// COMMANDS
	[RPC]
	public virtual void spawnOperable (int serverID, int spawnItemID, string controllerScriptName, Vector3 position, Quaternion rotation)
	{
		Player p = players [serverID];
		if (p != null) {
			// The cooldown applies only when the feature flag is on and an item ID is given;
			// passing it sends the spawn request to the master connection.
			if (FeatureManager.operableCooldown && spawnItemID != GameConfigs.NO_ID && !p.activateCoolDown(spawnItemID))
				return;
			MSConnectionServerSide.spawnOperable (p, spawnItemID, controllerScriptName, position, rotation);
		}
	}

	public virtual void createOperable (BinaryStream b)
	{
		// The read order must match the sender's field order.
		int serverID = b.ReadInt32 ();
		int spawnItemID = b.ReadInt32 ();
		int team = b.ReadByte();
		string controllerScriptName = b.ReadString ();
		Vector3 newPosition = b.ReadVector3 ();
		Quaternion newRotation = Quaternion.Euler (b.ReadVector3 ());

		if (serverID >= players.Length || serverID < 0)
			return;

		Player p = players [serverID];
		if (p == null)
			return;

		// The object gets a 60-second auto-destruct, takes the player's team, and its health comes
		// from the item or the default.
		DynamicObject d = createObject ("Spawned Operable", GameConfigs.NO_ID, spawnItemID, 
			string.Empty, GameConfigs.NO_ID, 60f, GameConfigs.NO_ID, p.teamID, 0, -1, team, newPosition,
			newRotation, controllerScriptName, false, false);

		if (d == null)
			return;

		d.owner = p.id;

		spawnObjectForAllPlayers (d, gameSessions [0]);

		// The new object is operated at once on behalf of the player who spawned it.
		NetworkFunctions.theInstance.OnOperate (serverID, d.id, 0);
	}

	[RPC]
	public virtual void createObjectOnServer (string name, int networkID, int spawnItemID, string tagName, float respawnTime, float autoDestructTime, int health, int team, int state, int tier, int level, Vector3 position, Quaternion rotation, string controllerScriptName, bool persistent, bool objective)
	{
		// For a persistent object with a network ID, a second create is refused with a warning.
		if (persistent && networkID != GameConfigs.NO_ID) {
			DynamicObject d = null;
			for (int i = 0; i < dynamicServerObjects.Count; i++) {
				d = dynamicServerObjects [i];
				if (d != null && d.networkID == networkID) {
					LogMgr.LogWarning ("Network object already exists: " + networkID);
					return;
				}
			}
		}

		int id = 0;
		// Team types map to team IDs: None is -1, Blue 0, Red 1, and Attacker or Defender are
		// resolved through session 0.
		TeamType tt = (TeamType)team;

		if (tt == TeamType.None) {
			id = -1;
		} else if (tt == TeamType.Blue) {
			id = 0;
		} else if (tt == TeamType.Red) {
			id = 1;
		} else if (tt == TeamType.Attacker) {
			id = gameSessions [0].getAttackingTeam ();
		} else if (tt == TeamType.Defender) {
			id = gameSessions [0].getDefendingTeam ();
		}

		DynamicObject createdObject = createObject(name, networkID, spawnItemID, tagName, respawnTime, autoDestructTime, health, id, state, tier, level, position,
			rotation, controllerScriptName, persistent, objective
		);

		if (createdObject == null)
			return;

		spawnObjectForAllPlayers (createdObject, gameSessions [0]);
	}

	public virtual DynamicObject createObject (
		string name,
		int networkID,
		int spawnItemID,
		string tagName,
		float respawnTime,
		float autoDestructTime,
		int health,
		int teamID,
		int state,
		int tier,
		int level,
		Vector3 position,
		Quaternion rotation,
		string controllerScriptName,
		bool persistent,
		bool objective
	) {
		// Grab game session (For Now, only one game session per server)
		GameSession gs = gameSessions [0];

		// Returns null when session 0 is missing.
		if (gs != null) {
			DynamicObject d = null;

			d = new DynamicObject();
			// The ID is the slot index in the session's dynamic object list.
			d.id = gs.dynamicObjects.add(d);
			if(persistent)
				dynamicServerObjects.Add(d);

				d.health = health;

				InventoryItem item = null;

				if(spawnItemID > GameConfigs.NO_ID)
				{
					item = InventoryController.itemList[spawnItemID];
				// When the caller passes NO_ID for health, the item's spawnable health is used if
				// there is one, and otherwise 10000000.
				if(d.health == GameConfigs.NO_ID && item.spawnableData != null)
						d.health = item.spawnableData.health;
				}

			if(d.health == GameConfigs.NO_ID)
				d.health = 10000000;

				d.networkID = networkID;
				d.owner = GameConfigs.NO_ID;
				d.rotation = rotation;
				d.position = position;

			// The original values are what initDynamicObject restores when the object is replayed
			// into a later session.
			d.originalHealth = d.health;
			d.originalRotation = rotation;
			d.originalPosition = position;

				d.item = item;
				d.respawnTimer = Time.time;

			// NO_ID selects the defaults of 30 seconds for respawn and 60 for auto-destruct.
			if (respawnTime == GameConfigs.NO_ID)
					d.respawnTime = 30;
				else
					d.respawnTime = respawnTime;

			if (autoDestructTime == GameConfigs.NO_ID)
					d.autoDestructTime = 60;
				else
					d.autoDestructTime = autoDestructTime;

				d.tier = tier;
				d.level = level;

				d.defaultState = state;
				d.objective = objective;
				d.controllerScriptName = controllerScriptName;
				d.tag = tagName;
				d.teamID = teamID;
				d.name = name;

			// The scene object is built only after all data fields are set, because
			// createSpawnable copies them.
			theInstance.createSpawnable(d, gs);
			return d;
		}
		return null;
	}

	[RPC]
	public virtual void pickupPackage (int packageID, int thePlayerServerID)
	{
		// serverID is not range-checked; a player with no session fails at the session lookup.
		Player p = players [thePlayerServerID];
		if (p == null)
			return;
		
		GameSession gs = gameSessions [p.sessionID];
		if (gs == null)
			return;

		gs.pickupPackage (packageID, p);
	}

	public virtual void joinGameSession (int sessionID, int serverID, int userID, int version, int role, int sig_version, string displayName, string clan, int xp, string key)
	{
		// The signature covers the user ID, role and these fields, checked with the server's
		// secretKey; a failed check or a kicked user closes the connection.
		SignedData sd = new SignedData ();
		sd.version = sig_version;
		sd.displayName = displayName;
		sd.clan = clan;
		sd.xp = xp;
		sd.key = key;

		// Check if player is authenticated through authentication server
		if (sd.verify (userID, role, secretKey) && !isKicked (userID))
			addPlayerToGameSession (sessionID, serverID, userID, version, role, sd);
		else 
		{
			LogMgr.LogWarning ("Player Kicked: " + userID);
			Player p = players[serverID];
			if(p != null)
				network.CloseConnection (p.networkPlayer, true);
		}
	}

	[RPC]
	public virtual void joinGameSession_signed(int sessionID, int serverID, int userID, int version, int role, NetworkViewID viewID1, 
		int sig_version, string displayName, string clan, int xp, string key)
	{
		// Same as joinGameSession, except the client supplies the view ID used for the player.
		SignedData sd = new SignedData ();
		sd.version = sig_version;
		sd.displayName = displayName;
		sd.clan = clan;
		sd.xp = xp;
		sd.key = key;

		// Check if player is authenticated through authentication server
		if (sd.verify (userID, role, secretKey) && !isKicked (userID))
			addPlayerToGameSession (sessionID, serverID, userID, version, role, sd, viewID1);
		else  
		{
			LogMgr.LogWarning ("Player Kicked: " + userID);
			Player p = players[serverID];
			if(p != null)
				network.CloseConnection (p.networkPlayer, true);
		}
	}

	public virtual void joinGameSession_AI(int sessionID, int serverID, int userID, int version, int role)
	{
		// AI joins skip signature checks, are refused only by the kick list, and get null signed
		// data.
		if (isKicked (userID))
		{
			LogMgr.LogWarning ("Player Kicked: " + userID);
			Player p = players[serverID];
			if(p != null)
				network.CloseConnection (p.networkPlayer, true);
		}
		else
			addPlayerToGameSession (sessionID, serverID, userID, version, role, null);
	}

	[RPC]
	public virtual void setPlayerMissions (int serverID, int achievementID1, int achievementID2, int achievementID3)
	{
		//network completely reset?
		if(players == null)
			return;

		Player p = players[serverID];
		if(p == null)
			return;

		PlayerAchievement pa = null;
		int missionID;
		// Missions not among the three new IDs are unregistered before the slots are refilled.
		for(int i = 0; i < p.playerMissions.Length; i++)
		{
			if(p.playerMissions[i] != null)
			{
				missionID = p.playerMissions[i].achievement.id;

				if (missionID != achievementID1 && missionID != achievementID2 && missionID != achievementID3)
					p.unregisterMission (i);
			}
		}

		// A slot keeps its previous entry when the achievement lookup returns null.
		pa = p.GetOrAddPlayerAchievement (achievementID1, true);
		if (pa != null)
			p.playerMissions [0] = pa;

		pa = p.GetOrAddPlayerAchievement (achievementID2, true);
		if (pa != null)
			p.playerMissions [1] = pa;

		pa = p.GetOrAddPlayerAchievement (achievementID3, true);
		if (pa != null)
			p.playerMissions [2] = pa;
	}

	[RPC]
	public virtual void updatePlayerKey (int serverID, int role, int sig_version, string displayName, string clan, int xp, string key)
	{
		Player p = players [serverID];
		if (p == null)
			return;

		SignedData sd = new SignedData ();
		sd.version = sig_version;
		sd.displayName = displayName;
		sd.clan = clan;
		sd.xp = xp;
		sd.key = key;

		// On success the stored signed data and admin role are replaced; on failure the connection
		// is closed.
		if (sd.verify (p.userID, role, secretKey)) {
			LogMgr.Log ("Player key updated: " + p.userID);
			p.signedData = sd;
			p.adminRole = role;
		} else {
			LogMgr.LogWarning ("Player Kicked: " + p.userID);
			network.CloseConnection (p.networkPlayer, true);
		}
	}

	public virtual void addPlayerToGameSession (int sessionID, int serverID, int userID, int version, int role, SignedData signedData)
	{
		if (sessionID < 0 || sessionID >= gameSessions.Length)
			return;
		
		GameSession gameSession = gameSessions[sessionID];
		Player p = players[serverID];

		// Only a player not yet in any session joins; otherwise the client is asked to close.
		// Setting voted keeps a player who joins mid-vote from voting.
		if (gameSession != null && p != null && p.sessionID == GameConfigs.NO_ID) {
			p.signedData = signedData;
			p.userID = userID;
			p.adminRole = role;
			p.voted = true;
			// A fresh view ID is allocated on the server for this overload.
			gameSession.addPlayer (p, version, Network.AllocateViewID());
		} else if (p != null) {
			if(gameSession == null)
				LogMgr.Log ("Session id "+sessionID+" not found!");
			network.RPC (GameNetworkCommand.REQUEST_CLOSE_CONNECTION, p.networkPlayer);
		}
	}

	public virtual void addPlayerToGameSession (int sessionID, int serverID, int userID, int version, int role, SignedData signedData, NetworkViewID viewID1)
	{
		if (sessionID < 0 || sessionID >= gameSessions.Length)
			return;
		
		GameSession gameSession = gameSessions[sessionID];
		Player p = players[serverID];

		// Same rules as the other overload, but the view ID comes from the client.
		if (gameSession != null && p != null && p.sessionID == GameConfigs.NO_ID) {
			p.signedData = signedData;
			p.userID = userID;
			p.adminRole = role;
			p.voted = true;
			gameSession.addPlayer (p, version, viewID1);
		} else if (p != null) {
			if(gameSession == null)
				LogMgr.Log ("Session id "+sessionID+" not found!");
			network.RPC (GameNetworkCommand.REQUEST_CLOSE_CONNECTION, p.networkPlayer);
		}
	}

	[RPC]
	public virtual void setPlayerProgress (int serverID, int progressID)
	{
		// The same RPC does different work on each side: the server forwards to its master
		// connection, the client to its own.
		if (network.isServer) {
			Player p = players [serverID];
			if (p != null)
				MSConnectionServerSide.setPlayerProgress (p, progressID);
		} else {
			MSConnectionClientSide.setPlayerProgress(progressID);
		}
	}

	[RPC]
	public virtual void setPlayerInfo (int serverID, string playerName, int typeID, int infantryClass, int teamID, int level)
	{
	}

	public virtual void setPlayerInfo_AI(int serverID, string playerName, string clanName, int typeID, int infantryClass, int teamID, int level)
	{
		// Assumes the player's sessionID is a valid slot.
		Player p = players [serverID];
		if (p != null) {
			GameSession gameSession = gameSessions [p.sessionID];
			gameSession.setPlayerInfo (p.id, playerName, clanName, typeID, infantryClass, teamID, level);
		}
	}

	[RPC]
	public virtual void setPlayerInfo_signed(int serverID, string playerName, string clanName, int typeID, int infantryClass, int teamID, int level, int xp, string key)
	{
		// The new values are written into the stored signed data before verification, so they
		// remain even when the check fails and the player is disconnected.
		Player p = players [serverID];
		if (p != null && p.signedData != null) {
			p.signedData.displayName = playerName;
			p.signedData.clan = clanName;
			p.signedData.xp = xp;
			p.signedData.key = key;

			if (p.signedData.verify (p.userID, p.adminRole, secretKey)) {
				GameSession gameSession = gameSessions [p.sessionID];
				gameSession.setPlayerInfo (p.id, playerName, clanName, typeID, infantryClass, teamID, level);
			} else {
				LogMgr.LogWarning ("Player Kicked: " + p.userID);
				network.CloseConnection (p.networkPlayer, true);
			}
		}
	}

	[RPC]
	public virtual void initializeClient (int serverID)
	{
		// Assumes the player's sessionID is a valid slot.
		Player p = players [serverID];
		if (p != null) {
			GameSession gameSession = gameSessions [p.sessionID];
			gameSession.initializeClient (p);
		}
	}


	// ITEMS
	[RPC]
	public virtual void getPlayerEquipedItems (int serverID)
	{
		Player p = players [serverID];
		if (p != null)
			MSConnectionServerSide.getPlayerEquipedItems (p);
	}

	[RPC]
	public virtual void server_useItem (int serverID, int slotID, int maxHealth, Vector3 targetPoint, Quaternion targetRotation, string controllerScript, string consumeScript, bool createOnServer, int targetPlayerID, GameNetworkMessageInfo info)
	{
		// Refuses to act unless the message came from the slot owner's connection, the slot is
		// ready and it still holds at least one item.
		Player p = players [serverID];
		if (p == null || !info.IsFrom(p.networkPlayer) || !p.isEquippedItemReady [slotID])
			return;
		
		InventoryItem i = p.equipedItems [slotID];
		if (i == null || i.count <= 0)
			return;
		
		// The count is lowered and the slot stays locked until useItem_ACK returns the
		// authoritative count.
		i.count--;
		p.isEquippedItemReady [slotID] = false;
		MSConnectionServerSide.useItem (p, slotID, i.id);
		
		int dynamicObjectID = GameConfigs.NO_ID;

		// -1 selects a default health of 100.
		if (maxHealth == -1)
			maxHealth = 100;
		
		//CREATE SPAWNABLE OBJECT/CONSUME
		if (createOnServer) {
			// The consumable gets a 10000-second auto-destruct. Its health after creation is what
			// clients receive, and its owner is the target player if one is given, otherwise the
			// user.
			DynamicObject d = createObject("Consumable", GameConfigs.NO_ID, i.id, string.Empty, GameConfigs.NO_ID, 10000f, maxHealth, p.teamID, 
			                               0, 0, 0, targetPoint, targetRotation, controllerScript, false, false);
			if (d != null) {
				dynamicObjectID = d.id;
				maxHealth = d.health;
				
				// consumable spawnObject is based off of owner, for now
				if (targetPlayerID != GameConfigs.NO_ID)
					d.owner = targetPlayerID;
				else
					d.owner = p.id;
			}
		}
		
		GameSession gameSession = gameSessions[p.sessionID];
		if (gameSession == null)
			return;
		
		if (consumeScript != string.Empty) {
			// Consume scripts are created from their type name once per item ID and cached
			// disabled; only OnConsume is called on them.
			ConsumableBehavior cb = consumableBehaviors [i.id];
			
			if (cb == null) {
				GameObject g = null;
				g = new GameObject (consumeScript);
				cb = (g.AddComponent (System.Type.GetType (string.Empty + consumeScript))) as ConsumableBehavior;
				if (cb != null)
				{
					cb.enabled = false;
					consumableBehaviors[i.id] = cb;
				}
			}
			
			if (cb != null)
			{
				if (targetPlayerID == GameConfigs.NO_ID)
					cb.OnConsume(dynamicObjectID, p, null);
				else
					cb.OnConsume(dynamicObjectID, p, gameSession.players[targetPlayerID]);
			}
		}
		
		Player [] sessionPlayers = gameSession.players;
		// Every non-null slot in the session gets the use broadcast, with the object ID, or NO_ID
		// when nothing was created.
		foreach (Player recipient in sessionPlayers) {
			if (recipient != null)
				network.RPC(GameNetworkCommand.USEITEM, recipient.networkPlayer, p.id, dynamicObjectID, i.id, maxHealth, targetPoint, targetRotation, targetPlayerID);
		}
	}

	[RPC]
	public virtual void closeGameSession (int serverID)
	{
		// Asks the master connection to close the session for this player's user ID.
		if (serverID >= players.Length || serverID < 0)
			return;

		Player p = players [serverID];
		if (p == null)
			return;

		MSConnectionServerSide.closeGameSession (p.userID);
	}

	public static void spawnAIPlayer (string name, Vector3 position, Quaternion rotation, int teamID)
	{
		// The AI is parented under session 0 and initialised on the given team.
		GameSession gs = gameSessions [0];
		GameObject g = new GameObject (name);
		g.transform.parent = gs.transform;
		g.transform.position = position;
		g.transform.rotation = rotation;

		AIPlayer ai = g.AddComponent (typeof(AIPlayer)) as AIPlayer;
		ai.init (teamID, true);
	}

	// DYNAMIC OBJECTS
	public static GenericList<DynamicObject> initDynamicObjects(GameSession session)
	{
		// Grab Neccesary Data (After Load)
		GenericList<DynamicObject> dynamicObjects = new GenericList<DynamicObject> (2000);

		// Every persistent object gets a new ID in the new list and a fresh scene object under the
		// session.
		DynamicObject d = null;
		for (int i = 0; i < dynamicServerObjects.Count; i++) {
			d = dynamicServerObjects [i];
			initDynamicObject(dynamicObjects, d, session);
		}

		return dynamicObjects;
	}

	public static GenericList<DynamicObject> initDynamicObject(DynamicObject d, GameSession session)
	{
		// The return value is always null; the object ends up in session.dynamicObjects.
		initDynamicObject(session.dynamicObjects, d, session);
		return null;
	}

	public static void initDynamicObject(GenericList<DynamicObject> dynamicObjects, DynamicObject d, GameSession session)
	{
		// Health, owner, position and rotation are reset to their original values before the
		// object gets its new ID and scene object.
		d.health = d.originalHealth;
		d.id = dynamicObjects.add(d);
		d.owner = GameConfigs.NO_ID;
			
		d.rotation = d.originalRotation;
		d.position = d.originalPosition;
		d.health = d.originalHealth;
		d.respawnTimer = Time.time;

		theInstance.createSpawnable(d, session);
	}
	
	private void createSpawnable(DynamicObject d, GameSession session) 
	{
		// Objectives and ordinary objects start from different templates in InventoryController.
		SpawnableObject spawnable = null;
		if (d.objective)
			spawnable = InventoryController.theInstance.genericObjective;
		else
			spawnable = InventoryController.theInstance.genericSpawnable;
		
		spawnable = Instantiate(spawnable, d.position, d.rotation);

		OperableController operableController = spawnable.GetComponent (typeof(OperableController)) as OperableController;

		MonoBehaviour script;
		// A controller script that is itself a SpawnableObject replaces the template's components.
		// Any other script becomes the disabled operable behaviour and marks the object
		// respawnable. With no script, the operable controller is removed.
		if (d.controllerScriptName != string.Empty) {
			script = spawnable.gameObject.AddComponent (System.Type.GetType (d.controllerScriptName)) as MonoBehaviour;
			script.enabled = false;
			if (typeof(SpawnableObject).IsAssignableFrom (script.GetType ())) {
				Destroy (operableController);
				Destroy (spawnable);
				
				spawnable = (SpawnableObject)script;
			} else if (operableController) {
				operableController.setOperableBehavior (script);
				operableController.enabled = false;
				d.isRespawnable = true;
			}
		} else {
			Destroy (operableController);
		}
		
		spawnable.id = d.id;
		spawnable.name = d.name;
		spawnable.teamID = d.teamID;
		spawnable.tagName = d.tag;
		spawnable.state = d.defaultState;
		spawnable.transform.parent = session.transform;
		spawnable.timeAlive = (int)Time.time;
		spawnable.controllerScriptName = d.controllerScriptName;
		
		if (d.item != null)
			spawnable.itemID = d.item.id;
		
		// Child objects start inactive.
		foreach (Transform child in spawnable.transform) {
			child.gameObject.SetActive (false);
		}
		
		// Marks a point 5 units ahead of the spawned object along its forward direction.
		d.position2 = (d.position + (spawnable.transform.forward * 5f));
		
		d.spawnable = spawnable;
		spawnable.maxHealth = d.health;
		spawnable.health = d.health;
		
		// Objective objects are registered with the game mode.
		if (d.objective)
			GameModeController.addObjective (spawnable as ObjectiveObject);

		// Receivers get the network ID; having no receiver is not an error.
		spawnable.SendMessage ("OnNetworkAwake_Server", d.networkID, SendMessageOptions.DontRequireReceiver);
	}

	public static void spawnObjectForAllPlayers(DynamicObject d, GameSession session) 
	{
		// Send Back Info To All Clients
		Player p = null;
		// Only human players are sent the object.
		for (int i = 0; i < session.players.Length; i++) {
			p = session.players[i];
			if(p != null && !p.isAI)
				session.spawnObject (d, p);
		}
	}

	public static GameObjective[] initObjectives(int mapID, int defendingTeam)
	{
		GameObjective[] objectiveArray;
		if (defendingTeam == GameConfigs.NO_ID) {
			objectiveArray = new GameObjective[0];
		} else {
			GameObjectiveClass gameObjective = null;
			UnityScript.Lang.Array allObjectives = new UnityScript.Lang.Array ();
			objectiveArray = (GameObjective[]) allObjectives.ToBuiltin (typeof(GameObjective));
		}
		return objectiveArray;
	}

	public virtual Vector3 findRandomAirDropLocation (int mapID)
	{
		return Vector3.zero;
	}
	

	// REQUEST STUB
	public static Player getPlayer(NetworkUser player)
	{
		// Returns null for users not connected through OnUserConnected.
		return playerByNetworkID [player.id];
	}

	// CLOSE SERVER
	public static void closeAllSessions ()
	{
		// A forced removal quits, so with autoDisconnect set the first occupied slot from the top
		// ends the process; with it cleared nothing happens.
		for (int i = gameSessions.Length - 1; i >= 0; i--) {
			if(gameSessions[i] != null)
				removeGameSession (i, true);
		}
	}
		
}
