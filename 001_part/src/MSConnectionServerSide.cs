/*
 * Keeps one client socket from this game server to a remote account server, reconnecting on
 * failure and quitting the process after repeated failures or idle time. Start waits for spawnable
 * and item data. ConnectToMasterServer then creates or reuses the shared static connection and
 * wires its connect, disconnect and receive listeners. OnSocketConnected authenticates and
 * announces hosted game sessions, and OnReceivedCommand dispatches incoming numbered commands to
 * other controllers. The static submit helpers serialize fields into a BinaryStream and hand them
 * to SendCommand, which drops anything while disconnected. LateUpdate drives reconnection, a
 * 30-second keepalive and an idle shutdown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class MSConnectionServerSide : MonoBehaviour
{
	/// <summary>
	/// Set in Start; the most recently started instance wins.
	/// </summary>
	[NonSerialized]
	public static MSConnectionServerSide theInstance;

	/// <summary>
	/// Holds the Time.time at which command 11 arrived.
	/// </summary>
	[NonSerialized]
	public static float reconnectTimer = 0f;

	/// <summary>
	/// Becomes true when command 11 is received and is not reset in this class.
	/// </summary>
	[NonSerialized]
	public static bool isReady = false;

	public string masterServerIP;
	public int masterServerPort;

	public bool extendedFormat_send;
	public bool extendedFormat_receive;

	/// <summary>
	/// Static, so one socket is shared across instances and outlives any one of them; null until
	/// ConnectToMasterServer first runs.
	/// </summary>
	[NonSerialized]
	private static SocketConnection connection;

	private float sendTimer = 0f;
	/// <summary>
	/// Shared by the 10-second reconnect interval and the 30-second keepalive interval in
	/// LateUpdate.
	/// </summary>
	private float keepConnectionAliveTimer = 0f;
	/// <summary>
	/// Set when Start launches the connection; LateUpdate measures the 40-second idle shutdown from
	/// it.
	/// </summary>
	private float idleTimer = 0f;

	/// <summary>
	/// Counts reconnect tries since the last successful connect.
	/// </summary>
	private int connectionAttempts = 0;

	[NonSerialized]
	private static BinaryStream newData = new BinaryStream();

	[NonSerialized]
	private static System.Text.Encoding myEncoding = Encoding.ASCII;

	/// <summary>
	/// Dispatches on the command number. Each branch reads its fields from b in the exact order the
	/// sender wrote them, so reordering reads misaligns every later field. Commands 5, 8 and 9 are
	/// accepted and ignored, and numbers with no branch fall through silently.
	/// </summary>
	public void OnReceivedCommand(SocketConnection socket, int command, BinaryStream b, int dataSize)
	{
		if (command == 0)
		{
			ServerScript.addGameSession(b);
		}
		else if (command == 5)
		{
			return;
		}
		else if (command == 6)
		{
			ServerScript.updatePlayerEquipedItems(b, dataSize);
		}
		else if (command == 7)
		{
			ServerScript.theInstance.useItem_ACK(b);
		}
		else if (command == 8)
		{
			return;
		}
		else if (command == 9)
		{
			return;
		}
		else if (command == 10)
		{
			InventoryController.receivedItem(b);
		}
		else if (command == 11)
		{
			// Command 11 marks the account server as ready and records when it said so.
			reconnectTimer = Time.time;
			LogMgr.Log(LogCategory.Networking, "Waiting for server to start.");
			isReady = true;
		}
		else if (command == 12)
		{
			ServerScript.isShuttingDown = true;
			UnityEngine.Debug.Log("Shuting Down...");
			Application.Quit();
		}
		else if (command == 13)
		{
			// Reads the port, then the update rate, in wire order, and only after both are stored
			// launches the match.
			ServerScript.theInstance.serverPort = b.ReadInt32();
			ServerScript.theInstance.playerUpdateRates = b.ReadByte();
			ServerScript.theInstance.LaunchServer();
			LogMgr.Log(LogCategory.Networking, "Launching Match...");
		}
		else if (command == 15)
		{
			RewardController.receivedRewardData(b);
		}
		else if (command == 16)
		{
			ProgressionController.receivedProgressionInfo(b);
		}
		else if (command == 17)
		{
			SettingsController.receivedSettingsData(b);
		}
		else if (command == 18)
		{
			byte closeCode = b.ReadByte();
			LogMgr.Log(LogCategory.Networking, "Close server: " + closeCode);
			// Close code 0 is only logged; any code of 1 or more quits the process.
			if (closeCode >= 1)
			{
				ServerScript.isShuttingDown = true;
				UnityEngine.Debug.Log("Shuting Down...");
				Application.Quit();
			}
		}
		else if (command == 19)
		{
			GameModeManager.load(b);
		}
		else if (command == 20)
		{
			ServerScript.theInstance.createOperable(b);
		}
		else if (command == 21)
		{
			ServerScript.theInstance.secretKey = b.ReadString();
			ServerScript.theInstance.voteKickLimit = b.ReadFloat();
			ServerScript.theInstance.voteKickTime = b.ReadFloat();
		}
		else if (command == 22)
		{
			// C# evaluates arguments left to right, so the first int read becomes the first
			// argument.
			ServerScript.theInstance.startVoteKick(b.ReadInt32(), b.ReadInt32());
		}
	}

	public void OnSocketConnected(SocketConnection socket)
	{
		LogMgr.Log( LogCategory.Networking, "Connected to Account Server." );
		// A successful connect clears the retry count, so LateUpdate's quit after repeated
		// failures starts counting again.
		connectionAttempts = 0;

		//send authorization
		BinaryStream binaryStream = new BinaryStream();
		// Authorization goes out as command 0 ahead of any session announcement on the same
		// socket.
		binaryStream.WriteString( "AUTH_TOKEN_PLACEHOLDER" );
		binaryStream.WriteInt32( 0 /* AUTH_CODE_PLACEHOLDER */ );
		SendCommand(0, binaryStream.GetRawBytes(), binaryStream.length);

		if ( ServerScript.gameSessions != null )
		{
			GameSession gameSession = null;
			// Announces each hosted session as command 7 on every connect, so sessions that
			// already exist are sent again after a reconnect; entries that test false are skipped.
			for ( int i = 0; i < ServerScript.gameSessions.Length; i++ )
			{
				gameSession = ServerScript.gameSessions[ i ];
				if ( gameSession )
				{
					binaryStream = new BinaryStream();
					binaryStream.WriteInt32( ServerScript.theInstance.serverPort );
					binaryStream.WriteString( gameSession.sessionName );
					// Enum-like fields are truncated to one byte and the limits to 16 bits, so
					// values above 255 or 32767 wrap.
					binaryStream.WriteByte( ( byte ) gameSession.map );
					binaryStream.WriteByte( ( byte ) gameSession.gameType );
					binaryStream.WriteByte( ( byte ) gameSession.teamCount );
					binaryStream.WriteInt16( ( short ) gameSession.playerLimit );
					binaryStream.WriteInt16( ( short ) gameSession.respawnLimit );
					binaryStream.WriteInt32(gameSession.gameTime);
					binaryStream.WriteInt16( ( short ) gameSession.scoreLimit );
					binaryStream.WriteBoolean( gameSession.hasRadar );
					binaryStream.WriteBoolean( gameSession.infantryOnly );
					binaryStream.WriteByte( ( byte )gameSession.rankPool );
					SendCommand(7, binaryStream.GetRawBytes(), binaryStream.length);
				}
			}
		}
	}

	public void OnSocketDisconnected(SocketConnection socket)
	{
		// Restarting the interval makes LateUpdate wait a full 10 seconds before the first
		// reconnect try.
		keepConnectionAliveTimer = Time.time;
		newData = new BinaryStream();
		if (connection.IsConnected)
		{
			connection.Disconnect();
		}
	}

	public IEnumerator ConnectToMasterServer()
	{
		// Waits one frame before registering callbacks and connecting.
		yield return null;

		// Registers the objective submission callbacks on each connect attempt, routing progress
		// to submitObjectiveProgress and client updates to ServerScript.
		AchievementController.SetSubmissionCallback(
				new Action<int, PlayerAchievement, int, bool>(submitObjectiveProgress),
				new Action<int, int, int, int>(ServerScript.theInstance.submitObjectiveProgressToClient),
                null
            );

		// An existing socket is reconnected with the listeners it already has; only the first call
		// creates one through ConnectionManager and wires the listeners.
		if (connection != null)
		{
			connection.Connect(masterServerIP, masterServerPort);
		}
		else
		{
			connection = ConnectionManager.AddSocket(masterServerIP, masterServerPort, SocketConnectionType.Client, extendedFormat_send, extendedFormat_receive);
			connection.Connect(
				new ConnectEventListener(OnSocketConnected), 
				new DisconnectEventListener(OnSocketDisconnected), 
				new ReceiveCommandEventListener(OnReceivedCommand)
			);
		}
		
		yield return null;
	}

	public static void submitProfileStats(int userID, int statsType, int mapID, int gameModeID, int earnedXP, int earnedHonors, Player p)
	{
		// Takes stat value 25 of the first stats entry as a bonus, and every 1000 points add 6 to
		// both XP and honors. For example, a bonus of 2500 with earnedXP 100 gives 100 + 15 = 115,
		// truncated toward zero.
		int bonusStatValue = p.stats != null ? ( int )p.stats[ 0 ].values[ 25 ] : 0;
		int totalXP = ( int )(earnedXP + bonusStatValue / 1000f * 6f );
		int totalHonors = ( int )(earnedHonors + bonusStatValue / 1000f * 6f );
		BinaryStream binaryStream = new BinaryStream();
		binaryStream.WriteByte( ( byte )statsType );
		binaryStream.WriteInt32( userID );
		// Totals are cast to short, so values above 32767 wrap negative.
		binaryStream.WriteInt16( ( short )totalXP );
		binaryStream.WriteInt16( ( short )totalHonors );
		binaryStream.WriteInt16( ( short )mapID );
		binaryStream.WriteInt16( ( short )gameModeID );
		if ( p.stats != null )
		{
			// The entry count goes out as one byte ahead of the stat blocks, or as zero when there
			// are no stats.
			binaryStream.WriteByte( ( byte )p.stats.Length );
			for ( int i = 0; i < p.stats.Length; i++ )
			{
				p.stats[ i ].write( binaryStream );
			}
		}
		else
		{
			binaryStream.WriteByte( 0 );
		}
		// Stats are reset after they have been written into the stream and before the send.
		p.resetPlayerStats();
		SendCommand(1, binaryStream.GetRawBytes(), binaryStream.length);
	}

	public static void submitObjectiveProgress(int serverID, PlayerAchievement pa, int objectiveID, bool isFailed)
	{
		// Rejects IDs outside the players array with a warning.
		if(serverID < 0 || serverID >= ServerScript.players.Length)
		{
			LogMgr.LogWarning("Invalid ServerID: " + serverID);
			return;
		}
		Player p = ServerScript.players[ serverID ];
		if ( p == null || pa == null )
		{
			return;
		}
		BinaryStream binaryStream = new BinaryStream();
		binaryStream.WriteInt32( p.userID );
		binaryStream.WriteInt16( ( short )pa.achievement.id );
		binaryStream.WriteByte( ( byte )objectiveID );
		// objectiveID indexes both objectiveProgress and objectives, so it must be in range for
		// both.
		binaryStream.WriteInt32( pa.objectiveProgress[ objectiveID ] );
		binaryStream.WriteByte( ( byte )pa.achievement.objectives[ objectiveID ].submissionRule );
		SendCommand(24, binaryStream.GetRawBytes(), binaryStream.length);
		// A failed objective also deactivates the achievement and clears only the first mission
		// slot that holds it.
		if ( isFailed && p.playerMissions != null )
		{
			pa.active = false;
			for ( int i = 0; i < p.playerMissions.Length; i++ )
			{
				if ( p.playerMissions[ i ] == pa )
				{
					p.playerMissions[ i ] = null;
					break;
				}
			}
		}
	}

	public static void submitReward(int userID, int xp, int honors)
	{
		BinaryStream binaryStream = new BinaryStream();
		binaryStream.WriteInt32(userID);
		binaryStream.WriteInt16((short)xp);
		binaryStream.WriteInt16((short)honors);
		SendCommand(13, binaryStream.GetRawBytes(), binaryStream.length);
	}

	public static void submitTimePlayed(int userID, float timePlayed)
	{
		BinaryStream binaryStream = new BinaryStream();
		binaryStream.WriteInt32(userID);
		binaryStream.WriteFloat(timePlayed);
		SendCommand(15, binaryStream.GetRawBytes(), binaryStream.length);
	}

	public static void updateGameSessionTime(GameSession g)
	{
		BinaryStream binaryStream = new BinaryStream();
		binaryStream.WriteInt16((short)g.id);
		binaryStream.WriteInt32(g.lastTimeRemaining);
		binaryStream.WriteInt16((short)g.playerCount);
		binaryStream.WriteInt16((short)g.getMaxPlayers());
		SendCommand(2, binaryStream.GetRawBytes(), binaryStream.length);
	}

	public static void removeGameSession(int sessionID)
	{
		// Requires the connection to exist. While it is down, the process quits instead of sending
		// the removal.
		if (!connection.IsConnected)
		{
			ServerScript.isShuttingDown = true;
			UnityEngine.Debug.Log("Shuting Down...");
			Application.Quit();
		}
		else
		{
			BinaryStream binaryStream = new BinaryStream();
			binaryStream.WriteInt16((short)sessionID);
			SendCommand(3, binaryStream.GetRawBytes(), binaryStream.length);
		}
	}

	public static void closeGameSession(int userID)
	{
		BinaryStream binaryStream = new BinaryStream();
		binaryStream.WriteInt32(userID);
		SendCommand(18, binaryStream.GetRawBytes(), binaryStream.length);
	}

	public static void addKillAchievement(int userID, int kills, int headStreak, int knifeStreak, int arenaID, int gameModeID, PlayerStatsClass playerClass)
	{
		BinaryStream binaryStream = new BinaryStream();
		binaryStream.WriteInt32(userID);
		binaryStream.WriteByte((byte)kills);
		binaryStream.WriteByte((byte)arenaID);
		binaryStream.WriteByte((byte)gameModeID);
		binaryStream.WriteByte((byte)playerClass);
		binaryStream.WriteByte((byte)headStreak);
		binaryStream.WriteByte((byte)knifeStreak);
		SendCommand(4, binaryStream.GetRawBytes(), binaryStream.length);
	}

	public static void pickUpItem(int userID, int itemID, int quantity)
	{
		BinaryStream binaryStream = new BinaryStream();
		binaryStream.WriteInt32(userID);
		binaryStream.WriteInt16((short)itemID);
		binaryStream.WriteInt16((short)quantity);
		SendCommand(6, binaryStream.GetRawBytes(), binaryStream.length);
	}

	public static void getPlayerEquipedItems(Player p)
	{
		BinaryStream binaryStream = new BinaryStream();
		binaryStream.WriteInt32(p.serverID);
		binaryStream.WriteInt32(p.userID);
		SendCommand(8, binaryStream.GetRawBytes(), binaryStream.length);
	}

	public static void useItem(Player p, int slotID, int itemID)
	{
		BinaryStream binaryStream = new BinaryStream();
		binaryStream.WriteInt32(p.serverID);
		binaryStream.WriteInt32(p.userID);
		binaryStream.WriteInt16((short)itemID);
		binaryStream.WriteByte((byte)slotID);
		SendCommand(9, binaryStream.GetRawBytes(), binaryStream.length);
	}

	public static void sendServerReady()
	{
		BinaryStream binaryStream = new BinaryStream();
		// Sends command 12 with an empty payload.
		SendCommand(12, binaryStream.GetRawBytes(), binaryStream.length);
	}

	public static void setPlayerProgress(Player p, int progressID)
	{
		BinaryStream binaryStream = new BinaryStream();
		binaryStream.WriteInt32( p.userID );
		binaryStream.WriteInt16( ( short )progressID );
		SendCommand(14, binaryStream.GetRawBytes(), binaryStream.length);
	}

	public static void sendServerStarted()
	{
		BinaryStream binaryStream = new BinaryStream();
		// Sends command 16 with an empty payload.
		SendCommand(16, binaryStream.GetRawBytes(), binaryStream.length);
	}

	public static void banPlayer(int userID, int mode)
	{
		BinaryStream binaryStream = new BinaryStream();
		binaryStream.WriteInt32(userID);
		binaryStream.WriteByte((byte)mode);
		// Command 252 still fits in the byte that SendCommand narrows to.
		SendCommand(252, binaryStream.GetRawBytes(), binaryStream.length);
	}

	public static void spawnOperable(Player p, int spawnItemID, string controllerScriptName, Vector3 position, Quaternion rotation)
	{
		BinaryStream binaryStream = new BinaryStream();
		binaryStream.WriteInt32(p.userID);
		binaryStream.WriteInt32(p.serverID);
		binaryStream.WriteInt32(spawnItemID);
		binaryStream.WriteString(controllerScriptName);
		binaryStream.WriteVector3(position);
		// Rotation is sent as three Euler angles in degrees rather than as a quaternion.
		binaryStream.WriteVector3(rotation.eulerAngles);
		SendCommand(20, binaryStream.GetRawBytes(), binaryStream.length);
	}

	public static void voteKick(int serverID, int userID, int userIDToKick)
	{
		BinaryStream binaryStream = new BinaryStream();
		binaryStream.WriteInt32(userID);
		binaryStream.WriteInt32(userIDToKick);
		// serverID is written last even though it is the first parameter, because the order of the
		// writes defines the wire layout.
		binaryStream.WriteInt32(serverID);
		SendCommand(22, binaryStream.GetRawBytes(), binaryStream.length);
	}

	public static void kickPlayer(int playerToKick, int initiatorGamerID, string reason)
	{
		BinaryStream binaryStream = new BinaryStream();
		binaryStream.WriteInt32(playerToKick);
		binaryStream.WriteInt32(initiatorGamerID);
		binaryStream.WriteString(reason);
		SendCommand(23, binaryStream.GetRawBytes(), binaryStream.length);
	}

	public IEnumerator Start()
	{
		theInstance = this;

		while ( !SpawnableDataManager.IsInit() || !InventoryController.itemDataLoaded ) yield return null;

		// Runs only after spawnable data and item data are loaded, checking once per frame.
		StartCoroutine(ConnectToMasterServer());
		
		idleTimer = Time.time;
	}

	public void LateUpdate()
	{
		// Nothing runs, reconnects included, until spawnable data is initialized.
		if (!SpawnableDataManager.IsInit())
		{
			return;
		}
		// While down, tries every 10 seconds; a fourth failed interval quits the process, and the
		// attempt count is reset on each successful connect.
		if (connection == null || !connection.IsConnected)
		{
			if (Time.time - keepConnectionAliveTimer > 10f)
			{
				keepConnectionAliveTimer = Time.time;
				if (connectionAttempts >= 3)
				{
					ServerScript.isShuttingDown = true;
					UnityEngine.Debug.Log("Shuting Down...");
					Application.Quit();
				}
				else
				{
					connectionAttempts++;
					StartCoroutine(ConnectToMasterServer());
				}
			}
		}
		else
		{
			if (Time.time - keepConnectionAliveTimer > 30f)
			{
				keepConnectionAliveTimer = Time.time;
				// The keepalive is command 5 with an empty ASCII payload, sent every 30 seconds
				// while connected.
				SendCommand(5, string.Empty);
			}
			// idleTimer is otherwise only set in Start, so a process that is not a network server
			// 40 seconds after startup quits.
			if (!NetworkFunctions.network.isServer && Time.time - idleTimer > 40f)
			{
				idleTimer = Time.time;
				ServerScript.isShuttingDown = true;
				UnityEngine.Debug.Log("Shuting Down...");
				Application.Quit();
			}
		}
	}

	public void OnApplicationQuit()
	{
		if (connection != null)
		{
			// Closes the shared socket when the application quits.
			connection.Disconnect();
		}
	}

	public void SendCommand(int command, string data)
	{
		// Encodes the string with myEncoding and forwards the whole byte array.
		byte[] bytes = myEncoding.GetBytes(data);
		SendCommand(command, bytes, bytes.Length);
	}

	public static void SendCommand(int command, byte[] databytes, int length)
	{
		// Commands are dropped without error while disconnected or before the first connect.
		if (connection == null || !connection.IsConnected)
		{
			return;
		}

		// The command number is narrowed to a byte, so it must stay within 0 to 255.
		connection.SendCommand((byte)command, databytes, length);
	}
}
