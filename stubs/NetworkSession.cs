// Stand-in for the XNA Framework's networking (Microsoft.Xna.Framework.Net), which no package
// serves (MonoGame has none). This file is the session itself: gamers, ready flags, state,
// properties and packets, raised as events from Update on the game's thread. A Local session
// lives in this process; a System Link one runs over LiteNetLib (NetworkSession.SystemLink.cs);
// online sessions need a service that does not exist and are refused.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public sealed partial class NetworkSession : IDisposable
    {
        private readonly GamerCollection<NetworkGamer> allGamers = new GamerCollection<NetworkGamer>();
        private readonly GamerCollection<LocalNetworkGamer> localGamers = new GamerCollection<LocalNetworkGamer>();
        private readonly GamerCollection<NetworkGamer> remoteGamers = new GamerCollection<NetworkGamer>();
        private readonly NetworkSessionProperties properties;
        private readonly NetworkSessionType sessionType;
        private readonly int maxGamers;
        private readonly bool isHost;

        /// <summary>Events waiting to be raised by the next Update.</summary>
        private readonly List<Action> pending = new List<Action>();

        /// <summary>Profiles added on the host, waiting to join in the next Update.</summary>
        private readonly List<SignedInGamer> joining = new List<SignedInGamer>();

        private NetworkSessionState state = NetworkSessionState.Lobby;
        private NetworkMachine localMachine;
        private byte nextGamerId;
        private bool disposed;

        private NetworkSession(NetworkSessionType sessionType, int maxGamers, bool isHost,
                               NetworkSessionProperties properties)
        {
            this.sessionType = sessionType;
            this.maxGamers = maxGamers;
            this.isHost = isHost;
            this.properties = NetworkSessionProperties.Copy(properties);
            this.properties.Changed = () => stateChanged = true;
        }

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;

        public event EventHandler<GamerLeftEventArgs> GamerLeft;

        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;

        /// <summary>Never raised: invites need the online service.</summary>
        public static event EventHandler<InviteAcceptedEventArgs> InviteAccepted
        {
            add { }
            remove { }
        }


        /// <summary>
        /// Creates a session hosted here, with one local gamer per profile (the first is host).
        /// </summary>
        public static NetworkSession Create(NetworkSessionType sessionType,
                                            IEnumerable<SignedInGamer> localGamers,
                                            int maxGamers, int privateGamerSlots,
                                            NetworkSessionProperties sessionProperties)
        {
            List<SignedInGamer> gamers = CheckGamers(sessionType, localGamers, true);
            NetworkSession session = new NetworkSession(sessionType, maxGamers, true, sessionProperties);
            session.localMachine = new NetworkMachine(0, null);

            if (sessionType == NetworkSessionType.SystemLink)
                session.StartHost();

            foreach (SignedInGamer gamer in gamers)
                session.AddGamer(session.nextGamerId++, gamer.Gamertag, session.localMachine, gamer, 0);
            return session;
        }

        public static IAsyncResult BeginCreate(NetworkSessionType sessionType,
                                               IEnumerable<SignedInGamer> localGamers,
                                               int maxGamers, int privateGamerSlots,
                                               NetworkSessionProperties sessionProperties,
                                               AsyncCallback callback, object asyncState)
        {
            List<SignedInGamer> gamers = Snapshot(localGamers);
            NetworkSessionProperties properties = NetworkSessionProperties.Copy(sessionProperties);
            return Begin(() => Create(sessionType, gamers, maxGamers, privateGamerSlots, properties),
                         callback, asyncState);
        }

        public static NetworkSession EndCreate(IAsyncResult result) { return End<NetworkSession>(result); }

        /// <summary>Asks the System Link hosts for their sessions and lists those that answer.</summary>
        public static IAsyncResult BeginFind(NetworkSessionType sessionType,
                                             IEnumerable<SignedInGamer> localGamers,
                                             NetworkSessionProperties searchProperties,
                                             AsyncCallback callback, object asyncState)
        {
            List<SignedInGamer> gamers = Snapshot(localGamers);
            NetworkSessionProperties search =
                searchProperties == null ? null : NetworkSessionProperties.Copy(searchProperties);
            return Begin(() => Find(sessionType, gamers, search), callback, asyncState);
        }

        public static AvailableNetworkSessionCollection EndFind(IAsyncResult result) { return End<AvailableNetworkSessionCollection>(result); }

        /// <summary>Joins a session Find listed, with the profiles that searched.</summary>
        public static IAsyncResult BeginJoin(AvailableNetworkSession availableSession,
                                             AsyncCallback callback, object asyncState)
        {
            if (availableSession == null)
                throw new ArgumentNullException("availableSession");
            return Begin(() => Join(availableSession), callback, asyncState);
        }

        public static NetworkSession EndJoin(IAsyncResult result) { return End<NetworkSession>(result); }

        /// <summary>Invites come from the online service, so joining one always fails.</summary>
        public static IAsyncResult BeginJoinInvited(IEnumerable<SignedInGamer> localGamers,
                                                    AsyncCallback callback, object asyncState)
        {
            return Begin<NetworkSession>(() => { throw new GamerPrivilegeException(); },
                                         callback, asyncState);
        }

        public static NetworkSession EndJoinInvited(IAsyncResult result) { return End<NetworkSession>(result); }

        private static List<SignedInGamer> Snapshot(IEnumerable<SignedInGamer> gamers)
        {
            return gamers == null ? null : new List<SignedInGamer>(gamers);
        }

        private static List<SignedInGamer> CheckGamers(NetworkSessionType sessionType,
                                                       IEnumerable<SignedInGamer> localGamers,
                                                       bool localAllowed)
        {
            if (sessionType == NetworkSessionType.PlayerMatch || sessionType == NetworkSessionType.Ranked)
                throw new GamerPrivilegeException();
            if (sessionType == NetworkSessionType.Local && !localAllowed)
                throw new ArgumentException("Local sessions cannot be found or joined.", "sessionType");

            List<SignedInGamer> gamers = Snapshot(localGamers);
            if (gamers == null || gamers.Count == 0 || gamers.Contains(null))
                throw new ArgumentException("At least one signed-in gamer is needed.", "localGamers");
            return gamers;
        }

        /// <summary>Runs work as a task, which is the IAsyncResult the game polls.</summary>
        private static IAsyncResult Begin<T>(Func<T> work, AsyncCallback callback, object asyncState)
        {
            Task<T> task = Task.Factory.StartNew(state => work(), asyncState, CancellationToken.None,
                                                 TaskCreationOptions.None, TaskScheduler.Default);
            if (callback != null)
                task.ContinueWith(done => callback(done), TaskScheduler.Default);
            return task;
        }

        /// <summary>Waits for the task and returns its result or rethrows its exception.</summary>
        private static T End<T>(IAsyncResult result)
        {
            Task<T> task = result as Task<T>;
            if (task == null)
                throw new ArgumentException("This IAsyncResult does not come from the matching Begin call.", "result");
            return task.GetAwaiter().GetResult();
        }



        public GamerCollection<NetworkGamer> AllGamers { get { return allGamers; } }

        public GamerCollection<LocalNetworkGamer> LocalGamers { get { return localGamers; } }

        public GamerCollection<NetworkGamer> RemoteGamers { get { return remoteGamers; } }

        /// <summary>The first gamer of the host's machine (machine 0).</summary>
        public NetworkGamer Host { get { return allGamers.FirstOrDefault(gamer => gamer.Machine.Id == 0); } }

        public bool IsHost { get { return isHost; } }

        public bool IsEveryoneReady { get { return allGamers.All(gamer => gamer.ready); } }

        public bool IsDisposed { get { return disposed; } }

        public NetworkSessionState SessionState { get { return state; } }

        public NetworkSessionType SessionType { get { return sessionType; } }

        public NetworkSessionProperties SessionProperties { get { return properties; } }

        /// <summary>Kept but unused: when the host leaves, the session ends.</summary>
        public bool AllowHostMigration { get; set; }

        /// <summary>Kept for the game's latency sums; no delay is added.</summary>
        public TimeSpan SimulatedLatency { get; set; }



        /// <summary>
        /// Processes network traffic, sends the host's changes and raises the waiting events.
        /// </summary>
        public void Update()
        {
            if (disposed)
                return;

            foreach (SignedInGamer gamer in joining)
                AddGamer(nextGamerId++, gamer.Gamertag, localMachine, gamer, 0);
            joining.Clear();
            UpdateNetwork();

            Action[] events = pending.ToArray();
            pending.Clear();
            foreach (Action raise in events)
            {
                if (disposed)
                    break;
                raise();
            }
        }

        /// <summary>Leaves the session (the host's leaving ends it for everyone).</summary>
        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            StopNetwork();
        }

        /// <summary>
        /// Adds a newly signed-in profile of this machine as a gamer; on the host it joins in the
        /// next Update, as a gamer of another machine does.
        /// </summary>
        public void AddLocalGamer(SignedInGamer gamer)
        {
            if (gamer == null)
                throw new ArgumentNullException("gamer");
            if (disposed)
                throw new ObjectDisposedException("NetworkSession");
            foreach (LocalNetworkGamer local in localGamers)
            {
                if (local.SignedInGamer == gamer)
                    return;
            }
            if (joining.Contains(gamer))
                return;

            if (!isHost)
            {
                RequestLocalGamer(gamer);
                return;
            }
            if (allGamers.Count + joining.Count >= maxGamers)
                throw new InvalidOperationException("The session is full.");
            joining.Add(gamer);
        }

        /// <summary>Moves every machine to Playing (host only).</summary>
        public void StartGame()
        {
            CheckHost();
            state = NetworkSessionState.Playing;
            stateChanged = true;
        }

        /// <summary>Moves every machine back to the lobby and clears the ready flags (host only).</summary>
        public void EndGame()
        {
            CheckHost();
            state = NetworkSessionState.Lobby;
            foreach (NetworkGamer gamer in allGamers)
                gamer.ready = false;
            stateChanged = true;
        }

        private void CheckHost()
        {
            if (!isHost)
                throw new InvalidOperationException("Only the host can do this.");
            if (disposed)
                throw new ObjectDisposedException("NetworkSession");
        }

        private NetworkGamer AddGamer(byte id, string gamertag, NetworkMachine machine,
                                      SignedInGamer signedInGamer, byte pad)
        {
            NetworkGamer gamer;
            if (signedInGamer != null)
            {
                LocalNetworkGamer local = new LocalNetworkGamer(this, id, machine, signedInGamer);
                localGamers.Add(local);
                gamer = local;
            }
            else
            {
                gamer = new NetworkGamer(this, id, gamertag, machine, pad);
                remoteGamers.Add(gamer);
            }
            allGamers.Add(gamer);
            stateChanged = true;
            pending.Add(() => Raise(GamerJoined, this, new GamerJoinedEventArgs(gamer)));
            return gamer;
        }

        private void RemoveGamer(NetworkGamer gamer)
        {
            allGamers.Remove(gamer);
            remoteGamers.Remove(gamer);
            if (gamer is LocalNetworkGamer)
                localGamers.Remove((LocalNetworkGamer)gamer);
            stateChanged = true;
            pending.Add(() => Raise(GamerLeft, this, new GamerLeftEventArgs(gamer)));
        }

        private void EndSession(NetworkSessionEndReason reason)
        {
            state = NetworkSessionState.Ended;
            pending.Add(() => Raise(SessionEnded, this, new NetworkSessionEndedEventArgs(reason)));
        }

        private NetworkGamer FindGamer(byte id)
        {
            return allGamers.FirstOrDefault(gamer => gamer.Id == id);
        }

        private static void Raise<T>(EventHandler<T> handler, NetworkSession session, T args)
        {
            if (handler != null)
                handler(session, args);
        }

        internal void ReadyChanged(LocalNetworkGamer gamer)
        {
            if (isHost)
                stateChanged = true;
            else
                SendReady(gamer);
        }

        /// <summary>
        /// Delivers a packet to the other local gamers it is for, then over the network to the
        /// other machines it is for.
        /// </summary>
        internal void Send(LocalNetworkGamer sender, byte[] data, SendDataOptions options,
                           NetworkGamer recipient)
        {
            if (disposed)
                return;
            foreach (LocalNetworkGamer gamer in localGamers)
            {
                if (gamer != sender && (recipient == null || recipient == gamer))
                    gamer.Deliver(sender, data);
            }
            if (recipient == null || !recipient.IsLocal)
                SendRemote(sender.Id, recipient, data, options);
        }

    }
}
