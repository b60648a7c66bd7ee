// Stand-in for the master and clan servers' wire format: BinaryStream values and the command framing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Backend
{
	// Values as the game's BinaryStream writes them on a little-endian machine: Int16/Int32/Int64/
	// Float/Double little-endian, Bool one byte, String = Int16 UTF-8 byte count + bytes.
	public sealed class Writer
	{
		readonly MemoryStream ms = new MemoryStream();
		public Writer Byte(int v) { ms.WriteByte((byte)v); return this; }
		public Writer Bool(bool v) { ms.WriteByte(v ? (byte)1 : (byte)0); return this; }
		public Writer I16(int v) { return Raw(BitConverter.GetBytes((short)v)); }
		public Writer I32(int v) { return Raw(BitConverter.GetBytes(v)); }
		public Writer I64(long v) { return Raw(BitConverter.GetBytes(v)); }
		public Writer F32(float v) { return Raw(BitConverter.GetBytes(v)); }
		public Writer F64(double v) { return Raw(BitConverter.GetBytes(v)); }
		public Writer Vec3(float[] v) { return F32(v[0]).F32(v[1]).F32(v[2]); }
		public Writer Str(string s)
		{
			byte[] b = Encoding.UTF8.GetBytes(s ?? "");
			return I16(b.Length).Raw(b);
		}
		public Writer Raw(byte[] b) { ms.Write(b, 0, b.Length); return this; }
		public byte[] ToArray() { return ms.ToArray(); }
	}

	public sealed class Reader
	{
		readonly byte[] d;
		int p;
		public Reader(byte[] data) { d = data; }
		public bool EOF { get { return p >= d.Length; } }
		public int Remaining { get { return d.Length - p; } }
		byte[] Take(int n)
		{
			if (n < 0 || p + n > d.Length) throw new EndOfStreamException("short command payload");
			byte[] r = new byte[n];
			Array.Copy(d, p, r, 0, n);
			p += n;
			return r;
		}
		public int Byte() { return Take(1)[0]; }
		public bool Bool() { return Take(1)[0] != 0; }
		public short I16() { return BitConverter.ToInt16(Take(2), 0); }
		public int I32() { return BitConverter.ToInt32(Take(4), 0); }
		public long I64() { return BitConverter.ToInt64(Take(8), 0); }
		public float F32() { return BitConverter.ToSingle(Take(4), 0); }
		public float[] Vec3() { return new float[] { F32(), F32(), F32() }; }
		public string Str() { int n = I16(); return n <= 0 ? "" : Encoding.UTF8.GetString(Take(n)); }
		public byte[] Rest() { return Take(d.Length - p); }
	}

	// One TCP link. Frame = Byte command, then the payload length (UInt16 in the normal format,
	// Int32 in the extended format), then the payload. Each side picks the length size of what it
	// sends (ExtendedSend) and of what it reads (ExtendedReceive); a game client asks the master for
	// extended replies with the text "findPortExtendedFormat" or "useExtendedFormat".
	public sealed class Peer
	{
		readonly TcpClient tcp;
		readonly Stream ns;
		readonly object sendLock = new object();
		public bool ExtendedSend, ExtendedReceive;
		public object Tag;
		public readonly string Address;
		public readonly int LocalPort;
		volatile bool closed;

		public Peer(TcpClient c)
		{
			tcp = c;
			tcp.NoDelay = true;
			ns = c.GetStream();
			Address = ((IPEndPoint)c.Client.RemoteEndPoint).Address.ToString();
			LocalPort = ((IPEndPoint)c.Client.LocalEndPoint).Port;
		}

		public bool IsOpen { get { return !closed; } }

		public void Send(int command, Writer w) { Send(command, w == null ? new byte[0] : w.ToArray()); }

		public void Send(int command, byte[] payload)
		{
			if (closed) return;
			var w = new Writer().Byte(command);
			if (ExtendedSend) w.I32(payload.Length);
			else
			{
				if (payload.Length > ushort.MaxValue) throw new InvalidOperationException("payload too long for the normal format");
				w.Raw(BitConverter.GetBytes((ushort)payload.Length));
			}
			w.Raw(payload);
			byte[] frame = w.ToArray();
			try { lock (sendLock) ns.Write(frame, 0, frame.Length); }
			catch (Exception) { Close(); }
		}

		public void Close()
		{
			if (closed) return;
			closed = true;
			try { tcp.Close(); } catch (Exception) { }
		}

		void ReadExactly(byte[] buf)
		{
			int got = 0;
			while (got < buf.Length)
			{
				int n = ns.Read(buf, got, buf.Length - got);
				if (n <= 0) throw new EndOfStreamException();
				got += n;
			}
		}

		// Reads frames until the link ends; each one goes to onCommand on this thread.
		public void Run(Action<Peer, int, byte[]> onCommand, Action<Peer> onClosed)
		{
			try
			{
				byte[] one = new byte[1];
				while (!closed)
				{
					ReadExactly(one);
					byte[] len = new byte[ExtendedReceive ? 4 : 2];
					ReadExactly(len);
					int n = ExtendedReceive ? BitConverter.ToInt32(len, 0) : BitConverter.ToUInt16(len, 0);
					if (n < 0 || n > 16 << 20) break;
					byte[] payload = new byte[n];
					ReadExactly(payload);
					try { onCommand(this, one[0], payload); }
					catch (Exception e) { Log.Line("command " + one[0] + " from " + Address + " failed: " + e.Message); }
				}
			}
			catch (Exception) { }
			Close();
			onClosed(this);
		}
	}

	// A TCP listener on 127.0.0.1 that runs each accepted link on its own thread.
	public sealed class TcpHost
	{
		TcpListener listener;
		readonly List<Peer> peers = new List<Peer>();
		public int Port { get; private set; }

		public int Start(int port, Action<Peer> onOpen, Action<Peer, int, byte[]> onCommand, Action<Peer> onClosed)
		{
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			var t = new Thread(() =>
			{
				while (true)
				{
					TcpClient c;
					try { c = listener.AcceptTcpClient(); } catch (Exception) { return; }
					var peer = new Peer(c);
					lock (peers) peers.Add(peer);
					onOpen?.Invoke(peer);
					new Thread(() => { peer.Run(onCommand, p => { lock (peers) peers.Remove(p); onClosed(p); }); }) { IsBackground = true }.Start();
				}
			}) { IsBackground = true };
			t.Start();
			return Port;
		}

		public void Stop()
		{
			try { listener?.Stop(); } catch (Exception) { }
			Peer[] all;
			lock (peers) all = peers.ToArray();
			foreach (var p in all) p.Close();
		}
	}

	public static class Log
	{
		public static bool Quiet;
		public static void Line(string s) { if (!Quiet) Console.Error.WriteLine("[backend] " + s); }
	}
}
