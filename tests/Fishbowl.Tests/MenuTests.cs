/*
 * Each test builds a TestGame, drives it with key presses and menu choices, and checks which
 * screen is on top, the entry texts, private fields read by name, and the process-wide audio and
 * trial-mode state. Guide.SimulateTrialMode and SoundEffect.MasterVolume outlive a single game. A
 * test that changes either one sets it back before it ends. All but the first test start from
 * TestGame.AtMainMenu instead of pressing past the splash themselves.
 */
using System.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace Fishbowl.Tests
{
    /// <summary>
    /// The start, the main menu and the jobs reached from it that need no session.
    /// </summary>
    public class MenuTests
    {
        [Fact]
        public void StartShowsSplashWithMusicThenMainMenuOverBackground()
        {
            using (TestGame game = new TestGame())
            {
                game.Wait(0.6);
                // After the 0.6 seconds above, the splash is on top with Start Game as its only
                // entry, and the music is already playing.
                SplashScreen splash = game.Top<SplashScreen>();
                Assert.Equal(new[] { Resources.StartGame }, TestGame.EntryTexts(splash));
                Assert.Equal(MediaState.Playing, MediaPlayer.State);

                game.Press(Keys.Enter);

                Assert.Null(game.Top<SplashScreen>());
                Assert.IsType<MainMenuScreen>(game.TopScreen);
                // The background sits at the bottom of the screen stack under the menu and stays
                // active rather than hidden while the menu is on top.
                Assert.IsType<BackgroundScreen>(game.Screens.GetScreens()[0]);
                Assert.Equal(ScreenState.Active, game.Top<BackgroundScreen>().ScreenState);
            }
        }

        [Fact]
        public void MainMenuListsItsEntriesWrapsAroundAndGoesBackToSplash()
        {
            using (TestGame game = TestGame.AtMainMenu())
            {
                MainMenuScreen menu = game.Top<MainMenuScreen>();
                Assert.Equal(new[] { Resources.LocalMatch, Resources.PlayerMatch, Resources.SystemLink,
                                     Resources.Settings, Resources.Help, Resources.Buy, Resources.ExitGame },
                             TestGame.EntryTexts(menu));

                // Up from the first of the seven entries wraps to index 6, Exit Game, and Down
                // from there wraps back to index 0.
                game.Press(Keys.Up, 0);
                Assert.Equal(6, TestGame.Field<int>(menu, "selectedEntry"));
                game.Press(Keys.Down, 0);
                Assert.Equal(0, TestGame.Field<int>(menu, "selectedEntry"));

                game.Press(Keys.Escape);
                Assert.IsType<SplashScreen>(game.TopScreen);
                Assert.Null(game.Top<MainMenuScreen>());
            }
        }

        [Fact]
        public void BackgroundBubblesRise()
        {
            using (TestGame game = TestGame.AtMainMenu())
            {
                BubbleCollection bubbles = TestGame.Field<BubbleCollection>(game.Top<BackgroundScreen>(), "bubbles");
                game.Wait(3);
                // After three seconds, the background's bubble list, reached through the name of
                // its backing field, holds at least one bubble.
                Assert.NotEmpty(TestGame.Field<System.Collections.Generic.List<Bubble>>(bubbles, "<m_Bubbles>k__BackingField"));
            }
        }

        [Fact]
        public void PlayerMatchIsGreyedAndBuyIsRefusedWhileTheGameIsNotBought()
        {
            using (TestGame game = TestGame.AtMainMenu())
            {
                MainMenuScreen menu = game.Top<MainMenuScreen>();
                // Index 1 of menuEntries is Player Match, the second entry in the list asserted by
                // the main menu test.
                MenuEntry playerMatch = TestGame.Field<System.Collections.Generic.List<MenuEntry>>(menu, "menuEntries")[1];
                Assert.True(Guide.IsTrialMode);
                Assert.False(playerMatch.Enabled);

                // Choosing the greyed entry does nothing, so the same menu object stays on top.
                game.Choose(Resources.PlayerMatch);
                Assert.Same(menu, game.TopScreen);

                // In trial mode, Buy is answered with a gamer-privilege message box, and Enter
                // dismisses it back to the menu.
                game.Choose(Resources.Buy);
                MessageBoxScreen box = Assert.IsType<MessageBoxScreen>(game.TopScreen);
                Assert.Equal(Resources.ErrorGamerPrivilege, TestGame.Field<string>(box, "message"));
                game.Press(Keys.Enter);
                Assert.Same(menu, game.TopScreen);

                // Only a test's own call makes the game bought.
                Guide.SimulateTrialMode = false;
                try
                {
                    // Two frames let the menu see the bought state: Player Match turns enabled and
                    // Buy leaves the entry list.
                    game.Step(2);
                    Assert.True(playerMatch.Enabled);
                    Assert.DoesNotContain(Resources.Buy, TestGame.EntryTexts(menu));

                    // An offline profile is told it lacks what online play needs.
                    SessionTests.Profile();
                    game.Choose(Resources.PlayerMatch);
                    // The marketplace message box appears in place of the session screen, so no
                    // CreateOrFindSessionScreen is pushed.
                    Assert.Equal(Resources.ConfirmMarketplace, SessionTests.Message(game.TopScreen));
                    Assert.Null(game.Top<CreateOrFindSessionScreen>());
                }
                finally
                {
                    // Trial mode is process-wide, and other tests, such as the network error test
                    // that expects the trial message first, rely on it being on.
                    Guide.SimulateTrialMode = true;
                }
            }
        }

        [Fact]
        public void SettingsBarsFollowLeftAndRightAndSetTheVolumes()
        {
            using (TestGame game = TestGame.AtMainMenu())
            {
                game.Choose(Resources.Settings);
                SettingScreen settings = Assert.IsType<SettingScreen>(game.TopScreen);
                BarMenuEntry music = TestGame.Field<BarMenuEntry>(settings, "musicMenuEntry");
                BarMenuEntry effect = TestGame.Field<BarMenuEntry>(settings, "effectMenuEntry");
                // The music bar starts from the player's current volume as a rounded percentage,
                // while the effects bar starts full at 100.
                Assert.Equal((int)System.Math.Round(MediaPlayer.Volume * 100), music.Volume);
                Assert.Equal(100, effect.Volume);

                // One Left on the first entry, the music bar, leaves it at 40 and sets
                // MediaPlayer.Volume to 0.4.
                game.Press(Keys.Left, 0);
                Assert.Equal(40, music.Volume);
                Assert.Equal(0.4f, MediaPlayer.Volume, 3);

                game.Press(Keys.Down, 0);
                // Right at 100 leaves the effects bar at 100, so the bar stops at its top; one
                // Left then gives 90, which the master volume reads as 0.9.
                game.Press(Keys.Right, 0);
                Assert.Equal(100, effect.Volume);
                game.Press(Keys.Left, 0);
                Assert.Equal(0.9f, SoundEffect.MasterVolume, 3);
                // The master effect volume is global, so it goes back to full for the tests that
                // follow.
                SoundEffect.MasterVolume = 1;

                game.Press(Keys.Escape);
                Assert.IsType<MainMenuScreen>(game.TopScreen);
            }
        }

        [Fact]
        public void HelpOpensOverTheMenuAndEnterOrEscapeLeaves()
        {
            using (TestGame game = TestGame.AtMainMenu())
            {
                game.Choose(Resources.Help);
                Assert.IsType<HelpScreen>(game.TopScreen);
                game.Press(Keys.Enter);
                Assert.IsType<MainMenuScreen>(game.TopScreen);

                game.Choose(Resources.Help);
                game.Press(Keys.Escape);
                Assert.IsType<MainMenuScreen>(game.TopScreen);
            }
        }

        [Fact]
        public void ExitGameStopsTheMusicAndClosesTheGame()
        {
            using (TestGame game = TestGame.AtMainMenu())
            {
                bool exiting = false;
                game.Exiting += (sender, e) => exiting = true;

                game.Choose(Resources.ExitGame, 0);
                // One more frame lets the exit run, after which the music is stopped and the
                // Exiting handler has fired.
                game.RunOneFrame();

                Assert.Equal(MediaState.Stopped, MediaPlayer.State);
                Assert.True(exiting);
            }
        }
    }
}
