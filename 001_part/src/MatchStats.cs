using System;
using System.Collections;

/// <summary>
/// The local player's tally for the end-of-match summary (MatchViewController): kills by kind
/// with the honors and XP they earned, shots fired and hit, objectives, and the rewards logged by
/// name (specialStats, keyed by the reward's name). ClientScript makes a new one per match.
/// </summary>
[Serializable]
public class MatchStats
{
	public StatItem kills = new StatItem("Kills");

	public StatItem deaths = new StatItem("Deaths");

	public StatItem headshots = new StatItem("Headshots");

	public StatItem meleeKills = new StatItem("Melee Kills");

	public StatItem explosiveKills = new StatItem("Explosive Kills");

	public int shotsFired;

	public int shotsHit;

	public int objectivesActivated;

	public int objectivesDeactivated;

	public int objectivesCompleted;

	public int objectivesFailed;

	public int objectivesCancelled;

	public Hashtable specialStats = new Hashtable();

	/// <summary>
	/// Counts one more of a named reward and adds what it gave.
	/// </summary>
	public virtual void logStat(string name, int xp, int honors)
	{
		StatItem item = specialStats[name] as StatItem;
		if (item == null)
		{
			item = new StatItem(name);
			specialStats[name] = item;
		}
		item.count++;
		item.xp += xp;
		item.honors += honors;
	}
}
