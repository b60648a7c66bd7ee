/// <summary>
/// Slot of a colour in HUDPlayerInfo.nameColors for a player's name tag.
/// </summary>
public enum NameColorType
{
	Team1,
	Team2,
	Friendly,
	Unknown
}
