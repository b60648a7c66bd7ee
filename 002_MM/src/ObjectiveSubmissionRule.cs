/// <summary>
/// Rule for submitting objective progress; Completion is 0 and the default.
/// </summary>
public enum ObjectiveSubmissionRule
{
	Completion,
	Session,
	Immediate
}
