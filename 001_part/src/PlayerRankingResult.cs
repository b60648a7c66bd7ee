/// <summary>
/// How a match ended for a player, sent first with the player's match stats to the master
/// server (MSConnectionServerSide.submitProfileStats).
/// </summary>
public enum PlayerRankingResult
{
	NoPlay,
	WinFFA,
	Second,
	Third,
	LoseFFA,
	WinTeam,
	LoseTeam
}
