/// <summary>
/// Other is -1, so the default 0 is Mine; None is an alias of Other.
/// </summary>
public enum ExplosiveParticleType
{
	Mine,
	RPG,
	Rocket,
	Missile,
	AirStrike,
	Cal50Explosive,
	Snowball,
	Fiery,
	Claymore,
	Smoke,
	Other = -1,
	None = Other
}
