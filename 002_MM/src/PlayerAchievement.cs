using UnityEngine;

/// <summary>
/// A player's progress on one <code>Achievement</code>.
/// Wire record (master server cmds 2, 67 and 68): Int16 achievement id, Byte rank, Bool completed,
/// Bool failed, Int32 date achieved (Unix seconds, 0 if none), Int32 mission seconds left (-1 if no
/// timer runs), Byte n, n x Int32 objective progress. Cmd 68 sends an Int16 id before the record.
/// </summary>
public class PlayerAchievement
{
	/// <summary>
	/// Null when the id names no loaded achievement; the record is still read off the stream.
	/// </summary>
	public Achievement achievement;

	public int[] objectiveProgress;

	/// <summary>
	/// Absolute <code>Time.time</code> at which each objective's timed window ends.
	/// </summary>
	public float[] objectiveTimer;

	/// <summary>
	/// The mission is active; kept in step with <code>AchievementController.activeMissions</code>.
	/// </summary>
	public bool active;

	public System.DateTime dateAchieved;

	/// <summary>
	/// Index of the rank being worked on; a completed achievement stays on its last rank.
	/// </summary>
	private int rank;
	private bool completed;
	private bool failed;

	/// <summary>
	/// <code>Time.time</code> at which the mission timer runs out, -1 if none runs.
	/// </summary>
	private float missionEnd = -1;

	public PlayerAchievement(Achievement a)
	{
		achievement = a;
		int count = a != null ? a.objectives.Count : 0;
		objectiveProgress = new int[count];
		objectiveTimer = new float[count];
	}

	public PlayerAchievement(BinaryStream b) : this(ReadAchievement(b))
	{
		ReadState(b);
	}

	private static Achievement ReadAchievement(BinaryStream b)
	{
		int id = b.ReadInt16();
		return AchievementController.isReady ? AchievementController.GetAchievement(id) : null;
	}

	/// <summary>
	/// Refreshes this record in place from a full wire record.
	/// </summary>
	public void Read(BinaryStream b)
	{
		b.ReadInt16();
		ReadState(b);
	}

	private void ReadState(BinaryStream b)
	{
		rank = b.ReadByte();
		completed = b.ReadBoolean();
		failed = b.ReadBoolean();
		int date = b.ReadInt32();
		int secondsLeft = b.ReadInt32();
		int count = b.ReadByte();
		for (int i = 0; i < count; i++)
		{
			int progress = b.ReadInt32();
			if (i < objectiveProgress.Length)
				objectiveProgress[i] = progress;
		}

		if (achievement != null)
			rank = Mathf.Clamp(rank, 0, achievement.ranks.Length - 1);
		if (date > 0)
			dateAchieved = Achievement.GenerateDateAchieved(date);
		missionEnd = secondsLeft < 0 ? -1 : Time.time + secondsLeft;
	}

	public bool IsCompleted
	{
		get { return completed; }
	}

	public bool IsFailed
	{
		get { return failed; }
	}

	public int Rank
	{
		get { return rank; }
	}

	/// <summary>
	/// Index of the highest rank earned, -1 if none.
	/// </summary>
	public int RankAchieved
	{
		get { return completed ? achievement.ranks.Length - 1 : rank - 1; }
	}

	/// <summary>
	/// Clears progress, timers and the result, so a repeat starts from the first rank; a mission with
	/// a timer starts its countdown here.
	/// </summary>
	public void Reset()
	{
		if (completed)
			rank = 0;
		completed = false;
		failed = false;
		for (int i = 0; i < objectiveProgress.Length; i++)
		{
			objectiveProgress[i] = 0;
			objectiveTimer[i] = 0;
		}
		missionEnd = achievement.timer > 0 ? Time.time + achievement.timer * 60 : -1;
	}

	/// <summary>
	/// Moves on past every rank whose objectives are all met, and sets the achievement's targets to
	/// the rank now worked on. The last rank is finished by the account server's record.
	/// </summary>
	public void UpdateCurrentRank()
	{
		while (rank < achievement.ranks.Length - 1 && achievement.Verify(objectiveProgress, rank))
			rank++;
		achievement.UpdateRank(rank);
	}

	/// <summary>
	/// Seconds left on the mission timer, -1 if none runs.
	/// </summary>
	public float GetTimeRemaining()
	{
		if (missionEnd < 0)
			return -1;
		return Mathf.Max(0, missionEnd - Time.time);
	}

	public int GetTotalPointsAchieved()
	{
		return achievement.GetTotalPointsAchieved(rank, completed);
	}
}
