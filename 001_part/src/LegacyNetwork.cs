using UnityEngine;

/// <summary>
/// Ties GameNetwork to the engine's legacy networking types when it runs on the legacy kind of link
/// (LegacyNetworkConnection).
/// </summary>
public static class LegacyNetwork
{
	/// <summary>
	/// True while the game's network link is of the legacy kind.
	/// </summary>
	public static bool IsActive {
		get {
			GameNetwork network = NetworkFunctions.network;
			return network != null && network.peerType != NetworkPeerType.Disconnected && network.ConnectionType == typeof(LegacyNetworkConnection);
		}
	}

	/// <summary>
	/// The engine's handle of a user: its address and port.
	/// </summary>
	public static NetworkPlayer GetNetworkPlayer(NetworkUser user)
	{
		if (user == null)
			return new NetworkPlayer();
		return new NetworkPlayer(user.ipAddress, user.port);
	}
}
