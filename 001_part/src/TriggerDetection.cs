/// <summary>
/// What sets off a mine: MineScript skips players when it is vehicle and vehicles when it is
/// infantry, so with both it goes off for either.
/// </summary>
public enum TriggerDetection
{
	infantry,
	vehicle,
	both
}
