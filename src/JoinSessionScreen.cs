/*
 * Builds one menu entry per found session, then a Back entry. Choosing a session starts an
 * asynchronous join shown by a busy screen. When the join finishes, the session is wrapped in a
 * NetworkSessionComponent and the lobby opens. The screen owns the session collection and disposes
 * it when unloaded. A failure at either end of the join opens an error screen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;

namespace Fishbowl
{
    /// <summary>
    /// Lists the sessions a search found, one entry each, and joins the one chosen.
    /// </summary>
    class JoinSessionScreen : MenuScreen
    {
        #region Fields

        AvailableNetworkSessionCollection availableSessions;

        #endregion

        #region Initialization

        public JoinSessionScreen(AvailableNetworkSessionCollection availableSessions)
            : base(Resources.JoinSession)
        {
            this.availableSessions = availableSessions;

            // Session entries are added before Back, so entry k matches session k, and Back sits
            // past the end of the collection.
            foreach (AvailableNetworkSession availableSession in availableSessions)
            {
                // The host's gamertag and how many gamers are in, of how many it takes.
                MenuEntry menuEntry = new MenuEntry(string.Format("{0} ({1}/{2})",
                    availableSession.HostGamertag, availableSession.CurrentGamerCount,
                    availableSession.CurrentGamerCount + availableSession.OpenPublicGamerSlots));

                menuEntry.Selected += AvailableSessionMenuEntrySelected;

                MenuEntries.Add(menuEntry);
            }

            MenuEntry backMenuEntry = new MenuEntry(Resources.Back);

            backMenuEntry.Selected += OnCancel;

            MenuEntries.Add(backMenuEntry);
        }

        /// <summary>
        /// The found sessions are let go once the screen is left.
        /// </summary>
        public override void UnloadContent()
        {
            availableSessions.Dispose();
        }

        #endregion

        #region Handle Input

        void AvailableSessionMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The entries were added in the collection's order.
            AvailableNetworkSession availableSession = availableSessions[MenuEntries.IndexOf((MenuEntry)sender)];

            try
            {
                // Returns at once. The busy screen waits on the IAsyncResult and raises
                // OperationCompleted when the join is done.
                IAsyncResult result = NetworkSession.BeginJoin(availableSession, null, null);

                NetworkBusyScreen busyScreen = new NetworkBusyScreen(result);

                busyScreen.OperationCompleted += JoinSessionOperationCompleted;

                ScreenManager.AddScreen(busyScreen, ControllingPlayer);
            }
            catch (Exception exception)
            {
                // Only errors raised while starting the join land here; errors during the join
                // come back through EndJoin.
                ScreenManager.AddScreen(new NetworkErrorScreen(exception), ControllingPlayer);
            }
        }

        void JoinSessionOperationCompleted(object sender, OperationCompletedEventArgs e)
        {
            try
            {
                // EndJoin rethrows any failure of the join, which the catch below turns into an
                // error screen.
                NetworkSession networkSession = NetworkSession.EndJoin(e.AsyncResult);

                // Registered before the lobby opens, so the session is updated every frame from
                // then on.
                NetworkSessionComponent.Create(ScreenManager, networkSession);

                // A null controlling player lets any player's input drive the lobby.
                ScreenManager.AddScreen(new LobbyScreen(networkSession), null);
            }
            catch (Exception exception)
            {
                ScreenManager.AddScreen(new NetworkErrorScreen(exception), ControllingPlayer);
            }
        }

        #endregion
    }
}
