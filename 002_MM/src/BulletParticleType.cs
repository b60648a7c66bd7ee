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
	Cal50Explosive
}
