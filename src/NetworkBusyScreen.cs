#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion
 
namespace Fishbowl
{
    /// <summary>
    /// A popup screen that indicates a long-running asynchronous network
    /// operation is in progress. It removes itself once the operation
    /// has completed.
    /// </summary>
    class NetworkBusyScreen : GameScreen
    {
        #region Fields
 
        /// <summary>
        /// Holds the pending operation until it has been reported, then becomes null. A screen
        /// built with null never removes itself.
        /// </summary>
        IAsyncResult asyncResult;
 
        Texture2D gradientTexture;
        Texture2D waitTexture;
 
        #endregion
 
        #region Events

        /// <summary>
        /// Raised when the asynchronous operation has completed.
        /// </summary>
        public event EventHandler<OperationCompletedEventArgs>
            OperationCompleted;

        #endregion

 
        /// <summary>
        /// Builds a new busy screen.
        /// </summary>
        /// <param name="asyncResult">The AsyncResult from the most recent
        /// Begin* call.</param>
        public NetworkBusyScreen(IAsyncResult asyncResult)
        {
            this.asyncResult = asyncResult;
 
            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(.1);
            TransitionOffTime = TimeSpan.FromSeconds(.2);
        }
 
 
        /// <summary>
        /// Loads graphics content.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = this.ScreenManager.Game.Content;
 
            gradientTexture = content.Load<Texture2D>("networking");
            waitTexture = content.Load<Texture2D>(@"lobby\wait");
        }
 
 
        /// <summary>
        /// Checks whether the network messages have completed and removes this
        /// screen once they are done.
        /// </summary>
        /// <param name="gameTime">
        /// Time passed since the last call to Update.
        /// </param>
        /// <param name="otherScreenHasFocus">
        /// Determines if another screen has been popped up over the top of this 
        /// screen or the previous screen.
        /// </param>
        /// <param name="coveredByOtherScreen">
        /// True if this screen is overlapped by another screen that is not a 
        /// popup; false if no other screens are drawn over this.
        /// </param>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
 
            if ((asyncResult != null) && asyncResult.IsCompleted)
            {
                if (OperationCompleted != null)
                {
                    // Handlers run before ExitScreen is called.
                    OperationCompleted(this,
                                       new OperationCompletedEventArgs(
                                               asyncResult));
                }
 
                // Because asyncResult is set to null after the exit, later Update calls, such as
                // those during the 0.2 s transition off, do not raise OperationCompleted again.
                this.ExitScreen();
 
                // Set this value to null to indicate the operation has
                // completed and has already been reported.
                asyncResult = null;
            }
        }
 
 
        /// <summary>
        /// Draws the busy screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // TransitionAlpha * 2 / 3 is integer math, so the backdrop darkens to at most 170 of
            // 255 and the game behind stays partly visible.
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Message;
 
            // Fade the popup alert in and out!
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);
 
            // Now figure out the sizes of our pieces.
            String busyText = Resources.NetworkBusy;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            // This holds the full viewport size. Subtracting the block size and halving the result
            // gives the block's top-left corner.
            Vector2 centerOfScreen = new Vector2(viewport.Width, viewport.Height);
            Vector2 textSize = font.MeasureString(busyText);
            // The spinner is treated as square, with the texture width used for both sides.
            Vector2 waitSize = new Vector2(waitTexture.Width);
 
            // The block is as wide as the wider of the text and the spinner, and as tall as the
            // text plus the spinner plus a 16 px gap. For example, 200×30 text and a 64 px spinner
            // in a 1280×720 view give a 200×110 block at (540, 305).
            textSize.X = Math.Max(textSize.X, waitSize.X);
            textSize.Y += (waitSize.Y + 16);
            Vector2 textOrigin = (centerOfScreen - textSize) / 2;
 
            // Draw our background gradient. Notice that we need to nudge our gradient
            // around a bit, as we want it to extend beyond our
            // text background
            Rectangle background = new Rectangle(
                (int)textOrigin.X - 32, (int)textOrigin.Y - 16,
                (int)textSize.X + 64, (int)textSize.Y + 32);
            
            // Draw the messsage box
            Color fadeColor = new Color(255, 255, 255, (int)TransitionAlpha);
 
            spriteBatch.Begin(blendState: BlendState.AlphaBlend);
            // Only the corner of background is used: the gradient starts 32 px left of and 16 px
            // above the text and is drawn at its own texture size.
            spriteBatch.Draw(gradientTexture,
                new Vector2(background.X, background.Y),
                fadeColor);
            spriteBatch.DrawString(font, busyText, textOrigin, fadeColor);
            // The spin is 3 radians per second of total game time, so it stays continuous from
            // frame to frame.
            float spinAmount = (float)gameTime.TotalGameTime.TotalSeconds * 3f;
            // The spinner is centred horizontally at the bottom of the block. Its origin at half
            // its size makes it turn in place.
            Vector2 waitCenter = new Vector2(textOrigin.X + textSize.X / 2, 
                                             textOrigin.Y + textSize.Y - waitSize.Y / 2);
            spriteBatch.Draw(waitTexture, waitCenter, null, fadeColor, spinAmount,
                             waitSize / 2, 1.0f, SpriteEffects.None, 0f);
            spriteBatch.End();
        }
    }
}
