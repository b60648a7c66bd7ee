/// <summary>
/// Disconnection callback that gets only the socket, with no network user.
/// </summary>
public delegate void DisconnectEventListener(SocketConnection socket);
