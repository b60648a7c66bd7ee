/// <summary>
/// Cal50Explosive is 7 here but 5 in ExplosiveParticleType.
/// </summary>
public enum BulletParticleType
{
	Dirt,
	Blood,
	Green,
	Spark,
	Concrete,
	Glass,
	Wood,
	Cal50Explosive,
	/// <summary>
	/// Names the projectile and character code uses for the kinds above.
	/// </summary>
	allyFlesh = Green,
	enemyFlesh = Blood,
	metal = Spark,
	sand = Cal50Explosive,
	Generic = Blood,
	GenericLowViolence = Green
}
