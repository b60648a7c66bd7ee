/// <summary>
/// The state of an objective in a match. Inactive is 0, the state of a new or restarted objective.
/// </summary>
public enum ObjectiveState
{
	Inactive,
	Activated,
	Completed,
	Failed
}
