/*
 * Shows the end-of-round results as a popup over the underwater backdrop, naming the winner and
 * listing every other gamer with their points. The constructor reads the game type from the
 * session and stops all gamepad vibration. LoadContent gives each gamer's Fish its texture before
 * Draw uses it. Only the host can end the game with select, and any local gamer can leave with
 * cancel. Update then moves every client to the lobby once the session state turns to Lobby.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Input;

namespace Fishbowl
{
    public class RoundOverScreen : GameScreen
    {
        #region Fields

        ContentManager content;
        NetworkSession networkSession;
        byte winner;

        Texture2D background;
        Texture2D rock1;
        Texture2D plants;
        Texture2D treasure;

        Texture2D okButton;
        Texture2D cancelButton;
        #endregion GameScreens

        GameType Type;

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public RoundOverScreen(NetworkSession networkSession, byte winner)
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(1.0);

            this.networkSession = networkSession;
            this.winner = winner;

            // Because this is a popup, ScreenManager.Update does not mark the screens beneath it
            // as covered.
            IsPopup = true;

            // networkSession must not be null, because this line reads its first session property.
            // The value is cast to GameType and decides in Draw whether colours come from
            // single-player or team layout.
            Type = (GameType)(networkSession.SessionProperties[0].Value);

            // Stop Vibration on all accounts.
            GamePad.SetVibration(PlayerIndex.One, 0.0f, 0.0f);
            GamePad.SetVibration(PlayerIndex.Two, 0.0f, 0.0f);
            GamePad.SetVibration(PlayerIndex.Three, 0.0f, 0.0f);
            GamePad.SetVibration(PlayerIndex.Four, 0.0f, 0.0f);
        }


        /// <summary>
        /// Load graphics content for the game screen.
        /// </summary>
        public override void LoadContent()
        {
            // The manager is created only on the first load, so a repeated LoadContent call reuses
            // it.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            background = content.Load<Texture2D>(@"backgrounds\background");
            rock1 = content.Load<Texture2D>(@"backgrounds\rock1");
            plants = content.Load<Texture2D>(@"backgrounds\plants");
            treasure = content.Load<Texture2D>(@"treasure");

            okButton = content.Load<Texture2D>("ButtonA");
            cancelButton = content.Load<Texture2D>("ButtonB");

            // Load fish textures
            foreach (NetworkGamer gamer in networkSession.AllGamers)
            {
                Fish fish = gamer.Tag as Fish;

                // Every gamer's Tag must hold a Fish, since the as-cast result is used unchecked.
                // A TextureID of 3, for example, loads "fish\fish3".
                fish.Texture = content.Load<Texture2D>(String.Format(@"fish\fish{0}", fish.TextureID));
            }

            // Once the load has finished, we use ResetElapsedTime to tell the game's
            // timing mechanism that we have just finished a very long frame, and that
            // it should not try to catch up.
            ScreenManager.Game.ResetElapsedTime();
        }


        /// <summary>
        /// Unload graphics content used by the game screen.
        /// </summary>
        public override void UnloadContent()
        {
            // This releases every asset loaded through this screen's manager, including the fish
            // textures now stored on the gamers' Fish objects.
            content.Unload();
        }


        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the state of this game screen.
        /// </summary>
        public override void Update(GameTime gameTime,
                                    bool otherScreenHasFocus,
                                    bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Go back to the lobby once the session has returned
            // to the lobby state (the host ended the round).
            if ((networkSession != null) && !IsExiting &&
                (networkSession.SessionState == NetworkSessionState.Lobby))
            {
                // This runs on every client, the host included, once the session state becomes
                // Lobby. That happens after the host calls EndGame in HandleInput.
                LoadingScreen.Load(ScreenManager, true, null,
                                    new BackgroundScreen(),
                                    new LobbyScreen(networkSession));
            }
        }


        /// <summary>
        /// Responds to user input, changing the game state accordingly.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            PlayerIndex index;

            // Only local gamers are checked. The host may either continue or leave, while other
            // gamers may only leave.
            foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
            {
                if (gamer.IsHost)
                {
                    if (input.IsMenuSelect(gamer.SignedInGamer.PlayerIndex, out index))
                    {
                        // Ending the game returns the session to the Lobby state, which Update
                        // picks up to load the lobby screen.
                        networkSession.EndGame();
                    }

                    if (input.IsMenuCancel(gamer.SignedInGamer.PlayerIndex, out index))
                    {
                        NetworkSessionComponent.LeaveSession(ScreenManager, gamer.SignedInGamer.PlayerIndex);
                    }
                }
                else
                {
                    if (input.IsMenuCancel(gamer.SignedInGamer.PlayerIndex, out index))
                    {
                        NetworkSessionComponent.LeaveSession(ScreenManager, gamer.SignedInGamer.PlayerIndex);
                    }
                }
            }
        }


        /// <summary>
        /// Draws the gameplay screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            // The title-safe edges anchor the button prompts to the bottom-right corner.
            int top = viewport.TitleSafeArea.Top;
            int left = viewport.TitleSafeArea.Left;
            int right = viewport.TitleSafeArea.Right;
            int bottom = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.Bottom;

            SpriteFont font = ScreenManager.Menu;
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin();

            spriteBatch.Draw(background, new Vector2(0, 0), Color.White);
            spriteBatch.Draw(rock1, new Vector2(0, 0), Color.White);
            spriteBatch.Draw(treasure, new Vector2(0, 480), Color.White);
            spriteBatch.Draw(plants, new Vector2(900, 20), Color.White);

            // Only non-winners advance i, so the list has no gap for the winner. If A won and B
            // and C follow, B's icon sits at top and C's at top + 100, with their text 30 pixels
            // lower.
            int i = 0;

            foreach (NetworkGamer gamer in networkSession.AllGamers)
            {
                Fish fish = gamer.Tag as Fish;

                // The winner is matched by the gamer's Id against the byte passed to the
                // constructor.
                if (gamer.Id == winner)
                {
                    string text = gamer.Gamertag;

                    // Single-player games use dark blue. Otherwise the fish's team picks the
                    // colour, and any group other than Blue is drawn as red.
                    if (Type == GameType.Single)
                    {
                        spriteBatch.DrawString(font, "Winner", new Vector2(100, 250), Color.DarkBlue);
                        spriteBatch.DrawString(font, text, new Vector2(100, 300), Color.DarkBlue);
                    }
                    else if (fish.Group == Team.Blue)
                    {
                        spriteBatch.DrawString(font, "Winner Blue Team", new Vector2(100, 250), Color.Blue);
                        spriteBatch.DrawString(font, text, new Vector2(100, 300), Color.Blue);
                    }
                    else
                    {
                        spriteBatch.DrawString(font, "Winner Red Team", new Vector2(100, 250), Color.Red);
                        spriteBatch.DrawString(font, text, new Vector2(100, 300), Color.Red);
                    }

                    // The winner's fish is stretched into a 100-by-100 square, unlike the others,
                    // which are drawn at their native size.
                    spriteBatch.Draw(fish.Texture, new Rectangle(100, 100, 100, 100), Color.White);
                }
                else
                {
                    // Non-winners show their points, while the winner's line shows only the
                    // gamertag.
                    string text = gamer.Gamertag + " - " + fish.Points;

                    if (Type == GameType.Single)
                    {
                        spriteBatch.DrawString(font, text, new Vector2(620, (i * 100) + top + 30), Color.White);
                    }
                    else if (fish.Group == Team.Blue)
                    {
                        spriteBatch.DrawString(font, text, new Vector2(620, (i * 100) + top + 30), Color.Blue);
                    }
                    else
                    {
                        spriteBatch.DrawString(font, text, new Vector2(620, (i * 100) + top + 30), Color.Red);
                    }

                    spriteBatch.Draw(fish.Texture, new Vector2(500, (i * 100) + top), Color.White);
                    i++;
                }
            }

            // The Continue prompt appears only on the host, matching HandleInput, where only the
            // host's select ends the game.
            if (networkSession.IsHost)
            {
                spriteBatch.Draw(okButton, new Rectangle(right - 40, bottom - 60, 30, 30), Color.White);
                spriteBatch.DrawString(font, Resources.Continue, new Vector2(right - 220, bottom - 64), Color.White);
            }

            // Every gamer sees the leave prompt, placed 30 pixels below the host's Continue
            // prompt.
            spriteBatch.Draw(cancelButton, new Rectangle(right - 40, bottom - 30, 30, 30), Color.White);
            spriteBatch.DrawString(font, Resources.LeaveSession, new Vector2(right - 330, bottom - 34), Color.White);

            spriteBatch.End();
        }
        #endregion GameScreens
    }
}
