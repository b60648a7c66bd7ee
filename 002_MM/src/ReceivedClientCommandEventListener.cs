using System.Runtime.CompilerServices;

/// <summary>
/// Callback for a client command, taking the socket, the user, a byte ID, a BinaryStream and the
/// data size.
/// </summary>
public delegate void ReceivedClientCommandEventListener(SocketConnection socket, NetworkUser user, byte id, BinaryStream b, int dataSize);
