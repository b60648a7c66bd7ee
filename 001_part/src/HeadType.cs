/// <summary>
/// The character's head model, stored as ClientScript.headType.
/// </summary>
public enum HeadType
{
	Head1,
	Head2,
	Head3,
	Head4
}
