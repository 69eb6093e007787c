using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
 
namespace Fishbowl
{
    // The HelpScreen is brought up over the top of the main menu
    // screen, and shows the help picture until the user leaves it.
    class HelpScreen : MenuScreen
    {
        ContentManager content;
        Texture2D backgroundTexture;

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public HelpScreen()
            : base("")
        {
            // Both entries only close the screen, so any selection leaves help.
            MenuEntry menuEntry1 = new MenuEntry("");
            MenuEntry menuEntry2 = new MenuEntry("");
            menuEntry1.Selected += EntrySelected;
            menuEntry2.Selected += EntrySelected;

            MenuEntries.Add(menuEntry1);
            MenuEntries.Add(menuEntry2);
        }

        public override void LoadContent()
        {
            // The texture is loaded through the game's shared content manager, so it stays loaded
            // after this screen exits.
            backgroundTexture = ScreenManager.Game.Content.Load<Texture2D>("help");
        }

        #endregion
        /// <summary>
        /// Event handler for when a menu entry is selected.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Fishbowl.PlayerIndexEventArgs"/> instance containing the event data.</param>
        void EntrySelected(object sender, PlayerIndexEventArgs e)
        {
            this.ExitScreen();
        }
 
        /// <summary>
        /// Leaves the help screen when the user cancels.
        /// </summary>
        /// <param name="playerIndex">The player index.</param>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            this.ExitScreen();
        }
 
        /// <summary>
        /// Draws the help screen.
        /// </summary>
        /// <param name="gameTime">The <see cref="GameTime"/>.</param>
        public override void Draw(GameTime gameTime)
        {
            // Draw the menu first.
            base.Draw(gameTime);

            // Only draw the help picture when we are the active screen.
            if (ScreenState == ScreenState.Active)
            {
                // The picture is drawn only in the Active state, so it vanishes as soon as a
                // transition starts. The menu's batch was already ended in base.Draw, so the
                // picture needs its own batch. It is drawn after the menu and covers the whole
                // viewport.
                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
                SpriteFont font = ScreenManager.Menu;
                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
                Rectangle fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);
                // TransitionAlpha serves as a grey tint here rather than as alpha, so the picture
                // darkens instead of turning see-through.
                byte fade = TransitionAlpha;

                spriteBatch.Begin(blendState: BlendState.AlphaBlend);

                spriteBatch.Draw(backgroundTexture, fullscreen, new Color(fade, fade, fade));

                spriteBatch.End();
            }
        }
    }
}
