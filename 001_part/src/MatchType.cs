/// <summary>
/// Match filter and type. The order follows the type menus (All, Infantry, Vehicles, Air, Clan vs
/// All, Clan vs Clan), whose selected index is cast to this enum, and the match-type icons are
/// indexed by the value minus one.
/// </summary>
public enum MatchType
{
	All,
	Infantry,
	Vehicle,
	Air,
	CVA,
	CVC
}
