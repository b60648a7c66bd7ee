/// <summary>
/// What GameNetwork tells a handler about the message it is handling: when it was sent, in network
/// time (GameNetwork.GetNetworkTime of the sender; the server's clock), who sent it (on the server the
/// user, on a client the server) and, for state streams, the time since the sender's previous state.
/// </summary>
public class GameNetworkMessageInfo
{
	public float timestamp;
	public NetworkUser sender;
	public float interpolationTime;

	public GameNetworkMessageInfo()
	{
	}

	public GameNetworkMessageInfo(float timestamp, NetworkUser sender, float interpolationTime)
	{
		this.timestamp = timestamp;
		this.sender = sender;
		this.interpolationTime = interpolationTime;
	}

	/// <summary>
	/// True when the message came over the given user's connection, or from the server itself (no
	/// sender): a call that names a player is taken only from that player.
	/// </summary>
	public bool IsFrom(NetworkUser user)
	{
		return sender == null || sender == user;
	}
}
