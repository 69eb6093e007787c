using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
 
namespace Fishbowl
{
    /// <summary>
    /// Base for screens that show a vertical list of MenuEntry items under a centred title, with
    /// wrap-around navigation.
    /// </summary>
    abstract class MenuScreen : GameScreen
    {
        protected IList<MenuEntry> MenuEntries
        {
            get { return menuEntries; }
        }
        List<MenuEntry> menuEntries = new List<MenuEntry>();
 
        /// <summary>
        /// The title banner that appears at the top of this menu screen.
        /// </summary>
        private string menuTitle;
         /// <summary>
		/// The index of the currently selected menu entry.
		/// </summary>
		protected int selectedEntry;
 
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="menuTitle">The title banner that appears at the top of this menu screen.</param>
        public MenuScreen(string menuTitle)
        {
            this.menuTitle = menuTitle;
            // Half a second to transition on.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
 
            // Half a second to transition off.
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }
 
 
        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        /// <param name="input">The <see cref="InputState"/>.</param>
        public override void HandleInput(InputState input)
        {
            // Move to the previous menu entry?
            if (input.IsMenuUp(ControllingPlayer))
            {
                // Moving up from the first entry wraps to the last. With no entries this leaves -1
                // and a later select throws, so a menu needs at least one entry.
                selectedEntry--;
 
                if (selectedEntry < 0)
                    selectedEntry = menuEntries.Count - 1;
            }
 
            // Move to the next menu entry?
            if (input.IsMenuDown(ControllingPlayer))
            {
                // Moving down from the last entry wraps to the first. If up and down both fire in
                // one frame, they cancel out.
                selectedEntry++;
 
                if (selectedEntry >= menuEntries.Count)
                    selectedEntry = 0;
            }

            PlayerIndex playerIndex;

            // Accept or cancel the menu?
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                // Select is checked first, so a frame that reports both select and cancel only
                // selects.
                OnSelectEntry(selectedEntry, playerIndex);
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }

        }


        /// <summary>
        /// Called when a menu entry is selected.  The default passes the
        /// selection on to the currently selected entry.
        /// </summary>
        protected virtual void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            // The entry itself decides whether to raise Selected.
            menuEntries[selectedEntry].OnSelectEntry(playerIndex);
        }
 
        /// <summary>
        /// Called when the player cancels the menu.  The
        /// default simply exits the screen.
        /// </summary>
        /// <param name="playerIndex">The player index.</param>
        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            ExitScreen();
        }

        
        /// <summary>
        /// Handler for when the user has cancelled the menu.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Fishbowl.PlayerIndexEventArgs"/> instance containing the event data.</param>
        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            // Matches the Selected event signature, so a menu entry can be wired to cancel this
            // screen.
            OnCancel(e.PlayerIndex);
        }


        /// <summary>
        /// Allows the screen the chance to let the menu entries to process updates.
        /// </summary>
        /// <param name="gameTime">
        /// Time passed since the last call to Update.
        /// </param>
        /// <param name="otherScreenHasFocus">
        /// Determines if another screen has been popped up over the top of this 
        /// screen or the previous screen.
        /// </param>
        /// <param name="coveredByOtherScreen">
        /// True if another screen is covering this screen, false otherwise.
        /// </param>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
 
            // Update each nested MenuEntry object.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                // With the IsActive guard, no entry counts as selected while another screen has
                // focus, so all entries fade back.
                bool isSelected = IsActive && (i == selectedEntry);
                menuEntries[i].Update(this, isSelected, gameTime);
            }
        }
        /// <summary>
        /// Draws the menu title and the menu entries.
        /// </summary>
        /// <param name="gameTime">The <see cref="GameTime"/>.</param>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Menu;
 
            Vector2 position = new Vector2(100, 150);
 
            // Slide the menu in and out during transitions.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);
 
            // Squaring eases the slide: halfway through a transition the offset is 0.25, which is
            // 64 px left while coming on or 128 px right while going off. The full range is 256 px
            // left on entry and 512 px right on exit.
            if (ScreenState == ScreenState.TransitionOn)
                position.X -= transitionOffset * 256;
            else
                position.X += transitionOffset * 512;

            // One Begin/End pair wraps all entries and the title, so entry Draw methods must not
            // begin a batch of their own.
            spriteBatch.Begin();
            // Draw each menu entry in turn.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];

                bool isSelected = IsActive && (i == selectedEntry);

                menuEntry.Draw(this, position, isSelected, gameTime);
                // Entries stack downward from (100, 150), each moved down by its own GetHeight.
                position.Y += menuEntry.GetHeight(this);
            }

            // Draw the menu title.
            Vector2 titlePosition = new Vector2(533, 80);
            // Using half the unscaled text size as the origin centres the title on (533, 80). The
            // 1.25 scale then grows it around that centre.
            Vector2 titleOrigin = font.MeasureString(menuTitle) / 2;
            Color titleColor = new Color(Color.DarkBlue, TransitionAlpha);
            float titleScale = 1.25f;
 
            // The title rises by up to 100 px as the transition offset grows.
            titlePosition.Y -= transitionOffset * 100;

            spriteBatch.DrawString(font, menuTitle, titlePosition, titleColor, 0,
                                   titleOrigin, titleScale, SpriteEffects.None, 0);
            spriteBatch.End();



        }
    }
}
