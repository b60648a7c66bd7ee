/// <summary>
/// Callback taking both the socket and the network user of a client disconnection.
/// </summary>
public delegate void ClientDisconnectEventListener(SocketConnection socket, NetworkUser user);
