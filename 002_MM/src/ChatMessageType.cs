/// <summary>
/// Kind of chat line; plain Message is 0 and the default.
/// </summary>
public enum ChatMessageType
{
	Message,
	System,
	Award,
	Warning
}
