/*
 * Moves a bubble up the screen at 60 pixels per second, takes its X from a curve sampled by height
 * risen plus a fixed offset, and draws it there. Path must be set before Update, and Texture
 * before Draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;

namespace Fishbowl
{
    public class Bubble
    {
        #region Properties
        public bool IsAlive { get; set; }
        public Curve Path { get; set; }
        public Texture2D Texture { get; set; }
        public float Offset { get; set; }

        #endregion

        #region Members

        private Vector2 Location = new Vector2();
        private Vector2 direction = new Vector2(0, -1);

        #endregion

        #region Initializations

        public Bubble()
        {
            Location = new Vector2(0, 750);
        }

        #endregion

        #region Updates

        public void Update(float elapsedTime)
        {
            Vector2 Velocity = direction * 60 * elapsedTime;

            Location += Velocity;
            // The curve input is 700 minus Y, so at the starting Y of 750 it is -50 and it grows
            // as the bubble rises.
            Location.X = Path.Evaluate(700 - Location.Y) + Offset;
            // Stays true until Y drops to zero or below.
            IsAlive = Location.Y > 0;
        }

        #endregion

        #region Draw

        public void Draw(SpriteBatch spriteBatch, Color color)
        {
            spriteBatch.Draw(Texture, Location, color);
        }

        #endregion
    }
}
