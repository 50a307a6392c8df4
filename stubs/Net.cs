// Stand-in for XNA's Net (LIVE and system-link network sessions), which no package serves here.
// There is no network service: no session can be created, found or joined, so the game's
// network-play paths only ever see a null NetworkSession. PacketWriter and PacketReader do real
// binary writing and reading, as Highscore.Write/Read use them.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType
    {
        SystemLink,
        PlayerMatch,
    }

    public enum NetworkSessionState
    {
        Lobby,
        Playing,
        Ended,
    }

    public enum NetworkSessionEndReason
    {
        Disconnected,
    }

    public enum NetworkSessionJoinError
    {
        SessionNotFound,
        SessionNotJoinable,
        SessionFull,
    }

    [Flags]
    public enum SendDataOptions
    {
        None = 0,
        InOrder = 2,
    }

    /// <summary>
    /// Builds a packet: a BinaryWriter over a growing memory buffer.
    /// </summary>
    public class PacketWriter : BinaryWriter
    {
        public PacketWriter()
            : base(new MemoryStream())
        {
        }

        /// <summary>Returns the bytes written so far and empties the packet.</summary>
        internal byte[] TakeData()
        {
            Flush();
            MemoryStream stream = (MemoryStream)BaseStream;
            byte[] data = stream.ToArray();
            stream.SetLength(0);
            return data;
        }
    }

    /// <summary>
    /// Reads a received packet: a BinaryReader over the packet's bytes.
    /// </summary>
    public class PacketReader : BinaryReader
    {
        public PacketReader()
            : base(new MemoryStream())
        {
        }

        /// <summary>Replaces the contents with a new packet and rewinds to its start.</summary>
        internal void SetData(byte[] data)
        {
            MemoryStream stream = (MemoryStream)BaseStream;
            stream.SetLength(0);
            stream.Write(data, 0, data.Length);
            stream.Position = 0;
        }
    }

    /// <summary>
    /// A read-only list of the gamers in a session.
    /// </summary>
    public class GamerCollection<T> : ReadOnlyCollection<T> where T : Gamer
    {
        internal GamerCollection(IList<T> gamers)
            : base(gamers)
        {
        }
    }

    /// <summary>
    /// A player in a network session.
    /// </summary>
    public class NetworkGamer : Gamer
    {
        internal NetworkGamer(string gamertag)
            : base(gamertag)
        {
        }

        public virtual bool IsLocal
        {
            get { return false; }
        }

        /// <summary>Measured round-trip time to this gamer's machine.</summary>
        public TimeSpan RoundtripTime { get; internal set; }
    }

    /// <summary>
    /// A player in a network session who plays on this machine. With no network, data sent by a
    /// local gamer reaches the local gamers of its session only.
    /// </summary>
    public class LocalNetworkGamer : NetworkGamer
    {
        private readonly NetworkSession session;
        private readonly Queue<KeyValuePair<NetworkGamer, byte[]>> incoming =
            new Queue<KeyValuePair<NetworkGamer, byte[]>>();

        internal LocalNetworkGamer(NetworkSession session, SignedInGamer signedInGamer)
            : base(signedInGamer.Gamertag)
        {
            this.session = session;
            SignedInGamer = signedInGamer;
        }

        public override bool IsLocal
        {
            get { return true; }
        }

        public SignedInGamer SignedInGamer { get; private set; }

        public bool IsDataAvailable
        {
            get { return incoming.Count > 0; }
        }

        /// <summary>Sends the packet and empties the writer.</summary>
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            byte[] packet = data.TakeData();
            foreach (LocalNetworkGamer gamer in session.LocalGamers)
                gamer.incoming.Enqueue(new KeyValuePair<NetworkGamer, byte[]>(this, packet));
        }

        /// <summary>
        /// Loads the oldest waiting packet into the reader and returns its length in bytes.
        /// </summary>
        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            if (incoming.Count == 0)
                throw new InvalidOperationException("No packet is waiting; check IsDataAvailable first.");
            KeyValuePair<NetworkGamer, byte[]> packet = incoming.Dequeue();
            data.SetData(packet.Value);
            sender = packet.Key;
            return packet.Value.Length;
        }
    }

    /// <summary>
    /// The session's shared settings: eight optional integers.
    /// </summary>
    public class NetworkSessionProperties
    {
        private readonly int?[] values = new int?[8];

        internal NetworkSessionProperties()
        {
        }

        public int? this[int index]
        {
            get { return values[index]; }
            set { values[index] = value; }
        }
    }

    /// <summary>
    /// A multiplayer session. No network service exists here, so no session is ever created.
    /// </summary>
    public sealed class NetworkSession : IDisposable
    {
        private readonly List<NetworkGamer> allGamers = new List<NetworkGamer>();
        private readonly List<LocalNetworkGamer> localGamers = new List<LocalNetworkGamer>();
        private readonly List<NetworkGamer> remoteGamers = new List<NetworkGamer>();
        private bool isDisposed;

        private NetworkSession()
        {
            AllGamers = new GamerCollection<NetworkGamer>(allGamers);
            LocalGamers = new GamerCollection<LocalNetworkGamer>(localGamers);
            RemoteGamers = new GamerCollection<NetworkGamer>(remoteGamers);
            SessionProperties = new NetworkSessionProperties();
            SessionState = NetworkSessionState.Lobby;
        }

#pragma warning disable 0067 // no gamer joins and nothing ends a session from outside, so these never fire
        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;
#pragma warning restore 0067

        public GamerCollection<NetworkGamer> AllGamers { get; private set; }
        public GamerCollection<LocalNetworkGamer> LocalGamers { get; private set; }
        public GamerCollection<NetworkGamer> RemoteGamers { get; private set; }

        public NetworkSessionState SessionState { get; private set; }

        /// <summary>Every gamer plays on this machine, so it is the host.</summary>
        public bool IsHost
        {
            get { return true; }
        }

        public NetworkSessionProperties SessionProperties { get; private set; }

        /// <summary>Artificial delay added to packets, for testing.</summary>
        public TimeSpan SimulatedLatency { get; set; }

        /// <summary>Fraction (0 to 1) of unreliable packets dropped on purpose, for testing.</summary>
        public float SimulatedPacketLoss { get; set; }

        /// <summary>Returns a playing session to the lobby.</summary>
        public void EndGame()
        {
            CheckNotDisposed();
            if (SessionState == NetworkSessionState.Playing)
                SessionState = NetworkSessionState.Lobby;
        }

        /// <summary>Pumps the session. Local packets are delivered when sent, so nothing waits here.</summary>
        public void Update()
        {
            CheckNotDisposed();
        }

        public void Dispose()
        {
            isDisposed = true;
            SessionState = NetworkSessionState.Ended;
        }

        private void CheckNotDisposed()
        {
            if (isDisposed)
                throw new ObjectDisposedException("NetworkSession");
        }
    }

    public class GamerJoinedEventArgs : EventArgs
    {
        public GamerJoinedEventArgs(NetworkGamer gamer)
        {
            Gamer = gamer;
        }

        public NetworkGamer Gamer { get; private set; }
    }

    public class NetworkSessionEndedEventArgs : EventArgs
    {
        public NetworkSessionEndedEventArgs(NetworkSessionEndReason endReason)
        {
            EndReason = endReason;
        }

        public NetworkSessionEndReason EndReason { get; private set; }
    }

    /// <summary>
    /// A network operation failed.
    /// </summary>
    public class NetworkException : Exception
    {
        public NetworkException()
        {
        }

        public NetworkException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// No network is available (always so here).
    /// </summary>
    public class NetworkNotAvailableException : NetworkException
    {
        public NetworkNotAvailableException()
            : base("No network is available.")
        {
        }

        public NetworkNotAvailableException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Joining a session failed; JoinError tells why.
    /// </summary>
    public class NetworkSessionJoinException : NetworkException
    {
        public NetworkSessionJoinException(string message, NetworkSessionJoinError joinError)
            : base(message)
        {
            JoinError = joinError;
        }

        public NetworkSessionJoinException(NetworkSessionJoinError joinError)
            : this("Could not join the network session: " + joinError + ".", joinError)
        {
        }

        public NetworkSessionJoinError JoinError { get; private set; }
    }
}
