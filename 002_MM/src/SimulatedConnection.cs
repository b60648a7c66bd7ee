using UnityEngine;
using System;

/// <summary>
/// A link whose two ends are in this process: the client end finds the socket listening on its port
/// here (SocketConnection.GetLocalListener), and each command is handed to the other end's queue
/// without an operating-system socket. Where no server of this process listens, the link itself
/// answers as the game server does for the boot camp (arena 14, mode 6 Training, this one player,
/// who spawns with the equipment handed over by SetEquipment): it welcomes the client, lets it join
/// and spawn, and answers its pings, weapon and reload calls. Events are raised from Update like
/// those of any socket.
/// </summary>
public class SimulatedConnection : SocketConnection
{
	private static int openLinks;

	/// <summary>
	/// The item ids that the local player has equipped, as the inventory last loaded them.
	/// </summary>
	public static int[] equipment = new int[0];

	private SimulatedConnection peer;
	private bool counted;
	private bool camp;
	private int userID;
	private int spawns;

	/// <summary>
	/// True while a simulated link is up.
	/// </summary>
	public static bool IsActive {
		get {
			return openLinks > 0;
		}
	}

	public static void SetEquipment(int[] itemIDs)
	{
		equipment = itemIDs != null ? (int[])itemIDs.Clone() : new int[0];
	}

	protected override void OpenTransport(int gen)
	{
		SocketConnection local = GetLocalListener(port);
		camp = local == null;
		if (camp) {
			// The server's welcome to its only user (user, server and player id 0).
			remoteAddress = "127.0.0.1";
			spawns = 0;
			Enqueue(EVENT_CONNECTED, gen, 0, null);
			BinaryStream b = new BinaryStream();
			b.WriteInt16(0);
			b.WriteInt32(GameNetwork.currentNetworkVersion);
			b.WriteFloat(GameNetwork.sendRate);
			b.WriteFloat(Time.time);
			Enqueue(EVENT_DATA, gen, GameNetwork.MSG_WELCOME, b.GetBytes());
			Answer(GameNetworkCommand.SERVERID, 0);
			Answer(GameNetworkCommand.SetNetworkVersion, GameNetwork.currentNetworkVersion);
			return;
		}
		SimulatedConnection far = new SimulatedConnection();
		far.extendedFormatSend = extendedFormatReceive;
		far.extendedFormatReceive = extendedFormatSend;
		far.remoteAddress = "127.0.0.1";
		far.host = far.remoteAddress;
		if (!local.AcceptLocal(far)) {
			LogMgr.LogWarning("The game server on port " + port + " in this process takes no more links");
			Enqueue(EVENT_CLOSED, gen, 0, null);
			return;
		}
		peer = far;
		far.peer = this;
		remoteAddress = "127.0.0.1";
		Enqueue(EVENT_CONNECTED, gen, 0, null);
	}

	public override void SendCommand(byte command, byte[] data, int length)
	{
		if (camp) {
			if (IsConnected)
				AnswerCamp(command, new BinaryStream(data));
			return;
		}
		SimulatedConnection far = peer;
		if (!IsConnected || far == null)
			return;
		byte[] copy = new byte[length];
		if (length > 0)
			Array.Copy(data, copy, length);
		ConnectionManager.CountSent(length + 1);
		ConnectionManager.CountReceived(length + 1);
		far.Enqueue(EVENT_DATA, far.generation, command, copy);
	}

	protected override void Raise(SocketEvent e)
	{
		bool wasConnected = connected;
		base.Raise(e);
		if (!wasConnected && connected && listener == null && !counted) {
			counted = true;
			openLinks++;
		}
	}

	/// <summary>
	/// Tells the other end that the link is gone; an accepted end also queues its own loss, for the
	/// listening socket to raise.
	/// </summary>
	protected override void CloseTransport()
	{
		if (listener != null && closing)
			Enqueue(EVENT_CLOSED, generation, 0, null);
		if (counted) {
			counted = false;
			openLinks--;
		}
		SimulatedConnection far = peer;
		peer = null;
		if (far != null) {
			far.peer = null;
			far.Enqueue(EVENT_CLOSED, far.generation, 0, null);
		}
	}

	/// <summary>
	/// What the game server answers its only player in the boot camp: the session's info on joining,
	/// the player's character and equipment on JOIN, and its calls that come back to it.
	/// State streams find nobody to pass them on to.
	/// </summary>
	private void AnswerCamp(byte command, BinaryStream b)
	{
		if (command == GameNetwork.MSG_TIME_REQUEST) {
			BinaryStream reply = new BinaryStream();
			reply.WriteFloat(b.ReadFloat());
			reply.WriteFloat(Time.time);
			Enqueue(EVENT_DATA, generation, GameNetwork.MSG_TIME_REPLY, reply.GetBytes());
			return;
		}
		if (command != GameNetwork.MSG_RPC && command != GameNetwork.MSG_RPC_NAME)
			return;
		string name;
		float timestamp;
		object[] args = GameNetwork.ReadCall(b, command == GameNetwork.MSG_RPC_NAME, out name, out timestamp);
		GameNetworkCommand call;
		if (name == null || !Enum.TryParse(name, true, out call))
			return;
		switch (call) {
		case GameNetworkCommand.PingServer:
		case GameNetworkCommand.SetCompression:
		case GameNetworkCommand.SetPlayerWeapon:
		case GameNetworkCommand.ExitSpawnProtection:
		case GameNetworkCommand.ReloadPrimaryWeapon:
		case GameNetworkCommand.ReloadSecondaryWeapon:
		case GameNetworkCommand.ReloadWeapons:
			// Sent back to the player with its player id, the same as its server id here.
			Answer(call, args);
			break;
		case GameNetworkCommand.JoinGameSession:
			// Session 0: Training on arena 14, no teams, 16 players, endless respawns, score 10, radar.
			userID = (int)args[2];
			Answer(GameNetworkCommand.ClientInitGameInfo, 0, 6, 0, 16, -1, 10, true, 14, false, "", "");
			Answer(GameNetworkCommand.ClientInitGameOpponents, "", "", 0);
			Answer(GameNetworkCommand.ClientInitCameras, false, false);
			break;
		case GameNetworkCommand.joinGame:
			// serverID, name, clan, typeID, infantryClass, teamID, level, xp, key
			Answer(GameNetworkCommand.ClientInitNewPlayerInfo, 0, args[1], args[2], args[5], userID, args[6]);
			int health = ((PlayerController)ClientScript.theInstance.playerPrefab.GetComponent(typeof(PlayerController))).maxHealth;
			Answer(GameNetworkCommand.InstantiateNewCharacter, 0, 0, spawns++, args[1], args[2], args[3], args[4], args[5], health, false);
			Answer(GameNetworkCommand.UpdatePlayerEquipedItems, 0, Equipment());
			break;
		case GameNetworkCommand.EquipmentExpired:
			Answer(GameNetworkCommand.UpdatePlayerEquipedItems, 0, Equipment());
			break;
		case GameNetworkCommand.CompleteBootCamp:
			// The dedicated server passes the progress on to the master; here the client tells it.
			MSConnectionClientSide.setPlayerProgress((int)args[1]);
			break;
		}
	}

	/// <summary>
	/// Queues a command of the server to this end, as GameNetwork writes it.
	/// </summary>
	private void Answer(GameNetworkCommand call, params object[] args)
	{
		BinaryStream b = new BinaryStream();
		b.WriteByte((byte)call);
		GameNetwork.WriteCall(b, Time.time, args);
		Enqueue(EVENT_DATA, generation, GameNetwork.MSG_RPC, b.GetBytes());
	}

	/// <summary>
	/// The player's equipment as the master sends it to the game server (level 0, no variation, one
	/// of each), base 64, as UpdatePlayerEquipedItems carries it.
	/// </summary>
	private static string Equipment()
	{
		BinaryStream b = new BinaryStream();
		b.WriteByte((byte)equipment.Length);
		foreach (int id in equipment) {
			b.WriteInt16((short)id);
			if (id == -1)
				continue;
			b.WriteByte(0);
			b.WriteString(string.Empty);
			b.WriteInt16(1);
		}
		return Convert.ToBase64String(b.GetBytes());
	}
}
