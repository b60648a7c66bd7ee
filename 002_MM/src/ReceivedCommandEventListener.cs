/*
 * Global aliases let ReceiveCommandEventListener and ReceiveEventListener name this per-socket
 * command callback, which takes an int ID.
 */
global using ReceiveCommandEventListener = ReceivedCommandEventListener;
global using ReceiveEventListener = ReceivedCommandEventListener;
using System.Runtime.CompilerServices;

public delegate void ReceivedCommandEventListener(SocketConnection socket, int id, BinaryStream b, int dataSize);
