using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

/// <summary>
/// One TCP link that carries commands. A frame is a Byte command, then the payload length (UInt16
/// in the normal format, Int32 in the extended format) in the BinaryStream byte order, then the
/// payload. extendedFormatSend picks the length size of the frames this end sends,
/// extendedFormatReceive the size it expects in the frames it reads.
/// Connecting and reading run on a background thread. What they find (connected, a frame, the link
/// lost) is queued and raised on the main thread by Update: ConnectionManager calls it for the
/// sockets it made, GameNetwork for its own. A socket may also Listen: it then accepts links, each a
/// SocketConnection with its NetworkUser, and raises the client listeners for them from its Update.
/// </summary>
public class SocketConnection
{
	protected const int EVENT_CONNECTED = 0;
	protected const int EVENT_DATA = 1;
	protected const int EVENT_CLOSED = 2;

	/// <summary>
	/// Frames longer than this end the link: no command of the game comes near it.
	/// </summary>
	public const int MAX_FRAME = 16 << 20;

	protected class SocketEvent
	{
		public int kind;
		public SocketConnection socket;
		public int generation;
		public byte command;
		public byte[] data;
	}

	public string host = string.Empty;
	public int port;
	public SocketConnectionType type = SocketConnectionType.TCP;
	public bool extendedFormatSend;
	public bool extendedFormatReceive;
	public int connectTimeout = 10000;

	/// <summary>
	/// Round trip in milliseconds, as the game measures it (NetworkFunctions.pingServer).
	/// </summary>
	public int ping;

	/// <summary>
	/// On an accepted link: the user it belongs to.
	/// </summary>
	public NetworkUser user;

	/// <summary>
	/// Address and port of the other end, known once the link is up.
	/// </summary>
	public string remoteAddress = string.Empty;
	public int remotePort;

	/// <summary>
	/// Time.time when the last frame was raised (or the link came up).
	/// </summary>
	public float lastReceiveTime;

	/// <summary>
	/// Set by ConnectionManager.AddSocket: the manager pumps this socket.
	/// </summary>
	[NonSerialized]
	public bool managed;

	protected ConnectEventListener onConnect;
	protected DisconnectEventListener onDisconnect;
	protected ReceivedCommandEventListener onReceive;

	protected ClientConnectEventListener onClientConnect;
	protected ClientDisconnectEventListener onClientDisconnect;
	protected ReceivedClientCommandEventListener onClientReceive;

	/// <summary>
	/// Raised on the main thread. Events of an older generation belong to a link already closed.
	/// </summary>
	protected int generation;
	protected bool connected;
	protected bool opening;
	protected bool closing;

	/// <summary>
	/// The listening socket that accepted this one, or null.
	/// </summary>
	protected SocketConnection listener;

	private readonly Queue<SocketEvent> events = new Queue<SocketEvent>();
	private readonly object sendLock = new object();
	private TcpClient tcp;
	private Stream stream;

	// Listening
	private TcpListener tcpListener;
	private int maxConnections;
	private int acceptedCount;
	public List<SocketConnection> clients = new List<SocketConnection>();
	private static readonly Dictionary<int, SocketConnection> localListeners = new Dictionary<int, SocketConnection>();

	public SocketConnection()
	{
	}

	public SocketConnection(string host, int port, SocketConnectionType type, bool extendedFormatSend, bool extendedFormatReceive)
	{
		this.host = host;
		this.port = port;
		this.type = type;
		this.extendedFormatSend = extendedFormatSend;
		this.extendedFormatReceive = extendedFormatReceive;
	}

	public virtual bool IsConnected {
		get {
			return connected && !closing;
		}
	}

	public virtual bool IsConnecting {
		get {
			return opening;
		}
	}

	public virtual bool IsListening {
		get {
			return tcpListener != null;
		}
	}

	/// <summary>
	/// Keeps the three listeners and opens the link to host and port.
	/// </summary>
	public virtual void Connect(ConnectEventListener onConnect, DisconnectEventListener onDisconnect, ReceivedCommandEventListener onReceive)
	{
		this.onConnect = onConnect;
		this.onDisconnect = onDisconnect;
		this.onReceive = onReceive;
		Connect(host, port);
	}

	/// <summary>
	/// Opens the link again, to a host and port that may be new; the listeners are kept. A link
	/// still open is closed first. A link that cannot be opened raises the disconnect listener.
	/// </summary>
	public virtual void Connect(string host, int port)
	{
		if (connected || opening)
			Disconnect();

		this.host = host;
		this.port = port;
		generation++;
		opening = true;
		closing = false;
		if (managed)
			ConnectionManager.Track(this);
		OpenTransport(generation);
	}

	/// <summary>
	/// Closes the link. On a link this end opened, the disconnect listener is raised at once when
	/// the link was up; on an accepted link the listening socket raises it from its next Update.
	/// </summary>
	public virtual void Disconnect()
	{
		if (listener != null)
		{
			if (!closing && (connected || opening))
			{
				closing = true;
				CloseTransport();
			}
			return;
		}

		bool wasConnected = connected;
		generation++;
		connected = false;
		opening = false;
		closing = false;
		CloseTransport();
		if (wasConnected && onDisconnect != null)
			onDisconnect(this);
	}

	public virtual void SendCommand(byte command, byte[] data, int length)
	{
		if (!IsConnected)
			return;

		BinaryStream frame = new BinaryStream();
		frame.WriteByte(command);
		if (extendedFormatSend)
			frame.WriteInt32(length);
		else if (length > ushort.MaxValue)
		{
			LogMgr.LogError("Command " + command + " is " + length + " bytes, too long for the normal format");
			return;
		}
		else
			frame.WriteUInt16((ushort)length);
		if (length > 0)
			frame.Write(data, length);

		if (WriteFrame(frame.GetRawBytes(), frame.length))
			ConnectionManager.CountSent(frame.length);
		else
			CloseTransport();
	}

	public virtual void SendCommand(byte command, BinaryStream b)
	{
		SendCommand(command, b.GetRawBytes(), b.length);
	}

	/// <summary>
	/// Raises, on the calling (main) thread, what the background threads queued.
	/// </summary>
	public virtual void Update()
	{
		while (true)
		{
			SocketEvent e;
			lock (events)
			{
				if (events.Count == 0)
					return;
				e = events.Dequeue();
			}
			e.socket.Raise(e);
		}
	}

	public virtual bool HasEvents()
	{
		lock (events)
			return events.Count > 0;
	}

	protected virtual void Raise(SocketEvent e)
	{
		if (e.generation != generation)
			return;

		if (e.kind == EVENT_CONNECTED)
		{
			opening = false;
			connected = true;
			lastReceiveTime = Time.time;
			if (listener != null)
				listener.RaiseClientConnected(this);
			else if (onConnect != null)
				onConnect(this);
		}
		else if (e.kind == EVENT_DATA)
		{
			if (!connected || closing)
				return;
			lastReceiveTime = Time.time;
			BinaryStream b = new BinaryStream(e.data);
			if (listener != null)
			{
				if (listener.onClientReceive != null)
					listener.onClientReceive(this, user, e.command, b, e.data.Length);
			}
			else if (onReceive != null)
				onReceive(this, e.command, b, e.data.Length);
		}
		else
		{
			if (!connected && !opening)
				return;
			generation++;
			connected = false;
			opening = false;
			closing = false;
			CloseTransport();
			if (listener != null)
				listener.RaiseClientDisconnected(this);
			else if (onDisconnect != null)
				onDisconnect(this);
		}
	}

	protected void Enqueue(int kind, int gen, byte command, byte[] data)
	{
		SocketEvent e = new SocketEvent();
		e.kind = kind;
		e.socket = this;
		e.generation = gen;
		e.command = command;
		e.data = data;
		SocketConnection owner = listener != null ? listener : this;
		lock (owner.events)
			owner.events.Enqueue(e);
	}

	/// <summary>
	/// Starts the background thread that connects and then reads.
	/// </summary>
	protected virtual void OpenTransport(int gen)
	{
		string h = host;
		int p = port;
		bool extended = extendedFormatReceive;
		Thread t = new Thread(delegate() { Run(null, gen, h, p, extended); });
		t.IsBackground = true;
		t.Name = "SocketConnection " + h + ":" + p;
		t.Start();
	}

	protected virtual bool WriteFrame(byte[] frame, int length)
	{
		try
		{
			lock (sendLock)
			{
				if (stream == null)
					return false;
				stream.Write(frame, 0, length);
			}
			return true;
		}
		catch (Exception e)
		{
			LogMgr.LogWarning("Send to " + host + ":" + port + " failed: " + e.Message);
			return false;
		}
	}

	/// <summary>
	/// Ends sending; the reading thread reads on until the other end closes too (at most two
	/// seconds), so what was sent last is not thrown away by a reset.
	/// </summary>
	protected virtual void CloseTransport()
	{
		TcpClient t;
		lock (sendLock)
		{
			t = tcp;
			tcp = null;
			stream = null;
		}
		if (t == null)
			return;
		try
		{
			if (t.Connected)
			{
				t.Client.Shutdown(SocketShutdown.Send);
				System.Threading.Tasks.Task.Delay(2000).ContinueWith(delegate { t.Close(); });
				return;
			}
		}
		catch (Exception)
		{
		}
		t.Close();
	}

	/// <summary>
	/// The background thread: connects unless the link is already up (accepted), then reads frames
	/// until the link ends.
	/// </summary>
	private void Run(TcpClient accepted, int gen, string h, int p, bool extended)
	{
		TcpClient t = accepted;
		try
		{
			if (t == null)
			{
				t = OpenTcp(h, p, gen);
				if (t == null)
					return;
				Enqueue(EVENT_CONNECTED, gen, 0, null);
			}
			Stream s = t.GetStream();
			byte[] header = new byte[extended ? 5 : 3];
			while (true)
			{
				if (!ReadFully(s, header))
					break;
				BinaryStream hb = new BinaryStream(header);
				byte command = hb.ReadByte();
				int size = extended ? hb.ReadInt32() : hb.ReadUInt16();
				if (size < 0 || size > MAX_FRAME)
					break;
				byte[] data = new byte[size];
				if (!ReadFully(s, data))
					break;
				ConnectionManager.CountReceived(header.Length + size);
				Enqueue(EVENT_DATA, gen, command, data);
			}
		}
		catch (Exception)
		{
		}
		finally
		{
			if (t != null)
				t.Close();
			Enqueue(EVENT_CLOSED, gen, 0, null);
		}
	}

	private TcpClient OpenTcp(string h, int p, int gen)
	{
		IPAddress[] addresses;
		IPAddress parsed;
		if (IPAddress.TryParse(h, out parsed))
			addresses = new IPAddress[] { parsed };
		else
		{
			addresses = Dns.GetHostAddresses(h);
			// IPv4 first: a listener on this machine may not take IPv6.
			Array.Sort(addresses, delegate(IPAddress a, IPAddress b) { return (a.AddressFamily == AddressFamily.InterNetwork ? 0 : 1) - (b.AddressFamily == AddressFamily.InterNetwork ? 0 : 1); });
		}

		Exception last = null;
		foreach (IPAddress address in addresses)
		{
			TcpClient t = new TcpClient(address.AddressFamily);
			lock (sendLock)
			{
				if (gen != generation)
				{
					t.Close();
					return null;
				}
				tcp = t;
			}
			try
			{
				IAsyncResult ar = t.BeginConnect(address, p, null, null);
				if (!ar.AsyncWaitHandle.WaitOne(connectTimeout))
					throw new TimeoutException("no answer in " + connectTimeout + " ms");
				t.EndConnect(ar);
				t.NoDelay = true;
				t.SendTimeout = 5000;
				lock (sendLock)
				{
					if (gen != generation || tcp != t)
					{
						t.Close();
						return null;
					}
					stream = t.GetStream();
					IPEndPoint remote = (IPEndPoint)t.Client.RemoteEndPoint;
					remoteAddress = AddressText(remote.Address);
					remotePort = remote.Port;
				}
				return t;
			}
			catch (Exception e)
			{
				last = e;
				t.Close();
			}
		}
		throw last != null ? last : new IOException("no address for " + h);
	}

	private static string AddressText(IPAddress address)
	{
		return (address.IsIPv4MappedToIPv6 ? address.MapToIPv4() : address).ToString();
	}

	private static bool ReadFully(Stream s, byte[] buffer)
	{
		int read = 0;
		while (read < buffer.Length)
		{
			int n = s.Read(buffer, read, buffer.Length - read);
			if (n <= 0)
				return false;
			read += n;
		}
		return true;
	}

	// ---------------------------------------------------------------------------------------------
	// Listening

	/// <summary>
	/// Accepts links on port (0 takes a free one; port then holds it) until StopListening. Each
	/// accepted link is a SocketConnection with a new NetworkUser; at most maxConnections at once.
	/// The three listeners are raised from this socket's Update.
	/// </summary>
	public virtual bool Listen(int port, int maxConnections, ClientConnectEventListener onClientConnect, ClientDisconnectEventListener onClientDisconnect, ReceivedClientCommandEventListener onClientReceive)
	{
		StopListening();
		TcpListener l;
		try
		{
			l = TcpListener.Create(port);
			l.Start();
		}
		catch (Exception e)
		{
			LogMgr.LogError("Cannot listen on port " + port + ": " + e.Message);
			return false;
		}
		this.port = ((IPEndPoint)l.LocalEndpoint).Port;
		this.maxConnections = maxConnections;
		this.onClientConnect = onClientConnect;
		this.onClientDisconnect = onClientDisconnect;
		this.onClientReceive = onClientReceive;
		tcpListener = l;
		lock (localListeners)
			localListeners[this.port] = this;

		Thread t = new Thread(delegate() { AcceptLoop(l); });
		t.IsBackground = true;
		t.Name = "SocketConnection listening on " + this.port;
		t.Start();
		return true;
	}

	/// <summary>
	/// Stops accepting and closes every accepted link; their disconnect listeners follow from Update.
	/// </summary>
	public virtual void StopListening()
	{
		if (tcpListener == null)
			return;
		lock (localListeners)
		{
			SocketConnection registered;
			if (localListeners.TryGetValue(port, out registered) && registered == this)
				localListeners.Remove(port);
		}
		tcpListener.Stop();
		tcpListener = null;
		foreach (SocketConnection client in clients.ToArray())
			client.Disconnect();
	}

	/// <summary>
	/// The socket listening on port in this process, for links that stay inside it
	/// (SimulatedConnection).
	/// </summary>
	public static SocketConnection GetLocalListener(int port)
	{
		lock (localListeners)
		{
			SocketConnection l;
			return localListeners.TryGetValue(port, out l) ? l : null;
		}
	}

	private void AcceptLoop(TcpListener l)
	{
		while (true)
		{
			TcpClient t;
			try
			{
				t = l.AcceptTcpClient();
			}
			catch (Exception)
			{
				return;
			}
			SocketConnection client = CreateAccepted();
			if (!TakeSlot(client))
			{
				t.Close();
				continue;
			}
			t.NoDelay = true;
			t.SendTimeout = 5000;
			IPEndPoint remote = (IPEndPoint)t.Client.RemoteEndPoint;
			client.remoteAddress = AddressText(remote.Address);
			client.remotePort = remote.Port;
			client.host = client.remoteAddress;
			client.port = remote.Port;
			lock (client.sendLock)
			{
				client.tcp = t;
				client.stream = t.GetStream();
			}
			client.Enqueue(EVENT_CONNECTED, 0, 0, null);
			bool extended = client.extendedFormatReceive;
			Thread reader = new Thread(delegate() { client.Run(t, 0, null, 0, extended); });
			reader.IsBackground = true;
			reader.Name = "SocketConnection from " + client.remoteAddress + ":" + client.remotePort;
			reader.Start();
		}
	}

	/// <summary>
	/// Makes the socket for an accepted link, of this socket's kind and format.
	/// </summary>
	protected virtual SocketConnection CreateAccepted()
	{
		SocketConnection client = ConnectionManager.Create(type);
		client.type = type;
		client.extendedFormatSend = extendedFormatSend;
		client.extendedFormatReceive = extendedFormatReceive;
		return client;
	}

	/// <summary>
	/// Counts an accepted link against maxConnections; false when full.
	/// </summary>
	protected bool TakeSlot(SocketConnection client)
	{
		if (Interlocked.Increment(ref acceptedCount) > maxConnections)
		{
			Interlocked.Decrement(ref acceptedCount);
			return false;
		}
		client.listener = this;
		client.opening = true;
		return true;
	}

	/// <summary>
	/// Accepts a link made inside this process (a SimulatedConnection's far end).
	/// </summary>
	public virtual bool AcceptLocal(SocketConnection client)
	{
		if (tcpListener == null || !TakeSlot(client))
			return false;
		client.type = type;
		client.Enqueue(EVENT_CONNECTED, 0, 0, null);
		return true;
	}

	private void RaiseClientConnected(SocketConnection client)
	{
		int id = 0;
		bool taken = true;
		while (taken)
		{
			taken = false;
			foreach (SocketConnection c in clients)
			{
				if (c.user != null && c.user.id == id)
				{
					taken = true;
					id++;
					break;
				}
			}
		}
		client.user = new NetworkUser(id, client);
		clients.Add(client);
		if (onClientConnect != null)
			onClientConnect(client, client.user);
	}

	private void RaiseClientDisconnected(SocketConnection client)
	{
		clients.Remove(client);
		Interlocked.Decrement(ref acceptedCount);
		if (onClientDisconnect != null)
			onClientDisconnect(client, client.user);
	}
}
