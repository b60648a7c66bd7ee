using UnityEngine;

public class PlayerEventInfo  {

	/// <summary>
	/// Type of event (i.e. kill, suicide, jump, etc.)
	/// </summary>
	public PlayerEventType type;

	/// <summary>
	/// ID of event (if specific)
	/// </summary>
	public int eventID;

	/// <summary>
	/// Count for effect (only valid for Kill, Assist)
	/// </summary>
	public int count;

	/// <summary>
	/// Time of event
	/// </summary>
	public float eventTime;

	/// <summary>
	/// ID of player registering event
	/// </summary>
	public int playerID;

	/// <summary>
	/// ID of overall server (irrespective of region) 
	/// </summary>
	public int serverID;

	/// <summary>
	/// ID of player's user account
	/// </summary>
	public int userID;

	/// <summary>
	/// ID of player's item if available (i.e. weapon, etc.)
	/// </summary>
	public int playerItemID;

	/// <summary>
	/// Class type of player item
	/// </summary>
	public ItemWeaponType playerClass;

	/// <summary>
	/// Weapon type of player item (if applicable)
	/// </summary>
	public ItemWeaponType playerWeaponType;

	/// <summary>
	/// ID of player's operable item (i.e. vehicle) the weapon item is associated to
	/// </summary>
	public int playerOperableItemID;

	/// <summary>
	/// Type of player's operable item
	/// </summary>
	public ItemType playerOperableType;

	/// <summary>
	/// Seat type of player's operable item (i.e. driver, passenger)
	/// </summary>
	public int playerSeatType;

	/// <summary>
	/// Kill streak so far for this servicing session
	/// </summary>
	public int playerKillStreak;

	/// <summary>
	/// ID of item registering event (could be player or other entity)
	/// </summary>
	public int enemyID;

	/// <summary>
	/// Item ID of enemy's weapon item if available
	/// </summary>
	public int enemyItemID;

	/// <summary>
	/// Weapon type of enemy's weapon item if ID exists
	/// </summary>
	public ItemWeaponType enemyWeaponType;

	/// <summary>
	/// Item ID of enemy's operable item (i.e. vehicle)
	/// </summary>
	public int enemyOperableItemID;

	/// <summary>
	/// Type of enemy's operable item
	/// </summary>
	public ItemType enemyOperableType;

	/// <summary>
	/// Seat type of enemy's operable item (i.e. driver, passenger)
	/// </summary>
	public int enemySeatType;

	/// <summary>
	/// Kill streak so far for this servicing session
	/// </summary>
	public int enemyKillStreak;

	/// <summary>
	/// ID of current map player is in
	/// </summary>
	public int mapID;

	/// <summary>
	/// ID of game mode for match
	/// </summary>
	public int gameMode;

	/// <summary>
	/// Is this a clan match? If so, is it the initial match, or has it gone to overtime?
	/// </summary>
	public ClanMatchType clanMatch;

	/// <summary>
	/// Amount of honors received (if applicable)
	/// </summary>
	public int honors;

	/// <summary>
	/// Amount of XP received (if applicable)
	/// </summary>
	public int xp;

	/// <summary>
	/// Type of statistic for updates (if applicable)
	/// </summary>
	public int statType;

	/// <summary>
	/// Class of statistic for updates (if applicable)
	/// </summary>
	public int statClass;

	/// <summary>
	/// Array of player achievement statuses, contains trigger data for custom events
	/// </summary>
	public PlayerAchievement[] playerAchievements;

	/// <summary>
	/// User-defined condition ID
	/// </summary>
	public int customConditionID;

	// Constructor
	public PlayerEventInfo()
	{
		// Set defaults here
		eventTime = Time.time;
		// -1 marks an ID or seat as absent; RequireInfantry, RequireWeaponType and the vehicle
		// conditions read -1 on the operable ID as "no vehicle", so a new default other than -1
		// would change which conditions pass.
		playerID = -1;
		playerItemID = -1;
		playerOperableItemID = -1;
		playerSeatType = -1;
		playerOperableType = ItemType.Undefined;
		enemyID = -1;
		enemyItemID = -1;
		enemyOperableItemID = -1;
		enemySeatType = -1;
		enemyOperableType = ItemType.Undefined;
		// Stays null unless the sender fills it; TimedCondition and RequireAchievement index this
		// array directly, so events fed to objectives with those conditions must carry it.
		playerAchievements = null;
		// Matches no real custom condition until set, so CustomCondition.OnCustomEvent ignores
		// events that leave it at the default.
		customConditionID = -1;
		// Defaults describe a non-clan match; eventTime is stamped at construction, not when the
		// event is dispatched.
		clanMatch = ClanMatchType.None;
	}
}
