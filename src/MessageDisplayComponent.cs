/*
 * Keeps two parallel lists, messages and ages, where one index is one message. ShowMessage appends
 * to both, Update ages every entry and drops expired ones, and Draw stacks the entries upward from
 * the corner. Each add or remove touches both lists together; if one were skipped, text and age
 * would no longer match.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Fishbowl
{
    /// <summary>
    /// Shows short notices, such as gamers joining or leaving, in the bottom-right corner over
    /// every screen. Each fades away after a few seconds. Offered as the IMessageDisplay service.
    /// </summary>
    class MessageDisplayComponent : DrawableGameComponent, IMessageDisplay
    {
        #region Fields

        /// <summary>
        /// The oldest message goes once there are more than this.
        /// </summary>
        const int MaxMessages = 5;

        /// <summary>
        /// Together these give a message four seconds at full strength, then one second of fading,
        /// so it is removed at five seconds.
        /// </summary>
        static readonly TimeSpan showTime = TimeSpan.FromSeconds(4);
        static readonly TimeSpan fadeOutTime = TimeSpan.FromSeconds(1);

        SpriteBatch spriteBatch;
        SpriteFont font;

        List<string> messages = new List<string>();
        List<TimeSpan> ages = new List<TimeSpan>();

        #endregion

        #region Initialization

        public MessageDisplayComponent(Game game)
            : base(game)
        {
            game.Services.AddService(typeof(IMessageDisplay), this);
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            font = Game.Content.Load<SpriteFont>("messagefont");
        }

        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime)
        {
            // Walks backwards, so RemoveAt never shifts an entry that has not been visited yet.
            for (int i = messages.Count - 1; i >= 0; i--)
            {
                ages[i] += gameTime.ElapsedGameTime;

                if (ages[i] >= showTime + fadeOutTime)
                {
                    messages.RemoveAt(i);
                    ages.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Newest message at the bottom, older ones above it.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            Viewport viewport = GraphicsDevice.Viewport;
            Vector2 position = new Vector2(viewport.Width - 40, viewport.Height - 40);

            spriteBatch.Begin();

            for (int i = messages.Count - 1; i >= 0; i--)
            {
                float alpha = 1;

                // For example, at age 4.5 s the alpha is 1 - 0.5 / 1 = 0.5.
                if (ages[i] > showTime)
                    alpha = 1 - (float)((ages[i] - showTime).TotalSeconds / fadeOutTime.TotalSeconds);

                Vector2 size = font.MeasureString(messages[i]);
                // The line moves up by its own height before it is drawn, so the newest line sits
                // just above the 40-pixel margin. Subtracting the width right-aligns each line.
                position.Y -= size.Y;

                spriteBatch.DrawString(font, messages[i], new Vector2(position.X - size.X, position.Y),
                                       Color.White * alpha);
            }

            spriteBatch.End();
        }

        #endregion

        #region IMessageDisplay

        public void ShowMessage(string message, params object[] parameters)
        {
            // A format string whose placeholders do not match the parameters makes string.Format
            // throw.
            messages.Add(string.Format(message, parameters));
            ages.Add(TimeSpan.Zero);

            // For example, a sixth message drops index 0, the oldest one, keeping both lists at
            // five entries.
            if (messages.Count > MaxMessages)
            {
                messages.RemoveAt(0);
                ages.RemoveAt(0);
            }
        }

        #endregion
    }
}
