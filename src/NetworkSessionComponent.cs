/*
 * Ties a NetworkSession to the game's lifetime. Create registers the component as both a service
 * and a game component, so the static helpers find it through FindSessionComponent and the game
 * calls its Update each frame. Update pumps the session, whose events may set sessionEndMessage.
 * Once the pump returns, an ended session is disposed and the main menu is loaded with a message
 * box. Dispose removes the component and its service and disposes the session. InviteAccepted
 * disposes any existing component before Create registers another.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace Fishbowl
{
    /// <summary>
    /// Keeps the network session going while it lasts: updates it every frame, tells of gamers
    /// joining and leaving, and takes the player back to the main menu when the session ends.
    /// </summary>
    class NetworkSessionComponent : GameComponent
    {
        #region Fields

        /// <summary>
        /// Kept so that Update and the static helpers can load screens when the session ends.
        /// </summary>
        ScreenManager screenManager;
        NetworkSession networkSession;
        /// <summary>
        /// Stays null when no IMessageDisplay service exists; the join and leave handlers check for
        /// that.
        /// </summary>
        IMessageDisplay messageDisplay;

        /// <summary>
        /// Set by the SessionEnded event, acted on after the session's Update returns.
        /// </summary>
        string sessionEndMessage;

        #endregion

        #region Initialization

        /// <summary>
        /// Private, so construction goes through Create, which also registers the component. The
        /// session's events are hooked here for as long as the component lives.
        /// </summary>
        NetworkSessionComponent(ScreenManager screenManager, NetworkSession networkSession)
            : base(screenManager.Game)
        {
            this.screenManager = screenManager;
            this.networkSession = networkSession;

            networkSession.GamerJoined += GamerJoined;
            networkSession.GamerLeft += GamerLeft;
            networkSession.SessionEnded += NetworkSessionEnded;
        }

        /// <summary>
        /// Adds a component for the session to the game's components and services.
        /// </summary>
        public static void Create(ScreenManager screenManager, NetworkSession networkSession)
        {
            Game game = screenManager.Game;

            NetworkSessionComponent component = new NetworkSessionComponent(screenManager, networkSession);

            // Registered under its own type, which is the key FindSessionComponent uses to look it
            // up.
            game.Services.AddService(typeof(NetworkSessionComponent), component);
            game.Components.Add(component);
        }

        public override void Initialize()
        {
            base.Initialize();

            // Looked up in Initialize, after the component has joined the game. It is null when no
            // message display was added.
            messageDisplay = (IMessageDisplay)Game.Services.GetService(typeof(IMessageDisplay));
        }

        /// <summary>
        /// Leaves the session and takes the component out of the game.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Leaving Components stops Update calls, and removing the service makes
                // FindSessionComponent return null.
                Game.Components.Remove(this);
                Game.Services.RemoveService(typeof(NetworkSessionComponent));

                // The session is set to null once disposed, so a second Dispose skips it and
                // Update returns early.
                if (networkSession != null)
                {
                    networkSession.Dispose();
                    networkSession = null;
                }
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Update

        /// <summary>
        /// Nothing else updates the session: without this no gamer joins, no packet moves and no
        /// state changes.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // After Dispose the session is null, so a game update already under way does nothing.
            if (networkSession == null)
                return;

            networkSession.Update();

            if (sessionEndMessage != null)
            {
                // Disposing here also nulls the session, so the next Update returns early and the
                // menu is loaded only once.
                Dispose();

                // false means no loading message is shown. The message box is added last, so it
                // sits on top of the main menu.
                LoadingScreen.Load(screenManager, false, null, new BackgroundScreen(),
                                   new MainMenuScreen(), new MessageBoxScreen(sessionEndMessage, false));
            }
        }

        #endregion

        #region Event Handlers

        void GamerJoined(object sender, GamerJoinedEventArgs e)
        {
            if (messageDisplay != null)
                messageDisplay.ShowMessage(Resources.MessageGamerJoined, e.Gamer.Gamertag,
                                           DateTime.Now.ToShortTimeString());
        }

        void GamerLeft(object sender, GamerLeftEventArgs e)
        {
            if (messageDisplay != null)
                messageDisplay.ShowMessage(Resources.MessageGamerLeft, e.Gamer.Gamertag);
        }

        void NetworkSessionEnded(object sender, NetworkSessionEndedEventArgs e)
        {
            switch (e.EndReason)
            {
                case NetworkSessionEndReason.HostEndedSession:
                    sessionEndMessage = Resources.ErrorHostEndedSession;
                    break;

                case NetworkSessionEndReason.RemovedByHost:
                    sessionEndMessage = Resources.ErrorRemovedByHost;
                    break;

                // Any end reason other than the two above is reported as a disconnection.
                default:
                    sessionEndMessage = Resources.ErrorDisconnected;
                    break;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Asks the player to confirm, then leaves the session and returns to the main menu.
        /// </summary>
        public static void LeaveSession(ScreenManager screenManager, PlayerIndex playerIndex)
        {
            NetworkSessionComponent self = FindSessionComponent(screenManager.Game);

            if (self == null)
                return;

            // The wording depends on whether this machine hosts the session.
            string message = self.networkSession.IsHost ? Resources.ConfirmEndSession :
                                                          Resources.ConfirmLeaveSession;

            MessageBoxScreen confirmMessageBox = new MessageBoxScreen(message);

            // The session is left only when the player accepts; cancelling the box keeps it
            // running. self is captured for use when the box closes.
            confirmMessageBox.Accepted += delegate(object sender, PlayerIndexEventArgs e)
            {
                self.Dispose();

                LoadingScreen.Load(screenManager, false, null, new BackgroundScreen(), new MainMenuScreen());
            };

            screenManager.AddScreen(confirmMessageBox, playerIndex);
        }

        /// <summary>
        /// A Local session takes every signed-in profile; the others only the given pad's.
        /// </summary>
        public static IEnumerable<SignedInGamer> ChooseGamers(NetworkSessionType sessionType,
                                                              PlayerIndex playerIndex)
        {
            List<SignedInGamer> gamers = new List<SignedInGamer>();

            // Local sessions take every profile signed in on this machine.
            if (sessionType == NetworkSessionType.Local)
            {
                foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers)
                    gamers.Add(gamer);
            }
            else
            {
                gamers.Add(Gamer.SignedInGamers[playerIndex]);
            }

            return gamers;
        }

        /// <summary>
        /// Online sessions need the online service and its privileges.
        /// </summary>
        public static bool IsOnlineSessionType(NetworkSessionType sessionType)
        {
            // Any other session type returns false.
            return sessionType == NetworkSessionType.PlayerMatch ||
                   sessionType == NetworkSessionType.Ranked;
        }

        /// <summary>
        /// Leaves any current session and joins the one the invite is for.
        /// </summary>
        public static void InviteAccepted(ScreenManager screenManager, InviteAcceptedEventArgs e)
        {
            NetworkSessionComponent self = FindSessionComponent(screenManager.Game);

            // Any current session is left before joining the invited one.
            if (self != null)
                self.Dispose();

            try
            {
                IEnumerable<SignedInGamer> gamers = ChooseGamers(NetworkSessionType.PlayerMatch,
                                                                 e.Gamer.PlayerIndex);

                IAsyncResult result = NetworkSession.BeginJoinInvited(gamers, null, null);

                NetworkBusyScreen busyScreen = new NetworkBusyScreen(result);

                // Runs once the busy screen sees the join finish. EndJoinInvited rethrows any
                // failure of the join.
                busyScreen.OperationCompleted += delegate(object sender, OperationCompletedEventArgs args)
                {
                    try
                    {
                        NetworkSession networkSession = NetworkSession.EndJoinInvited(args.AsyncResult);

                        Create(screenManager, networkSession);

                        screenManager.AddScreen(new LobbyScreen(networkSession), null);
                    }
                    catch (Exception exception)
                    {
                        // The main menu is added before the error screen, so the error shows on
                        // top of it.
                        screenManager.AddScreen(new MainMenuScreen(), null);
                        screenManager.AddScreen(new NetworkErrorScreen(exception), null);
                    }
                };

                // Going through LoadingScreen makes every current screen exit first; the busy
                // screen then waits for the join.
                LoadingScreen.Load(screenManager, false, null, new BackgroundScreen(), busyScreen);
            }
            catch (Exception exception)
            {
                // Only errors raised while starting the join reach here, so the screens are
                // replaced with the main menu and an error.
                LoadingScreen.Load(screenManager, false, null, new BackgroundScreen(),
                                   new MainMenuScreen(), new NetworkErrorScreen(exception));
            }
        }

        static NetworkSessionComponent FindSessionComponent(Game game)
        {
            // GetService returns null when no component is registered, which callers treat as
            // being in no session.
            return (NetworkSessionComponent)game.Services.GetService(typeof(NetworkSessionComponent));
        }

        #endregion
    }
}
