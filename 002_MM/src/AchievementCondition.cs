using System.Collections.Generic;

/// <summary>
/// One requirement an objective checks on every event; an objective counts the event only when all
/// its conditions pass.
/// </summary>
public abstract class AchievementCondition
{
	/// <summary>
	/// Achievement and objective the condition belongs to, set before <code>FromDictionary</code>.
	/// </summary>
	public int achievementID;
	public int objectiveID;

	public AchievementConditionType conditionType;

	/// <summary>
	/// How the event's value is compared with the condition's; Equal unless the data gives a "rule".
	/// </summary>
	public ComparisonType comparison = ComparisonType.Equal;

	public abstract bool CheckCondition(PlayerEventInfo info);

	public virtual void FromDictionary(Dictionary<string, object> d)
	{
		if (d.ContainsKey("rule")) {
			comparison = (ComparisonType)((int)((long)d["rule"]));
		}
	}

	/// <summary>
	/// Clears state a condition keeps between events; only custom conditions keep any.
	/// </summary>
	public virtual void Reset()
	{
	}
}
