namespace Fishbowl
{
    #region Using Statements

    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;

    #endregion

    /// <summary>
    /// A popup message box screen, used to display "are you sure?"
    /// confirmation messages.
    /// </summary>
    class MessageBoxScreen : GameScreen
    {
        #region Fields

        Vector2 location;
        Vector2 textPosition;
        bool confirmation;
        string message;
        Texture2D okButton;
        Texture2D cancelButton;
        Texture2D gradientTexture;

        #endregion
        #region Events

        public event EventHandler<PlayerIndexEventArgs> Accepted;
        public event EventHandler<PlayerIndexEventArgs> Cancelled;
        /// <summary>
        /// origin is the top-left of the background texture, and center is the point the message
        /// text is centered on.
        /// </summary>
        Vector2 origin = new Vector2(290, 270);
        Vector2 center = new Vector2(635, 350);

        #endregion


        #region Initialization
        /// <summary>
        /// Constructor automatically includes the standard "A=ok, B=cancel"
        /// usage text prompt.
        /// </summary>
        public MessageBoxScreen(string message)
            : this(message, true)
        { }

        /// <summary>
        /// Constructor lets the caller specify whether to include the standard
        /// "A=ok, B=cancel" usage text prompt.
        /// </summary>
        public MessageBoxScreen(string message, bool includeUsageText)
        {
            confirmation = includeUsageText;
            this.message = message;
            // The button row is laid out relative to this point, inset 20 right and 10 down from
            // the background.
            location = new Vector2(origin.X + 20, origin.Y + 10);
            // The screens underneath stay visible, and Draw darkens them.
            IsPopup = true;
            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        /// <summary>
        /// Loads graphics content for this screen. This uses the shared ContentManager
        /// provided by the Game class, so the content will remain loaded forever.
        /// Whenever a subsequent MessageBoxScreen tries to load this same content,
        /// it will just get back another reference to the already loaded data.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;

            gradientTexture = content.Load<Texture2D>("msg");


            okButton = content.Load<Texture2D>("ButtonA");
            cancelButton = content.Load<Texture2D>("ButtonB");

            // Keep the text in the middle of the box.
            SpriteFont font = ScreenManager.Message;
            // Half the text size is subtracted from center to center the text. Example: text
            // 200×40 lands at (535, 330).
            Vector2 halfTextSize = font.MeasureString(message) / 2;
            textPosition = new Vector2(center.X - halfTextSize.X, center.Y - halfTextSize.Y);
        }

        #endregion


        #region Handle Input

        /// <summary>
        /// Responds to user input, accepting or cancelling the message box.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;
            
            // We pass in our ControllingPlayer, which may either be null (to
            // accept input from any player) or a specific index. If we pass a null
            // controlling player, the InputState helper returns to us which player
            // actually provided the input. We pass that through to our Accepted and
            // Cancelled events, so they can tell which player triggered them.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                
                // Handlers run before ExitScreen, so they can add screens while this one is still
                // present.
                if (Accepted != null)
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));

                // Both buttons dismiss the box even when no prompt is shown or no handler is
                // attached.
                ExitScreen();
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                if (Cancelled != null)
                    Cancelled(this, new PlayerIndexEventArgs(playerIndex));

                ExitScreen();
            }
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws the message box.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Darken down any other screens that were drawn beneath the popup.
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Message;

            // Beneath screens are darkened by two thirds of the transition alpha, so at 255 they
            // are faded by 170.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            // Fade the popup alpha during transitions.
            Color color = new Color(255, 255, 255, (int)TransitionAlpha);

            spriteBatch.Begin();

            // Draw the background rectangle.

            spriteBatch.Draw(gradientTexture, origin, color);

            // Draw the message box text.

            spriteBatch.DrawString(font, message, textPosition, color);
            // The 30×30 A and B icons sit 110 below the button row, at x offsets 0 and 620.
            if (confirmation)
            {
                spriteBatch.Draw(okButton, new Rectangle((int)location.X, (int)location.Y + 110, 30, 30), color);
                spriteBatch.DrawString(font, Resources.MessageBoxAccept, new Vector2(location.X + 30, location.Y + 105), color);
                spriteBatch.Draw(cancelButton, new Rectangle((int)location.X + 620, (int)location.Y + 110, 30, 30), color);
                spriteBatch.DrawString(font, Resources.MessageBoxCancel, new Vector2(location.X + 530, location.Y + 105), color);
            }
            spriteBatch.End();
        }
        #endregion
    }
}
