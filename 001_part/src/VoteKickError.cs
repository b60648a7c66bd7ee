/// <summary>
/// Why the server turned down a vote kick; the same numbers as VoteKickZippedData, which the server
/// sends as an int.
/// </summary>
public enum VoteKickError
{
	NotAllowed,
	NotReady,
	InProgress,
	NotEnoughPlayers
}
