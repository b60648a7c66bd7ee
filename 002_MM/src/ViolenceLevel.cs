/// <summary>
/// Level of violence; None is 0 and the default.
/// </summary>
public enum ViolenceLevel
{
	None,
	Medium,
	High
}
