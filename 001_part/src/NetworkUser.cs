using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// One peer connected to the game server: its link, the state of its streams and what the game
/// keeps about its connection. id is unique among the connected users and small (an index).
/// </summary>
public class NetworkUser
{
	public int id;
	public SocketConnection socket;

	/// <summary>
	/// Timestamp of the newest state taken from this user (ServerScript.OnSerializeNetworkUser).
	/// </summary>
	public float lastUpdate;

	public NetworkThrottleMode throttleMode = NetworkThrottleMode.None;
	public bool useDeltaCompression;

	/// <summary>
	/// Set once the user has been sent the whole game state; only then does it get state updates.
	/// </summary>
	public bool isReady;

	// State streams kept by GameNetwork: what this user was last sent (per streamed user) and what
	// it last sent.
	[NonSerialized]
	public BitSerializer sessionWriter;
	[NonSerialized]
	public Dictionary<int, BitSerializer> userWriters = new Dictionary<int, BitSerializer>();
	[NonSerialized]
	public BitSerializer uploadReader;
	[NonSerialized]
	public float lastUploadTime;

	public NetworkUser(int id, SocketConnection socket)
	{
		this.id = id;
		this.socket = socket;
	}

	public virtual string ipAddress {
		get {
			return socket != null ? socket.remoteAddress : string.Empty;
		}
	}

	public virtual int port {
		get {
			return socket != null ? socket.remotePort : 0;
		}
	}

	public virtual bool IsConnected {
		get {
			return socket != null && socket.IsConnected;
		}
	}

	public virtual void SetReady()
	{
		isReady = true;
	}

	/// <summary>
	/// The stream this user is sent the state of user subjectID through, made again when the
	/// compression changes.
	/// </summary>
	public virtual BitSerializer GetUserWriter(int subjectID)
	{
		BitSerializer writer;
		if (!userWriters.TryGetValue(subjectID, out writer) || writer.isDeltaCompressed != useDeltaCompression) {
			writer = new BitSerializer(true, useDeltaCompression);
			userWriters[subjectID] = writer;
		}
		return writer;
	}

	public virtual BitSerializer GetSessionWriter()
	{
		if (sessionWriter == null || sessionWriter.isDeltaCompressed != useDeltaCompression)
			sessionWriter = new BitSerializer(true, useDeltaCompression);
		return sessionWriter;
	}

	public override string ToString()
	{
		return "NetworkUser " + id + " (" + ipAddress + ":" + port + ")";
	}
}
