/// <summary>
/// Clan setup of a match; None, at 0, means no clan match.
/// </summary>
public enum ClanMatchType
{
	None,
	ClanVsAll,
	ClanVsClan
}
