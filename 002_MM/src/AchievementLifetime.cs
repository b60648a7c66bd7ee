/// <summary>
/// Says how long achievement progress lasts; Lifetime is 0 and the default.
/// </summary>
public enum AchievementLifetime
{
	Lifetime,
	Match,
	Timed
}
