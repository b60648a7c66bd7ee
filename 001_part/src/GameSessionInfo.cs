/*
 * Holds one game session's settings, players and network endpoint in a serializable class. The
 * long constructor copies every setting except id and ping. The short one sets only address, port,
 * session ID, game type and map.
 */
using System;

[Serializable]
public class GameSessionInfo
{
	/// <summary>
	/// Neither constructor sets id, so it stays 0 unless other code assigns it.
	/// </summary>
	public int id;
	public int sessionID;
	public string name;
	public int map;
	public int gameType;
	public int teamCount;
	public int playerLimit;
	public int respawnLimit;
	public int scoreLimit;
	public int gameTime;
	public bool hasRadar;
	public int playerCount;
	public string opponent1;
	public string opponent2;
	public string address;
	public int port;
	/// <summary>
	/// Both constructors leave ping at -1 until it is assigned elsewhere.
	/// </summary>
	public int ping = -1;
	
	public GameSessionInfo (int sessionID, string theAddress, int thePort,
	                        string theName, int theMap, int theGameType, int theTeamCount, int thePlayerLimit,
	                        int theRespawnLimit, int theGameTime, int thescoreLimit, 
	                        bool radar, int thePlayerCount, string opponent1, string opponent2)
	{
		this.sessionID = sessionID;
		this.address = theAddress;
		this.port = thePort;
		this.name = theName;
		this.map = theMap;
		this.gameType = theGameType;
		this.teamCount = theTeamCount;
		this.playerLimit = thePlayerLimit;
		this.respawnLimit = theRespawnLimit;
		this.gameTime = theGameTime;
		this.scoreLimit = thescoreLimit;
		this.hasRadar = radar;
		this.playerCount = thePlayerCount;
		this.opponent1 = opponent1;
		this.opponent2 = opponent2;
	}

	
	/// <summary>
	/// Leaves name and both opponents null and the numeric limits at zero.
	/// </summary>
	public GameSessionInfo (string theAddress, int thePort,
	                        int sessionID,int gameType, int map)
	{	
		this.sessionID = sessionID;
		this.address = theAddress;
		this.port = thePort;
		this.gameType = gameType;
		this.map = map;
	}

	/// <summary>
	/// Returns 0 for sessions built with the short constructor, since playerLimit is never set
	/// there.
	/// </summary>
	public virtual int getMaxPlayers() { return this.playerLimit;}
}
