/// <summary>
/// State of the joined match as ClientScript.getDeployState reports it; the numbers are the ones
/// that method casts: 0 in progress (or the base camp), 1 waiting for players, 2 pre-game
/// countdown, 3 game ended, 4 match closing, 5 no client script.
/// </summary>
public enum DeployState
{
	InProgress,
	WaitingForPlayers,
	Starting,
	GameEnded,
	Closing,
	Unknown
}
