using UnityEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Makes the sockets of the master and clan links and raises their events on the main thread each
/// frame (through a small component it adds to the scene, kept across scene loads). Also counts the
/// bytes of every link: bytesSent and bytesReceived are the counts of the last whole second.
/// </summary>
public static class ConnectionManager
{
	private static readonly List<SocketConnection> sockets = new List<SocketConnection>();
	private static GameObject updater;

	private static readonly object countLock = new object();
	private static readonly Stopwatch clock = Stopwatch.StartNew();
	private static long countSecond;
	private static int sentThisSecond;
	private static int receivedThisSecond;
	private static int sentLastSecond;
	private static int receivedLastSecond;

	public static int bytesSent {
		get {
			lock (countLock) {
				Roll();
				return sentLastSecond;
			}
		}
	}

	public static int bytesReceived {
		get {
			lock (countLock) {
				Roll();
				return receivedLastSecond;
			}
		}
	}

	/// <summary>
	/// A socket for host and port that this manager pumps; Connect opens it.
	/// </summary>
	public static SocketConnection AddSocket(string host, int port, SocketConnectionType type, bool extendedFormatSend, bool extendedFormatReceive)
	{
		SocketConnection socket = Create(type);
		socket.host = host;
		socket.port = port;
		socket.type = type;
		socket.extendedFormatSend = extendedFormatSend;
		socket.extendedFormatReceive = extendedFormatReceive;
		socket.managed = true;
		Track(socket);
		return socket;
	}

	/// <summary>
	/// The socket class for a connection type. Simulated links stay inside this process; the
	/// legacy kind and every other kind ride on TCP with the same framing.
	/// </summary>
	public static SocketConnection Create(SocketConnectionType type)
	{
		if (type == SocketConnectionType.Simulated)
			return new SimulatedConnection();
		if (type == SocketConnectionType.LegacyNetwork)
			return new LegacyNetworkConnection();
		if (type != SocketConnectionType.TCP)
			LogMgr.LogWarning(type + " links are carried over TCP");
		return new SocketConnection();
	}

	public static Type TypeOf(SocketConnectionType type)
	{
		if (type == SocketConnectionType.Simulated)
			return typeof(SimulatedConnection);
		if (type == SocketConnectionType.LegacyNetwork)
			return typeof(LegacyNetworkConnection);
		return typeof(SocketConnection);
	}

	public static void Track(SocketConnection socket)
	{
		lock (sockets) {
			if (!sockets.Contains(socket))
				sockets.Add(socket);
		}
		if (updater == null) {
			updater = new GameObject("ConnectionManager");
			updater.AddComponent(typeof(Updater));
			UnityEngine.Object.DontDestroyOnLoad(updater);
		}
	}

	/// <summary>
	/// Raises the queued events of every socket made here. Sockets left closed with nothing queued
	/// are dropped from the list; Connect puts them back.
	/// </summary>
	public static void Update()
	{
		SocketConnection[] all;
		lock (sockets)
			all = sockets.ToArray();
		foreach (SocketConnection socket in all) {
			socket.Update();
			if (!socket.IsConnected && !socket.IsConnecting && !socket.HasEvents()) {
				lock (sockets)
					sockets.Remove(socket);
			}
		}
	}

	public static void CountSent(int bytes)
	{
		lock (countLock) {
			Roll();
			sentThisSecond += bytes;
		}
	}

	public static void CountReceived(int bytes)
	{
		lock (countLock) {
			Roll();
			receivedThisSecond += bytes;
		}
	}

	private static void Roll()
	{
		long second = clock.ElapsedMilliseconds / 1000;
		if (second == countSecond)
			return;
		sentLastSecond = second == countSecond + 1 ? sentThisSecond : 0;
		receivedLastSecond = second == countSecond + 1 ? receivedThisSecond : 0;
		sentThisSecond = 0;
		receivedThisSecond = 0;
		countSecond = second;
	}

	/// <summary>
	/// Pumps the sockets once a frame.
	/// </summary>
	public class Updater : MonoBehaviour
	{
		public virtual void Update()
		{
			ConnectionManager.Update();
		}
	}
}
