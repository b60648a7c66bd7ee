/// <summary>
/// Which side controls an objective: the client, the game server or the account server.
/// </summary>
public enum ObjectiveControl
{
	Client,
	GameServer,
	AccountServer
}
