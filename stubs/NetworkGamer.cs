// Stand-in for the XNA Framework's networking (Microsoft.Xna.Framework.Net), which no package
// serves (MonoGame has none). This file holds the gamers of a session and the machines they play
// on; a local gamer sends through its session and keeps the packets addressed to it.
using System;
using System.Collections.Generic;
using LiteNetLib;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>One machine in a session; all its gamers share this object.</summary>
    public sealed class NetworkMachine
    {
        internal readonly byte Id;

        /// <summary>The connection packets to this machine travel on (null for this machine).</summary>
        internal readonly NetPeer Peer;

        internal NetworkMachine(byte id, NetPeer peer)
        {
            Id = id;
            Peer = peer;
        }
    }

    /// <summary>A gamer in a session, on this machine or another.</summary>
    public class NetworkGamer : Gamer
    {
        internal readonly NetworkSession Session;

        /// <summary>The pad of the profile on its own machine, so that machine knows it.</summary>
        internal readonly byte Pad;

        internal bool ready;

        internal NetworkGamer(NetworkSession session, byte id, string gamertag,
                              NetworkMachine machine, byte pad)
            : base(gamertag)
        {
            Session = session;
            Id = id;
            Machine = machine;
            Pad = pad;
        }

        public byte Id { get; private set; }

        public NetworkMachine Machine { get; private set; }

        public bool IsLocal { get { return this is LocalNetworkGamer; } }

        public bool IsHost { get { return Session.Host == this; } }

        public bool IsReady { get { return ready; } }

        public bool IsGuest { get { return false; } }

        /// <summary>The transport's round trip to this gamer's machine; zero for local gamers.</summary>
        public TimeSpan RoundtripTime
        {
            get
            {
                if (Machine.Peer == null)
                    return TimeSpan.Zero;
                return TimeSpan.FromMilliseconds(Machine.Peer.RoundTripTime);
            }
        }

        internal override int Order { get { return Id; } }
    }

    /// <summary>A gamer played on this machine by a signed-in profile.</summary>
    public sealed class LocalNetworkGamer : NetworkGamer
    {
        private readonly Queue<KeyValuePair<NetworkGamer, byte[]>> inbox =
            new Queue<KeyValuePair<NetworkGamer, byte[]>>();

        internal LocalNetworkGamer(NetworkSession session, byte id, NetworkMachine machine,
                                   SignedInGamer signedInGamer)
            : base(session, id, signedInGamer.Gamertag, machine, (byte)signedInGamer.PlayerIndex)
        {
            SignedInGamer = signedInGamer;
        }

        public SignedInGamer SignedInGamer { get; private set; }

        /// <summary>Set here; the host passes it on to every machine.</summary>
        public new bool IsReady
        {
            get { return ready; }
            set
            {
                if (ready != value)
                {
                    ready = value;
                    Session.ReadyChanged(this);
                }
            }
        }

        public bool IsDataAvailable { get { return inbox.Count > 0; } }

        /// <summary>Sends to every other gamer of the session and empties the writer.</summary>
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            Session.Send(this, data.TakeData(), options, null);
        }

        /// <summary>Sends to one gamer and empties the writer.</summary>
        public void SendData(PacketWriter data, SendDataOptions options, NetworkGamer recipient)
        {
            if (recipient == null)
                throw new ArgumentNullException("recipient");
            Session.Send(this, data.TakeData(), options, recipient);
        }

        /// <summary>Puts the next packet for this gamer in the reader; returns its length.</summary>
        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            if (inbox.Count == 0)
                throw new InvalidOperationException("No data is available for this gamer.");

            KeyValuePair<NetworkGamer, byte[]> packet = inbox.Dequeue();
            sender = packet.Key;
            data.Fill(packet.Value);
            return packet.Value.Length;
        }

        /// <summary>There is no voice chat; nothing to switch.</summary>
        public void EnableSendVoice(NetworkGamer remoteGamer, bool enable) { }

        internal void Deliver(NetworkGamer sender, byte[] data)
        {
            inbox.Enqueue(new KeyValuePair<NetworkGamer, byte[]>(sender, data));
        }
    }
}
