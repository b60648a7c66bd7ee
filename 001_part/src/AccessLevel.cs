/// <summary>
/// Staff levels of LobbyController.role, the byte the master server sends with the profile. 0 is a
/// plain player and any higher value is staff; roles above StarPlayer moderate matches (close a
/// match, spectate a player).
/// </summary>
public static class AccessLevel
{
	public const int StarPlayer = 1;
}
