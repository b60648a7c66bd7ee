/// <summary>
/// The team an arena object or spawn point belongs to. ArenaObject sends it to the server as an
/// int, which ServerScript.createObjectOnServer reads as 0 blue, 1 red, 2 attackers, 3 defenders
/// and 4 no team.
/// </summary>
public enum TeamType
{
	Blue,
	Red,
	Attacker,
	Defender,
	None
}
