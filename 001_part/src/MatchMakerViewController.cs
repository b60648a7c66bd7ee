/*
 * Drives the match browser and match-creation screens: it filters the lobby's game list into the
 * MatchMakerGUI view, measures and caches a ping per server, and turns the view's selections into
 * create, join and clan-search requests. LoadMatchList stores the arena, mode and match-type
 * filters and asks the server for sessions. The static OnMatchListReceived later applies those
 * stored filters through m_GetMatchList, so the filters must be set before the reply arrives.
 * LoadPING starts a ping, a coroutine measures it, and OnPingReceived writes the result onto the
 * matching sessions. Static entry points reach the single live controller kept by Awake.
 */
using System;
using System.Collections;
using System.Net;
using System.Text;
using UnityEngine;

[Serializable]
public class CachedPING
{
	/// <summary>
	/// Whole seconds of Time.time when the last ping for this address was started; -1 means none
	/// was started yet.
	/// </summary>
	public int cachedTime;

	/// <summary>
	/// Last measured round trip, copied from Unity's Ping.time; -1 until a ping completes.
	/// </summary>
	public int ping;

	public CachedPING()
	{
		cachedTime = -1;
		ping = -1;
	}
}

[Serializable]
public class ClanSorter : IComparer
{
	/// <summary>
	/// Orders clans by name with string.CompareTo; if either argument is not a ClanItem the pair is
	/// treated as equal.
	/// </summary>
	public virtual int Compare(object a, object b)
	{
		int result;
		if (!(a is ClanItem) || !(b is ClanItem))
		{
			result = 0;
		}
		else
		{
			ClanItem clanItem = a as ClanItem;
			ClanItem clanItem2 = b as ClanItem;
			result = clanItem.name.CompareTo(clanItem2.name);
		}
		return result;
	}
}

[Serializable]
public class MatchMakerViewController : MonoBehaviour
{
	/// <summary>
	/// Single live controller: Awake destroys the game object of any later copy, and the static
	/// callbacks below dereference this field directly, so Awake must have run first.
	/// </summary>
	[NonSerialized]
	protected static MatchMakerViewController instance;

	public MatchMakerGUI view;

	/// <summary>
	/// Filters saved by LoadMatchList and applied when the session list comes back; -1 for arena or
	/// mode means that filter is off (see m_GetMatchList).
	/// </summary>
	private int arenaFilter;

	private int modeFilter;

	private MatchType matchFilter;

	/// <summary>
	/// Maps a session address to its CachedPING, so repeated requests for one server share one
	/// entry.
	/// </summary>
	private Hashtable cachedPING;

	public virtual void Awake()
	{
		if (instance)
		{
			UnityEngine.Object.Destroy(gameObject);
		}
		else
		{
			instance = this;
			cachedPING = new Hashtable();
		}
	}

	/// <summary>
	/// The games argument is not used; the list is read again from LobbyController and filtered
	/// with the stored filters.
	/// </summary>
	public static void OnMatchListReceived(GameSessionInfo[] games)
	{
		instance.view.OnMatchListReceived(instance.m_GetMatchList(instance.arenaFilter, instance.modeFilter, instance.matchFilter));
	}

	/// <summary>
	/// Session addresses are compared after "_us" is swapped for the current region code, the same
	/// rewrite LoadPING applies before pinging, so "game_us.host" with region "eu" matches
	/// "game_eu.host". Every session that shares that address gets the ping.
	/// </summary>
	public virtual void OnPingReceived(string ipAddress, int PING)
	{
		System.Collections.Generic.List<GameSessionInfo> gameList = LobbyController.theInstance.getGameList();
		IEnumerator enumerator = gameList.GetEnumerator();
		while (enumerator.MoveNext())
		{
			GameSessionInfo gameSessionInfo = enumerator.Current as GameSessionInfo;
			if (gameSessionInfo != null && gameSessionInfo.address.Replace("_us", "_" + LobbyController.regionCode) == ipAddress)
			{
				gameSessionInfo.ping = PING;
				view.OnPingReceived(gameSessionInfo.id, PING);
			}
		}
	}

	public virtual bool IsCreating()
	{
		// Creating means the view is open and its create area is active; IsBrowsing checks the
		// browse area the same way.
		bool result = view.IsOpen();
		if (result)
		{
			result = view.createArea.activeSelf;
		}
		return result;
	}

	public virtual bool IsBrowsing()
	{
		bool result = view.IsOpen();
		if (result)
		{
			result = view.browseArea.activeSelf;
		}
		return result;
	}

	public virtual void LoadMatchList(int arena, int mode, MatchType match)
	{
		LogMgr.Log(LogCategory.UI, new StringBuilder().Append("LoadMatchList ").Append(match).ToString());
		arenaFilter = arena;
		modeFilter = mode;
		matchFilter = match;
		MSConnectionClientSide.findGameSessions();
	}

	/// <summary>
	/// With forcePlayerPool the filters are stored the same way but the search is sent with the
	/// forcing flag; otherwise this defers to the three-argument overload.
	/// </summary>
	public virtual void LoadMatchList(int arena, int mode, MatchType match, bool forcePlayerPool)
	{
		if (forcePlayerPool)
		{
			LogMgr.Log(LogCategory.UI, "loading match list (forcing player pool)");
			arenaFilter = arena;
			modeFilter = mode;
			matchFilter = match;
			MSConnectionClientSide.findGameSessions(true);
		}
		else
		{
			LoadMatchList(arena, mode, match);
		}
	}

	public virtual void LoadPING(int sessionID)
	{
		MatchMakerViewController matchMakerViewController = this;
		System.Collections.Generic.List<GameSessionInfo> gameList = LobbyController.theInstance.getGameList();
		// sessionID is used as an index into the lobby list, not matched against the session's id
		// field.
		GameSessionInfo gameSessionInfo = gameList[sessionID];
		if (gameSessionInfo != null)
		{
			CachedPING cachedPING = null;
			if (this.cachedPING.Contains(gameSessionInfo.address))
			{
				cachedPING = (this.cachedPING[gameSessionInfo.address] as CachedPING);
			}
			else
			{
				cachedPING = new CachedPING();
				this.cachedPING.Add(gameSessionInfo.address, cachedPING);
			}
			// A ping started at most five seconds ago is reused: a cachedTime of 10 answers from
			// the cache until Time.time exceeds 15.
			if (cachedPING.cachedTime != -1 && Time.time <= cachedPING.cachedTime + 5)
			{
				gameSessionInfo.ping = cachedPING.ping;
				view.OnPingReceived(gameSessionInfo.id, cachedPING.ping);
			}
			else
			{
				// The timestamp is set when the ping starts, so later calls inside the window
				// reuse this entry instead of starting another ping.
				cachedPING.cachedTime = (int)Time.time;
				StartCoroutine(matchMakerViewController.m_LoadPINGAsync(gameSessionInfo.address.Replace("_us", "_" + LobbyController.regionCode), cachedPING));
			}
		}
	}

	private IEnumerator m_LoadPINGAsync(string address, CachedPING c)
	{
		// Resolves the address: a literal IP is used as is, "localhost" in any case maps to the
		// loopback, and a host name goes through DNS with one of its addresses picked at random. A
		// failed lookup is only logged.
		string ipaddress = null;
		try
		{
			IPAddress ip = null;
			if (IPAddress.TryParse(address, out ip))
			{
				ipaddress = address;
			}
			else
			{
				if (address.ToLower() == "localhost")
				{
					ipaddress = "127.0.0.1";
				}
				else
				{
					IPAddress[] addresses = Dns.GetHostEntry(address).AddressList;
					if (addresses != null && addresses.Length > 0)
					{
						ipaddress = addresses[UnityEngine.Random.Range(0, addresses.Length)].ToString();
					}
				}
			}
		}
		catch (Exception)
		{
			Debug.LogWarning("Unknown Hostname: " + address);
		}
		Ping ping = new Ping(ipaddress);
		// Yields one frame at a time until Unity's Ping completes. The time is then stored and
		// reported under the region-rewritten host name, so OnPingReceived can match it.
		while (!ping.isDone)
		{
			yield return null;
		}
		c.ping = ping.time;
		OnPingReceived(address, c.ping);
	}

	/// <summary>
	/// Keeps sessions that pass all three filters; an arena or mode of -1 turns that filter off,
	/// and MatchType.All accepts every type.
	/// </summary>
	private GameSessionInfo[] m_GetMatchList(int arena, int mode, MatchType type)
	{
		System.Collections.Generic.List<GameSessionInfo> gameList = LobbyController.theInstance.getGameList();
		System.Collections.Generic.List<GameSessionInfo> list = new System.Collections.Generic.List<GameSessionInfo>();
		GameSessionInfo gameSessionInfo = null;
		bool matches = default(bool);
		ArenaProgression arenaInfo = null;
		GameMode gameMode = null;
		for (int i = 0; i < gameList.Count; i++)
		{
			gameSessionInfo = gameList[i];
			matches = false;
			if (type == MatchType.All)
			{
				matches = true;
			}
			else if (type == MatchType.CVC)
			{
				// Clan versus clan: one side is the player's clan and the other side is non-empty.
				matches = ((gameSessionInfo.opponent1 == ClientScript.clanName && gameSessionInfo.opponent2 != string.Empty) || (gameSessionInfo.opponent1 != string.Empty && gameSessionInfo.opponent2 == ClientScript.clanName));
			}
			else if (type == MatchType.CVA)
			{
				// Clan versus anyone: exactly one of the two opponents is set.
				matches = ((gameSessionInfo.opponent1 == string.Empty && gameSessionInfo.opponent2 != string.Empty) || (gameSessionInfo.opponent2 == string.Empty && gameSessionInfo.opponent1 != string.Empty));
			}
			else
			{
				// A name ending in "(Infantry)", such as "Night Ops (Infantry)", matches only the
				// Infantry filter. Names shorter than ten characters skip this check.
				if (((gameSessionInfo.name.Length >= 10) ? gameSessionInfo.name.Substring(gameSessionInfo.name.Length - 10, 10) : null) == "(Infantry)")
				{
					if (type == MatchType.Infantry)
					{
						matches = true;
					}
				}
				else
				{
					// Otherwise an infantry-only mode matches only Infantry, and any other mode
					// matches when the type equals the arena's unit type from GetArenaGameType.
					gameMode = GameModeManager.getItem(gameSessionInfo.gameType);
					if (gameMode != null && gameMode.infantryOnly)
					{
						if (type == MatchType.Infantry)
						{
							matches = true;
						}
					}
					else
					{
						matches = (type == GetArenaGameType(gameSessionInfo.map));
					}
				}
			}
			if ((arena == -1 || gameSessionInfo.map == arena) && (mode == -1 || gameSessionInfo.gameType == mode) && (type == MatchType.All || matches))
			{
				list.Add(gameSessionInfo);
			}
		}
		return list.ToArray();
	}

	public virtual int[] GetArenaIDs()
	{
		int[] result;
		if (ProgressionController.arenaProgression == null)
		{
			result = null;
		}
		else
		{
			// Only arenas up to the player's progress are offered, and entries with id 14 or level
			// 255 are left out. The method returns null while progression is not loaded.
			int count = Mathf.Min(ProgressionController.arenaProgression.Length, ProgressionController.arenaProgress);
			UnityScript.Lang.Array ids = new UnityScript.Lang.Array();
			for (int i = 0; i < count; i++)
			{
				if (ProgressionController.arenaProgression[i].id != 14 && ProgressionController.arenaProgression[i].level != 255)
				{
					ids.Add(ProgressionController.arenaProgression[i].id);
				}
			}
			result = (ids.ToBuiltin(typeof(int)) as int[]);
		}
		return result;
	}

	public virtual bool isArenaAvailable(int arena)
	{
		return ProgressionController.arenaProgression != null && arena != 14 && arena <= ProgressionController.arenaProgression.Length;
	}

	public virtual string GetArenaName(int arena)
	{
		string result;
		// Returns an empty string when progression is not loaded, the index is out of range, or
		// getArena finds nothing.
		if (ProgressionController.arenaProgression == null || arena >= ProgressionController.arenaProgression.Length)
		{
			result = string.Empty;
		}
		else
		{
			ArenaProgression arenaInfo = ProgressionController.getArena(arena);
			result = ((arenaInfo == null) ? string.Empty : arenaInfo.name);
		}
		return result;
	}

	/// <summary>
	/// Maps the arena's entry in LobbyController.mapUnitTypes to a match type; any other unit type
	/// yields default(MatchType).
	/// </summary>
	public static MatchType GetArenaGameType(int arena)
	{
		int arenaIndex = 0;
		arenaIndex = ProgressionController.getArenaIndex(arena);
		UnitType unitType = default(UnitType);
		unitType = LobbyController.theInstance.mapUnitTypes[arenaIndex];
		MatchType result = default(MatchType);
		if (unitType == UnitType.Infantry)
		{
			result = MatchType.Infantry;
		}
		else if (unitType == UnitType.Tanks)
		{
			result = MatchType.Vehicle;
		}
		else if (unitType == UnitType.Helicopters)
		{
			result = MatchType.Air;
		}
		return result;
	}

	public virtual bool IsGameInfantryOnly(GameSessionInfo game)
	{
		return GameModeManager.getItem(game.gameType).infantryOnly;
	}

	/// <summary>
	/// Returns null when the arena is unknown and every known mode when the arena lists none;
	/// otherwise it returns the arena's modes, looked up by id in order.
	/// </summary>
	public virtual GameMode[] GetArenaGameModes(int arena)
	{
		ArenaProgression arenaInfo = ProgressionController.getArena(arena);
		GameMode[] result;
		if (arenaInfo == null)
		{
			result = null;
		}
		else if (arenaInfo.gameModes == null)
		{
			result = GameModeManager.items;
		}
		else
		{
			GameMode[] modes = new GameMode[arenaInfo.gameModes.Length];
			for (int i = 0; i < arenaInfo.gameModes.Length; i++)
			{
				modes[i] = GameModeManager.getItem(arenaInfo.gameModes[i]);
			}
			result = modes;
		}
		return result;
	}

	public virtual bool CanMakePrivateMatches()
	{
		return true;
	}

	public virtual void CreateMatchFromSelection()
	{
		GameSessionInfo newMatchInfo = view.GetNewMatchInfo();
		if (newMatchInfo == null)
		{
			LogMgr.LogError(LogCategory.UI, "Session object is null!");
		}
		else
		{
			GameMode gameMode = null;
			gameMode = GameModeManager.getItem(newMatchInfo.gameType);
			if (gameMode == null)
			{
				LogMgr.LogError(LogCategory.UI, "Game mode not found!");
			}
			else
			{
				// Pool type is 1 when opponent1 is "_P". Otherwise it is 2 when opponent1 is set
				// and 3 when opponent2 is set, with the later check winning, so "A" against "B"
				// sends 3. It stays 0 when neither is set.
				int private_pool_type = 0;
				if (newMatchInfo.opponent1 == "_P")
				{
					private_pool_type = 1;
				}
				else
				{
					if (!String.IsNullOrEmpty(newMatchInfo.opponent1))
					{
						private_pool_type = 2;
					}
					if (!String.IsNullOrEmpty(newMatchInfo.opponent2))
					{
						private_pool_type = 3;
					}
				}
				MSConnectionClientSide.newGameSession(newMatchInfo.name, newMatchInfo.map, newMatchInfo.gameType, gameMode.teams, newMatchInfo.playerLimit, gameMode.respawns, newMatchInfo.gameTime, newMatchInfo.scoreLimit, newMatchInfo.hasRadar, gameMode.infantryOnly, private_pool_type, newMatchInfo.opponent2);
				// The client's map and mode are recorded after the request, and the arena screen
				// download starts for the chosen map.
				ClientScript.mapID = newMatchInfo.map;
				ClientScript.gameType = newMatchInfo.gameType;
				NavMenuViewController.downloadArenaScreen(newMatchInfo.map);
			}
		}
	}

	public virtual void JoinSelectedMatch()
	{
		GameSessionInfo selectedMatchInfo = view.GetSelectedMatchInfo();
		if (selectedMatchInfo == null)
		{
			LogMgr.LogError(LogCategory.UI, "Session object is null!");
		}
		else
		{
			AnalyticsManager.logProgress(12);
			LobbyController.joinSession(selectedMatchInfo.address, selectedMatchInfo.port, selectedMatchInfo.sessionID, selectedMatchInfo.map, selectedMatchInfo.gameType, false);
		}
	}

	public virtual void OnArenaThumbLoaded(int arenaID, Texture screen)
	{
		view.OnArenaThumbLoaded(arenaID, screen);
	}

	public virtual void OnArenaScreenLoaded(int arenaID, Texture screen)
	{
		view.OnArenaScreenLoaded(arenaID, screen);
	}

	public virtual void FindClan(string clanName)
	{
		// Empty names are ignored, and the request is sent only when checkAntiFlood allows it.
		if (clanName != string.Empty && MSConnectionClientSide.checkAntiFlood())
		{
			MSConnectionClientSide.findClan(clanName);
		}
	}

	public static void OnReceivedClanList(ClanItem[] list)
	{
		// Results are shown only while the create screen is active; the player's own clan is
		// removed and the rest are sorted by name.
		if (instance.IsCreating())
		{
			ClanItem[] clans = list;
			for (int i = 0; i < list.Length; i++)
			{
				if (list[i].name == ClientScript.clanName)
				{
					// The copy is one shorter than the list, leaving room for everything except a
					// single entry for the player's clan.
					clans = new ClanItem[list.Length - 1];
					int count = 0;
					for (int j = 0; j < list.Length; j++)
					{
						if (list[j].name != ClientScript.clanName)
						{
							clans[count] = list[j];
							count++;
						}
					}
					break;
				}
			}
			System.Array.Sort(clans, new ClanSorter());
			instance.view.OnReceivedClanList(clans);
		}
	}
}
