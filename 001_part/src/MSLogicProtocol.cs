/// <summary>
/// Type byte of a master server message (cmd 7): SYSTEM carries one string shown as a dialog;
/// MSG_AUTO (friends chat) and MSG_PRIVATE carry sender id, name and text.
/// </summary>
public static class MSLogicProtocol
{
	public const int SYSTEM = 0;
	public const int MSG_AUTO = 1;
	public const int MSG_PRIVATE = 2;
}
