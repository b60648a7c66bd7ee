using UnityEngine;
using System;

/// <summary>
/// A link whose two ends are in this process, as for the boot camp and the server's test AI: the
/// client end finds the socket listening on its port here (SocketConnection.GetLocalListener), and
/// each command is handed to the other end's queue without an operating-system socket. Events are
/// raised from Update like those of any socket.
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
		SimulatedConnection far = new SimulatedConnection();
		far.extendedFormatSend = extendedFormatReceive;
		far.extendedFormatReceive = extendedFormatSend;
		far.remoteAddress = "127.0.0.1";
		far.host = far.remoteAddress;
		if (local == null || !local.AcceptLocal(far)) {
			LogMgr.LogWarning("No game server listens on port " + port + " in this process");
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
}
