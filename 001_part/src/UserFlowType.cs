/// <summary>
/// Steps of a new player's first session, sent to analytics as number and name. Steps only count
/// upwards, and every step from 20 on is stored as Done, which is above them all.
/// </summary>
public enum UserFlowType
{
	LoggedIn = 0,
	JoinBaseCamp = 1,
	SessionJoinedBaseCamp = 2,
	SessionJoinedTutorial = 3,
	SessionClosedBaseCamp = 4,
	SkippedBootCamp = 5,
	CompletedBootCamp = 9,
	QuickMatch = 10,
	BrowseMatches = 11,
	JoinMatch = 12,
	SessionJoined = 13,
	SessionClosedSpawned = 14,
	JoiningMatch = 15,
	SessionSpawned = 16,
	Moved = 17,
	MatchCompleted = 18,
	RoundCompleted = 19,
	ModeTDMCompleted = 20,
	ModeDMCompleted = 21,
	ModeCTFCompleted = 22,
	ModeQDMCompleted = 23,
	ModeADCompleted = 24,
	ModeSCompleted = 25,
	ModeHPCompleted = 26,
	LaunchedMission = 27,
	Done = 28
}
