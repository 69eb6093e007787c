namespace Fishbowl
{
    #region Using Statements
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Net;
    #endregion

    /// <summary>
    /// The Create Game menu screen lets the user create a new network session of a user-specified type.
    /// </summary>
    class CreateOrFindSessionScreen : MenuScreen
    {
        /// <summary>
        /// Stored so the asynchronous completion handlers find or create sessions of the same type
        /// the screen was opened for.
        /// </summary>
        NetworkSessionType sessionType;

        /// <summary>
        /// Constructs a new CreateSession UI screen.
        /// </summary>
        /// <param name="sessionType">The type of session to create.</param>
        public CreateOrFindSessionScreen(NetworkSessionType sessionType)
            : base(GetMenuTitle(sessionType))
        {
            this.sessionType = sessionType;

            // Create our menu entries.
            MenuEntry quickMatchMenuEntry = new MenuEntry(Resources.QuickMatch);
            MenuEntry createSessionMenuEntry = new MenuEntry(Resources.CreateMatch);
            MenuEntry findSessionsMenuEntry = new MenuEntry(Resources.FindSessions);
            MenuEntry backMenuEntry = new MenuEntry(Resources.Back);

            quickMatchMenuEntry.Selected += QuickMatchMenuEntrySelected;
            createSessionMenuEntry.Selected += CreateSessionMenuEntrySelected;
            findSessionsMenuEntry.Selected += FindSessionsMenuEntrySelected;
            backMenuEntry.Selected += OnCancel;


            // Local offers only Create, PlayerMatch adds Quick Match and Find, and SystemLink adds
            // Find. Any other type has already thrown in GetMenuTitle during the base constructor
            // call.
            if (sessionType == NetworkSessionType.Local)
            {
                MenuEntries.Add(createSessionMenuEntry);
                MenuEntries.Add(backMenuEntry);
                return;
            }
            else if (sessionType == NetworkSessionType.PlayerMatch)
            {
                MenuEntries.Add(quickMatchMenuEntry);
                MenuEntries.Add(createSessionMenuEntry);
                MenuEntries.Add(findSessionsMenuEntry);
                MenuEntries.Add(backMenuEntry);
                return;
            }
            else if (sessionType == NetworkSessionType.SystemLink)
            {
                MenuEntries.Add(createSessionMenuEntry);
                MenuEntries.Add(findSessionsMenuEntry);
                MenuEntries.Add(backMenuEntry);
            }
        }


        /// <summary>
        /// Helper returns the appropriate menu title text for the specified network session type.
        /// </summary>
        static string GetMenuTitle(NetworkSessionType sessionType)
        {
            // This runs in the base constructor call, so an unsupported session type fails
            // construction with NotSupportedException.
            switch (sessionType)
            {
                case NetworkSessionType.PlayerMatch: return Resources.PlayerMatch;
                case NetworkSessionType.SystemLink: return Resources.SystemLink;
                case NetworkSessionType.Local: return Resources.LocalMatch;

                default: throw new NotSupportedException();
            }
        }


        /// <summary>
        /// Event handler for when the Quick Match menu entry is selected.
        /// </summary>
        void QuickMatchMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Failures from ChooseGamers, ControllingPlayer.Value on a null player, or BeginFind
            // show an error screen instead of propagating.
            try
            {
                // Search for sessions.
                IEnumerable<SignedInGamer> gamers =
                    NetworkSessionComponent.ChooseGamers(sessionType, ControllingPlayer.Value);

                IAsyncResult result = NetworkSession.BeginFind(sessionType, gamers, null, null, null);

                // QuickMatchFindOperationCompleted receives this result through the busy screen's
                // OperationCompleted event.
                NetworkBusyScreen screen = new NetworkBusyScreen(result);

                screen.OperationCompleted += QuickMatchFindOperationCompleted;

                ScreenManager.AddScreen(screen, ControllingPlayer);
            }
            catch (Exception exception)
            {
                NetworkErrorScreen screen = new NetworkErrorScreen(exception);

                ScreenManager.AddScreen(screen, ControllingPlayer);
            }
        }

        /// <summary>
        /// Event handler for when the quick match find operation has completed.
        /// </summary>
        void QuickMatchFindOperationCompleted(object sender, OperationCompletedEventArgs e)
        {
            // Every branch assigns this, so one AddScreen at the end covers the busy screen and
            // the error screen alike.
            GameScreen screen;
            AvailableNetworkSessionCollection availableSessions = null;

            try
            {
                // Pick the first available session.
                availableSessions = NetworkSession.EndFind(e.AsyncResult);

                if (availableSessions.Count == 0)
                {
                    // If there are no sessions, automatically create one.
                    IEnumerable<SignedInGamer> gamers =
                        NetworkSessionComponent.ChooseGamers(sessionType, ControllingPlayer.Value);

                    NetworkSessionProperties properties = new NetworkSessionProperties();

                    // The Create entry also sets slot 0 to 0, so both ways of creating a session
                    // carry the same property value.
                    properties[0] = 0; // normal match

                    // 8 is the maximum number of gamers and 0 the number of private slots, the
                    // same as the Create entry.
                    IAsyncResult result =
                        NetworkSession.BeginCreate(sessionType, gamers, 
                                                   8, 0, properties, null, null);

                    NetworkBusyScreen busyScreen = new NetworkBusyScreen(result);

                    busyScreen.OperationCompleted += CreateSessionOperationCompleted;

                    screen = busyScreen;
                }
                else
                {
                    // Otherwise join the first session we found.
                    IAsyncResult result =
                        NetworkSession.BeginJoin(availableSessions[0], null, null);

                    NetworkBusyScreen busyScreen = new NetworkBusyScreen(result);

                    busyScreen.OperationCompleted += JoinSessionOperationCompleted;

                    screen = busyScreen;
                }

                // Reached on both branches, only after the create or join has been started.
                availableSessions.Dispose();
            }
            catch (Exception exception)
            {
                if (availableSessions != null)
                    availableSessions.Dispose();
                screen = new NetworkErrorScreen(exception);
            }

            ScreenManager.AddScreen(screen, ControllingPlayer);
        }

        /// <summary>
        /// Event handler for when joining the network session has completed.
        /// </summary>
        void JoinSessionOperationCompleted(object sender, OperationCompletedEventArgs e)
        {
            try
            {
                // EndJoin raises any failure of the asynchronous join, which the catch below turns
                // into an error screen.
                NetworkSession networkSession = NetworkSession.EndJoin(e.AsyncResult);

                // The session component is created before the lobby is added.
                NetworkSessionComponent.Create(ScreenManager, networkSession);

                // The lobby is added with a null controlling player, so it is not tied to the
                // player who made the choice.
                ScreenManager.AddScreen(new LobbyScreen(networkSession), null);
            }
            catch (Exception exception)
            {
                NetworkErrorScreen screen = new NetworkErrorScreen(exception);

                ScreenManager.AddScreen(screen, ControllingPlayer);
            }
        }


        /// <summary>
        /// Event handler for when the Create menu entry is selected.
        /// </summary>
        void CreateSessionMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            try
            {
                IEnumerable<SignedInGamer> gamers =
                    NetworkSessionComponent.ChooseGamers(sessionType, ControllingPlayer.Value);

                NetworkSessionProperties properties = new NetworkSessionProperties();

                // Same property value as the quick-match create path.
                properties[0] = 0;

                // Same limits as the quick-match create path: 8 gamers and no private slots.
                IAsyncResult result =
                    NetworkSession.BeginCreate(sessionType, gamers, 
                                               8, 0, properties, null, null);

                NetworkBusyScreen screen = new NetworkBusyScreen(result);

                screen.OperationCompleted += CreateSessionOperationCompleted;

                ScreenManager.AddScreen(screen, ControllingPlayer);
            }
            catch (Exception exception)
            {
                // Create a menu screen to display the error.
                NetworkErrorScreen screen = new NetworkErrorScreen(exception);

                ScreenManager.AddScreen(screen, ControllingPlayer);
            }
        }


        /// <summary>
        /// Event handler for when creation of the network session has completed.
        /// </summary>
        void CreateSessionOperationCompleted(object sender, OperationCompletedEventArgs e)
        {
            // Host migration is enabled only for sessions created here. Joined sessions leave it
            // unchanged.
            try
            {
                // Create our session.
                NetworkSession networkSession = NetworkSession.EndCreate(e.AsyncResult);

                // Enable host migration
                networkSession.AllowHostMigration = true;

                NetworkSessionComponent.Create(ScreenManager, networkSession);

                ScreenManager.AddScreen(new LobbyScreen(networkSession), null);
            }
            catch (Exception exception)
            {
                NetworkErrorScreen screen = new NetworkErrorScreen(exception);

                ScreenManager.AddScreen(screen, ControllingPlayer);
            }
        }


        /// <summary>
        /// Event handler for when the Find Sessions menu entry is selected.
        /// </summary>
        void FindSessionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            try
            {
                // Search for sessions.
                IEnumerable<SignedInGamer> gamers =
                    NetworkSessionComponent.ChooseGamers(sessionType, ControllingPlayer.Value);

                IAsyncResult result = NetworkSession.BeginFind(sessionType, gamers, null, null, null);

                NetworkBusyScreen screen = new NetworkBusyScreen(result);

                screen.OperationCompleted += FindSessionsOperationCompleted;

                ScreenManager.AddScreen(screen, ControllingPlayer);
            }
            catch (Exception exception)
            {
                NetworkErrorScreen screen = new NetworkErrorScreen(exception);

                ScreenManager.AddScreen(screen, ControllingPlayer);
            }
        }


        /// <summary>
        /// Event handler for when the find sessions operation has completed.
        /// </summary>
        void FindSessionsOperationCompleted(object sender, OperationCompletedEventArgs e)
        {
            GameScreen screen;

            try
            {
                // Extract the list of available sessions from the game.
                AvailableNetworkSessionCollection availableSessions =
                    NetworkSession.EndFind(e.AsyncResult);

                // An empty collection is disposed here because nothing else uses it. A non-empty
                // one is handed to JoinSessionScreen, and this method does not dispose it.
                if (availableSessions.Count == 0)
                {
                    // If there are no sessions, show a message box to let
                    // the user know this has failed.
                    availableSessions.Dispose();

                    // false leaves out the A/B prompt because there is nothing to confirm.
                    screen = new MessageBoxScreen(Resources.NoSessionsFound, false);
                }
                else
                {
                    // Otherwise display the list of available matches.
                    screen = new JoinSessionScreen(availableSessions);
                }
            }
            catch (Exception exception)
            {
                screen = new NetworkErrorScreen(exception);
            }

            ScreenManager.AddScreen(screen, ControllingPlayer);
        }


    }
}
