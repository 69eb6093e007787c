using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
 
namespace Fishbowl
{
    /// <summary>
    /// A menu entry with a volume bar drawn 50 px to the right of its text.
    /// </summary>
    class BarMenuEntry : MenuEntry
    {
        /// <summary>
        /// Gets or sets the volume.
        /// </summary>
        /// <value>The volume.</value>
        public int Volume { get; set; }

        /// <summary>
        /// Gets or sets the frame.
        /// </summary>
        /// <value>The frame.</value>
        public Texture2D Frame { get; set; }

        /// <summary>
        /// Gets or sets the bar.
        /// </summary>
        /// <value>The bar.</value>
        public Texture2D Bar { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BarMenuEntry"/> class.
        /// </summary>
        /// <param name="text">The text.</param>
        public BarMenuEntry(string text) : base(text) { }
        
        public override void Draw(MenuScreen screen, Vector2 position, bool isSelected, GameTime gameTime)
        {
            base.Draw(screen, position, isSelected, gameTime);
 
            ScreenManager screenManager = screen.ScreenManager;
            SpriteBatch spriteBatch = screenManager.SpriteBatch;
            SpriteFont font = screenManager.Menu;
 
            // The bar uses the same colour rule as the text, so it greys out along with a disabled
            // entry.
            Color color = isSelected ? Forground : Background;
            if (!Enabled)
                color = Disabled;

            Vector2 textSize = font.MeasureString(Text);
            // Volume is the bar width in pixels; for example, Volume 80 draws an 80×10 bar. The
            // bar starts 2 px inside the frame on both axes.
            spriteBatch.Draw(Bar, new Rectangle(System.Convert.ToInt32(position.X + textSize.X + 50+2), System.Convert.ToInt32(position.Y + 2), Volume, 10), color);
            // The frame is drawn after the bar so its outline sits on top.
            spriteBatch.Draw(Frame, new Vector2(System.Convert.ToInt32(position.X + textSize.X + 50), System.Convert.ToInt32(position.Y)), color);
        
        }
    }
}
