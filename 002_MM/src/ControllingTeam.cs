/// <summary>
/// Neutral is 0 and the default; Blue is 1, Red is 2. The match code names Blue and Red Team1 and Team2.
/// </summary>
public enum ControllingTeam
{
	Neutral,
	Blue,
	Red,
	Team1 = Blue,
	Team2 = Red
}
