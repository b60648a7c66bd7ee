/// <summary>
/// Key for sorting players; None is 0 and the default.
/// </summary>
public enum PlayerSortMode
{
	None,
	Class,
	Name,
	Kills,
	Deaths,
	Score
}
