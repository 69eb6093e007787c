// Stand-in for the XNA Framework's networking (Microsoft.Xna.Framework.Net), which no package
// serves (MonoGame has none). This file holds its small types: enums, exceptions, event
// arguments, packet reader and writer, session properties and the sessions Find lists.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using LiteNetLib.Utils;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum SendDataOptions { None = 0, Reliable = 1, InOrder = 2, ReliableInOrder = 3 }

    public enum NetworkSessionType { Local, SystemLink, PlayerMatch, Ranked }

    public enum NetworkSessionState { Creating, Lobby, Playing, Ended }

    public enum NetworkSessionEndReason { ClientSignedOut, HostEndedSession, RemovedByHost, Disconnected }

    public enum NetworkSessionJoinError { SessionNotFound, SessionNotJoinable, SessionFull }

    public class NetworkException : Exception
    {
        public NetworkException() : base("A network operation failed.") { }

        public NetworkException(string message) : base(message) { }
    }

    public class NetworkNotAvailableException : NetworkException
    {
        public NetworkNotAvailableException() : base("The network is not available.") { }
    }

    public class NetworkSessionJoinException : NetworkException
    {
        public NetworkSessionJoinException(NetworkSessionJoinError joinError)
            : base("Could not join the session: " + joinError + ".")
        {
            JoinError = joinError;
        }

        public NetworkSessionJoinError JoinError { get; private set; }
    }

    public class GamerJoinedEventArgs : EventArgs
    {
        public GamerJoinedEventArgs(NetworkGamer gamer) { Gamer = gamer; }

        public NetworkGamer Gamer { get; private set; }
    }

    public class GamerLeftEventArgs : EventArgs
    {
        public GamerLeftEventArgs(NetworkGamer gamer) { Gamer = gamer; }

        public NetworkGamer Gamer { get; private set; }
    }

    public class NetworkSessionEndedEventArgs : EventArgs
    {
        public NetworkSessionEndedEventArgs(NetworkSessionEndReason endReason) { EndReason = endReason; }

        public NetworkSessionEndReason EndReason { get; private set; }
    }

    public class InviteAcceptedEventArgs : EventArgs
    {
        public InviteAcceptedEventArgs(SignedInGamer gamer, bool isCurrentSession)
        {
            Gamer = gamer;
            IsCurrentSession = isCurrentSession;
        }

        public SignedInGamer Gamer { get; private set; }

        public bool IsCurrentSession { get; private set; }
    }

    /// <summary>Collects one packet; SendData takes its bytes and empties it.</summary>
    public class PacketWriter : BinaryWriter
    {
        public PacketWriter() : base(new MemoryStream()) { }

        /// <summary>
        /// XNA's PacketWriter also has Write overloads for Vector3, Vector4, Quaternion, Matrix and
        /// Color; this stub adds only the Vector2 one.
        /// </summary>
        public void Write(Vector2 value)
        {
            Write(value.X);
            Write(value.Y);
        }

        internal byte[] TakeData()
        {
            Flush();
            byte[] data = ((MemoryStream)BaseStream).ToArray();
            BaseStream.SetLength(0);
            return data;
        }
    }

    /// <summary>Reads one received packet; ReceiveData refills it.</summary>
    public class PacketReader : BinaryReader
    {
        public PacketReader() : base(new MemoryStream()) { }

        /// <summary>
        /// XNA's PacketReader also reads Vector3, Vector4, Quaternion, Matrix and Color; this stub
        /// reads only Vector2.
        /// </summary>
        public Vector2 ReadVector2()
        {
            float x = ReadSingle();
            return new Vector2(x, ReadSingle());
        }

        internal void Fill(byte[] data)
        {
            BaseStream.SetLength(0);
            BaseStream.Write(data, 0, data.Length);
            BaseStream.Position = 0;
        }
    }

    /// <summary>
    /// Eight optional integers describing a session; the host's changes reach every machine.
    /// </summary>
    public class NetworkSessionProperties
    {
        private readonly int?[] values = new int?[8];

        /// <summary>Called when a value is set; the host's session sends the change.</summary>
        internal Action Changed;

        public int? this[int index]
        {
            get { return values[index]; }
            set
            {
                values[index] = value;
                if (Changed != null)
                    Changed();
            }
        }

        internal static NetworkSessionProperties Copy(NetworkSessionProperties source)
        {
            NetworkSessionProperties copy = new NetworkSessionProperties();
            if (source != null)
                Array.Copy(source.values, copy.values, copy.values.Length);
            return copy;
        }

        /// <summary>True when every value set in search is the same here.</summary>
        internal bool Matches(NetworkSessionProperties search)
        {
            for (int i = 0; search != null && i < values.Length; i++)
            {
                if (search.values[i].HasValue && search.values[i] != values[i])
                    return false;
            }
            return true;
        }

        internal void Write(NetDataWriter writer)
        {
            foreach (int? value in values)
            {
                writer.Put(value.HasValue);
                writer.Put(value.GetValueOrDefault());
            }
        }

        internal void Read(NetDataReader reader)
        {
            for (int i = 0; i < values.Length; i++)
            {
                bool hasValue = reader.GetBool();
                int value = reader.GetInt();
                values[i] = hasValue ? value : (int?)null;
            }
        }
    }

    /// <summary>A System Link session that answered Find, and where to reach its host.</summary>
    public sealed class AvailableNetworkSession
    {
        internal AvailableNetworkSession(IPEndPoint endPoint, List<SignedInGamer> localGamers,
                                         NetDataReader answer)
        {
            EndPoint = endPoint;
            LocalGamers = localGamers;
            HostGamertag = answer.GetString();
            CurrentGamerCount = answer.GetByte();
            OpenPublicGamerSlots = answer.GetByte();
            SessionProperties = new NetworkSessionProperties();
            SessionProperties.Read(answer);
        }

        public string HostGamertag { get; private set; }

        public int CurrentGamerCount { get; private set; }

        public int OpenPublicGamerSlots { get; private set; }

        public NetworkSessionProperties SessionProperties { get; private set; }

        /// <summary>The host's address and System Link port.</summary>
        internal IPEndPoint EndPoint { get; private set; }

        /// <summary>The profiles that searched; they are the ones that join.</summary>
        internal List<SignedInGamer> LocalGamers { get; private set; }
    }

    public sealed class AvailableNetworkSessionCollection
        : ReadOnlyCollection<AvailableNetworkSession>, IDisposable
    {
        internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> sessions) : base(sessions) { }

        /// <summary>Holds nothing that needs releasing.</summary>
        public void Dispose() { }
    }
}
