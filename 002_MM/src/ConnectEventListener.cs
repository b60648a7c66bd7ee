/// <summary>
/// Connection callback that gets only the socket, with no network user.
/// </summary>
public delegate void ConnectEventListener(SocketConnection socket);
