/// <summary>
/// Neutral is 0 and the default; Blue is 1, Red is 2.
/// </summary>
public enum ControllingTeam
{
	Neutral,
	Blue,
	Red
}
