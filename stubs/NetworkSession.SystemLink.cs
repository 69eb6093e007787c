// Stand-in for the XNA Framework's networking (Microsoft.Xna.Framework.Net), which no package
// serves (MonoGame has none). This file carries System Link sessions over LiteNetLib in a star:
// the host listens on FISHBOWL_SYSTEMLINK_PORT (default 14242), owns the session (gamer ids,
// gamertags, machines, ready flags, state, properties), sends it whole to every client after each
// change, answers Find's discovery requests and relays the clients' packets. Find asks only the
// hosts in FISHBOWL_SYSTEMLINK_HOSTS (default 127.0.0.1); nothing is broadcast.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LiteNetLib;
using LiteNetLib.Utils;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public sealed partial class NetworkSession
    {
        private const string Magic = "Fishbowl.SystemLink.1";
        private const byte FindRequest = 1;
        private const byte FindAnswer = 2;
        private const byte JoinRequest = 3;
        private const byte StateMessage = 4;
        private const byte ReadyMessage = 5;
        private const byte AddGamerMessage = 6;
        private const byte DataMessage = 7;
        private const byte ToEveryone = 255;
        private const byte Channels = 8;

        private readonly NetDataWriter writer = new NetDataWriter();
        private readonly List<NetPeer> peers = new List<NetPeer>();

        /// <summary>Client: this machine's profiles whose gamers the host has not announced yet.</summary>
        private readonly List<SignedInGamer> waitingProfiles = new List<SignedInGamer>();

        /// <summary>Client: the machines the host announced, by id.</summary>
        private readonly Dictionary<byte, NetworkMachine> machines = new Dictionary<byte, NetworkMachine>();

        private NetManager net;
        private NetPeer hostPeer;
        private byte nextMachineId = 1;
        private bool stateChanged;
        private bool joined;
        private NetworkSessionJoinError? joinError;

        private static int Port
        {
            get
            {
                int port;
                string setting = Environment.GetEnvironmentVariable("FISHBOWL_SYSTEMLINK_PORT");
                if (int.TryParse(setting, out port) && port > 0 && port < 65536)
                    return port;
                return 14242;
            }
        }

        private static List<IPEndPoint> HostEndPoints()
        {
            string setting = Environment.GetEnvironmentVariable("FISHBOWL_SYSTEMLINK_HOSTS");
            if (string.IsNullOrWhiteSpace(setting))
                setting = "127.0.0.1";

            List<IPEndPoint> hosts = new List<IPEndPoint>();
            foreach (string name in setting.Split(','))
            {
                try
                {
                    // An address stays itself; a name is looked up (IPv4, as the host listens there).
                    hosts.Add(new IPEndPoint(Array.Find(Dns.GetHostAddresses(name.Trim()),
                        address => address.AddressFamily == AddressFamily.InterNetwork), Port));
                }
                catch (Exception)
                {
                    // A host that cannot be resolved is not asked.
                }
            }
            return hosts;
        }

        private static DeliveryMethod Delivery(SendDataOptions options)
        {
            switch (options)
            {
                case SendDataOptions.Reliable: return DeliveryMethod.ReliableUnordered;
                case SendDataOptions.InOrder: return DeliveryMethod.Sequenced;
                case SendDataOptions.ReliableInOrder: return DeliveryMethod.ReliableOrdered;
                default: return DeliveryMethod.Unreliable;
            }
        }

        private void StartMessage(byte kind)
        {
            writer.Reset();
            writer.Put(kind);
        }

        /// <summary>True when the reader starts with this protocol's mark and the given kind.</summary>
        private static bool IsMessage(NetDataReader reader, byte kind)
        {
            try
            {
                return reader.GetString() == Magic && reader.GetByte() == kind;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Starts this session's transport on port (0: any); null if it cannot.</summary>
        private NetManager StartNet(int port)
        {
            EventBasedNetListener listener = new EventBasedNetListener();
            listener.ConnectionRequestEvent += OnConnectionRequest;
            listener.PeerConnectedEvent += peer => stateChanged = true;
            listener.PeerDisconnectedEvent += OnPeerDisconnected;
            listener.NetworkReceiveEvent += OnReceive;
            listener.NetworkReceiveUnconnectedEvent += OnFindRequest;

            NetManager manager = new NetManager(listener);
            manager.AutoRecycle = true;
            manager.ChannelsCount = Channels;
            manager.UnconnectedMessagesEnabled = isHost;
            if (!(port == 0 ? manager.Start() : manager.Start(port)))
                return null;
            return manager;
        }

        private void StartHost()
        {
            net = StartNet(Port);
            if (net == null)
                throw new NetworkException("The System Link port " + Port + " is in use.");
        }

        private void StopNetwork()
        {
            if (net == null)
                return;
            // Stop sends every peer a disconnect: the host's ends the session for the clients.
            net.Stop();
        }

        /// <summary>Sends a discovery request to each configured host and lists the answers.</summary>
        private static AvailableNetworkSessionCollection Find(NetworkSessionType sessionType,
                                                              List<SignedInGamer> localGamers,
                                                              NetworkSessionProperties search)
        {
            List<SignedInGamer> gamers = CheckGamers(sessionType, localGamers, false);
            List<AvailableNetworkSession> found = new List<AvailableNetworkSession>();

            EventBasedNetListener listener = new EventBasedNetListener();
            listener.NetworkReceiveUnconnectedEvent += (from, reader, type) =>
            {
                IPEndPoint endPoint = new IPEndPoint(from.Address, from.Port);
                if (!IsMessage(reader, FindAnswer) || found.Exists(s => s.EndPoint.Equals(endPoint)))
                    return;
                try
                {
                    AvailableNetworkSession session = new AvailableNetworkSession(endPoint, gamers, reader);
                    if (session.SessionProperties.Matches(search))
                        found.Add(session);
                }
                catch (Exception)
                {
                    // A malformed answer lists nothing.
                }
            };

            NetManager manager = new NetManager(listener);
            manager.AutoRecycle = true;
            manager.UnconnectedMessagesEnabled = true;
            if (!manager.Start())
                throw new NetworkNotAvailableException();
            try
            {
                NetDataWriter request = new NetDataWriter();
                request.Put(Magic);
                request.Put(FindRequest);
                foreach (IPEndPoint host in HostEndPoints())
                    manager.SendUnconnectedMessage(request, host);

                for (Stopwatch clock = Stopwatch.StartNew(); clock.ElapsedMilliseconds < 1000; Thread.Sleep(15))
                    manager.PollEvents();
            }
            finally
            {
                manager.Stop();
            }
            return new AvailableNetworkSessionCollection(found);
        }

        /// <summary>Asks the host to take this machine's profiles; waits for the first state.</summary>
        private static NetworkSession Join(AvailableNetworkSession available)
        {
            NetworkSession session = new NetworkSession(NetworkSessionType.SystemLink, 0, false, null);
            session.waitingProfiles.AddRange(available.LocalGamers);
            session.net = session.StartNet(0);
            if (session.net == null)
                throw new NetworkNotAvailableException();

            NetDataWriter request = new NetDataWriter();
            request.Put(Magic);
            request.Put(JoinRequest);
            request.Put((byte)available.LocalGamers.Count);
            foreach (SignedInGamer gamer in available.LocalGamers)
            {
                request.Put((byte)gamer.PlayerIndex);
                request.Put(gamer.Gamertag);
            }
            session.hostPeer = session.net.Connect(available.EndPoint, request);

            Stopwatch clock = Stopwatch.StartNew();
            while (!session.joined && session.joinError == null && clock.ElapsedMilliseconds < 10000)
            {
                session.net.PollEvents();
                Thread.Sleep(10);
            }
            if (!session.joined)
            {
                session.Dispose();
                throw new NetworkSessionJoinException(session.joinError ?? NetworkSessionJoinError.SessionNotFound);
            }
            return session;
        }

        /// <summary>Processes the transport's events; the host then sends any change.</summary>
        private void UpdateNetwork()
        {
            if (net == null)
                return;
            net.PollEvents();
            if (!isHost || !stateChanged)
                return;

            stateChanged = false;
            peers.Clear();
            net.GetConnectedPeers(peers);
            foreach (NetPeer peer in peers)
            {
                NetworkMachine machine = peer.Tag as NetworkMachine;
                if (machine == null)
                    continue;
                WriteState(machine.Id);
                peer.Send(writer, 0, DeliveryMethod.ReliableOrdered);
            }
        }

        private void WriteState(byte machineId)
        {
            StartMessage(StateMessage);
            writer.Put(machineId);
            writer.Put((byte)state);
            properties.Write(writer);
            writer.Put((byte)allGamers.Count);
            foreach (NetworkGamer gamer in allGamers)
            {
                writer.Put(gamer.Id);
                writer.Put(gamer.Machine.Id);
                writer.Put(gamer.Pad);
                writer.Put(gamer.Gamertag);
                writer.Put(gamer.ready);
            }
        }

        /// <summary>Client: takes the host's whole session, raising joins and leaves.</summary>
        private void ApplyState(NetDataReader reader)
        {
            byte machineId = reader.GetByte();
            if (localMachine == null)
            {
                localMachine = new NetworkMachine(machineId, null);
                machines[machineId] = localMachine;
            }
            state = (NetworkSessionState)reader.GetByte();
            properties.Read(reader);

            List<NetworkGamer> present = new List<NetworkGamer>();
            int count = reader.GetByte();
            for (int i = 0; i < count; i++)
            {
                byte id = reader.GetByte();
                byte machine = reader.GetByte();
                byte pad = reader.GetByte();
                string gamertag = reader.GetString();
                bool ready = reader.GetBool();

                NetworkGamer gamer = FindGamer(id);
                if (gamer == null)
                {
                    SignedInGamer profile = null;
                    if (machine == localMachine.Id)
                        profile = waitingProfiles.Find(p => (byte)p.PlayerIndex == pad);
                    waitingProfiles.Remove(profile);
                    gamer = AddGamer(id, gamertag, Machine(machine), profile, pad);
                }
                gamer.ready = ready;
                present.Add(gamer);
            }
            foreach (NetworkGamer gamer in new List<NetworkGamer>(allGamers))
            {
                if (!present.Contains(gamer))
                    RemoveGamer(gamer);
            }
            joined = true;
        }

        private NetworkMachine Machine(byte id)
        {
            NetworkMachine machine;
            if (!machines.TryGetValue(id, out machine))
            {
                machine = new NetworkMachine(id, hostPeer);
                machines[id] = machine;
            }
            return machine;
        }

        /// <summary>Host: takes a client's gamers or refuses them with the reason.</summary>
        private void OnConnectionRequest(ConnectionRequest request)
        {
            List<KeyValuePair<byte, string>> gamers = new List<KeyValuePair<byte, string>>();
            try
            {
                NetDataReader reader = request.Data;
                if (!isHost || disposed || !IsMessage(reader, JoinRequest))
                    throw new FormatException();
                int count = reader.GetByte();
                for (int i = 0; i < count; i++)
                {
                    byte pad = reader.GetByte();
                    gamers.Add(new KeyValuePair<byte, string>(pad, reader.GetString()));
                }
            }
            catch (Exception)
            {
                request.Reject();
                return;
            }

            // Every join outside the lobby is refused here, whereas XNA lets a join into a playing
            // session when AllowJoinInProgress is set.
            if (state != NetworkSessionState.Lobby)
            {
                request.Reject(new byte[] { (byte)NetworkSessionJoinError.SessionNotJoinable });
                return;
            }
            if (gamers.Count == 0 || allGamers.Count + gamers.Count > maxGamers)
            {
                request.Reject(new byte[] { (byte)NetworkSessionJoinError.SessionFull });
                return;
            }

            NetPeer peer = request.Accept();
            NetworkMachine machine = new NetworkMachine(nextMachineId++, peer);
            peer.Tag = machine;
            foreach (KeyValuePair<byte, string> gamer in gamers)
                AddGamer(nextGamerId++, gamer.Value, machine, null, gamer.Key);
        }

        /// <summary>Host: a client left; client: the host left, refused us or vanished.</summary>
        private void OnPeerDisconnected(NetPeer peer, DisconnectInfo info)
        {
            if (isHost)
            {
                NetworkMachine machine = peer.Tag as NetworkMachine;
                foreach (NetworkGamer gamer in new List<NetworkGamer>(allGamers))
                {
                    if (machine != null && gamer.Machine == machine)
                        RemoveGamer(gamer);
                }
            }
            else if (!joined)
            {
                joinError = NetworkSessionJoinError.SessionNotFound;
                if (info.Reason == DisconnectReason.ConnectionRejected &&
                    info.AdditionalData != null && info.AdditionalData.AvailableBytes > 0)
                    joinError = (NetworkSessionJoinError)info.AdditionalData.GetByte();
            }
            else if (state != NetworkSessionState.Ended)
            {
                EndSession(info.Reason == DisconnectReason.RemoteConnectionClose
                           ? NetworkSessionEndReason.HostEndedSession
                           : NetworkSessionEndReason.Disconnected);
            }
        }

        private void OnReceive(NetPeer peer, NetPacketReader reader, byte channel, DeliveryMethod method)
        {
            byte kind = reader.GetByte();
            if (kind == StateMessage && !isHost)
            {
                ApplyState(reader);
            }
            else if (kind == ReadyMessage && isHost)
            {
                NetworkGamer gamer = FindGamer(reader.GetByte());
                if (gamer != null && gamer.Machine.Peer == peer)
                {
                    gamer.ready = reader.GetBool();
                    stateChanged = true;
                }
            }
            else if (kind == AddGamerMessage && isHost)
            {
                byte pad = reader.GetByte();
                string gamertag = reader.GetString();
                if (allGamers.Count < maxGamers)
                    AddGamer(nextGamerId++, gamertag, (NetworkMachine)peer.Tag, null, pad);
            }
            else if (kind == DataMessage)
            {
                NetworkGamer sender = FindGamer(reader.GetByte());
                byte to = reader.GetByte();
                NetworkGamer recipient = to == ToEveryone ? null : FindGamer(to);
                byte[] data = reader.GetRemainingBytes();
                if (sender == null || sender.IsLocal || (to != ToEveryone && recipient == null))
                    return;
                if (isHost && sender.Machine.Peer != peer)
                    return;

                foreach (LocalNetworkGamer gamer in localGamers)
                {
                    if (recipient == null || recipient == gamer)
                        gamer.Deliver(sender, data);
                }
                if (isHost && (recipient == null || !recipient.IsLocal))
                    Relay(sender.Id, recipient, data, method, peer);
            }
        }

        /// <summary>Host: answers a Find with the session's summary.</summary>
        private void OnFindRequest(IPEndPoint from, NetPacketReader reader, UnconnectedMessageType type)
        {
            if (!isHost || disposed || !IsMessage(reader, FindRequest))
                return;
            NetworkGamer host = Host;
            NetDataWriter answer = new NetDataWriter();
            answer.Put(Magic);
            answer.Put(FindAnswer);
            answer.Put(host == null ? string.Empty : host.Gamertag);
            answer.Put((byte)allGamers.Count);
            answer.Put((byte)Math.Max(0, maxGamers - allGamers.Count));
            properties.Write(answer);
            net.SendUnconnectedMessage(answer, from);
        }

        private void SendRemote(byte senderId, NetworkGamer recipient, byte[] data, SendDataOptions options)
        {
            if (net != null)
                Relay(senderId, recipient, data, Delivery(options), null);
        }

        /// <summary>
        /// Sends a packet on: a client to the host, the host to each client machine it is for
        /// except the one it came from.
        /// </summary>
        private void Relay(byte senderId, NetworkGamer recipient, byte[] data, DeliveryMethod method, NetPeer from)
        {
            StartMessage(DataMessage);
            writer.Put(senderId);
            writer.Put(recipient == null ? ToEveryone : recipient.Id);
            writer.Put(data);

            peers.Clear();
            if (isHost)
                net.GetConnectedPeers(peers);
            else if (hostPeer != null && hostPeer.ConnectionState == ConnectionState.Connected)
                peers.Add(hostPeer);

            foreach (NetPeer peer in peers)
            {
                if (peer == from || (recipient != null && recipient.Machine.Peer != peer))
                    continue;
                // Only reliable packets may be split, so a packet too big for one datagram goes reliably.
                DeliveryMethod delivery = writer.Length > peer.GetMaxSinglePacketSize(method)
                                          ? DeliveryMethod.ReliableOrdered : method;
                peer.Send(writer, (byte)(senderId % Channels), delivery);
            }
        }

        private void SendReady(LocalNetworkGamer gamer)
        {
            if (hostPeer == null || state == NetworkSessionState.Ended)
                return;
            StartMessage(ReadyMessage);
            writer.Put(gamer.Id);
            writer.Put(gamer.ready);
            hostPeer.Send(writer, 0, DeliveryMethod.ReliableOrdered);
        }

        /// <summary>Client: asks the host for a gamer for a profile that signed in here.</summary>
        private void RequestLocalGamer(SignedInGamer gamer)
        {
            if (waitingProfiles.Contains(gamer) || hostPeer == null || state == NetworkSessionState.Ended)
                return;
            waitingProfiles.Add(gamer);
            StartMessage(AddGamerMessage);
            writer.Put((byte)gamer.PlayerIndex);
            writer.Put(gamer.Gamertag);
            hostPeer.Send(writer, 0, DeliveryMethod.ReliableOrdered);
        }
    }
}
