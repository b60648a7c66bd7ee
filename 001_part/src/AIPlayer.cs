using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A player the game server plays itself, for testing (ClientScript.testWithAIPlayer: a client's
/// spawn points ask the server for up to spawnLimitAIPlayer of them, named "AI n", through
/// ADD_PLAYER with this script's name; ServerScript.spawnAIPlayer makes one directly). It joins
/// the game session as a player of its team (none in free-for-all modes) when the game begins
/// (spawnPlayers), spawns at the team's spawn points like any player, can be shot and killed,
/// and comes back respawnTime seconds after each death.
/// </summary>
[Serializable]
public class AIPlayer : MonoBehaviour
{
	[NonSerialized]
	private static List<AIPlayer> aiPlayers = new List<AIPlayer>();

	public float respawnTime = 5f;

	[NonSerialized]
	public Player player;

	private int teamID = -1;

	private string playerName;

	private float respawnTimer = -1f;

	public virtual void Awake()
	{
		aiPlayers.Add(this);
		playerName = gameObject.name;
	}

	/// <summary>
	/// Made by ServerScript.spawnAIPlayer: the team, and whether to join the game at once when it
	/// is already running.
	/// </summary>
	public virtual void init(int theTeamID, bool spawnNow)
	{
		teamID = theTeamID;
		playerName = gameObject.name;
		enabled = true;
		GameSession session = ServerScript.gameSessions[0];
		if (spawnNow && (bool)session && session.gameStarted)
		{
			spawn();
		}
	}

	/// <summary>
	/// Made as a server object (ADD_PLAYER): the team and name are the object's.
	/// </summary>
	public virtual void OnNetworkAwake_Server(int networkID)
	{
		SpawnableObject spawnable = (SpawnableObject)GetComponent(typeof(SpawnableObject));
		int team = (bool)spawnable ? spawnable.teamID : 0;
		init(team, true);
	}

	/// <summary>
	/// The game began: every AI player joins it.
	/// </summary>
	public static void spawnPlayers()
	{
		for (int i = aiPlayers.Count - 1; i >= 0; i--)
		{
			if (!aiPlayers[i])
			{
				aiPlayers.RemoveAt(i);
				continue;
			}
			aiPlayers[i].spawn();
		}
	}

	/// <summary>
	/// Joins the game session (once) and spawns this AI's character; the clients are told like
	/// for any player.
	/// </summary>
	public virtual void spawn()
	{
		GameSession session = ServerScript.gameSessions[0];
		if (!session)
		{
			return;
		}
		if (player == null || player.id == -1)
		{
			player = new Player(null);
			player.isAI = true;
			// No account and no connection: master-server answers about it match no player.
			player.userID = -1;
			player.serverID = -1;
			player.playerName = playerName;
			player.clanName = string.Empty;
			session.addPlayer(player, FeatureManager.build, default(NetworkViewID));
			if (player.id == -1)
			{
				return;
			}
		}
		if (player.networkPlayerController != null)
		{
			return;
		}
		respawnTimer = -1f;
		// With no teams (free-for-all modes) it joins on none, as a client's player does.
		session.setPlayerInfo(player.id, playerName, string.Empty, 0, 0, session.teamCount > 0 ? teamID : -1, 1);
	}

	/// <summary>
	/// After a death the AI spawns again respawnTime seconds later, while the game runs.
	/// </summary>
	public virtual void Update()
	{
		if (player == null || player.id == -1 || player.networkPlayerController != null)
		{
			return;
		}
		GameSession session = ServerScript.gameSessions[0];
		if (!session || !session.gameStarted)
		{
			return;
		}
		if (respawnTimer < 0f)
		{
			respawnTimer = Time.time + respawnTime;
		}
		else if (Time.time >= respawnTimer)
		{
			spawn();
		}
	}

	/// <summary>
	/// The AI leaves the game with its object.
	/// </summary>
	public virtual void OnDestroy()
	{
		aiPlayers.Remove(this);
		GameSession session = ServerScript.gameSessions != null && ServerScript.gameSessions.Length > 0 ? ServerScript.gameSessions[0] : null;
		if (player != null && player.id != -1 && (bool)session)
		{
			session.removePlayer(player);
		}
		player = null;
	}
}
