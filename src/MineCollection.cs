using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;

namespace Fishbowl
{
    /// <summary>
    /// Owns the falling mines. The local Update spawns them on a timer, while UpdateRemote only
    /// moves mines that were added from elsewhere.
    /// </summary>
    public class MineCollection
    {
        #region Constants
        /// <summary>
        /// The drop interval is in milliseconds of game time.
        /// </summary>
        private const int DROPRATE = 1500;
        #endregion

        #region Fields
        private int frameCounter;
        #endregion

        #region Properties
        /// <summary>
        /// The default texture for mines.
        /// </summary>
        public Texture2D Texture { get; set; }

        /// <summary>
        /// A list of all the mines in the collection.
        /// </summary>
        public List<Mine> Mines { get; set; }
        #endregion

        #region Events
        /// <summary>
        /// Triggered uon spawning a new mine for this collection.
        /// </summary>
        public event OnSpawnEventHandler OnSpawn;

        /// <summary>
        /// Triggered when a fish has intersected a mine.
        /// </summary>
        public event OnIntersectMineEventHandler OnIntersects;
        #endregion

        #region Constructors
        /// <summary>
        /// The random field's initializer has already run here, so this replaces that instance.
        /// </summary>
        public MineCollection()
        {
            random = new Random();
            Mines = new List<Mine>();
        }
        #endregion

        #region Instance Functions
        /// <summary>
        /// Unlike the timed drop in Update, this does not raise OnSpawn.
        /// </summary>
        public void Add(Vector2 location, TimeSpan latency)
        {
            Mine mine = new Mine();

            mine.Location = location;
            mine.Texture = Texture;

            Mines.Add(mine);
        }

        public void Remove(int id)
        {
            // Find returns null for an unknown id, and Remove(null) just returns false, so a
            // missing id does nothing.
            Mine mine = Mines.Find(m => m.Id == id);

            Mines.Remove(mine);
        }

        public void Update(GameTime gameTime)
        {
            // This adds the millisecond component of the frame time. At about 16 ms per frame, a
            // mine drops roughly every 94 frames.
            frameCounter += gameTime.ElapsedGameTime.Milliseconds;

            // Drop a mine if enough time has passed.
            if (frameCounter >= DROPRATE)
            {
                // Reset the elapsed time.
                frameCounter = 0;

                // Get a random x location for the mine to be dropped on.
                int x = random.Next(50, 1200);

                Mine mine = new Mine();

                mine.Location = new Vector2(x, -60);
                mine.Texture = Texture;

                // Add the new mine to the collection.
                Mines.Add(mine);

                // Alert subscribers of the new mine.
                if (OnSpawn != null)
                    OnSpawn(this, mine);
            }

            // Update every mine in the collection.
            foreach (Mine mine in Mines)
            {
                mine.Update(gameTime);
            }

            // Finally, remove any mines that are marks as dead
            // or have fallen past the screen's bounds.
            Mines.RemoveAll(m => (m.IsAlive == false ||
                                  m.Location.Y > 750));
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            foreach (Mine mine in Mines)
            {
                mine.Draw(spriteBatch);
            }
        }

        public void Intersects(Fish fish, NetworkGamer gamer)
        {
            foreach (Mine mine in Mines)
            {
                // One call can raise OnIntersects for several mines. Hit mines stay in the list
                // until the next Update or UpdateRemote sweeps them out.
                if (fish.Bounds.Intersects(mine.Bounds))
                {
                    mine.IsAlive = false;

                    if (OnIntersects != null)
                        OnIntersects(this, gamer, fish, mine);
                }
            }
        }

        /// <summary>
        /// Never spawns new mines, so on this path mines arrive only through Add.
        /// </summary>
        internal void UpdateRemote(GameTime gameTime)
        {
            // Update every mine in the collection.
            foreach (Mine mine in Mines)
            {
                mine.Update(gameTime);
            }

            // Remove any mines that are marks as dead
            // or have fallen past the screen's bounds.
            Mines.RemoveAll(m => (m.IsAlive == false ||
                                  m.Location.Y > 750));
        }
        #endregion

        #region Private Instance Members
        private Random random = new Random();
        #endregion
    }
}
