using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;

namespace Fishbowl
{
    /// <summary>
    /// A falling hazard that drifts straight down at a fixed speed until something hits it or it
    /// leaves the screen.
    /// </summary>
    public class Mine
    {
        #region Instance Members
        /// <summary>
        /// Keeps track of the integer id for each mine.
        /// </summary>
        public static int Counter = 0;

        /// <summary>
        /// The type of animal. Used for collision.
        /// </summary>
        public AnimalType AnimalType { get; protected set; }

        public int Id { get; protected set; }

        /// <summary>
        /// False once the mine has been hit and should be removed.
        /// </summary>
        public bool IsAlive = true;
        #endregion

        #region Protected Instance Members
        /// <summary>
        /// Vector2 containing the location of this mine.
        /// </summary>
        public Vector2 Location;

        /// <summary>
        /// The movement speed of this mine.
        /// </summary>
        protected float moveSpeed;

        /// <summary>
        /// The Texture2D for the mine.
        /// </summary>
        public Texture2D Texture;

        /// <summary>
        /// Hit box for this mine to check for collisions with players.
        /// </summary>
        public BoundingSphere Bounds;
        #endregion
        #region Constructors
        public Mine()
        {
            // Counter is static, so ids are unique across every mine made in the process,
            // whichever collection owns it.
            Id = Counter;
            Counter++;

            AnimalType = AnimalType.Mine;

            // Speed is in pixels per second. At 60 fps a mine falls about 1.33 pixels per frame.
            moveSpeed = 80;
            Location = new Vector2();

            // The bounds stay centred near the origin until the first Update moves them to the
            // mine's location.
            Bounds = new BoundingSphere(new Vector3(Location, 0), 25);
        }
        #endregion

        #region Instance Functions
        /// <summary>
        /// Called every frame.
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // The elapsed-time scaling keeps the fall rate independent of frame rate.
            Vector2 movement = Vector2.UnitY * moveSpeed * elapsedTime;

            Location += movement;

            // Location is the sprite's top-left corner, so the centre is offset one radius (25) on
            // each axis. For example, Location (100, 40) gives a centre at (125, 65).
            Bounds.Center = new Vector3(Location.X + Bounds.Radius, Location.Y + Bounds.Radius, 0);
        }
        /// <summary>
        /// Called every frame after Update(). Handles graphical
        /// rendering.
        /// </summary>
        /// <param name="spriteBatch"></param>
        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(Texture, Location, Color.White);
        }
        #endregion
    }
}
