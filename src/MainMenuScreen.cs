/*
 * Builds the main menu and sends each entry to its action. The constructor stops vibration on all
 * four gamepads, then creates the entries, wires their handlers and adds them in order. The local,
 * player-match and system-link entries all go through CreateOrFindSession. That method shows a
 * profile sign-in screen first and adds the session screen only once sign-in reports success.
 * Updating handlers re-check trial mode: the player-match entry is enabled only outside a trial,
 * and the buy entry removes itself once the game is no longer a trial.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
namespace Fishbowl
{
    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up.
    /// </summary>
    class MainMenuScreen : MenuScreen
    {
        #region Initialization


        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public MainMenuScreen():base(Resources.MainMenu)
        {
            // Stops vibration on every controller so none keeps rumbling while the menu is up.
            GamePad.SetVibration(PlayerIndex.One, 0, 0);
            GamePad.SetVibration(PlayerIndex.Two, 0, 0);
            GamePad.SetVibration(PlayerIndex.Three, 0, 0);
            GamePad.SetVibration(PlayerIndex.Four, 0, 0);
 
            // Create our menu entries.
            MenuEntry localMenuEntry = new MenuEntry(Resources.LocalMatch);
            // Starts with the same trial-mode state that LiveMenuEntry_Updating keeps applying
            // afterwards.
            MenuEntry liveMenuEntry = new MenuEntry(Resources.PlayerMatch, !Guide.IsTrialMode); 
            MenuEntry systemLinkMenuEntry = new MenuEntry(Resources.SystemLink);
            MenuEntry settingsMenuEntry = new MenuEntry(Resources.Settings);
            MenuEntry helpMenuEntry = new MenuEntry(Resources.Help);
            MenuEntry buyMenuEntry = new MenuEntry(Resources.Buy);
            MenuEntry exitMenuEntry = new MenuEntry(Resources.ExitGame);

            // Hook up menu event handlers.
            localMenuEntry.Selected += LocalMenuEntrySelected;
            liveMenuEntry.Selected += LiveMenuEntrySelected;
            liveMenuEntry.Updating += LiveMenuEntry_Updating;           
            systemLinkMenuEntry.Selected += SystemLinkMenuEntrySelected;
            settingsMenuEntry.Selected += settingsMenuEntry_Selected;
            helpMenuEntry.Selected += HelpSelected;
            buyMenuEntry.Selected += BuySelected;
            buyMenuEntry.Updating += BuyMenuEntry_Updating;
            exitMenuEntry.Selected += OnExit;

            // Add entries to the menu.
            MenuEntries.Add(localMenuEntry);
            MenuEntries.Add(liveMenuEntry);
            MenuEntries.Add(systemLinkMenuEntry);
            MenuEntries.Add(settingsMenuEntry);
            MenuEntries.Add(helpMenuEntry);
            MenuEntries.Add(buyMenuEntry);
            MenuEntries.Add(exitMenuEntry);

        }


        #endregion

        #region Handle Input

        void LocalMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            CreateOrFindSession(NetworkSessionType.Local, e.PlayerIndex);
        }

        void LiveMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            CreateOrFindSession(NetworkSessionType.PlayerMatch, e.PlayerIndex);
        }

        /// <summary>
        /// Sets Enabled from trial mode on every call, so the entry follows an unlock without
        /// rebuilding the menu. The sender must be a MenuEntry, or the cast gives null and the
        /// assignment throws.
        /// </summary>
        void LiveMenuEntry_Updating(object sender, EventArgs e)
        {
 (sender as MenuEntry).Enabled = !Guide.IsTrialMode;
            
        }

        void SystemLinkMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            CreateOrFindSession(NetworkSessionType.SystemLink, e.PlayerIndex);
        }

        /// <summary>
        /// The session type and player index are captured by the delegate below, so the session
        /// screen opened later uses the same values that were chosen here.
        /// </summary>
        void CreateOrFindSession(NetworkSessionType sessionType, PlayerIndex playerIndex)
        {
            // First, we need to make sure a suitable gamer profile is signed in.

            ProfileSignInScreen profileSignIn = new ProfileSignInScreen(sessionType);

            // Hook up an event so once the ProfileSignInScreen is happy, it will
            // activate the CreateOrFindSessionScreen.
            profileSignIn.ProfileSignedIn += delegate(object soruce, EventArgs e)
                {
                    // Runs only when the sign-in screen raises ProfileSignedIn, so this method
                    // never adds the session screen directly.
                    GameScreen currentScreen = new CreateOrFindSessionScreen(sessionType);
                    ScreenManager.AddScreen(currentScreen, playerIndex);
                };
            // The handler is attached before the sign-in screen is added, so the screen already
            // has its subscriber when it becomes active.
            ScreenManager.AddScreen(profileSignIn, playerIndex);
        }

        void settingsMenuEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new SettingScreen(), e.PlayerIndex);


        }

        void HelpSelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new HelpScreen(), e.PlayerIndex);
        }

        void BuySelected(object sender, PlayerIndexEventArgs e)
        {
            // Any exception from opening the marketplace is shown as the gamer-privilege message
            // instead of propagating.
            try
            {
                Guide.ShowMarketplace(e.PlayerIndex);
            }
            catch (Exception )
            {
                MessageBoxScreen messageBox = new MessageBoxScreen(Resources.ErrorGamerPrivilege,false);
                ScreenManager.AddScreen(messageBox, e.PlayerIndex);
            }
        }
        void BuyMenuEntry_Updating(object sender, EventArgs e)
        {
            // Once the game is no longer a trial, the buy entry removes itself from the menu it
            // belongs to.
            if (!Guide.IsTrialMode)
            {
                MenuEntry buyMenuEntry = sender as MenuEntry;
                MenuEntries.Remove(buyMenuEntry);
            }
        }

        /// <summary>
        /// When the user cancels the main menu, go back to the splash screen.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // The splash screen is queued before this screen exits, so the splash screen takes the
            // menu's place.
            ScreenManager.AddScreen(new SplashScreen(), null);
            ExitScreen();
        }

        void OnExit(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.StopMusic();
            ScreenManager.Game.Exit();
        }
        #endregion
    }
}
