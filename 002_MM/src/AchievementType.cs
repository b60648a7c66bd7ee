/// <summary>
/// General is 0 and so is the default for an unset value.
/// </summary>
public enum AchievementType
{
	General,
	Mission,
	Medal
}
