using System;

/// <summary>
/// One block of a player's statistics: the class it counts for (255 for all classes) and the values
/// the wire carries: one for each PlayerStatType, then slot 25, which feeds the results' bonus
/// (MSConnectionServerSide.submitProfileStats). Wire: Byte class, Byte count, count x Float; missing
/// values read as 0.
/// </summary>
[Serializable]
public class PlayerStats
{
	public const int allClasses = 255;

	public const int valueCount = 26;

	public int statsClass;

	public float[] values;

	public PlayerStats()
	{
		statsClass = allClasses;
		values = new float[valueCount];
	}

	public PlayerStats(int statsClass) : this()
	{
		this.statsClass = statsClass;
	}

	public PlayerStats(BinaryStream b) : this()
	{
		statsClass = b.ReadByte();
		int count = b.ReadByte();
		if (count > values.Length)
		{
			values = new float[count];
		}
		for (int i = 0; i < count; i++)
		{
			values[i] = b.ReadFloat();
		}
	}

	public virtual float getStat(PlayerStatType type)
	{
		int i = (int)type;
		return (i >= 0 && i < values.Length) ? values[i] : 0f;
	}

	public virtual void setStat(PlayerStatType type, float value)
	{
		values[(int)type] = value;
	}

	/// <summary>
	/// Adds to a total; the streak values keep the best.
	/// </summary>
	public virtual void addStat(PlayerStatType type, float value)
	{
		int i = (int)type;
		if (type == PlayerStatType.KillStreak || type == PlayerStatType.HeadStreak || type == PlayerStatType.KnifeStreak)
		{
			values[i] = Math.Max(values[i], value);
		}
		else
		{
			values[i] += value;
		}
	}

	public virtual void reset()
	{
		for (int i = 0; i < values.Length; i++)
		{
			values[i] = 0f;
		}
	}

	public virtual void write(BinaryStream b)
	{
		b.WriteByte((byte)statsClass);
		b.WriteByte((byte)values.Length);
		for (int i = 0; i < values.Length; i++)
		{
			b.WriteFloat(values[i]);
		}
	}
}
