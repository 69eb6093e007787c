/*
 * Maps texture IDs 1 to 12 to loaded fish textures and lets a local gamer cycle the ID of the Fish
 * held in its Tag, wrapping at both ends, so GetFish returns whichever texture that player picked.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Net;

namespace Fishbowl
{
    public class FishCollection
    {
        Dictionary<int, Texture2D> m_Fish;
        public FishCollection()
        {
            m_Fish = new Dictionary<int, Texture2D>();
        }

        public void LoadContent(ContentManager content)
        {
            // LoadContent must run once before GetFish, because Dictionary.Add throws on a
            // duplicate key if it is called again.
            m_Fish.Add(1, content.Load<Texture2D>("fish\\fish1"));
            m_Fish.Add(2, content.Load<Texture2D>("fish\\fish2"));
            m_Fish.Add(3, content.Load<Texture2D>("fish\\fish3"));
            m_Fish.Add(4, content.Load<Texture2D>("fish\\fish4"));
            m_Fish.Add(5, content.Load<Texture2D>("fish\\fish5"));
            m_Fish.Add(6, content.Load<Texture2D>("fish\\fish6"));
            m_Fish.Add(7, content.Load<Texture2D>("fish\\fish7"));
            m_Fish.Add(8, content.Load<Texture2D>("fish\\fish8"));
            m_Fish.Add(9, content.Load<Texture2D>("fish\\fish9"));
            m_Fish.Add(10, content.Load<Texture2D>("fish\\fish10"));
            m_Fish.Add(11, content.Load<Texture2D>("fish\\fish11"));
            m_Fish.Add(12, content.Load<Texture2D>("fish\\fish12"));
        }

        public Texture2D GetFish(Fish fish)
        {
            // An ID outside 1 to 12 throws KeyNotFoundException from the dictionary indexer.
            return m_Fish[fish.TextureID];
        }

        public void Left(LocalNetworkGamer gamer)
        {
            // The gamer's Tag must already hold a Fish for this cast to give a usable object.
            Fish myFish = gamer.Tag as Fish;
            // Wraps downward, e.g. ID 1 becomes 0 and is then set to 12.
            myFish.TextureID -= 1;
            if (myFish.TextureID < 1)
                myFish.TextureID = 12;
        }

        public void Right(LocalNetworkGamer gamer)
        {
            Fish myFish = gamer.Tag as Fish;
            myFish.TextureID += 1;
            // Wraps upward, e.g. ID 12 becomes 13 and is then set to 1.
            if (myFish.TextureID > 12)
                myFish.TextureID = 1;
        }
    }
}
