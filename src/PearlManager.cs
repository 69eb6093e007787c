/*
 * Drops one power-up pearl at a fixed spot and lets a fish collect it. While no pearl is present,
 * Update adds elapsed time until DROPRATE is reached, then picks a power-up at random and raises
 * OnUpdate. Intersects gives a present pearl to a fish whose bounds touch it, raises OnIntersects
 * and clears the pearl, so the wait starts over. LoadContent must run before Draw, which looks up
 * the current power-up's texture.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Net;
 
namespace Fishbowl
{
    public class PearlManager
    {
        /// <summary>
        /// Milliseconds between drops: 6000 is six seconds.
        /// </summary>
        private const int DROPRATE = 6000;
        private Random random;
        private int frameCounter;
        /// <summary>
        /// The texture is drawn from Location as its top-left corner, while the sphere of radius 10
        /// sits at Center, 25 pixels right and down from Location.
        /// </summary>
        private BoundingSphere Bounds;
        private Vector2 Location, Center;
 
        public event OnUpdateEventHandler OnUpdate;
        public event OnIntersectPearlEventHandler OnIntersects;
 
        public PowerUp Powerup { get; set; }
        public Dictionary<PowerUp, Texture2D> Pearls { get; set; }
        public Dictionary<PowerUp, Texture2D> Auras { get; set; }
 
        public PearlManager()
        {
            random = new Random();
            Location = new Vector2(565,635);
            Center = Location + new Vector2(25, 25);
            Bounds = new BoundingSphere(new Vector3(Center, 0), 10);
            Pearls = new Dictionary<PowerUp, Texture2D>();
            Auras = new Dictionary<PowerUp, Texture2D>();
            Powerup = PowerUp.None;
        }
 
        public void LoadContent(ContentManager content)
        {
            // Mapping None to a blank texture lets Draw run when no pearl is present. Auras has no
            // None or Drain key, so indexing it needs one of the three listed power-ups. A second
            // call throws, because Dictionary.Add rejects a key that is already present.
            Pearls.Add(PowerUp.None, content.Load<Texture2D>("blank"));
            Pearls.Add(PowerUp.Speed, content.Load<Texture2D>(@"pearls\green"));
            Pearls.Add(PowerUp.Points, content.Load<Texture2D>(@"pearls\blue"));
            Pearls.Add(PowerUp.Sheild, content.Load<Texture2D>(@"pearls\red"));
            Pearls.Add(PowerUp.Drain, content.Load<Texture2D>(@"pearls\black"));
 
            Auras.Add(PowerUp.Speed, content.Load<Texture2D>(@"auras\green"));
            Auras.Add(PowerUp.Points, content.Load<Texture2D>(@"auras\blue"));
            Auras.Add(PowerUp.Sheild, content.Load<Texture2D>(@"auras\red"));
 
        }
 
        public void Update(GameTime gameTime)
        {
            if (Powerup == PowerUp.None)
            {
 
                // Milliseconds is only the sub-second part of the elapsed time, which works for
                // frame-sized steps.
                frameCounter += gameTime.ElapsedGameTime.Milliseconds;
                if (frameCounter >= DROPRATE)
                {
                    // Any overshoot is dropped: a frame reaching 6010 still restarts at 0.
                    frameCounter = 0;
                    // Next(100) returns 0 to 99, so the odds are Speed 60%, Points 30%, Sheild 8%
                    // and Drain 2%.
                    int value = random.Next(100);
                    if (value >= 0 && value < 60)
                        Powerup = PowerUp.Speed;
                    else if (value >= 60 && value < 90)
                        Powerup = PowerUp.Points;
                    else if (value >= 90 && value < 98)
                        Powerup = PowerUp.Sheild;
                    else if (value >= 98)
                        Powerup = PowerUp.Drain;
 
                    if(OnUpdate != null)
                        OnUpdate(this, Powerup);
                }
            }
        }
 
        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(Pearls[Powerup], Location, Color.White);
        }
 
        public void Intersects(Fish fish, NetworkGamer gamer)
        {
            if ((Powerup != PowerUp.None)
                    &&
                    (Bounds.Intersects(fish.Bounds)))
            {
                // Clearing Powerup right after the handler runs means only the first fish to touch
                // the pearl gets it. The counter stays at 0 while the pearl is present, so the
                // next drop comes six seconds after pickup.
                fish.Powerup = Powerup;
 
                if(OnIntersects != null)
                    OnIntersects(this, gamer);
 
                Powerup = PowerUp.None;
            }
        }
    }
}
