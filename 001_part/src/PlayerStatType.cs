/// <summary>
/// A player's profile statistics, in the order of the values of a stats block on the wire
/// (PlayerStats). The last three are bests, the others totals.
/// </summary>
public enum PlayerStatType
{
	BattleTime,
	Matches,
	Wins,
	TeamWins,
	Losses,
	TeamLosses,
	Kills,
	Deaths,
	BulletsFired,
	BulletsHit,
	DamageDone,
	XP,
	Honors,
	Captures,
	VehiclePointsEarned,
	HeadKills,
	KnifeKills,
	VehicleKills,
	AircraftKills,
	PassengerKills,
	Assists,
	Suicides,
	KillStreak,
	HeadStreak,
	KnifeStreak
}
