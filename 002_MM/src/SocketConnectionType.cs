/// <summary>
/// Transport kind of a socket; Undefined is 0, and Client is an alias of TCP at 1.
/// </summary>
public enum SocketConnectionType
{
	Undefined,
	TCP,
	UNET,
	WebSocket,
	WebSocketSecured,
	WebRTC,
	Simulated,
	LegacyNetwork,
	TCPSecure,
	UDPSecure,
	TCP_AND_UDP,
	WEBSOCKET_TCP_AND_UDP,
	Client = TCP
}
