/// <summary>
/// Callback taking both the socket and the network user of a client connection.
/// </summary>
public delegate void ClientConnectEventListener(SocketConnection socket, NetworkUser user);
