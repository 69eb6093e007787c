using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Fishbowl
{
    /// <summary>
    /// The bowl behind the menus and the game, with bubbles rising over it. It fades with its own
    /// transitions but stays visible under every other screen.
    /// </summary>
    class BackgroundScreen : GameScreen
    {
        #region Fields

        ContentManager content;
        Texture2D backgroundTexture;
        BubbleCollection bubbles = new BubbleCollection();

        #endregion

        #region Initialization

        public BackgroundScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            backgroundTexture = content.Load<Texture2D>(@"backgrounds\background");
            bubbles.Texture = content.Load<Texture2D>("bubble");

            // Three sideways wobbles over the 700 units a bubble rises.
            bubbles.Paths.Add(BuildPath(30, 2));
            bubbles.Paths.Add(BuildPath(60, 1));
            bubbles.Paths.Add(BuildPath(-45, 3));
        }

        /// <summary>
        /// A curve from height risen to sideways offset, swinging by amplitude, waves times.
        /// </summary>
        static Curve BuildPath(float amplitude, int waves)
        {
            Curve path = new Curve();

            for (int i = 0; i <= waves * 4; i++)
            {
                float position = 700f * i / (waves * 4);
                path.Keys.Add(new CurveKey(position, amplitude * (float)Math.Sin(i * MathHelper.PiOver2)));
            }

            path.ComputeTangents(CurveTangent.Smooth);

            return path;
        }

        public override void UnloadContent()
        {
            content.Unload();
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Passes false for coveredByOtherScreen, so the background is never hidden.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, false);

            bubbles.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);
            byte fade = TransitionAlpha;

            spriteBatch.Begin();
            spriteBatch.Draw(backgroundTexture, fullscreen, new Color(fade, fade, fade));
            bubbles.Draw(spriteBatch, Color.White * (fade / 255f));
            spriteBatch.End();
        }

        #endregion
    }
}
