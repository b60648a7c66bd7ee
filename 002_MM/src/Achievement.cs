using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// points is awarded for reaching this rank; objectiveValues is indexed in the same order as the
/// achievement's objectives.
/// </summary>
public class AchievementRank
{
	public int points;

	/// <summary>
	/// Objective values for each objective to achieve this rank
	/// </summary>
	public int[] objectiveValues;

	public AchievementRank()
	{

	}
}

public class Achievement 
{
	/// <summary>
	/// Expiration time for the trigger
	/// </summary>
	public float expiration = -1;

	/// <summary>
	/// Time to perform all achievement objectives. This will not affect the expiration. Will only reset status on achievement if failed.
	/// </summary>
	public float timer = -1;

	public int id;

	// Key information declares this part of the Achievement
	public string achievementName;
	public string description;
	public AchievementType type;
	public AchievementLifetime lifetime; // How long will this achievement's progress last?

	// Conditions for these objecives
	public List<AchievementObjective> objectives;

	// Other values
	public bool repeatable;
	public bool retryOnFail;
	public int rewardItemID;
	public int rewardHonors;
	public int rewardXP;
	public int rewardCoins;
	public bool visibleInProfile;

	public System.Action<Achievement, int, PlayerEventInfo> updateEvent;
	public System.Action<Achievement> achievedEvent;

	/// <summary>
	/// The arena identifier.
	/// </summary>
	public int arenaID;

	/// <summary>
	/// The game mode identifier.
	/// </summary>
	public int gameMode;

	/// <summary>
	/// Is this achievement visible by default or will it appear in show hidden section?
	/// </summary>
	public bool hidden;

	/// <summary>
	/// Thumbnail decal sidebar identifier
	/// </summary>
	public int thumbnailID;

	/// <summary>
	/// ID of achievement that must be completed prior to activation
	/// </summary>
	public int prerequisiteAchievementID;

	/// <summary>
	/// Reward badge item this achievement grants
	/// </summary>
	public int rewardBadgeID;

	/// <summary>
	/// Determines the category of achievement for filtering in UI
	/// </summary>
	public AchievementFilterCategory filterCategory;

	/// <summary>
	/// Subcategory index
	/// - Arena: Arena ID
	/// </summary>
	public int filterSubcategory;

	/// <summary>
	/// Achievements now support multiple "ranks" that increase the activation requirement for each new rank.
	/// </summary>
	public AchievementRank[] ranks;

	public int minLevel;
	public int maxLevel;

	// Constructor
	public Achievement()
	{
		objectives = new List<AchievementObjective>();
		ranks = new AchievementRank[0];
	}

	public void FromDictionary(Dictionary<string, object> d)
	{
		// General statistics
		id = (int)((long)d["id"]);
		achievementName = (string)d["name"];
		description = (string)d["desc"];
		type = (AchievementType)((int)((long)d["type"]));
		lifetime = (AchievementLifetime)((int)((long)d["life"]));

		// Expiration time
		if (d["exp"].GetType() == typeof(long)) {
			// The numeric value may arrive as long or double depending on how it was written, so
			// both are accepted.
			expiration = (float)((long)d["exp"]);
		} else {
			expiration = (float)((double)d["exp"]);
		}
		if (d["timer"].GetType() == typeof(long)) {
			timer = (long)d["timer"];
		} else {
			timer = (float)((double)d["timer"]);
		}

		repeatable = (bool)d["repeat"];
		if (d.ContainsKey("retry")) 
		{
			retryOnFail = (bool)d["retry"];
		} else {
			retryOnFail = false;
		}
		
		// Rewards
		rewardItemID = (int)((long)d["rwItemID"]);
		rewardHonors = (int)((long)d["rwHP"]);
		rewardXP = (int)((long)d["rwXP"]);
		rewardCoins = (int)((long)d["rwCoins"]);
		
		visibleInProfile = (bool)d["vip"];

		arenaID = (int)((long)d["mid"]);
		gameMode = (int)((long)d["gid"]);
		hidden = (bool)d["hidden"];

		// Load in ranks
		List<object> lo = (List<object>)d["ranks"];
		ranks = new AchievementRank[lo.Count];
		for (int i=0; i < ranks.Length; i++) 
		{
			Dictionary<string, object> dict = (Dictionary<string, object>)lo[i];
			AchievementRank ar = new AchievementRank();
			ar.points = (int)((long)dict["points"]);

			string objStr = (string)dict["objval"];
			// objval is a comma-separated list, one target per objective, e.g. "5,10" gives
			// objectiveValues {5, 10}; int.Parse throws on any non-numeric entry.
			string[] objValues = objStr.Split(',');
			ar.objectiveValues = new int[objValues.Length];
			for (int j=0; j < objValues.Length; j++) {
				ar.objectiveValues[j] = int.Parse(objValues[j]);
			}
			this.ranks[i] = ar;
		}

		// Determine the minimum and maximum level a player should have for this achievement
		if (d.ContainsKey("minLevel")) {
			minLevel = (int)((long)d["minLevel"]);
		} else {
			minLevel = 0;
		}
		
		if (d.ContainsKey("maxLevel")) {
			maxLevel = (int)((long)d["maxLevel"]);
		} else {
			maxLevel = int.MaxValue;
		}

		// Check if max level is set to -1 and if so, make identical to MaxValue
		if (maxLevel == -1) {
			// -1 in the data means no upper level bound.
			maxLevel = int.MaxValue;
		}

		// Load in objectives
		if (d.ContainsKey("obj")) 
		{
			lo = (List<object>)d["obj"];
			
			for (int i=0; i < lo.Count; i++) 
			{
				AchievementObjective obj = new AchievementObjective();
				obj.FromDictionary((Dictionary<string, object>)lo[i], id, i);

				// Set the activation value of the objective to the desired rank
				obj.SetValue(ranks[0].objectiveValues[i]);
				objectives.Add(obj);
			}
		}

		if (d.ContainsKey("thumb")) {
			thumbnailID = (int)((long)d["thumb"]);
		}

		if (d.ContainsKey("prereq")) {
			prerequisiteAchievementID = (int)((long)d["prereq"]);
		} else {
			prerequisiteAchievementID = -1;
		}

		if (d.ContainsKey("rwBadgeID")) {
			rewardBadgeID = (int)((long)d["rwBadgeID"]);
		} else {
			rewardBadgeID = -1;
		}

		if (d.ContainsKey("filtercat")) {
			filterCategory = (AchievementFilterCategory)((int)((long)d["filtercat"]));
		} else {
			filterCategory = AchievementFilterCategory.Arena;
		}

		if (d.ContainsKey("filteridx")) {
			filterSubcategory = (int)((long)d["filteridx"]);
		} else {
			filterSubcategory = 0;
		}
	}

	/// <summary>
	/// Calculates the rank of the player for this achievement based on the established values
	/// Note that this is typically used at load-time, so minimize CPU usage.
	/// </summary>
	/// <returns>The rank based on values.</returns>
	public int CalculateCurrentRank(int[] progress)
	{
		// Falls back to 0 when no rank is met, which is indistinguishable from reaching only rank
		// 0.
		int rank = 0;

		// Work in reverse order to check the highest rank first
		for (int r=ranks.Length-1; r >= 0; r--) {
			bool rankAchieved = true;
			for (int o=0; o < objectives.Count; o++) {
				// progress must hold one entry per objective.
				if (!objectives[o].IsCompleted(progress[o], ranks[r].objectiveValues[o])) {
					rankAchieved = false;
					break;
				}
			}

			if (rankAchieved) {
				rank = r;
				break;
			}
		}
		return rank;
	}

	/// <summary>
	/// Updates the objective values to the new rank. Use when increasing rank.
	/// </summary>
	/// <param name="rank">Rank.</param>
	public void UpdateRank(int rank)
	{
		for (int o=0; o < objectives.Count; o++) {
			objectives[o].SetValue(ranks[rank].objectiveValues[o]);
		}
	}

	/// <summary>
	/// Resets the progress of this achievement regardless of rank
	/// </summary>
	public void Reset()
	{
		foreach (AchievementObjective ao in objectives) {
			ao.Reset();
		}
	}

	public int GetPoints(int rank)
	{
		return ranks[rank].points;
	}

	public int GetTotalPointsAchieved(int rank, bool achieved)
	{
		int pts = 0;
		// With achieved false only ranks below rank count, e.g. rank 2 sums ranks 0 and 1;
		// achieved true sums every rank.
		int highest = achieved ? ranks.Length : rank;
		for (int i=0; i < highest; i++) {
			pts += ranks[i].points;
		}
		return pts;
	}

	/// <summary>
	/// Gets the total amount of points available for this achievement, without regard to achieved status
	/// </summary>
	/// <returns>The total points.</returns>
	public int GetTotalPoints()
	{
		int pts = 0;
		for (int i=0; i < ranks.Length; i++) {
			pts += ranks[i].points;
		}
		return pts;
	}

	/// <summary>
	/// Generates the date achieved, presumably from server side
	/// </summary>
	/// <param name="seconds">Seconds.</param>
	public static System.DateTime GenerateDateAchieved(int seconds)
	{
		// seconds is a Unix timestamp; epoch has unspecified kind, which ToLocalTime treats as
		// UTC.
		System.DateTime dt = epoch + System.TimeSpan.FromSeconds(seconds);
		dt = dt.ToLocalTime();
		return dt;
	}

	private int observers = 0;

	/// <summary>
	/// Registers observers that deal with reporting
	/// </summary>
	public void RegisterObservers()
	{
		// Reference-counted so several holders can register; only the first call hooks observers
		// and only the last unregister removes them.
		observers++;
		if (observers > 1) {
			return;
		}

		updateEvent = AchievementController.OnUpdateAchievement;

		if (lifetime == AchievementLifetime.Match) {
			AchievementController.RegisterEventObserver(PlayerEventType.EnterMatch, OnPlayerEvent);
			AchievementController.RegisterEventObserver(PlayerEventType.LeaveMatch, OnPlayerEvent);
		}

		foreach (AchievementObjective ao in objectives) {
			ao.RegisterObjective();
			// Assigned after registering, but events are only dispatched later, so the callback is
			// in place before any update arrives.
			ao.updateEvent = OnObjectiveUpdate;
		}
	}

	/// <summary>
	/// Unregisters observers that deal with reporting
	/// </summary>
	public void UnregisterObservers()
	{
		observers--;
		if (observers > 0) {
			return;
		}
	
		// Remove observers
		if (lifetime == AchievementLifetime.Match) {
			AchievementController.UnregisterEventObserver(PlayerEventType.EnterMatch, OnPlayerEvent);
			AchievementController.UnregisterEventObserver(PlayerEventType.LeaveMatch, OnPlayerEvent);
		}
		
		foreach (AchievementObjective ao in objectives) {
			ao.UnregisterObjective();
		}
	}

	// Event handler
	private void OnPlayerEvent(PlayerEventInfo evt)
	{
		switch (evt.type)
		{
		case PlayerEventType.EnterMatch:
			if (lifetime == AchievementLifetime.Match) {
				// Match-lifetime achievements clear their conditions at each match start.
				Reset();
			}
			break;
		case PlayerEventType.LeaveMatch:
			break;
		}
	}

	/// <summary>
	/// Updates the current achievement progress if its objectives changes
	/// </summary>
	private void OnObjectiveUpdate(AchievementObjective obj, PlayerEventInfo evt)
	{
		if (updateEvent != null) {
			// Maps the objective back to its position, which is the index into progress and rank
			// values.
			int idx = objectives.IndexOf(obj);
			updateEvent(this, idx, evt);
		}
	}

	public bool IsObjectiveCompleted(int idx, int progress, int targetValue)
	{
		return objectives[idx].IsCompleted(progress, targetValue);
	}

	public bool IsObjectiveCompleted(int idx, PlayerAchievement pa)
	{
		return IsObjectiveCompleted(idx, pa.objectiveProgress[idx], ranks[pa.Rank].objectiveValues[idx]);
	}

	public bool IsObjectiveFailed(int idx, int progress, int targetValue)
	{
		return objectives[idx].IsFailed(progress, targetValue);
	}

	public bool IsObjectiveFailed(int idx, PlayerAchievement pa)
	{
		return IsObjectiveFailed(idx, pa.objectiveProgress[idx], ranks[pa.Rank].objectiveValues[idx]);
	}

	/// <summary>
	/// Verify the <code>Achievement</code> against the progress value, assuming top rank
	/// </summary>
	public bool Verify(int[] progressValues, int rank=-1)
	{
		if (rank == -1) {
			// -1 selects the top rank.
			rank = ranks.Length - 1;
		}
		
		for (int i=0; i < objectives.Count; i++) {
			if (!IsObjectiveCompleted(i, progressValues[i], ranks[rank].objectiveValues[i])) {
				return false;
			}
		}
		return true;
	}

	public int GetObjectiveValue(int rank, int objectiveIdx)
	{
		// Out-of-range rank or objective returns int.MaxValue, a target that GreaterEqual rules
		// cannot meet; negative indexes are not checked.
		if ((rank < ranks.Length) && (objectiveIdx < objectives.Count)) {
			return ranks[rank].objectiveValues[objectiveIdx];
		} else {
			return int.MaxValue;
		}
	}

	/// <summary>
	/// Determines whether this achievement grants a reward
	/// </summary>
	/// <returns><c>true</c> if this instance has reward; otherwise, <c>false</c>.</returns>
	public bool HasReward()
	{
		// Item IDs start at 0, so -1 means no item; other rewards count only when positive.
		return (rewardItemID > -1 || rewardHonors > 0 || rewardXP > 0 || rewardCoins > 0);
	}

	/// <summary>
	/// Formats the award granted by this achievement in a String
	/// </summary>
	/// <returns>The reward.</returns>
	public string FormatReward()
	{
		if (!HasReward()) {
			return string.Empty;
		}

		string str = string.Empty;

		if (rewardItemID > -1) {
			// ^0 is a placeholder for the item name, filled in elsewhere.
			str += "^0, ";
		}
		
		if (rewardCoins > 0) {
			str += rewardCoins + " Coins, ";
		}
		
		if (rewardHonors > 0) {
			str += rewardHonors + " Honors, ";
		}
		
		if (rewardXP > 0) {
			str += rewardXP + " XP, ";
		}
		
		// Removes the trailing ", " left by the last reward appended.
		str = str.TrimEnd(new char[] { ' ', ',' });

		return str;
	}

	public string GetExpirationString()
	{
		// expiration is in seconds; the prefix letter names the unit, e.g. 90 gives "m2" after
		// rounding 1.5 up.
		if (expiration <= 0) {
			return string.Empty;
		} else if (expiration < 60f) {
			return "s" + Mathf.Round(expiration);
		} else if (expiration < 60*60f) {
			return "m" + Mathf.Round(expiration/60f);
		} else if (expiration < 60*60*24f) {
			return "h" + Mathf.Round(expiration/(60*60f));
		} else {
			return "d" + Mathf.Round(expiration/(60*60*24f));
		}
	}

	public string GetTimerString()
	{
		// timer is read as minutes here, unlike expiration, e.g. 90 gives "h2" and 2880 gives
		// "d2".
		if (timer <= 0) {
			return string.Empty;
		} else if (timer < 60f) {
			return "m" + Mathf.Round(timer);
		} else if (timer < 60*24f) {
			return "h" + Mathf.Round(timer/60f);
		} else {
			return "d" + Mathf.Round(timer/(60*24f));
		}
	}

	public string GetDescription()
	{
		// Only the first objective's name is substituted, and an achievement with no objectives
		// throws here.
		return description.Replace("&o", objectives[0].GetName());
	}

	/// <summary>
	/// Check whether the specified player level falls within the achievement bounds
	/// </summary>
	/// <returns><c>true</c>, if the player level is valid, <c>false</c> otherwise.</returns>
	/// <param name="level">Level.</param>
	public bool IsPlayerLevelValid(int level)
	{
		// Both bounds are inclusive.
		if ((level < minLevel) || (level > maxLevel)) {
			return false;
		} else {
			return true;
		}
	}

	public static System.DateTime epoch = new System.DateTime(1970, 1, 1);
}

/// <summary>
/// Timed condition.
/// </summary>
public class TimedCondition : AchievementCondition
{
	/// <summary>
	/// Default in minutes; FromDictionary stores the loaded value in seconds, e.g. ttime 5 gives
	/// 300, to compare with Time.time.
	/// </summary>
	public float trackTime = 10; // Minutes

	public TimedCondition() : base() 
	{
		
	}

	public override bool CheckCondition(PlayerEventInfo info)
	{
		// Check if this condition has already been evaluated
		PlayerAchievement pa = info.playerAchievements[achievementID];

		if (pa == null) {
			pa = new PlayerAchievement(AchievementController.GetAchievement(achievementID));
			// The first event starts the window; objectiveTimer holds the absolute Time.time when
			// it ends.
			pa.objectiveTimer[objectiveID] = Time.time + trackTime;
			info.playerAchievements[achievementID] = pa;
			return true;
		} else {
			// Determine whether or not to reset the timer
			if (Time.time > pa.objectiveTimer[objectiveID]) {
				pa.objectiveTimer[objectiveID] = Time.time + trackTime;
				// Once the window has lapsed, progress restarts from 0 in a fresh window; this
				// condition never blocks the event itself.
				pa.objectiveProgress[objectiveID] = 0;
				return true;
			} else {
				return true;
			}
		}
	}

	public override void FromDictionary(Dictionary<string, object> d)
	{
		base.FromDictionary(d);
		if (d["ttime"].GetType() == typeof(long)) {
			trackTime = (float)((long)d["ttime"]) * 60;
		} else {
			trackTime = (float)((double)d["ttime"]) * 60;
		}
	}
}

/// <summary>
/// Require infantry as the players operable item.
/// </summary>
public class RequireInfantry : AchievementCondition 
{

	public RequireInfantry() : base()
	{

	}
	
	public override bool CheckCondition(PlayerEventInfo info)
	{
		// Player shouldn't have an operable item at all
		if (info.playerOperableItemID == -1) {
			return true;
		}

		return false;
	}
}

/// <summary>
/// Compare player weapon types.
/// </summary>
public class RequireWeaponType : AchievementCondition 
{
	public ItemWeaponType weaponType;

	public RequireWeaponType() : base()
	{

	}

	public override bool CheckCondition(PlayerEventInfo info)
	{
		// Disregard weapon types that have an operable item
		if (info.playerOperableItemID != -1) {
			// Weapons fired from a vehicle never match.
			return false;
		}

		// Handle melee weapon types, ignoring the class and comparing weapon type exclusively
		if (info.playerWeaponType == ItemWeaponType.Melee) {
			// Melee compares the weapon type; all other weapons compare the player's class against
			// weaponType.
			return weaponType == ItemWeaponType.Melee;
		} else {
			return (weaponType == info.playerClass);
		}
	}

	public override void FromDictionary(Dictionary<string, object> d)
	{
		base.FromDictionary(d);
		weaponType = (ItemWeaponType)((int)((long)d["weapon"]));
	}
}

/// <summary>
/// Defines a condition for checking the player's operable item (i.e. vehicles).
/// Note that if a player has an equipment object in their inventory, but is not wearing it,
/// This data will not be present
/// To evaluate whether a player has equipment at all, use the RequireVehicle(ComparisonType.NotEqual, ItemType.Undefined) syntax!
/// </summary>
public class RequireVehicle : AchievementCondition 
{
	public ItemType vehicleType;

	public RequireVehicle() : base()
	{

	}

	public override bool CheckCondition(PlayerEventInfo info)
	{
		// Is the player using any operable item at all?
		if (info.playerOperableItemID != -1) {
			
			// Is any vehicle type valid?
			if (vehicleType == ItemType.Undefined) {
				// Undefined accepts any vehicle regardless of comparison.
				return true;
			}
			
			// Check all validity queries
			if (comparison == ComparisonType.Equal && info.playerOperableType == vehicleType) {
				return true;
			} else if (comparison == ComparisonType.NotEqual && info.playerOperableType != vehicleType) {
				return true;
			}

			// No player operable item in use
		} else if (comparison == ComparisonType.NotEqual && vehicleType == ItemType.Undefined) {
			// NotEqual with Undefined is the "player has any vehicle" check, so it fails here.
			return false;
		}

		return false;
	}

	public override void FromDictionary(Dictionary<string, object> d)
	{
		base.FromDictionary(d);
		vehicleType = (ItemType)((int)((long)d["vehicle"]));
	}
}


/// <summary>
/// Defines the enemy vehicle requirement
/// </summary>
public class RequireEnemyVehicle : AchievementCondition 
{
	public ItemType vehicleType;
	
	public RequireEnemyVehicle() : base()
	{
		
	}
	
	public override bool CheckCondition(PlayerEventInfo info)
	{
		// Is the enemy using any operable item at all?
		if (info.enemyOperableItemID != -1) {
			
			// Is any vehicle type valid?
			if (vehicleType == ItemType.Undefined) {
				return true;
			}
			
			// Check all validity queries
			if (comparison == ComparisonType.Equal && info.enemyOperableType == vehicleType) {
				return true;
			} else if (comparison == ComparisonType.NotEqual && info.enemyOperableType != vehicleType) {
				return true;
			}
			
			// No enemy operable item in use
		} else if (comparison == ComparisonType.NotEqual && vehicleType == ItemType.Undefined) {
			return true;
		}
		
		return false;
	}
	
	public override void FromDictionary(Dictionary<string, object> d)
	{
		base.FromDictionary(d);
		vehicleType = (ItemType)((int)((long)d["vehicle"]));
	}
}

/// <summary>
/// Defines a condition for checking the player in a specific operable (as clarified above), and specific seat. 
/// Inherits from <code>RequireVehicle</code>
/// </summary>
public class RequireSeatType : RequireVehicle 
{
	public int seatType;

	public RequireSeatType() : base()
	{
		
	}

	/// <summary>
	/// Result evaluates to true if the super conditions are met, and the seat type is equal to or not equal to the player's seat type
	/// </summary>
	public override bool CheckCondition(PlayerEventInfo info)
	{
		// Seat is checked only after the vehicle test passes, using the same comparison for both.
		if (base.CheckCondition(info)) {

			if (comparison == ComparisonType.Equal && info.playerSeatType == seatType) {
				return true;
			} else if (comparison == ComparisonType.NotEqual && info.playerSeatType != seatType) {
				return true;
			}
		}

		return false;
	}

	public override void FromDictionary(Dictionary<string, object> d)
	{
		base.FromDictionary(d);
		seatType = (int)((long)d["seat"]);
	}
}

/// <summary>
/// Defines a condition for checking the player's current arena (i.e. map)
/// </summary>
public class RequireArena : AchievementCondition 
{
	public int mapID;

	public RequireArena() : base()
	{

	}

	public override bool CheckCondition(PlayerEventInfo info)
	{
		return (info.mapID == mapID);
	}

	public override void FromDictionary(Dictionary<string, object> d)
	{
		base.FromDictionary(d);
		mapID = (int)((long)d["map"]);
	}
}

/// <summary>
/// Defines a condition for checking the player's current game mode
/// </summary>
public class RequireGameMode : AchievementCondition 
{
	public int modeID;

	public RequireGameMode() : base()
	{

	}

	public override bool CheckCondition(PlayerEventInfo info)
	{
		return (modeID == info.gameMode);
	}

	public override void FromDictionary(Dictionary<string, object> d)
	{
		base.FromDictionary(d);
		modeID = (int)((long)d["mode"]);
	}
}

/// <summary>
/// Requires a parent achievement to be completed.
/// This is generally used to "chain" achievements together
/// </summary>
public class RequireAchievement : AchievementCondition 
{

	public RequireAchievement() : base()
	{
		
	}
	
	public override bool CheckCondition(PlayerEventInfo info)
	{
		return info.playerAchievements[achievementID] != null && info.playerAchievements[achievementID].IsCompleted;
	}
	
	public override void FromDictionary(Dictionary<string, object> d)
	{
		base.FromDictionary(d);
		// Replaces the owning achievement's ID with the required one, so the check reads the
		// prerequisite's record.
		achievementID = (int)((long)d["achID"]);
	}
}


/// <summary>
/// Custom condition.
/// </summary>
public class CustomCondition : AchievementCondition 
{
	// Custom event key for observer
	public int conditionID;

	/// <summary>
	/// Latches true on a matching custom event and stays set until Reset.
	/// </summary>
	public bool state = false;

	public PlayerEventObserver trigger;
	
	public CustomCondition() : base() 
	{
		
	}
	
	public override bool CheckCondition(PlayerEventInfo info)
	{
		// Control via <code>OnCustomEvent</code>
		return state;
	}
	
	public override void FromDictionary(Dictionary<string, object> d)
	{
		base.FromDictionary(d);
		conditionID = (int)((long)d["customID"]);
	}

	/// <summary>
	/// Raises the custom event event.
	/// </summary>
	/// <param name="info">Info.</param>
	public void OnCustomEvent(PlayerEventInfo info)
	{
		if (info.type == PlayerEventType.Custom && info.customConditionID == conditionID) {
			state = true;

			// Force the event to trigger externally
			if (trigger != null) {
				trigger(info);
			}
		}
	}

	public override void Reset()
	{
		state = false;
	}
}
