/// <summary>
/// The unit an arena is built for (LobbyController.mapUnitTypes, one per arena);
/// MatchMakerViewController.GetArenaGameType turns it into the Infantry, Vehicle or Air match type.
/// </summary>
public enum UnitType
{
	Infantry,
	Tanks,
	Helicopters
}
