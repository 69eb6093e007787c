#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

#endregion

namespace Fishbowl
{
    /// <summary>
    /// The title screen shown at startup, with a single entry
    /// that leads on to the main menu.
    /// </summary>
    internal class SplashScreen : MenuScreen
    {
        #region Fields
        ContentManager content;
        Texture2D backgroundTexture;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructor initializes the splash menu.
        /// </summary>
        public SplashScreen()
            : base("")
        {
            // Create our menu entries.
            MenuEntry splashEntry = new MenuEntry(Resources.StartGame);


            splashEntry.Selected += EntrySelected;

            MenuEntries.Add(splashEntry);

            // Marks every signed-in gamer as at the menu while the title is up.
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                gamer.Presence.PresenceMode = GamerPresenceMode.AtMenu;
            }
        }


        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {
            // The content manager is only created once, so a second LoadContent reuses it instead
            // of leaking a new one.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            backgroundTexture = content.Load<Texture2D>("title");

            ScreenManager.StartMusic();
        }


        /// <summary>
        /// Unload graphics content used by the game.
        /// </summary>
        public override void UnloadContent()
        {
            // Releases the title texture along with anything else this screen's own content
            // manager loaded.
            content.Unload();
        }

        #endregion

        #region Handle Input


        /// <summary>
        /// Event handler for when the Splash menu entry is selected.
        /// </summary>
        void EntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The background is added before the main menu so it sits underneath it. This screen
            // exits only after both are queued, so the screen stack is never empty.
            ScreenManager.AddScreen(new BackgroundScreen(), null);
            ScreenManager.AddScreen(new MainMenuScreen(), null);
            ExitScreen();
        }

        /// <summary>
        /// Cancelling the splash screen does nothing.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
        }

        #endregion

        #region Draw

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Menu;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle bounds = new Rectangle(0, 0, viewport.Width, viewport.Height);


            // The background fades with the screen transition by scaling its colour, since the
            // blend mode ignores alpha.
            byte alpha = TransitionAlpha;

            // Drawn without blending because the title image covers the whole viewport.
            spriteBatch.Begin(blendState: BlendState.Opaque);

            // Draw the title background image.
            spriteBatch.Draw(backgroundTexture, bounds, new Color(alpha, alpha, alpha));

            spriteBatch.End();

            // Menu entries are drawn after and on top of the background.
            base.Draw(gameTime);

        }
        #endregion
    }
}
