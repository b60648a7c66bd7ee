/// <summary>
/// A player's stats blocks, one per PlayerStatsClass (All sums every class). Wire: Byte n, then n
/// blocks as PlayerStats reads them, each carrying its class.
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
		// All is the block of every class, marked PlayerStats.allClasses on the wire.
		int c = statsClass == PlayerStatsClass.All ? PlayerStats.allClasses : (int)statsClass;
		for (int i = 0; i < stats.Length; i++)
			if (stats[i].statsClass == c)
				return stats[i];
		return new PlayerStats(c);
	}
}
