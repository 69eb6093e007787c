using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace Fishbowl
{
    /// <summary>
    /// The pause menu comes up over the top of the game,
    /// giving the player options to resume or quit.
    /// </summary>
    class PauseMenuScreen : MenuScreen
    {
        private NetworkSession networkSession;

        public PauseMenuScreen(NetworkSession networkSession)
            : base(Resources.Paused)
        {
            this.networkSession = networkSession;

            // This marks every signed-in gamer as paused, including gamers outside the session.
            foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers)
            {
                gamer.Presence.PresenceMode = GamerPresenceMode.Paused;
            }

            // Flag that there is no need for the game to transition
            // off when the pause menu is on top of it.
            IsPopup = true;

            // Create our menu entries.
            MenuEntry resumeGameMenuEntry = new MenuEntry(Resources.ResumeGame);
            MenuEntry quitGameMenuEntry = new MenuEntry(Resources.QuitGame);
            MenuEntry returnLobbyMenuEntry = new MenuEntry(Resources.ReturnToLobby);
            // The host's leave option is labelled as ending the session.
            string leaveSession = (networkSession != null && networkSession.IsHost) ? Resources.EndSession : Resources.LeaveSession;
            MenuEntry leaveSessionMenuEntry = new MenuEntry(leaveSession);

            // Hook up menu event handlers.
            resumeGameMenuEntry.Selected += OnCancel;
            quitGameMenuEntry.Selected += QuitGameMenuEntrySelected;
            leaveSessionMenuEntry.Selected += LeaveSessionMenuEntrySelected;

            // Add entries to the menu.
            if (networkSession == null)
            {
                MenuEntries.Add(resumeGameMenuEntry);
                MenuEntries.Add(quitGameMenuEntry);
            }
            else
            {
                returnLobbyMenuEntry.Selected += ReturnToLobbyMenuEntrySelected;

                MenuEntries.Add(resumeGameMenuEntry);

                // Only the host can send everyone back to the lobby.
                if (networkSession.IsHost)
                    MenuEntries.Add(returnLobbyMenuEntry);

                MenuEntries.Add(leaveSessionMenuEntry);
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Stop Vibration on all accounts.
            GamePad.SetVibration(PlayerIndex.One, 0.0f, 0.0f);
            // Repeated every frame so rumble stays off for as long as the menu is up.
            GamePad.SetVibration(PlayerIndex.Two, 0.0f, 0.0f);
            GamePad.SetVibration(PlayerIndex.Three, 0.0f, 0.0f);
            GamePad.SetVibration(PlayerIndex.Four, 0.0f, 0.0f);
        }


        #region Handle Input

        /// <summary>
        /// Event handler for when the Quit Game menu entry is selected.
        /// </summary>
        void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            MessageBoxScreen confirmQuitMessageBox = new MessageBoxScreen(Resources.ConfirmQuitGame);

            confirmQuitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;

            // The confirmation box goes to the same player who controls this menu.
            ScreenManager.AddScreen(confirmQuitMessageBox, ControllingPlayer);
        }

        void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(), new MainMenuScreen());
        }

        /// <summary>
        /// Ending the game only applies while playing; in any other session state the selection
        /// does nothing.
        /// </summary>
        void ReturnToLobbyMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // End the match and return to the lobby.
            if (networkSession.SessionState == NetworkSessionState.Playing)
                networkSession.EndGame();
        }

        void LeaveSessionMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Only the player who chose the entry leaves, identified by the event's player index.
            NetworkSessionComponent.LeaveSession(ScreenManager, e.PlayerIndex);
        }
        #endregion
        #region Draw

        /// <summary>
        /// Draws the pause menu screen.  This darkens down the gameplay screen
        /// that is underneath us, and then chains to the base MenuScreen.Draw.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Darken down any other screens that were drawn beneath the pause menu.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            // The fade runs at two thirds of the transition alpha, so a fully shown menu dims the
            // game by 255 * 2 / 3 = 170.
            base.Draw(gameTime);
        }
        #endregion
    }
}
