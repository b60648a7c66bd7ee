// Stand-in for UnityEngine's legacy networking types as plain data (the game's traffic uses its own GameNetwork).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RPCMode
    {
        Server = 0,
        Others = 1,
        All = 2,
        OthersBuffered = 5,
        AllBuffered = 6
    }

    public enum NetworkPeerType
    {
        Disconnected = 0,
        Server = 1,
        Client = 2,
        Connecting = 3
    }

    public enum NetworkDisconnection
    {
        LostConnection = 20,
        Disconnected = 19
    }

    public enum NetworkStateSynchronization
    {
        Off = 0,
        ReliableDeltaCompressed = 1,
        Unreliable = 2
    }

    // The legacy peer is never started here: it is no server and has no connections.
    public sealed class Network
    {
        private static int lastViewID;

        private Network()
        {
        }

        public static bool isServer
        {
            // This is fixed at false, unlike Unity, where it is true on a peer that was started as
            // a server.
            get { return false; }
        }

        public static NetworkViewID AllocateViewID()
        {
            // Ids come from a local counter that is safe across threads and starts at 1, so an
            // allocated id never equals unassigned (0). No connection is checked.
            return new NetworkViewID(System.Threading.Interlocked.Increment(ref lastViewID));
        }

        /// <summary>
        /// The body is empty, so nothing is closed and no notification is sent, unlike Unity, which
        /// drops the target player's connection.
        /// </summary>
        public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification)
        {
        }
    }

    public struct NetworkViewID : IEquatable<NetworkViewID>
    {
        private readonly int id;

        internal NetworkViewID(int id)
        {
            this.id = id;
        }

        public static NetworkViewID unassigned
        {
            get { return new NetworkViewID(0); }
        }

        public bool Equals(NetworkViewID other)
        {
            return id == other.id;
        }

        public override bool Equals(object other)
        {
            return other is NetworkViewID && Equals((NetworkViewID)other);
        }

        public override int GetHashCode()
        {
            return id;
        }

        public static bool operator ==(NetworkViewID lhs, NetworkViewID rhs)
        {
            return lhs.id == rhs.id;
        }

        public static bool operator !=(NetworkViewID lhs, NetworkViewID rhs)
        {
            return lhs.id != rhs.id;
        }

        public override string ToString()
        {
            return "ViewID " + id;
        }
    }

    public struct NetworkPlayer : IEquatable<NetworkPlayer>
    {
        private readonly string address;
        private readonly int portNumber;

        public NetworkPlayer(string ip, int port)
        {
            address = ip;
            portNumber = port;
        }

        public string ipAddress
        {
            get { return address ?? string.Empty; }
        }

        public int port
        {
            get { return portNumber; }
        }

        public bool Equals(NetworkPlayer other)
        {
            return ipAddress == other.ipAddress && portNumber == other.portNumber;
        }

        public override bool Equals(object other)
        {
            return other is NetworkPlayer && Equals((NetworkPlayer)other);
        }

        public override int GetHashCode()
        {
            return ipAddress.GetHashCode() ^ portNumber;
        }

        public static bool operator ==(NetworkPlayer lhs, NetworkPlayer rhs)
        {
            return lhs.Equals(rhs);
        }

        public static bool operator !=(NetworkPlayer lhs, NetworkPlayer rhs)
        {
            return !lhs.Equals(rhs);
        }

        public override string ToString()
        {
            return ipAddress + ":" + portNumber;
        }
    }

    public struct NetworkMessageInfo
    {
        private readonly NetworkPlayer from;
        private readonly double time;
        private readonly NetworkView view;

        public NetworkMessageInfo(NetworkPlayer sender, double timestamp, NetworkView networkView)
        {
            from = sender;
            time = timestamp;
            view = networkView;
        }

        public NetworkPlayer sender
        {
            get { return from; }
        }

        public double timestamp
        {
            get { return time; }
        }

        public NetworkView networkView
        {
            get { return view; }
        }
    }

    public sealed class NetworkView : Behaviour
    {
        public NetworkViewID viewID { get; set; }

        public Component observed { get; set; }

        public NetworkStateSynchronization stateSynchronization { get; set; }
    }

    // Serialize writes the value into a plain byte buffer when writing and reads it back in the same
    // order when reading (little-endian; char is one byte, as the legacy stream sent it).
    public sealed class BitStream
    {
        private readonly List<byte> buffer;
        private readonly bool writing;
        private int position;

        public BitStream()
        {
            buffer = new List<byte>();
            writing = true;
        }

        public BitStream(byte[] data)
        {
            buffer = new List<byte>(data ?? new byte[0]);
            writing = false;
        }

        public bool isReading
        {
            get { return !writing; }
        }

        public bool isWriting
        {
            get { return writing; }
        }

        public void Serialize(ref bool value)
        {
            if (writing)
            {
                buffer.Add(value ? (byte)1 : (byte)0);
            }
            else
            {
                value = Take(1)[0] != 0;
            }
        }

        public void Serialize(ref char value)
        {
            if (writing)
            {
                buffer.Add((byte)value);
            }
            else
            {
                value = (char)Take(1)[0];
            }
        }

        public void Serialize(ref short value)
        {
            if (writing)
            {
                buffer.AddRange(BitConverter.GetBytes(value));
            }
            else
            {
                value = BitConverter.ToInt16(Take(2), 0);
            }
        }

        public void Serialize(ref int value)
        {
            if (writing)
            {
                buffer.AddRange(BitConverter.GetBytes(value));
            }
            else
            {
                value = BitConverter.ToInt32(Take(4), 0);
            }
        }

        public void Serialize(ref float value)
        {
            if (writing)
            {
                buffer.AddRange(BitConverter.GetBytes(value));
            }
            else
            {
                value = BitConverter.ToSingle(Take(4), 0);
            }
        }

        public void Serialize(ref Vector3 value)
        {
            float x = value.x, y = value.y, z = value.z;
            Serialize(ref x);
            Serialize(ref y);
            Serialize(ref z);
            value = new Vector3(x, y, z);
        }

        public void Serialize(ref Quaternion value)
        {
            float x = value.x, y = value.y, z = value.z, w = value.w;
            Serialize(ref x);
            Serialize(ref y);
            Serialize(ref z);
            Serialize(ref w);
            value = new Quaternion(x, y, z, w);
        }

        private byte[] Take(int count)
        {
            if (position + count > buffer.Count)
            {
                throw new InvalidOperationException("BitStream: read past the end of the data");
            }
            byte[] part = buffer.GetRange(position, count).ToArray();
            position += count;
            return part;
        }
    }
}
