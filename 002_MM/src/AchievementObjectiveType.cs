/// <summary>
/// Values match PlayerEventType up to ReceiveXP at 8; MatchWin is 9 here but 11 there.
/// </summary>
public enum AchievementObjectiveType
{
	None,
	Kill,
	Death,
	Suicide,
	Jump,
	WeaponFire,
	Consumable,
	ReceiveHonors,
	ReceiveXP,
	MatchWin,
	MatchLoss,
	AchievementCompleted
}
