/*
 * Loads achievement definitions from a zipped JSON download, keeps the local player's achievement
 * and mission records, and routes gameplay events to achievement objectives. Awake picks the data
 * URL and starts the download coroutine, which parses the data and calls LoadAchievements to build
 * the definition lists and ID table and to register event observers. Observers are kept as
 * multicast delegates per event type or custom ID, and OnPlayerEvent invokes them. They in turn
 * call OnUpdateAchievement, which adds progress and forwards results through the callbacks set by
 * SetSubmissionCallback. Player records come from a BinaryStream through ReceivedAchievements and
 * UpdateAchievement, and all of this state is static.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class AchievementController : MonoBehaviour
{
	public const int maxActiveMissions = 3;
	public const string checkmark = "✓ ";

	public static AchievementController instance;

	public static string dataURL = string.Empty;

	/// <summary>
	/// The General, Mission and Medal lists, filled by LoadAchievements according to each
	/// definition's type.
	/// </summary>
	public static List<Achievement> achievements, missions, medals;
	/// <summary>
	/// Player records indexed directly by achievement ID, so IDs must fall within 0 to 999. The
	/// array is replaced by ResetPlayerAchievements.
	/// </summary>
	private static PlayerAchievement[] playerAchievementsByID = new PlayerAchievement[1000];
	public static List<PlayerAchievement> playerAchievements, playerMedals, activeMissions;

	public int achievementsCompleted = 0;

	public bool isServer = false;
	public bool loadFromFile = false;

	public static bool hasAchievementData = false, isReady = false, isGameRanked = false;

	/// <summary>
	/// Definitions indexed by ID. It has the same 1000 slots as the player table, and slots with no
	/// definition stay null.
	/// </summary>
	private static Achievement[] achievementsByID;

	Dictionary<string, object> achievementData;

	Dictionary<PlayerEventType, PlayerEventObserver> eventDispatchers;
	Dictionary<int, PlayerEventObserver> customEventDispatchers;

	System.Action<int, PlayerAchievement, int, bool> submitToMasterServer;
	System.Action<PlayerAchievement, bool> setMissionActive;
	System.Action<int, int, int, int> submitToClient;

	/// <summary>
	/// A second controller returns at once and keeps the first one as the instance. It also skips
	/// the load.
	/// </summary>
	void Awake()
	{
		if (instance != null)
			return;

		instance = this;
		hasAchievementData = false;
		isReady = false;

		// With loadFromFile set, the first line of AchievementDataURL.txt becomes the URL. If the
		// file is missing, it is created holding the current dataURL.
		if (loadFromFile)
		{
			//note: override hardcoded data URL with file contents
			if (File.Exists("AchievementDataURL.txt"))
			{
				StreamReader reader = new StreamReader("AchievementDataURL.txt");
				if (reader != null)
				{
					dataURL = reader.ReadLine();
					reader.Close();
				}
			}
			else
			{
				StreamWriter writer = new StreamWriter("AchievementDataURL.txt");
				if (writer != null)
				{
					writer.WriteLine(dataURL);
					writer.Close();
				}
			}
		}
		else
		{
			dataURL = FeatureManager.achievementDataURL;
		}

		// Starts the download coroutine, so the data is not ready when Awake returns.
		LoadAchievementData();
	}

	/// <summary>
	/// Clears every player-side record. The definitions loaded by LoadAchievements are left alone.
	/// </summary>
	public static void ResetPlayerAchievements()
	{
		playerAchievements = new List<PlayerAchievement>();
		playerMedals = new List<PlayerAchievement>();
		activeMissions = new List<PlayerAchievement>();
		playerAchievementsByID = new PlayerAchievement[1000];
	}

	/// <summary>
	/// Needs the parsed download, so it runs only after GetAchievementData succeeds. It expects an
	/// "achievements" list of dictionaries and sets isReady at the end.
	/// </summary>
	public static void LoadAchievements()
	{
		if (!hasAchievementData)
			return;

		achievements = new List<Achievement>();
		missions = new List<Achievement>();
		medals = new List<Achievement>();
		achievementsByID = new Achievement[1000];

		System.GC.Collect();

		List<object> achievementList = (List<object>)instance.achievementData["achievements"];
		Achievement a;
		foreach (object o in achievementList)
		{
			a = new Achievement();
			a.FromDictionary((Dictionary<string, object>)o);

			if (a.type == AchievementType.General)
			{
				achievements.Add(a);
			}
			else if (a.type == AchievementType.Mission)
			{
				missions.Add(a);
			}
			else
			{
				medals.Add(a);
			}

			//missions don't use event dispatchers
			if (a.type != AchievementType.Mission)
			{
				a.RegisterObservers();
			}

			// A later entry with the same ID overwrites the earlier slot. Both entries still
			// remain in the lists.
			achievementsByID[ a.id ] = a;
		}
		// Only the general and mission lists are sorted, and medals keep their download order.
		achievements.Sort(new AchievementComparer());
		missions.Sort(new AchievementComparer());

		LogMgr.Log("achievement data serialized successfully");

		isReady = true;
	}

	public static void LoadAchievementData()
	{
		instance.StartCoroutine(instance.GetAchievementData());
	}

	/// <summary>
	/// Polls the request once per frame. If it fails, it logs and stops, and hasAchievementData and
	/// isReady stay false.
	/// </summary>
	private IEnumerator GetAchievementData()
	{
		WWW w = new WWW(dataURL);
		while (!w.isDone)
			yield return null;

		if (!string.IsNullOrEmpty(w.error))
		{
			LogMgr.LogError("error getting achievement data! " + w.error);
			yield break;
		}

		// The response text is unzipped first and then parsed as JSON. A result that isn't a
		// dictionary leaves hasAchievementData false.
		string data = CompressUtil.UnZip(w.text);
		achievementData = (Dictionary<string, object>)MiniJSON2.Json.Deserialize(data);

		if (achievementData != null)
		{
			hasAchievementData = true;
		}

		LogMgr.Log("achievement data downloaded: " + hasAchievementData);

		//note: load achievements after download completes
		if (AchievementController.hasAchievementData)
			AchievementController.LoadAchievements();
	}

	/// <summary>
	/// Stores the three outbound callbacks. ActivateMission, DeactivateMission and
	/// OnSubmitAchievement call them without a null check, so this must run before those.
	/// </summary>
	public static void SetSubmissionCallback(System.Action<int, PlayerAchievement, int, bool> updateAchievementCallback, System.Action<int, int, int, int> updateClientCallback, System.Action<PlayerAchievement, bool> setMissionActiveCallback)
	{
		instance.submitToMasterServer = updateAchievementCallback;
		instance.submitToClient = updateClientCallback;
		instance.setMissionActive = setMissionActiveCallback;
	}

	/// <summary>
	/// A server accepts only observers owned by GameServer, and a client only those owned by
	/// Client. Others are dropped silently.
	/// </summary>
	public static void RegisterEventObserver(PlayerEventType eventType, PlayerEventObserver observer, ObjectiveControl owner)
	{
		if (instance.isServer && owner != ObjectiveControl.GameServer)
			return;

		if (!instance.isServer && owner != ObjectiveControl.Client)
			return;

		RegisterEventObserver(eventType, observer);
	}

	public static void RegisterEventObserver(PlayerEventType eventType, PlayerEventObserver observer)
	{
		if (instance.eventDispatchers == null)
			instance.eventDispatchers = new Dictionary<PlayerEventType, PlayerEventObserver>();

		// Repeat registrations for one event type are combined into a single multicast delegate.
		if (instance.eventDispatchers.ContainsKey(eventType))
			instance.eventDispatchers[eventType] += observer;
		else
			instance.eventDispatchers.Add(eventType, observer);
	}

	public static void RegisterCustomEventObserver(int customID, PlayerEventObserver observer, ObjectiveControl owner)
	{
		if (instance.isServer && owner != ObjectiveControl.GameServer)
			return;

		if (!instance.isServer && owner != ObjectiveControl.Client)
			return;

		RegisterCustomEventObserver(customID, observer);
	}

	public static void RegisterCustomEventObserver(int customID, PlayerEventObserver observer)
	{
		if (instance.customEventDispatchers == null)
			instance.customEventDispatchers = new Dictionary<int, PlayerEventObserver>();

		if (instance.customEventDispatchers.ContainsKey(customID))
			instance.customEventDispatchers[customID] += observer;
		else
			instance.customEventDispatchers.Add(customID, observer);
	}

	public static void UnregisterEventObserver(PlayerEventType eventType, PlayerEventObserver observer, ObjectiveControl owner)
	{
		if (instance.isServer && owner != ObjectiveControl.GameServer)
			return;

		if (!instance.isServer && owner != ObjectiveControl.Client)
			return;

		UnregisterEventObserver(eventType, observer);
	}

	/// <summary>
	/// Removing the last observer leaves a null delegate under the key. OnPlayerEvent checks for
	/// that null before invoking.
	/// </summary>
	public static void UnregisterEventObserver(PlayerEventType eventType, PlayerEventObserver observer)
	{
		if (instance.eventDispatchers == null)
			return;

		if (instance.eventDispatchers.ContainsKey(eventType))
		{
			instance.eventDispatchers[eventType] -= observer;
		}
	}

	public static void UnregisterCustomEventObserver(int customID, PlayerEventObserver observer, ObjectiveControl owner)
	{
		if (instance.isServer && owner != ObjectiveControl.GameServer)
			return;

		if (!instance.isServer && owner != ObjectiveControl.Client)
			return;

		UnregisterCustomEventObserver(customID, observer);
	}

	public static void UnregisterCustomEventObserver(int customID, PlayerEventObserver observer)
	{
		if (instance.customEventDispatchers == null)
			return;

		if (instance.customEventDispatchers.ContainsKey(customID))
		{
			instance.customEventDispatchers[customID] -= observer;
		}
	}

	/// <summary>
	/// An ID outside the table logs a warning and throws. An ID inside the table with no definition
	/// returns null.
	/// </summary>
	public static Achievement GetAchievement(int id)
	{
		if (id < 0 || id >= achievementsByID.Length)
		{
			LogMgr.LogWarning("Invalid Achievement ID - " + id);
			throw new System.IndexOutOfRangeException();
		}

		return achievementsByID[id];
	}

	/// <summary>
	/// Sums points over the general list only.
	/// </summary>
	public static int GetTotalPoints()
	{
		int p = 0;
		for (int i = 0; i < achievements.Count; i++)
		{
			p += achievements[i].GetTotalPoints();
		}
		return p;
	}

	/// <summary>
	/// Only General definitions are in the searched list, so any other type gives zero. Each match
	/// adds its number of ranks, so two matching achievements with 3 ranks each give 6.
	/// </summary>
	public static int GetAchievementCount(AchievementType type, AchievementFilterCategory filter)
	{
		int total = 0;
		foreach (Achievement a in AchievementController.achievements)
		{
			if (a.type == type && a.filterCategory == filter)
			{
				total += a.ranks.Length;
			}
		}

		return total;
	}

	public static int GetCompletedAchievementCount(AchievementType type, AchievementFilterCategory filter)
	{
		return GetCompletedAchievementCount(type, filter, null);
	}

	/// <summary>
	/// Each matching record adds RankAchieved + 1. For example, RankAchieved 2 counts three ranks.
	/// A null or empty profile array falls back to the local player's records.
	/// </summary>
	public static int GetCompletedAchievementCount(AchievementType type, AchievementFilterCategory filter, PlayerAchievement[] profileAchievements = null)
	{
		int total = 0;
		if (profileAchievements != null && profileAchievements.Length > 0)
		{
			foreach (PlayerAchievement pa in profileAchievements)
			{
				if (pa.achievement.type == type && pa.achievement.filterCategory == filter)
				{
					total += pa.RankAchieved + 1;
				}
			}
		}
		else
		{
			foreach (PlayerAchievement pa in AchievementController.playerAchievements)
			{
				if (pa.achievement.type == type && pa.achievement.filterCategory == filter)
				{
					total += pa.RankAchieved + 1;
				}
			}
		}

		return total;
	}

	public static PlayerAchievement GetPlayerAchievement(int id)
	{
		if (id < 0 || id >= playerAchievementsByID.Length)
			return null;

		return playerAchievementsByID[id];
	}

	public static PlayerAchievement GetOrAddPlayerAchievement(int id)
	{
		return GetOrAddPlayerAchievement(id, false);
	}

	/// <summary>
	/// Indexes the player table directly, so the ID must be within 0 to 999. Missions are only
	/// created when addMission is true. Otherwise a missing mission record gives null.
	/// </summary>
	public static PlayerAchievement GetOrAddPlayerAchievement(int id, bool addMission)
	{
		PlayerAchievement pa = playerAchievementsByID[id];
		if (pa == null)
		{
			Achievement a = AchievementController.GetAchievement(id);
			if (a == null || a.type == AchievementType.Mission && !addMission)
				return null;

			pa = new PlayerAchievement(a);
			
			//null achievement (invalid file) = null player achievement
			if (pa.achievement != null)
			{
				AchievementController.playerAchievements.Add(pa);
				playerAchievementsByID[pa.achievement.id] = pa;
			}
			//NOTE: don't cache a null player achievement because it may have been received from the master server (dynamic)
		}
		return pa;
	}

	/// <summary>
	/// Fails when three missions are already active, when the ID has no definition, or when the
	/// mission is already active. A mission that is failed without retryOnFail, or completed
	/// without repeatable, also fails.
	/// </summary>
	public static bool ActivateMission(int achievementID)
	{
		if (activeMissions.Count >= AchievementController.maxActiveMissions)
			return false;

		PlayerAchievement pa = GetOrAddPlayerAchievement(achievementID, true);
		if (pa != null && !pa.active)
		{
			//NOTE: a failed mission must be activated again to be repeated
			if (pa.IsFailed && pa.achievement.retryOnFail
				|| pa.IsCompleted && pa.achievement.repeatable)
			{
				pa.Reset();
			}
			else if (pa.IsCompleted || pa.IsFailed)
			{
				return false;
			}

			pa.active = true;
			// Progress is reset on every activation, so an activated mission always starts from
			// zero.
			pa.Reset();

			AchievementController.activeMissions.Add(pa);

			// Reports the new active state through the callback given to SetSubmissionCallback.
			instance.setMissionActive(pa, true);
			return true;
		}

		return false;
	}

	/// <summary>
	/// An unfinished mission loses its player record entirely, so its progress is discarded. A
	/// failed or completed one keeps its record and only becomes inactive.
	/// </summary>
	public static void DeactivateMission(int achievementID)
	{
		PlayerAchievement pa = GetPlayerAchievement(achievementID);
		if (pa == null)
			return;

		if (pa.active)
		{
			if (!pa.IsFailed && !pa.IsCompleted)
			{
				AchievementController.playerAchievementsByID[achievementID] = null;
				AchievementController.playerAchievements.Remove(pa);
			}
			
			pa.active = false;

			AchievementController.activeMissions.Remove(pa);

			instance.setMissionActive(pa, false);
		}
	}

	/// <summary>
	/// Replaces all player records with those in the stream: a status byte, a 16-bit count, then
	/// one record per entry.
	/// </summary>
	public static void ReceivedAchievements(BinaryStream b)
	{
		ResetPlayerAchievements();

		// The byte is read so that the count that follows lines up in the stream.
		byte result = b.ReadByte();

		short count = b.ReadInt16();
		for (int i = 0; i < count; i++)
		{
			PlayerAchievement pa = new PlayerAchievement(b);

			//null achievement (invalid file) = null player achievement
			if (pa.achievement != null)
			{
				AchievementController.playerAchievements.Add(pa);
				AchievementController.playerAchievementsByID[pa.achievement.id] = pa;

				// Mission records set their active state from their status. Unfinished missions
				// become active and finished ones are taken off the active list.
				if (pa.achievement.type == AchievementType.Mission)
				{
					if (pa.IsCompleted || pa.IsFailed)
					{
						if (pa.active)
						{
							pa.active = false;
							AchievementController.activeMissions.Remove(pa);
						}
					}
					else if (!pa.active)
					{
						pa.active = true;
						AchievementController.activeMissions.Add(pa);
					}
				}
			}
		}
	}

	/// <summary>
	/// Reads the ID and then either updates the existing record in place or creates a new record
	/// from the rest of the stream.
	/// </summary>
	public static PlayerAchievement UpdateAchievement(BinaryStream b, out bool isRankIncreased)
	{
		short achievementID = b.ReadInt16();
		PlayerAchievement pa = GetPlayerAchievement(achievementID);

		int oldRank = 0;

		//show the rank received from the server
		if (pa != null)
		{
			oldRank = pa.Rank;
			pa.Read(b);
		}
		else
		{
			pa = new PlayerAchievement(b);

			//null achievement (invalid file) = null player achievement
			if (pa.achievement != null)
			{
				AchievementController.playerAchievements.Add(pa);
				AchievementController.playerAchievementsByID[pa.achievement.id] = pa;
			}
		}

		// A new record compares against rank 0. For example, an existing record that goes from
		// rank 1 to rank 2 sets this to true.
		isRankIncreased = pa.Rank > oldRank;

		// A streamed entry with no achievement skips the mission state check below.
		if (pa.achievement != null && pa.achievement.type == AchievementType.Mission)
		{
			if (pa.IsCompleted || pa.IsFailed)
			{
				if (pa.active)
				{
					pa.active = false;
					AchievementController.activeMissions.Remove(pa);
				}
			}
			else if (!pa.active)
			{
				pa.active = true;
				AchievementController.activeMissions.Add(pa);
			}
		}

		return pa;
	}

	/// <summary>
	/// Events are ignored unless the game is ranked. A custom event with a registered dispatcher is
	/// handled only by that dispatcher. Otherwise the event goes to the observers for its type.
	/// </summary>
	public static void OnPlayerEvent(PlayerEventInfo e)
	{
		if (e.type == PlayerEventType.None || !AchievementController.isGameRanked)
			return;

		if (e.type == PlayerEventType.Custom && instance.customEventDispatchers != null &&
			instance.customEventDispatchers.ContainsKey(e.customConditionID) &&
			instance.customEventDispatchers[e.customConditionID] != null)
		{
			instance.customEventDispatchers[e.customConditionID](e);
			return;
		}

		if (instance.eventDispatchers != null)
		{
			if (instance.eventDispatchers.ContainsKey(e.type) &&
				instance.eventDispatchers[e.type] != null)
			{
				instance.eventDispatchers[e.type](e);
			}
		}
	}

	/// <summary>
	/// Progress is kept in the event's own per-player table, indexed by achievement ID. A mission
	/// with no record there is skipped, and other types get a new record.
	/// </summary>
	public static void OnUpdateAchievement(Achievement a, int objectiveIndex, PlayerEventInfo e)
	{
		PlayerAchievement pa = e.playerAchievements[a.id];
		if (pa == null)
		{
			if (a.type == AchievementType.Mission)
				return;

			pa = new PlayerAchievement(a);
			e.playerAchievements[a.id] = pa;
		}

		ObjectiveSubmissionRule rule = a.objectives[objectiveIndex].submissionRule;

		//check if we're submitting match achievements
		if (rule == ObjectiveSubmissionRule.Session || a.lifetime == AchievementLifetime.Match)
		{
			//ignore progress even if not recorded because objective is already complete/failed
			ComparisonType rt = a.objectives[objectiveIndex].activationRule;
			// For "less than" objectives, the final state that matters is failure. For the others,
			// it is completion.
			if (rt == ComparisonType.LessThan || rt == ComparisonType.LessEqual)
			{
				if (a.IsObjectiveFailed(objectiveIndex, pa))
				{
					return;
				}
			}
			else if (a.IsObjectiveCompleted(objectiveIndex, pa))
			{
				return;
			}
		}

		//add count to current progress
		pa.objectiveProgress[objectiveIndex] += e.count;

		bool isFailed = a.IsObjectiveFailed(objectiveIndex, pa);
		bool isComplete = a.IsObjectiveCompleted(objectiveIndex, pa);

		if (isComplete)
		{
			pa.UpdateCurrentRank();
		}

		//reset progress if fail
		if (isFailed && a.type != AchievementType.Mission && rule == ObjectiveSubmissionRule.Session)
		{
			pa.Reset();
		}
		//submit to master server if objective is complete or if failed
		else if ((isFailed ||
			(isComplete || rule == ObjectiveSubmissionRule.Immediate) && (a.lifetime != AchievementLifetime.Match || a.Verify(pa.objectiveProgress)))
			)
		{
			OnSubmitAchievement(e.serverID, pa, objectiveIndex, isFailed);
		}
		//send server info about mission progress
		else if (instance.submitToClient != null && pa.achievement.type == AchievementType.Mission)
		{
			//send current progress
			if (rule == ObjectiveSubmissionRule.Session)
			{
				instance.submitToClient(e.serverID, a.id, objectiveIndex, pa.objectiveProgress[objectiveIndex]);
			}
			//send event update
			else
			{
				instance.submitToClient(e.serverID, a.id, objectiveIndex, e.count);
			}
		}
	}

	/// <summary>
	/// Zero progress and unranked games are not submitted.
	/// </summary>
	public static void OnSubmitAchievement(int serverID, PlayerAchievement pa, int objectiveIndex, bool isFailed)
	{
		if (pa.objectiveProgress[objectiveIndex] == 0 || !AchievementController.isGameRanked)
			return;

		LogMgr.Log("OnSubmitAchievement (" + pa.achievement.id + ": " + pa.objectiveProgress[objectiveIndex] + ")");

		instance.submitToMasterServer(serverID, pa, objectiveIndex, isFailed);

		//reset progress if it won't be reported at the end of match
		if (pa.achievement.objectives[objectiveIndex].submissionRule != ObjectiveSubmissionRule.Session
			&& pa.achievement.lifetime != AchievementLifetime.Match)
		{
			pa.objectiveProgress[objectiveIndex] = 0;
		}
	}
}
