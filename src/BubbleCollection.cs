/*
 * Spawns bubbles on a random timer and keeps them moving until they die. Update adds frame time to
 * a counter and, once it passes the current interval, creates a bubble using the shared Texture
 * and a random curve from Paths. It then updates every bubble and drops dead ones. Draw renders
 * the rest with one tint.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Fishbowl
{
    public class BubbleCollection
    {
        public Texture2D Texture { get; set; }
        public List<Curve> Paths { get; set; }
        private float m_Count;
        /// <summary>
        /// Seconds to wait before the next spawn. It starts at 2 and is re-rolled to a whole number
        /// from 1 to 9 after each spawn.
        /// </summary>
        private float m_Rate = 2;

        private List<Bubble> m_Bubbles { get; set; }

        private Random m_Random = new Random();

        public BubbleCollection()
        {
            Paths = new List<Curve>();
            m_Bubbles = new List<Bubble>();
        }

        public void Update(GameTime gameTime)
        {
            float deltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            m_Count += deltaTime;

            if (m_Count > m_Rate)
            {
                // Resetting to zero drops any overshoot. With 0.5 s frames and a rate of 2, the
                // count reaches 2.0 after four frames, which is not above the rate, so the spawn
                // comes on the fifth frame at 2.5.
                m_Count = 0;
                m_Rate = m_Random.Next(1, 10);

                var bubble = new Bubble();
                bubble.Texture = Texture;

                bubble.Offset = m_Random.Next(100, 1000);

                // Paths must hold at least one curve by the first spawn, because indexing an empty
                // list throws.
                bubble.Path = Paths[m_Random.Next(Paths.Count)];

                m_Bubbles.Add(bubble);
            }

            foreach (var bubble in m_Bubbles)
            {
                bubble.Update(deltaTime);
            }

            // Dead bubbles are removed after the loop, since changing the list inside the foreach
            // would throw.
            m_Bubbles.RemoveAll(b => !b.IsAlive);
        }

        public void Draw(SpriteBatch spriteBatch, Color color)
        {
            foreach (var bubble in m_Bubbles)
            {
                bubble.Draw(spriteBatch, color);
            }
        }
    }
}
