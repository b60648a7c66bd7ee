/// <summary>
/// The unlock tables; sent to the master server as a byte, so the values are fixed. Arena is 8;
/// Armor1 (9) and the vehicle tables (11 and up) have no tiers.
/// </summary>
public enum ProgressionType
{
	Assault,
	Support,
	Sniper,
	Demolitions,
	Secondary,
	Melee,
	Helmet1,
	Helmet2,
	Arena,
	Armor1,
	Armor2,
	Tank,
	APC,
	Helicopter,
	Transport,
	AntiAir,
	Artillery
}
