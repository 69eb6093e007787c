/*
 * Covers the network side of the menus: creating a Local match, the lobby's keys, the pause menu,
 * System Link searches and joins against a host session the test opens itself, and the message
 * each network failure maps to. The static helpers here are shared with the other test classes.
 * They pick menu entries, read a screen's session or message by field name, sign in the keyboard's
 * profile on player one and sign the others out, and set a System Link port. The game never
 * updates a session the test creates itself, so each wait on such a session passes that session's
 * Update to run every frame.
 */
using System;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace Fishbowl.Tests
{
    /// <summary>
    /// Signing in, creating, finding and joining sessions, the lobby, pausing, leaving, and the
    /// errors and messages on the way.
    /// </summary>
    public class SessionTests
    {
        /// <summary>
        /// Local Network Match, then its Create entry, as a player picks them.
        /// </summary>
        internal static LobbyScreen CreateLocalMatch(TestGame game)
        {
            // A Local match offers only Create and Back.
            game.Choose(Resources.LocalMatch);
            Assert.Equal(new[] { Resources.CreateMatch, Resources.Back },
                         TestGame.EntryTexts(game.Top<CreateOrFindSessionScreen>()));
            game.Choose(Resources.CreateMatch, 0);
            // Creating is asynchronous, so frames run until the lobby is pushed, and a further 0.6
            // seconds pass before the lobby is returned.
            game.Until(() => game.Top<LobbyScreen>() != null);
            game.Wait(0.6);
            return game.Top<LobbyScreen>();
        }

        internal static NetworkSession SessionOf(GameScreen screen)
        {
            return TestGame.Field<NetworkSession>(screen, "networkSession");
        }

        /// <summary>
        /// The keyboard's profile, which another machine's session in this process shares.
        /// </summary>
        internal static SignedInGamer Profile()
        {
            // Sign-in is shown only when player one has no profile, so repeated calls return the
            // same signed-in gamer.
            if (Gamer.SignedInGamers[PlayerIndex.One] == null)
                Guide.ShowSignIn(1, false);
            return Gamer.SignedInGamers[PlayerIndex.One];
        }

        /// <summary>
        /// Signs out every profile but the keyboard's: nothing in the game signs one out, so the
        /// later tests' matches would take them.
        /// </summary>
        internal static void SignOutOthers()
        {
            // ToList copies the matching gamers first, because removing from SignedInGamers while
            // the lazy Where still enumerates it would break the loop. Remove is not public, so it
            // is invoked through reflection.
            foreach (SignedInGamer gamer in Gamer.SignedInGamers.Where(g => g.PlayerIndex != PlayerIndex.One).ToList())
                typeof(GamerCollection<SignedInGamer>).GetMethod("Remove", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(Gamer.SignedInGamers, new object[] { gamer });
        }

        /// <summary>
        /// Each test talks System Link on a port of its own.
        /// </summary>
        internal static void UsePort(int port)
        {
            // Each System Link test sets this before building its TestGame and uses its own
            // number, 14301 to 14305.
            Environment.SetEnvironmentVariable("FISHBOWL_SYSTEMLINK_PORT", port.ToString());
        }

        internal static string Message(GameScreen box)
        {
            return TestGame.Field<string>(box, "message");
        }

        [Fact]
        public void LocalMatchSignsInTheKeyboardsProfileAndCreateReachesTheLobby()
        {
            using (TestGame game = TestGame.AtMainMenu())
            {
                // The Local session holds only the keyboard's gamer on player one, and the lobby
                // has already given that gamer a Fish as its tag.
                NetworkSession session = SessionOf(CreateLocalMatch(game));

                Assert.Equal(NetworkSessionType.Local, session.SessionType);
                LocalNetworkGamer gamer = Assert.Single(session.LocalGamers);
                Assert.Equal(PlayerIndex.One, gamer.SignedInGamer.PlayerIndex);
                Assert.IsType<Fish>(gamer.Tag);

                // The joined message shows, then fades away.
                var messages = TestGame.Field<System.Collections.Generic.List<string>>(
                    game.Components.OfType<MessageDisplayComponent>().Single(), "messages");
                // The join message starts with the gamertag, and 5.1 seconds later the message
                // list is empty.
                Assert.StartsWith(gamer.Gamertag + " joined on ", Assert.Single(messages));
                game.Wait(5.1);
                Assert.Empty(messages);

                // A second profile signs in on the frame before the lobby sends every fish: it
                // joins with its fish in the next frame.
                LobbyScreen lobby = game.Top<LobbyScreen>();
                // Waiting for the counter to read 19 puts the sign-in just before a send, so a
                // single Step shows whether the new gamer got its fish in time.
                game.Until(() => TestGame.Field<int>(lobby, "framesSinceLastSend") == 19);
                try
                {
                    Guide.ShowSignIn(1, false);
                    game.Step();
                    Assert.Equal(2, session.LocalGamers.Count);
                    Assert.IsType<Fish>(session.LocalGamers[1].Tag);
                }
                finally
                {
                    // The second profile is signed out even if an assertion fails, so later
                    // matches start with the keyboard's gamer alone.
                    SignOutOthers();
                }
            }
        }

        [Fact]
        public void LobbyPicksFishReadiesSwitchesTypeAndTeamsAndLeavesWithConfirm()
        {
            using (TestGame game = TestGame.AtMainMenu())
            {
                LobbyScreen lobby = CreateLocalMatch(game);
                NetworkSession session = SessionOf(lobby);
                LocalNetworkGamer gamer = session.LocalGamers[0];
                Fish fish = (Fish)gamer.Tag;

                int fishId = fish.TextureID;
                game.Press(Keys.Right, 0);
                // Right moves to the next of 12 textures and wraps, so 5 becomes 6 and 12 becomes
                // 12 % 12 + 1 = 1; Left undoes the move.
                Assert.Equal(fishId % 12 + 1, fish.TextureID);
                game.Press(Keys.Left, 0);
                Assert.Equal(fishId, fish.TextureID);

                game.Press(Keys.Y, 0);
                // Y sets session property 0 to 1 and puts the fish on Blue. Up and Down switch it
                // between Red and Blue, and X sets the property back to 0.
                Assert.Equal(1, session.SessionProperties[0]);
                Assert.Equal(Team.Blue, fish.Group);
                game.Press(Keys.Up, 0);
                Assert.Equal(Team.Red, fish.Group);
                game.Press(Keys.Down, 0);
                Assert.Equal(Team.Blue, fish.Group);
                game.Press(Keys.X, 0);
                Assert.Equal(0, session.SessionProperties[0]);

                // Enter readies the gamer; the first Escape only clears readiness, and the lobby
                // stays on top.
                game.Press(Keys.Enter, 0);
                Assert.True(gamer.IsReady);
                game.Press(Keys.Escape, 0);
                Assert.False(gamer.IsReady);
                Assert.Same(lobby, game.TopScreen);

                // A second Escape asks to end the session. Confirming disposes the session,
                // removes the NetworkSessionComponent from the game and returns to the main menu.
                game.Press(Keys.Escape);
                MessageBoxScreen confirm = Assert.IsType<MessageBoxScreen>(game.TopScreen);
                Assert.Equal(Resources.ConfirmEndSession, Message(confirm));
                game.Press(Keys.Enter, 1.2);

                Assert.IsType<MainMenuScreen>(game.TopScreen);
                Assert.True(session.IsDisposed);
                Assert.Empty(game.Components.OfType<NetworkSessionComponent>());
            }
        }

        [Fact]
        public void PauseOffersResumeReturnToLobbyAndEndSession()
        {
            using (TestGame game = TestGame.AtMainMenu())
            {
                NetworkGameplayScreen gameplay = GameplayTests.StartLocalRound(game);

                // The pause menu lists three entries, and Resume pops back to the same gameplay
                // screen object.
                game.Press(Keys.Escape);
                PauseMenuScreen pause = Assert.IsType<PauseMenuScreen>(game.TopScreen);
                Assert.Equal(new[] { Resources.ResumeGame, Resources.ReturnToLobby, Resources.EndSession },
                             TestGame.EntryTexts(pause));
                game.Choose(Resources.ResumeGame);
                Assert.Same(gameplay, game.TopScreen);

                game.Press(Keys.Escape);
                // Return to Lobby puts the session back in its Lobby state with the lobby on top.
                game.Choose(Resources.ReturnToLobby, 1.2);
                LobbyScreen lobby = Assert.IsType<LobbyScreen>(game.TopScreen);
                Assert.Equal(NetworkSessionState.Lobby, SessionOf(lobby).SessionState);

                // A new round is started from the lobby so that End Session can be checked too; it
                // asks the same confirmation as leaving the lobby.
                gameplay = GameplayTests.StartRound(game);
                game.Press(Keys.Escape);
                game.Choose(Resources.EndSession);
                Assert.Equal(Resources.ConfirmEndSession, Message(game.TopScreen));
                game.Press(Keys.Enter, 1.2);
                Assert.IsType<MainMenuScreen>(game.TopScreen);
                Assert.True(SessionOf(gameplay).IsDisposed);
            }
        }

        [Fact]
        public void SystemLinkFindWithNoHostSaysNoSessionsFound()
        {
            UsePort(14301);
            using (TestGame game = TestGame.AtMainMenu())
            {
                game.Choose(Resources.SystemLink);
                // System Link adds Find Sessions between Create and Back, which a Local match does
                // not offer.
                Assert.Equal(new[] { Resources.CreateMatch, Resources.FindSessions, Resources.Back },
                             TestGame.EntryTexts(game.Top<CreateOrFindSessionScreen>()));
                game.Choose(Resources.FindSessions, 0);
                // The search runs behind a busy screen, and frames run until a message box
                // reporting no sessions tops the stack.
                Assert.IsType<NetworkBusyScreen>(game.TopScreen);
                game.Until(() => game.TopScreen is MessageBoxScreen);
                Assert.Equal(Resources.NoSessionsFound, Message(game.TopScreen));
            }
        }

        [Fact]
        public void JoiningASessionThatHasStartedSaysItCannotBeJoined()
        {
            UsePort(14302);
            using (NetworkSession host = NetworkSession.Create(NetworkSessionType.SystemLink,
                       new[] { Profile() }, 8, 0, new NetworkSessionProperties()))
            using (TestGame game = TestGame.AtMainMenu())
            {
                // The host starts its game before the search, so its session is still found but
                // can no longer be joined.
                host.StartGame();
                game.Choose(Resources.SystemLink);
                game.Choose(Resources.FindSessions, 0);
                // The host session belongs to the test, so host.Update is passed along to run in
                // each waiting frame.
                game.Until(() => game.TopScreen is JoinSessionScreen, host.Update);
                game.Wait(0.6);

                JoinSessionScreen join = (JoinSessionScreen)game.TopScreen;
                // The entry shows the host's gamertag with its gamer count out of the 8 slots
                // passed to Create, so one gamer gives "(1/8)".
                string entry = Profile().Gamertag + " (1/8)";
                Assert.Equal(new[] { entry, Resources.Back }, TestGame.EntryTexts(join));
                game.Choose(entry, 0);
                game.Until(() => game.TopScreen is NetworkErrorScreen, host.Update);
                Assert.Equal(Resources.ErrorSessionNotJoinable, Message(game.TopScreen));
            }
        }

        [Fact]
        public void TheHostEndingTheSessionTakesTheOthersToTheMainMenuWithTheReason()
        {
            UsePort(14303);
            using (NetworkSession host = NetworkSession.Create(NetworkSessionType.SystemLink,
                       new[] { Profile() }, 8, 0, new NetworkSessionProperties()))
            using (TestGame game = TestGame.AtMainMenu())
            {
                host.SessionProperties[0] = 0;
                game.Choose(Resources.SystemLink);
                game.Choose(Resources.FindSessions, 0);
                game.Until(() => game.TopScreen is JoinSessionScreen, host.Update);
                game.Wait(0.6);
                game.Choose(Profile().Gamertag + " (1/8)", 0);
                game.Until(() => game.TopScreen is LobbyScreen, host.Update);
                NetworkSession session = SessionOf(game.TopScreen);
                // Both sides must count two gamers before the host leaves, which means the join
                // has finished on each side.
                game.Until(() => session.AllGamers.Count == 2 && host.AllGamers.Count == 2, host.Update);

                // Disposing the host ends the session under the game. The game falls back to the
                // main menu, shows the host-ended reason and has its own session disposed.
                host.Dispose();
                game.Until(() => game.TopScreen is MessageBoxScreen);
                Assert.Equal(Resources.ErrorHostEndedSession, Message(game.TopScreen));
                Assert.NotNull(game.Top<MainMenuScreen>());
                Assert.True(session.IsDisposed);
            }
        }

        [Fact]
        public void NetworkErrorsEachGiveTheirOwnMessage()
        {
            // Each error screen is built directly, without a game, and the helper reads the
            // message that screen chose for the exception.
            Func<Exception, string> message = exception => Message(new NetworkErrorScreen(exception));

            // The same privilege exception reads as the trial-mode message while the game is a
            // trial, and as the privilege message once it is bought.
            Assert.Equal(Resources.ErrorTrialMode, message(new GamerPrivilegeException()));
            Guide.SimulateTrialMode = false;
            try
            {
                Assert.Equal(Resources.ErrorGamerPrivilege, message(new GamerPrivilegeException()));
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }

            Assert.Equal(Resources.ErrorSessionFull,
                         message(new NetworkSessionJoinException(NetworkSessionJoinError.SessionFull)));
            Assert.Equal(Resources.ErrorSessionNotFound,
                         message(new NetworkSessionJoinException(NetworkSessionJoinError.SessionNotFound)));
            Assert.Equal(Resources.ErrorNetworkNotAvailable, message(new NetworkNotAvailableException()));
            Assert.Equal(Resources.ErrorNetwork, message(new NetworkException()));
            // An exception of a type not listed here falls through to the unknown-error message.
            Assert.Equal(Resources.ErrorUnknown, message(new InvalidOperationException()));
        }

        [Fact]
        public void AnAcceptedInviteLeavesTheSessionAndReportsTheRefusal()
        {
            using (TestGame game = TestGame.AtMainMenu())
            {
                NetworkSession session = SessionOf(CreateLocalMatch(game));

                // The invite is raised directly on the screen manager, and the current session is
                // disposed at once, before any frame runs.
                NetworkSessionComponent.InviteAccepted(game.Screens, new InviteAcceptedEventArgs(Profile(), false));

                Assert.True(session.IsDisposed);
                game.Until(() => game.TopScreen is NetworkErrorScreen);
                // The game is still a trial, so the trial message is shown over the main menu.
                Assert.Equal(Resources.ErrorTrialMode, Message(game.TopScreen));
                Assert.NotNull(game.Top<MainMenuScreen>());
            }
        }
    }
}
