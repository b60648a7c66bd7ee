/// <summary>
/// None is 0; EnterMatch and LeaveMatch take 9 and 10, which pushes MatchWin to 11.
/// </summary>
public enum PlayerEventType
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
	EnterMatch,
	LeaveMatch,
	MatchWin,
	MatchLoss,
	AchievementCompleted,
	StatUpdate,
	Custom
}
