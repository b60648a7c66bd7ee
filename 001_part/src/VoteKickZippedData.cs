/// <summary>
/// Why the server turns down a vote-kick request; sent to the requester as an int
/// (ClientScript.voteKickFailed reads it as a VoteKickError of the same number).
/// </summary>
public enum VoteKickZippedData
{
	PLAYER_NOT_REQUESTABLE = 0,
	REQUESTED_TOO_SOON = 1,
	VOTE_IN_PROGRESS = 2,
	NOT_ENOUGH_PLAYERS = 3
}
