using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;

namespace Fishbowl
{
    /// <summary>
    /// Represents a school of shrimp that swim around the pond.
    /// </summary>
    public class Flock
    {
        #region Constants
        /// <summary>
        /// Number of shrimp created per call to Create.
        /// </summary>
        public const int SIZE = 8;

        /// <summary>
        /// Represents the number of frames that the flock is alive before it resets.
        /// </summary>
        public const int RESETRATE = 3000;
        #endregion

        #region Private Instance Members
        /// <summary>
        /// Keeps track of the rate at which to reset the flocks.
        /// </summary>
        protected int resetTimer;

        /// <summary>
        /// Integers representing the width and height of the boundries within which this school is bounded.
        /// </summary>
        private int boundryWidth, boundryHeight;

        /// <summary>
        /// Texture for the shrimp the comprise this flock.
        /// </summary>
        private Texture2D shrimpTex;
        #endregion

        #region Public Instance Members
        /// <summary>
        /// List of shrimp that belong to this school.
        /// </summary>
        public List<Shrimp> School;

        protected AIParameters flockParams;
        public AIParameters FlockParams
        {
            set { flockParams = value; }
        }
        #endregion

        #region Instance Functions
        /// <summary>
        /// Default constructor for a school.
        /// </summary>
        public Flock(Texture2D theTex, int screenWidth, int screenHeight, AIParameters flockParameters)
        {
            // These bounds are handed to each shrimp when it is constructed.
            boundryWidth = screenWidth;
            boundryHeight = screenHeight;

            shrimpTex = theTex;

            School = new List<Shrimp>();

            flockParams = flockParameters;

            Create();
        }

        /// <summary>
        /// Handles updating for this flock. Each animal in this school will perform it's individual update methods.
        /// </summary>
        /// <param name="gameTime"></param>
        public void UpdateRemote(GameTime gameTime, int framesBetweenPackets, bool enablePrediction)
        {
            // Forwards the packet spacing and prediction flag unchanged to every shrimp.
            foreach (Shrimp shrimp in School)
            {
                    
                shrimp.UpdateRemote(gameTime, framesBetweenPackets, enablePrediction);
            }
        }
        
        /// <summary>
        /// Handles rendering every animal that belongs to this school to the game viewport.
        /// </summary>
        /// <param name="spriteBatch"></param>
        public void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // Every shrimp is passed to Draw, including ones that have been killed.
            foreach (Shrimp shrimp in School)
            {   
                shrimp.Draw(spriteBatch);
            }
        }

        /// <summary>
        /// Adds <see cref="Shrimp"/> animals to this school, deactivated.
        /// </summary>
        public void Create()
        {
            // Each call appends SIZE more shrimp, and the index passed restarts at 0 on every
            // call.
            for (int i = 0; i < SIZE; i++)
            {
                Shrimp shrimp = new Shrimp(i, shrimpTex, boundryWidth, boundryHeight, ref flockParams);

                // Shrimp start out dead, so a new flock shows nothing until they are brought back.
                shrimp.Kill();
                
                School.Add(shrimp);
            }
        }
        #endregion
    }
}
