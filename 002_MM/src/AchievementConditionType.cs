/// <summary>
/// Kinds of condition an achievement can test, numbered from Custom at 0 to EnemyVehicle at 9.
/// </summary>
public enum AchievementConditionType
{
	Custom,
	Timed,
	Infantry,
	Weapon,
	Vehicle,
	Seat,
	Arena,
	GameMode,
	Achievement,
	EnemyVehicle
}
