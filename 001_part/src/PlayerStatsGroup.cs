/// <summary>
/// A player's stats blocks, one per PlayerStatsClass. Wire: Byte n, then n blocks as PlayerStats
/// reads them, block i being class i (the first, All, sums every class).
/// </summary>
public class PlayerStatsGroup
{
	PlayerStats[] stats;

	public PlayerStatsGroup()
	{
		stats = new PlayerStats[0];
	}

	public PlayerStatsGroup(BinaryStream b)
	{
		stats = new PlayerStats[b.ReadByte()];
		for (int i = 0; i < stats.Length; i++)
			stats[i] = new PlayerStats(b);
	}

	/// <summary>
	/// A class with no block reads as all zeros.
	/// </summary>
	public PlayerStats getStats(PlayerStatsClass statsClass)
	{
		int i = (int)statsClass;
		if (i < stats.Length && stats[i] != null)
			return stats[i];
		return new PlayerStats();
	}
}
