using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// The game's own networking between a game server and its clients, over SocketConnection links.
/// A server listens (InitializeServer) and keeps a NetworkUser for each client; a client connects to
/// one server (Connect). Both sides call RPC: a GameNetworkCommand or a method name with arguments,
/// which the other side hands to the registered handler of that name (RegisterNetworkMethods). State
/// streams (BitSerializer, delta compressed on request) go out sendRate times a second: the server
/// sends each ready user the session state and the state of every other user, a client sends its
/// own. Links are read on background threads; everything received is raised from Update on the main
/// thread.
/// Commands of a game link (the frame's command byte):
///   1 RPC        Byte command, Float timestamp, arguments
///   2 RPC by name  Str method, Float timestamp, arguments
///   3 state      Float timestamp, Bool delta compressed, Bool full sync, the stream
///   4 user state Int16 user id (-1 from a client), Float timestamp, Bool, Bool, the stream
///   5 time request Float client time; 6 time reply Float client time, Float server time
///   7 welcome    Int16 user id, Int32 network version, Float send rate, Float server time
///   8 closing    (the server is closing the link on purpose)
/// Arguments: Byte count, then per argument a Byte type tag and the value as BinaryStream writes it.
/// </summary>
[Serializable]
public class GameNetwork : MonoBehaviour
{
	internal const byte MSG_RPC = 1;
	internal const byte MSG_RPC_NAME = 2;
	private const byte MSG_STATE = 3;
	private const byte MSG_USER_STATE = 4;
	internal const byte MSG_TIME_REQUEST = 5;
	internal const byte MSG_TIME_REPLY = 6;
	internal const byte MSG_WELCOME = 7;
	private const byte MSG_CLOSE = 8;

	private const byte ARG_NULL = 0;
	private const byte ARG_INT = 1;
	private const byte ARG_FLOAT = 2;
	private const byte ARG_BOOL = 3;
	private const byte ARG_STRING = 4;
	private const byte ARG_VECTOR3 = 5;
	private const byte ARG_QUATERNION = 6;
	private const byte ARG_SHORT = 7;
	private const byte ARG_BYTE = 8;
	private const byte ARG_DOUBLE = 9;
	private const byte ARG_LONG = 10;
	private const byte ARG_VIEWID = 11;
	private const byte ARG_BYTES = 12;

	/// <summary>
	/// The version a server of this build speaks; 0 is the old serialization.
	/// </summary>
	public const int currentNetworkVersion = 1;

	/// <summary>
	/// The version of the link: a server sets its own, a client takes the server's.
	/// </summary>
	public static int networkVersion = 0;

	/// <summary>
	/// State updates per second; a client takes the server's.
	/// </summary>
	public static float sendRate = 10f;

	public SocketConnectionType connectionType = SocketConnectionType.TCP;
	public bool useDeltaCompression = true;
	/// <summary>
	/// Seconds without a word from the server after which a client drops the link (while
	/// SetTimeOut(true)), and from a user after which the server drops it.
	/// </summary>
	public float timeOut = 20f;
	public float userTimeOut = 60f;
	public float timeSyncInterval = 2f;

	/// <summary>
	/// The links: a client's one link to its server, or every link of a server.
	/// </summary>
	[NonSerialized]
	public List<SocketConnection> connections = new List<SocketConnection>();
	[NonSerialized]
	public List<NetworkUser> users = new List<NetworkUser>();

	private class Handler
	{
		public object target;
		public MethodInfo method;
		public ParameterInfo[] parameters;
		public int argumentCount;
		public int infoKind;
		public bool isRPC;

		public Handler(object target, MethodInfo method)
		{
			this.target = target;
			this.method = method;
			parameters = method.GetParameters();
			argumentCount = parameters.Length;
			if (argumentCount > 0 && parameters[argumentCount - 1].ParameterType == typeof(GameNetworkMessageInfo))
				infoKind = 1;
			else if (argumentCount > 0 && parameters[argumentCount - 1].ParameterType == typeof(NetworkMessageInfo))
				infoKind = 2;
			if (infoKind != 0)
				argumentCount--;
			foreach (object a in method.GetCustomAttributes(true)) {
				string name = a.GetType().Name;
				if (name == "RPC" || name == "RPCAttribute")
					isRPC = true;
			}
		}

		/// <summary>
		/// The call's arguments, or null when the received ones do not fit the parameters.
		/// </summary>
		public object[] Bind(object[] args, GameNetworkMessageInfo info)
		{
			if (args.Length != argumentCount)
				return null;
			object[] call = new object[parameters.Length];
			for (int i = 0; i < argumentCount; i++) {
				if (!ConvertArgument(args[i], parameters[i].ParameterType, out call[i]))
					return null;
			}
			if (infoKind == 1)
				call[argumentCount] = info;
			else if (infoKind == 2)
				call[argumentCount] = new NetworkMessageInfo(LegacyNetwork.GetNetworkPlayer(info.sender), info.timestamp, null);
			return call;
		}
	}

	private static string[] commandNames;

	[NonSerialized]
	private List<object> targets = new List<object>();
	[NonSerialized]
	private Dictionary<string, List<Handler>> handlers = new Dictionary<string, List<Handler>>();

	private NetworkPeerType state = NetworkPeerType.Disconnected;
	private NetworkThrottleMode throttleMode = NetworkThrottleMode.None;
	private bool compression;
	private bool timeOutEnabled;
	private float nextSendTime;
	private int tick;
	private float lastNetworkTime;
	private float networkDeltaTime;

	// Server
	private SocketConnection listener;
	private bool serverReadyPending;
	private GameNetworkEventListener onServerReady;
	private GameNetworkUserConnectionEventListener onUserConnected;
	private GameNetworkUserConnectionEventListener onUserDisconnected;
	private GameNetworkStateUpdateEventListener onSerialize;
	private GameNetworkUserStateUpdateEventListener onSerializeUser;

	// Client
	private SocketConnection link;
	private NetworkUser serverUser;
	private GameNetworkEventListener onConnected;
	private GameNetworkDisconnectedEventListener onDisconnected;
	private GameNetworkStateUpdateEventListener onState;
	private GameNetworkStateUpdateEventListener onUserState;
	private bool closedByServer;
	private bool localDisconnect;
	private float timeOffset;
	private bool timeSynced;
	private float nextTimeSync;
	private float roundTripTime;
	private BitSerializer sessionReader;
	private BitSerializer uploadWriter;
	private Dictionary<int, BitSerializer> userReaders = new Dictionary<int, BitSerializer>();
	private Dictionary<int, float> lastUserStateTime = new Dictionary<int, float>();
	private List<GameNetworkDisconnectedEventListener> pendingDisconnects = new List<GameNetworkDisconnectedEventListener>();
	private List<NetworkDisconnection> pendingDisconnectReasons = new List<NetworkDisconnection>();
	private List<int> pingSamples = new List<int>();
	private float nextPingSample;

	public virtual bool isServer {
		get {
			return state == NetworkPeerType.Server;
		}
	}

	public virtual bool isClient {
		get {
			return state == NetworkPeerType.Client;
		}
	}

	public virtual NetworkPeerType peerType {
		get {
			return state;
		}
	}

	/// <summary>
	/// The class of the links in use (or of those this component makes).
	/// </summary>
	public virtual Type ConnectionType {
		get {
			if (link != null)
				return link.GetType();
			if (listener != null && state == NetworkPeerType.Server)
				return listener.GetType();
			return ConnectionManager.TypeOf(connectionType);
		}
	}

	public virtual NetworkThrottleMode localThrottleMode {
		get {
			return throttleMode;
		}
		set {
			throttleMode = value;
		}
	}

	/// <summary>
	/// The port the server listens on (0 when not listening).
	/// </summary>
	public virtual int listenPort {
		get {
			return listener != null && listener.IsListening ? listener.port : 0;
		}
	}

	/// <summary>
	/// The user id the server gave this client (-1 when not connected).
	/// </summary>
	[NonSerialized]
	public int localUserID = -1;

	// =============================================================================================
	// Handlers

	/// <summary>
	/// Takes the public methods of target as handlers: a command reaches the method named like the
	/// command (the first name the enum declares for its value, in any case), a call by name reaches
	/// an [RPC] method of that name. A last parameter of type GameNetworkMessageInfo or
	/// NetworkMessageInfo is given the message's info.
	/// </summary>
	public virtual void RegisterNetworkMethods(object target)
	{
		if (target == null || targets.Contains(target))
			return;
		targets.Add(target);
		foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)) {
			if (m.IsSpecialName || m.IsGenericMethodDefinition)
				continue;
			Assembly declaring = m.DeclaringType.Assembly;
			if (declaring == typeof(MonoBehaviour).Assembly || declaring == typeof(object).Assembly)
				continue;
			string key = m.Name.ToLowerInvariant();
			List<Handler> list;
			if (!handlers.TryGetValue(key, out list)) {
				list = new List<Handler>();
				handlers[key] = list;
			}
			list.Add(new Handler(target, m));
		}
	}

	/// <summary>
	/// The name a command is dispatched by: the first member the enum declares for its value.
	/// </summary>
	public static string CommandName(GameNetworkCommand command)
	{
		if (commandNames == null) {
			FieldInfo[] fields = typeof(GameNetworkCommand).GetFields(BindingFlags.Public | BindingFlags.Static);
			Array.Sort(fields, delegate(FieldInfo a, FieldInfo b) { return a.MetadataToken.CompareTo(b.MetadataToken); });
			string[] names = new string[256];
			foreach (FieldInfo f in fields) {
				int value = Convert.ToInt32(f.GetRawConstantValue());
				if (value >= 0 && value < names.Length && names[value] == null)
					names[value] = f.Name;
			}
			commandNames = names;
		}
		int index = (int)command;
		return index >= 0 && index < commandNames.Length && commandNames[index] != null ? commandNames[index] : command.ToString();
	}

	private void Dispatch(string name, bool rpcOnly, object[] args, GameNetworkMessageInfo info)
	{
		List<Handler> list;
		if (!handlers.TryGetValue(name.ToLowerInvariant(), out list)) {
			LogMgr.LogWarning("No handler for network call " + name);
			return;
		}
		bool handled = false;
		foreach (object target in targets.ToArray()) {
			UnityEngine.Object unityObject = target as UnityEngine.Object;
			if ((object)unityObject != null && unityObject == null) {
				Unregister(target);
				continue;
			}
			Handler best = null;
			object[] bestCall = null;
			int bestScore = -1;
			foreach (Handler h in list) {
				if (h.target != target || (rpcOnly && !h.isRPC))
					continue;
				object[] call = h.Bind(args, info);
				if (call == null)
					continue;
				int score = (h.isRPC ? 2 : 0) + (h.method.Name == name ? 1 : 0);
				if (score > bestScore) {
					best = h;
					bestCall = call;
					bestScore = score;
				}
			}
			if (best == null)
				continue;
			handled = true;
			try {
				IEnumerator routine = best.method.Invoke(target, bestCall) as IEnumerator;
				MonoBehaviour behaviour = target as MonoBehaviour;
				if (routine != null && behaviour != null)
					behaviour.StartCoroutine(routine);
			}
			catch (TargetInvocationException e) {
				LogMgr.LogError("Network call " + name + " failed in " + target.GetType().Name + ": " + e.InnerException);
			}
		}
		if (!handled)
			LogMgr.LogWarning("No handler for network call " + name + " takes " + args.Length + " arguments");
	}

	private void Unregister(object target)
	{
		targets.Remove(target);
		foreach (List<Handler> list in handlers.Values)
			list.RemoveAll(delegate(Handler h) { return h.target == target; });
	}

	private static bool ConvertArgument(object value, Type type, out object result)
	{
		result = null;
		if (value == null) {
			if (type.IsValueType)
				result = Activator.CreateInstance(type);
			return true;
		}
		if (type.IsInstanceOfType(value)) {
			result = value;
			return true;
		}
		if (value is string || !(value is IConvertible))
			return false;
		try {
			if (type.IsEnum) {
				result = Enum.ToObject(type, Convert.ToInt64(value));
				return true;
			}
			if (type.IsPrimitive) {
				result = Convert.ChangeType(value, type);
				return true;
			}
		}
		catch (Exception) {
		}
		return false;
	}

	// =============================================================================================
	// RPC

	/// <summary>
	/// Sends command to the server. On the server itself the handler runs here and now.
	/// </summary>
	public virtual void RPC(GameNetworkCommand command, RPCMode mode, params object[] args)
	{
		if (args == null)
			args = new object[0];
		if (state == NetworkPeerType.Server) {
			Dispatch(CommandName(command), false, args, new GameNetworkMessageInfo(GetNetworkTime(), null, 0f));
			return;
		}
		if (state != NetworkPeerType.Client || link == null)
			return;
		BinaryStream b = new BinaryStream();
		b.WriteByte((byte)command);
		WriteCall(b, args);
		link.SendCommand(MSG_RPC, b);
	}

	/// <summary>
	/// Sends command from the server to one user.
	/// </summary>
	public virtual void RPC(GameNetworkCommand command, NetworkUser user, params object[] args)
	{
		if (user == null)
			return;
		if (state != NetworkPeerType.Server) {
			LogMgr.LogWarning("Network call " + CommandName(command) + " to a user needs a server");
			return;
		}
		if (!user.IsConnected)
			return;
		BinaryStream b = new BinaryStream();
		b.WriteByte((byte)command);
		WriteCall(b, args != null ? args : new object[0]);
		user.socket.SendCommand(MSG_RPC, b);
	}

	/// <summary>
	/// Calls the [RPC] method of that name on the server (here, on the server itself).
	/// </summary>
	public virtual void RPC(string method, RPCMode mode, params object[] args)
	{
		if (args == null)
			args = new object[0];
		if (state == NetworkPeerType.Server) {
			Dispatch(method, true, args, new GameNetworkMessageInfo(GetNetworkTime(), null, 0f));
			return;
		}
		if (state != NetworkPeerType.Client || link == null)
			return;
		BinaryStream b = new BinaryStream();
		b.WriteString(method);
		WriteCall(b, args);
		link.SendCommand(MSG_RPC_NAME, b);
	}

	private void WriteCall(BinaryStream b, object[] args)
	{
		WriteCall(b, GetNetworkTime(), args);
	}

	/// <summary>
	/// A call's time and arguments, after its command or name (also the boot camp's answers that
	/// SimulatedConnection writes).
	/// </summary>
	internal static void WriteCall(BinaryStream b, float timestamp, object[] args)
	{
		b.WriteFloat(timestamp);
		b.WriteByte((byte)args.Length);
		foreach (object a in args)
			WriteArgument(b, a);
	}

	private static void WriteArgument(BinaryStream b, object a)
	{
		if (a == null) {
			b.WriteByte(ARG_NULL);
		} else if (a is int || a is Enum || a is uint || a is ushort || a is sbyte || a is char) {
			b.WriteByte(ARG_INT);
			b.WriteInt32(Convert.ToInt32(a));
		} else if (a is float) {
			b.WriteByte(ARG_FLOAT);
			b.WriteFloat((float)a);
		} else if (a is bool) {
			b.WriteByte(ARG_BOOL);
			b.WriteBoolean((bool)a);
		} else if (a is string) {
			b.WriteByte(ARG_STRING);
			b.WriteString((string)a);
		} else if (a is Vector3) {
			b.WriteByte(ARG_VECTOR3);
			b.WriteVector3((Vector3)a);
		} else if (a is Quaternion) {
			b.WriteByte(ARG_QUATERNION);
			b.WriteQuaternion((Quaternion)a);
		} else if (a is short) {
			b.WriteByte(ARG_SHORT);
			b.WriteInt16((short)a);
		} else if (a is byte) {
			b.WriteByte(ARG_BYTE);
			b.WriteByte((byte)a);
		} else if (a is double) {
			b.WriteByte(ARG_DOUBLE);
			b.WriteDouble((double)a);
		} else if (a is long) {
			b.WriteByte(ARG_LONG);
			b.WriteInt64((long)a);
		} else if (a is NetworkViewID) {
			b.WriteByte(ARG_VIEWID);
			b.WriteInt32(a.GetHashCode());
		} else if (a is byte[]) {
			byte[] bytes = (byte[])a;
			b.WriteByte(ARG_BYTES);
			b.WriteInt32(bytes.Length);
			if (bytes.Length > 0)
				b.Write(bytes, bytes.Length);
		} else {
			LogMgr.LogError("A network call cannot carry a " + a.GetType().Name);
			b.WriteByte(ARG_NULL);
		}
	}

	private static object ReadArgument(BinaryStream b)
	{
		byte tag = b.ReadByte();
		switch (tag) {
		case ARG_INT:
			return b.ReadInt32();
		case ARG_FLOAT:
			return b.ReadFloat();
		case ARG_BOOL:
			return b.ReadBoolean();
		case ARG_STRING:
			return b.ReadString();
		case ARG_VECTOR3:
			return b.ReadVector3();
		case ARG_QUATERNION:
			return b.ReadQuaternion();
		case ARG_SHORT:
			return b.ReadInt16();
		case ARG_BYTE:
			return b.ReadByte();
		case ARG_DOUBLE:
			return b.ReadDouble();
		case ARG_LONG:
			return b.ReadInt64();
		case ARG_VIEWID:
			return MakeViewID(b.ReadInt32());
		case ARG_BYTES:
			return b.Read(b.ReadInt32());
		default:
			return null;
		}
	}

	/// <summary>
	/// The engine's NetworkViewID of a number, through the constructor it keeps to itself.
	/// </summary>
	private static NetworkViewID MakeViewID(int id)
	{
		ConstructorInfo c = typeof(NetworkViewID).GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { typeof(int) }, null);
		if (c == null)
			return default(NetworkViewID);
		return (NetworkViewID)c.Invoke(new object[] { id });
	}

	private void ReceiveCall(BinaryStream b, bool byName, NetworkUser sender)
	{
		string name;
		float timestamp;
		object[] args = ReadCall(b, byName, out name, out timestamp);
		Dispatch(name, byName, args, new GameNetworkMessageInfo(timestamp, sender, 0f));
	}

	/// <summary>
	/// A call as WriteCall wrote it: its name (sent as a command or as a name), time and arguments.
	/// </summary>
	internal static object[] ReadCall(BinaryStream b, bool byName, out string name, out float timestamp)
	{
		name = byName ? b.ReadString() : CommandName((GameNetworkCommand)b.ReadByte());
		timestamp = b.ReadFloat();
		int count = b.ReadByte();
		object[] args = new object[count];
		for (int i = 0; i < count; i++)
			args[i] = ReadArgument(b);
		return args;
	}

	// =============================================================================================
	// Server

	/// <summary>
	/// Listens for clients on port (0 takes a free one, see listenPort). onReady follows from the next
	/// Update; the user listeners as clients come and go; onSerialize writes the session state and
	/// onSerializeUser a user's state (or reads what that user sent).
	/// </summary>
	public virtual void InitializeServer(int maxConnections, int port, GameNetworkEventListener onReady, GameNetworkUserConnectionEventListener onUserConnected, GameNetworkUserConnectionEventListener onUserDisconnected, GameNetworkStateUpdateEventListener onSerialize, GameNetworkUserStateUpdateEventListener onSerializeUser)
	{
		if (state != NetworkPeerType.Disconnected)
			Disconnect();
		onServerReady = onReady;
		this.onUserConnected = onUserConnected;
		this.onUserDisconnected = onUserDisconnected;
		this.onSerialize = onSerialize;
		this.onSerializeUser = onSerializeUser;

		SocketConnectionType kind = connectionType == SocketConnectionType.Simulated ? SocketConnectionType.TCP : connectionType;
		SocketConnection l = ConnectionManager.Create(kind);
		l.type = kind;
		l.extendedFormatSend = true;
		l.extendedFormatReceive = true;
		if (!l.Listen(port, maxConnections, OnClientConnected, OnClientDisconnected, OnClientCommand)) {
			LogMgr.LogError("The game server could not start on port " + port);
			return;
		}
		listener = l;
		users.Clear();
		connections.Clear();
		networkVersion = currentNetworkVersion;
		state = NetworkPeerType.Server;
		tick = 0;
		nextSendTime = Time.time;
		serverReadyPending = true;
		LogMgr.Log("Game server listening on port " + l.port);
	}

	/// <summary>
	/// Closes the link of user; with notify it is told first that the server closes it.
	/// onUserDisconnected follows from Update.
	/// </summary>
	public virtual void CloseConnection(NetworkUser user, bool notify)
	{
		if (user == null || user.socket == null || state != NetworkPeerType.Server)
			return;
		if (notify && user.IsConnected)
			user.socket.SendCommand(MSG_CLOSE, new byte[0], 0);
		user.socket.Disconnect();
	}

	public virtual void ThrottleUser(NetworkUser user, NetworkThrottleMode mode)
	{
		if (user != null)
			user.throttleMode = mode;
	}

	private void OnClientConnected(SocketConnection socket, NetworkUser user)
	{
		if (state != NetworkPeerType.Server) {
			socket.Disconnect();
			return;
		}
		users.Add(user);
		connections.Add(socket);
		LogMgr.Log("Game server: " + user + " connected");

		BinaryStream b = new BinaryStream();
		b.WriteInt16((short)user.id);
		b.WriteInt32(currentNetworkVersion);
		b.WriteFloat(sendRate);
		b.WriteFloat(GetNetworkTime());
		socket.SendCommand(MSG_WELCOME, b);
		if (onUserConnected != null)
			onUserConnected(user);
		RPC(GameNetworkCommand.SetNetworkVersion, user, currentNetworkVersion);
	}

	private void OnClientDisconnected(SocketConnection socket, NetworkUser user)
	{
		users.Remove(user);
		connections.Remove(socket);
		foreach (NetworkUser other in users)
			other.userWriters.Remove(user.id);
		LogMgr.Log("Game server: " + user + " disconnected");
		if (onUserDisconnected != null)
			onUserDisconnected(user);
	}

	private void OnClientCommand(SocketConnection socket, NetworkUser user, byte command, BinaryStream b, int dataSize)
	{
		if (command == MSG_RPC || command == MSG_RPC_NAME)
			ReceiveCall(b, command == MSG_RPC_NAME, user);
		else if (command == MSG_USER_STATE) {
			b.ReadInt16();
			float timestamp = b.ReadFloat();
			user.uploadReader = ReadStream(b, user.uploadReader);
			float interval = user.lastUploadTime > 0 ? Mathf.Clamp(Time.time - user.lastUploadTime, 0.02f, 1f) : 1f / Mathf.Max(1f, sendRate);
			user.lastUploadTime = Time.time;
			if (onSerializeUser != null) {
				try {
					onSerializeUser(user, user.uploadReader, new GameNetworkMessageInfo(timestamp, user, interval), true);
				}
				catch (Exception e) {
					LogMgr.LogError("Reading the state of " + user + " failed: " + e);
				}
			}
		}
		else if (command == MSG_TIME_REQUEST) {
			BinaryStream reply = new BinaryStream();
			reply.WriteFloat(b.ReadFloat());
			reply.WriteFloat(GetNetworkTime());
			socket.SendCommand(MSG_TIME_REPLY, reply);
		}
	}

	private void ServerUpdate()
	{
		foreach (NetworkUser user in users.ToArray()) {
			if (user.socket != null && user.IsConnected && Time.time - user.socket.lastReceiveTime > userTimeOut) {
				LogMgr.LogWarning("Game server: " + user + " timed out");
				CloseConnection(user, false);
			}
		}
		if (Time.time < nextSendTime)
			return;
		float interval = 1f / Mathf.Max(1f, sendRate);
		nextSendTime = Time.time + interval;
		tick++;
		bool slow = tick % Mathf.Max(1, Mathf.RoundToInt(sendRate)) == 0;
		float now = GetNetworkTime();

		foreach (NetworkUser to in users.ToArray()) {
			if (!to.isReady || !to.IsConnected || tick % (1 + (int)to.throttleMode) != 0)
				continue;
			float userInterval = interval * (1 + (int)to.throttleMode);
			if (onSerialize != null) {
				BitSerializer w = to.GetSessionWriter();
				w.InitWriteMode(true);
				if (Serialize(onSerialize, w, new GameNetworkMessageInfo(now, null, userInterval), 0))
					SendStream(to.socket, MSG_STATE, -1, now, w);
			}
			if (onSerializeUser == null)
				continue;
			foreach (NetworkUser subject in users.ToArray()) {
				if (subject == to)
					continue;
				BitSerializer w = to.GetUserWriter(subject.id);
				w.InitWriteMode(true);
				GameNetworkMessageInfo info = new GameNetworkMessageInfo(now, subject, userInterval);
				bool written = false;
				try {
					written = onSerializeUser(subject, w, info, slow);
				}
				catch (Exception e) {
					LogMgr.LogError("Writing the state of " + subject + " failed: " + e);
				}
				if (written)
					SendStream(to.socket, MSG_USER_STATE, subject.id, info.timestamp, w);
			}
		}
	}

	private static bool Serialize(GameNetworkStateUpdateEventListener listener, BitSerializer stream, GameNetworkMessageInfo info, int id)
	{
		try {
			return listener(stream, info, id);
		}
		catch (Exception e) {
			LogMgr.LogError("State stream failed: " + e);
			return false;
		}
	}

	private static void SendStream(SocketConnection socket, byte command, int userID, float timestamp, BitSerializer w)
	{
		BinaryStream b = new BinaryStream();
		if (command == MSG_USER_STATE)
			b.WriteInt16((short)userID);
		b.WriteFloat(timestamp);
		b.WriteBoolean(w.isDeltaCompressed);
		b.WriteBoolean(w.isSyncing);
		if (w.length > 0)
			b.Write(w.GetRawBytes(), w.length);
		socket.SendCommand(command, b);
	}

	/// <summary>
	/// Loads the rest of b into reader (made again when the compression changed) for reading.
	/// </summary>
	private static BitSerializer ReadStream(BinaryStream b, BitSerializer reader)
	{
		bool delta = b.ReadBoolean();
		bool sync = b.ReadBoolean();
		byte[] data = b.Read();
		if (reader == null || reader.isDeltaCompressed != delta)
			reader = new BitSerializer(false, delta);
		reader.InitWriteMode(false, sync);
		reader.Load(data);
		return reader;
	}

	// =============================================================================================
	// Client

	/// <summary>
	/// Connects to the server at host and port. onConnected follows once the server has welcomed
	/// this client; onDisconnected when the link ends or cannot be made. onState reads the session
	/// state, onUserState a user's state (and writes this client's own). simulated asks for a link
	/// inside this process (SimulatedConnection): to a server here listening on port, else to the
	/// boot camp's game server that the link plays itself.
	/// </summary>
	public virtual void Connect(string host, int port, GameNetworkEventListener onConnected, GameNetworkDisconnectedEventListener onDisconnected, GameNetworkStateUpdateEventListener onState, GameNetworkStateUpdateEventListener onUserState, bool simulated)
	{
		if (state != NetworkPeerType.Disconnected)
			Disconnect();
		this.onConnected = onConnected;
		this.onDisconnected = onDisconnected;
		this.onState = onState;
		this.onUserState = onUserState;
		closedByServer = false;
		networkVersion = 0;
		compression = false;
		throttleMode = NetworkThrottleMode.None;
		timeSynced = false;
		timeOffset = 0f;
		sessionReader = null;
		uploadWriter = null;
		userReaders.Clear();
		lastUserStateTime.Clear();
		pingSamples.Clear();

		SocketConnectionType kind = simulated ? SocketConnectionType.Simulated : connectionType;
		SocketConnection l = ConnectionManager.Create(kind);
		l.type = kind;
		l.extendedFormatSend = true;
		l.extendedFormatReceive = true;
		l.host = host;
		l.port = port;
		link = l;
		state = NetworkPeerType.Connecting;
		LogMgr.Log("Connecting to game server " + host + ":" + port);
		l.Connect(OnLinkConnected, OnLinkDisconnected, OnLinkCommand);
	}

	/// <summary>
	/// A client drops its link; a server stops listening and closes every link. onDisconnected
	/// follows from the next Update.
	/// </summary>
	public virtual void Disconnect()
	{
		if (state == NetworkPeerType.Server) {
			state = NetworkPeerType.Disconnected;
			if (listener != null)
				listener.StopListening();
			LogMgr.Log("Game server stopped");
			return;
		}
		if (link == null)
			return;
		localDisconnect = true;
		link.Disconnect();
		localDisconnect = false;
		if (link != null)
			ClearLink();
	}

	public virtual void SetCompression(bool on)
	{
		compression = on;
	}

	public virtual void SetTimeOut(bool on)
	{
		timeOutEnabled = on;
	}

	private void OnLinkConnected(SocketConnection socket)
	{
		LogMgr.Log("Link to game server " + socket.host + ":" + socket.port + " open");
	}

	private void OnLinkDisconnected(SocketConnection socket)
	{
		if (socket != link)
			return;
		bool notify = state == NetworkPeerType.Client || (state == NetworkPeerType.Connecting && !localDisconnect);
		NetworkDisconnection reason = closedByServer || localDisconnect ? NetworkDisconnection.Disconnected : NetworkDisconnection.LostConnection;
		ClearLink();
		LogMgr.Log("Link to game server closed: " + reason);
		if (notify && onDisconnected != null) {
			pendingDisconnects.Add(onDisconnected);
			pendingDisconnectReasons.Add(reason);
		}
	}

	private void ClearLink()
	{
		link = null;
		serverUser = null;
		localUserID = -1;
		connections.Clear();
		state = NetworkPeerType.Disconnected;
	}

	private void OnLinkCommand(SocketConnection socket, int command, BinaryStream b, int dataSize)
	{
		if (socket != link)
			return;
		if (command == MSG_WELCOME) {
			localUserID = b.ReadInt16();
			networkVersion = b.ReadInt32();
			sendRate = b.ReadFloat();
			timeOffset = b.ReadFloat() - Time.time;
			serverUser = new NetworkUser(-1, socket);
			connections.Clear();
			connections.Add(socket);
			state = NetworkPeerType.Client;
			nextTimeSync = 0f;
			nextSendTime = Time.time;
			LogMgr.Log("Connected to game server as user " + localUserID + " (network version " + networkVersion + ")");
			if (onConnected != null)
				onConnected();
		}
		else if (state != NetworkPeerType.Client)
			return;
		else if (command == MSG_RPC || command == MSG_RPC_NAME)
			ReceiveCall(b, command == MSG_RPC_NAME, serverUser);
		else if (command == MSG_STATE) {
			float timestamp = b.ReadFloat();
			sessionReader = ReadStream(b, sessionReader);
			if (onState != null)
				Serialize(onState, sessionReader, new GameNetworkMessageInfo(timestamp, serverUser, 1f / Mathf.Max(1f, sendRate)), 0);
		}
		else if (command == MSG_USER_STATE) {
			int userID = b.ReadInt16();
			float timestamp = b.ReadFloat();
			BitSerializer reader;
			userReaders.TryGetValue(userID, out reader);
			reader = ReadStream(b, reader);
			userReaders[userID] = reader;
			float last;
			float interval = lastUserStateTime.TryGetValue(userID, out last) ? Mathf.Clamp(Time.time - last, 0.02f, 1f) : 1f / Mathf.Max(1f, sendRate);
			lastUserStateTime[userID] = Time.time;
			if (onUserState != null)
				Serialize(onUserState, reader, new GameNetworkMessageInfo(timestamp, serverUser, interval), networkVersion);
		}
		else if (command == MSG_TIME_REPLY) {
			float sent = b.ReadFloat();
			float serverTime = b.ReadFloat();
			roundTripTime = Mathf.Max(0f, Time.time - sent);
			float offset = serverTime + roundTripTime * 0.5f - Time.time;
			timeOffset = timeSynced ? Mathf.Lerp(timeOffset, offset, 0.25f) : offset;
			timeSynced = true;
		}
		else if (command == MSG_CLOSE)
			closedByServer = true;
	}

	private void ClientUpdate()
	{
		SocketConnection l = link;
		if (timeOutEnabled && Time.time - l.lastReceiveTime > timeOut) {
			LogMgr.LogWarning("Game server did not answer for " + timeOut + " s");
			l.Disconnect();
			return;
		}
		if (Time.time >= nextTimeSync) {
			nextTimeSync = Time.time + timeSyncInterval;
			BinaryStream request = new BinaryStream();
			request.WriteFloat(Time.time);
			l.SendCommand(MSG_TIME_REQUEST, request);
		}
		if (Time.time >= nextPingSample) {
			nextPingSample = Time.time + 1f;
			if (l.ping > 0) {
				pingSamples.Add(l.ping);
				if (pingSamples.Count > 10)
					pingSamples.RemoveAt(0);
			}
		}
		if (Time.time < nextSendTime || onUserState == null)
			return;
		nextSendTime = Time.time + (1 + (int)throttleMode) / Mathf.Max(1f, sendRate);
		if (uploadWriter == null || uploadWriter.isDeltaCompressed != compression)
			uploadWriter = new BitSerializer(true, compression);
		uploadWriter.InitWriteMode(true);
		GameNetworkMessageInfo info = new GameNetworkMessageInfo(GetNetworkTime(), serverUser, (1 + (int)throttleMode) / Mathf.Max(1f, sendRate));
		if (Serialize(onUserState, uploadWriter, info, networkVersion))
			SendStream(l, MSG_USER_STATE, -1, info.timestamp, uploadWriter);
	}

	// =============================================================================================
	// Time and ping

	/// <summary>
	/// The server's clock: Time.time on the server, estimated from the time replies on a client.
	/// </summary>
	public virtual float GetNetworkTime()
	{
		if (state == NetworkPeerType.Client)
			return Time.time + timeOffset;
		return Time.time;
	}

	/// <summary>
	/// How far the network time moved during the last frame.
	/// </summary>
	public virtual float GetNetworkDeltaTime()
	{
		return networkDeltaTime;
	}

	/// <summary>
	/// The mean of the pings of connection over the last ten seconds.
	/// </summary>
	public virtual float GetAveragePing(SocketConnection connection)
	{
		if (connection == null)
			return 0f;
		if (connection != link || pingSamples.Count == 0)
			return connection.ping;
		float sum = 0f;
		foreach (int sample in pingSamples)
			sum += sample;
		return Mathf.Round(sum / pingSamples.Count);
	}

	/// <summary>
	/// Seconds a time request took to the server and back.
	/// </summary>
	public virtual float GetRoundTripTime()
	{
		return roundTripTime;
	}

	// =============================================================================================
	// Frame

	public virtual void Update()
	{
		float now = GetNetworkTime();
		networkDeltaTime = lastNetworkTime > 0f ? Mathf.Max(0f, now - lastNetworkTime) : Time.deltaTime;
		lastNetworkTime = now;

		if (serverReadyPending) {
			serverReadyPending = false;
			if (state == NetworkPeerType.Server && onServerReady != null)
				onServerReady();
		}
		while (pendingDisconnects.Count > 0) {
			GameNetworkDisconnectedEventListener callback = pendingDisconnects[0];
			NetworkDisconnection reason = pendingDisconnectReasons[0];
			pendingDisconnects.RemoveAt(0);
			pendingDisconnectReasons.RemoveAt(0);
			callback(reason);
		}

		if (listener != null)
			listener.Update();
		SocketConnection l = link;
		if (l != null)
			l.Update();

		if (state == NetworkPeerType.Client && link != null)
			ClientUpdate();
		else if (state == NetworkPeerType.Server)
			ServerUpdate();
	}

	public virtual void OnDestroy()
	{
		Disconnect();
	}

	public virtual void OnApplicationQuit()
	{
		Disconnect();
	}
}
