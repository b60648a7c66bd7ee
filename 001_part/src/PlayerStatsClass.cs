/// <summary>
/// Class a stats block covers; All sums every class. The profile's class menu lists them in this
/// order.
/// </summary>
public enum PlayerStatsClass
{
	All,
	Assault,
	Support,
	Sniper,
	Demolitions,
	Tank,
	APC,
	Transport,
	AntiAir,
	Artillery,
	AttackHelicopter,
	TransportHelicopter,
	Passenger
}
