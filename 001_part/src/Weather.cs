/// <summary>
/// A level's weather, set in LevelSettingsScript; it picks the camera's rain or snow effect and
/// the footstep surface on terrain.
/// </summary>
public enum Weather
{
	Sunny,
	Raining,
	Snowing
}
