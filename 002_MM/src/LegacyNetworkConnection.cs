/// <summary>
/// The link of the legacy kind (SocketConnectionType.LegacyNetwork). It carries the same framed
/// commands over TCP; choosing it tells the game to also keep the engine's NetworkViews and
/// NetworkViewIDs for its players (LegacyNetwork.IsActive), to ping less often and to skip the
/// throttling of the newer links.
/// </summary>
public class LegacyNetworkConnection : SocketConnection
{
	public LegacyNetworkConnection()
	{
		type = SocketConnectionType.LegacyNetwork;
	}
}
