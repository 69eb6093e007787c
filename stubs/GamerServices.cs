// Stand-in for the XNA Framework's gamer services (Microsoft.Xna.Framework.GamerServices), which no
// package serves (MonoGame has none). In their place it keeps offline profiles in the process:
// Guide.ShowSignIn signs one in on the first free pad, nobody is signed in to an online service,
// presence is kept but sent nowhere, the game counts as a trial and the marketplace refuses.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>A player: a signed-in profile or a gamer in a network session.</summary>
    public abstract class Gamer
    {
        internal static readonly SignedInGamerCollection signedIn = new SignedInGamerCollection();

        internal Gamer(string gamertag)
        {
            Gamertag = gamertag;
        }

        public string Gamertag { get; private set; }

        /// <summary>Free for the game's own use.</summary>
        public object Tag { get; set; }

        /// <summary>The profiles signed in on this machine, in pad order.</summary>
        public static SignedInGamerCollection SignedInGamers { get { return signedIn; } }

        /// <summary>The key GamerCollection keeps its gamers sorted by.</summary>
        internal abstract int Order { get; }

        public override string ToString()
        {
            return Gamertag;
        }
    }

    /// <summary>
    /// A read-only list of gamers, kept sorted (network gamers by Id) so every machine sees the
    /// same order.
    /// </summary>
    public class GamerCollection<T> : ReadOnlyCollection<T> where T : Gamer
    {
        internal GamerCollection() : base(new List<T>()) { }

        internal void Add(T gamer)
        {
            int index = 0;
            while (index < Items.Count && Items[index].Order <= gamer.Order)
                index++;
            Items.Insert(index, gamer);
        }

        internal void Remove(T gamer)
        {
            Items.Remove(gamer);
        }
    }

    /// <summary>
    /// The signed-in profiles; the PlayerIndex indexer answers null for a pad nobody uses.
    /// </summary>
    public sealed class SignedInGamerCollection : GamerCollection<SignedInGamer>
    {
        internal SignedInGamerCollection() { }

        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                foreach (SignedInGamer gamer in this)
                {
                    if (gamer.PlayerIndex == index)
                        return gamer;
                }
                return null;
            }
        }
    }

    /// <summary>An offline profile signed in on one pad.</summary>
    public sealed class SignedInGamer : Gamer
    {
        private readonly GamerPrivileges privileges = new GamerPrivileges();
        private readonly GamerPresence presence = new GamerPresence();

        internal SignedInGamer(string gamertag, PlayerIndex playerIndex)
            : base(gamertag)
        {
            PlayerIndex = playerIndex;
        }

        /// <summary>Raised (synchronously, by Guide.ShowSignIn) when a profile signs in.</summary>
        public static event EventHandler<SignedInEventArgs> SignedIn;

        public PlayerIndex PlayerIndex { get; private set; }

        /// <summary>There is no online service, so never.</summary>
        public bool IsSignedInToLive { get { return false; } }

        public bool IsGuest { get { return false; } }

        public GamerPrivileges Privileges { get { return privileges; } }

        /// <summary>Kept for the game to set; sent nowhere.</summary>
        public GamerPresence Presence { get { return presence; } }

        internal override int Order { get { return (int)PlayerIndex; } }

        internal static void SignIn(SignedInGamer gamer)
        {
            signedIn.Add(gamer);
            EventHandler<SignedInEventArgs> handler = SignedIn;
            if (handler != null)
                handler(null, new SignedInEventArgs(gamer));
        }
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }

        public SignedInGamer Gamer { get; private set; }
    }

    /// <summary>What an offline profile may do: nothing that needs the online service.</summary>
    public sealed class GamerPrivileges
    {
        internal GamerPrivileges() { }

        public bool AllowOnlineSessions { get { return false; } }
    }

    public enum GamerPresenceMode { AtMenu, InParty, Paused, InBattlePlaying }

    /// <summary>The presence a profile shows; kept, not sent.</summary>
    public sealed class GamerPresence
    {
        internal GamerPresence() { }

        public GamerPresenceMode PresenceMode { get; set; }

        public int PresenceValue { get; set; }
    }

    /// <summary>
    /// Thrown when a profile lacks a privilege; offline profiles lack every online one.
    /// </summary>
    public class GamerPrivilegeException : Exception
    {
        public GamerPrivilegeException() : base("The gamer is not signed in to an online service, which this needs.") { }

        public GamerPrivilegeException(string message) : base(message) { }
    }

    /// <summary>
    /// The system guide: sign-in of offline profiles, the trial flag and a refusing marketplace.
    /// </summary>
    public static class Guide
    {
        /// <summary>
        /// What IsTrialMode answers: true (the game is not bought) unless a test sets it.
        /// </summary>
        public static bool SimulateTrialMode { get; set; } = true;

        public static bool IsTrialMode { get { return SimulateTrialMode; } }

        /// <summary>No guide is ever drawn over the game.</summary>
        public static bool IsVisible { get { return false; } }

        /// <summary>
        /// Signs in one offline profile on the first free pad (PlayerIndex.One first), named by
        /// FISHBOWL_GAMERTAG or else the user's name, and raises SignedInGamer.SignedIn. With
        /// onlineOnly nobody can sign in, as there is no online service.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            if (onlineOnly)
                return;

            for (PlayerIndex pad = PlayerIndex.One; pad <= PlayerIndex.Four; pad++)
            {
                if (Gamer.SignedInGamers[pad] == null)
                {
                    string gamertag = Environment.GetEnvironmentVariable("FISHBOWL_GAMERTAG");
                    if (string.IsNullOrEmpty(gamertag))
                        gamertag = Environment.UserName;
                    SignedInGamer.SignIn(new SignedInGamer(gamertag, pad));
                    return;
                }
            }
        }

        /// <summary>Buying needs the online service, which an offline profile may not use.</summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
            throw new GamerPrivilegeException("The marketplace needs a profile signed in online.");
        }
    }

    /// <summary>A plain game component: the stand-in's services need no per-frame work.</summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }
}
