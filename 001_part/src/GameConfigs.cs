using System;

/// <summary>
/// Shared constants of the game server's bookkeeping.
/// </summary>
[Serializable]
public class GameConfigs
{
	// "No player / object / session / team / item": ids, owners, session indexes and times that
	// are unset. Real ids and indexes are 0 or more, so any value above NO_ID is a set one.
	public const int NO_ID = -1;
}
