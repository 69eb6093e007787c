/*
 * Represents one line of a menu: its text, three colours, an enabled flag and a Selected event.
 * Each frame the owning MenuScreen calls Update, which moves selectionFade toward the selected
 * state, then calls Draw, which uses that fade to pulse the text's size. After drawing, the screen
 * adds GetHeight to its Y position before placing the next entry.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
 
namespace Fishbowl
{
    class MenuEntry
    {
        private string text;
        /// <summary>
        /// Kept between 0 (fully deselected) and 1 (fully selected) by the clamps in Update.
        /// </summary>
        float selectionFade;
 
 
        public string Text
        {
            get { return text; }
            set { text = value; }
        }
 
        public Color Background { get; set; }
 
        public Color Forground { get; set; }
 
        public Color Disabled { get; set; }
 
        public bool Enabled { get; set; }
 
 
        public event EventHandler<PlayerIndexEventArgs> Selected;
 
        /// <summary>
        /// The event is raised only while the entry is enabled, so a disabled entry ignores
        /// selection silently.
        /// </summary>
        protected internal virtual void OnSelectEntry(PlayerIndex playerIndex)
        {
            if (Enabled && Selected != null)
                Selected(this, new PlayerIndexEventArgs(playerIndex));
        }
 
        public event EventHandler Updating;
 
        public MenuEntry(string text, bool enabled)
        {
            this.Enabled = enabled;
            this.text = text;
            this.Background = Color.White;
            this.Forground = Color.DarkBlue;
            this.Disabled = Color.Gray;
        }
        public MenuEntry(string text)
        {
            this.Enabled = true;
            this.text = text;
            this.Background = Color.White;
            this.Forground = Color.DarkBlue;
            this.Disabled = Color.Gray;
        }
 
        /// <summary>
        /// The fade moves at 4 units per second, so a full change takes a quarter second; at 60
        /// frames per second each frame adds about 0.0167 × 4 ≈ 0.067, about 15 frames.
        /// </summary>
        public virtual void Update(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            // When the menu selection changes, entries gradually fade between
            // their selected and deselected appearance, rather than instantly
            // popping to the new state.
            float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;
 
            if (isSelected)
                selectionFade = Math.Min(selectionFade + fadeSpeed, 1);
            else
                selectionFade = Math.Max(selectionFade - fadeSpeed, 0);
 
            // Raised on every update, whether or not the selection changed.
            if (Updating != null)
                Updating(this, EventArgs.Empty);
        }
        public virtual void Draw(MenuScreen screen, Vector2 position, bool isSelected, GameTime gameTime)
        {
            Color color = isSelected ? Forground : Background;
            if (!Enabled)
                color = Disabled;
            
            // Pulsate the size of the selected menu entry.
            double time = gameTime.TotalGameTime.TotalSeconds;
 
            // Sin ranges from -1 to 1, so pulsate runs from 0 to 2, and scale runs from 1 to 1.1
            // when selectionFade is 1; at fade 0 the scale stays exactly 1.
            float pulsate = (float)Math.Sin(time * 6) + 1;
 
            float scale = 1 + pulsate * 0.05f * selectionFade;
 
            // Modify the alpha to fade text out during transitions.
            color = new Color(color.R, color.G, color.B, screen.TransitionAlpha);
 
            // Draw text, centered on the middle of each line.
            ScreenManager screenManager = screen.ScreenManager;
            SpriteBatch spriteBatch = screenManager.SpriteBatch;
            SpriteFont font = screenManager.Menu;
 
            // Half the line spacing as the vertical origin centres each line of text on
            // position.Y.
            Vector2 origin = new Vector2(0, font.LineSpacing / 2);
 
            spriteBatch.DrawString(font, text, position, color, 0,
                                   origin, scale, SpriteEffects.None, 0);
        }
        /// <summary>
        /// The screen advances this far between entries, so subclasses with taller content can
        /// override it.
        /// </summary>
        public virtual int GetHeight(MenuScreen screen)
        {
            return screen.ScreenManager.Menu.LineSpacing;
        }
    }
}
