/// <summary>
/// Mission is last at 5; inserting a category before it renumbers it.
/// </summary>
public enum AchievementFilterCategory
{
	Arena,
	GameMode,
	ClassInfantry,
	Vehicle,
	Misc,
	Mission
}
