public enum ItemCategory
{
	Assault,
	Support,
	Sniper,
	Demolitions,
	Secondary,
	Melee,
	Head,
	UpperBody,
	LowerBody,
	Items,
	Tank,
	APC,
	Transport,
	AttackHelicopter,
	TransportHelicopter,
	Jet,
	Bundles,
	BlueCharacter,
	RedCharacter,
	AntiAir,
	Artillery,
	ARENA_KOTH,
	ARENA_BAS,
	Weapons,
	/// <summary>
	/// Promotions is pinned at 255, well above the 0 to 23 run before it.
	/// </summary>
	Promotions = 255
}
