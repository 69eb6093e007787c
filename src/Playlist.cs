/*
 * Holds five songs keyed by SongName, loaded once from content, and returns a random one on each
 * call to Next, using a single Random created with the playlist.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Fishbowl
{
    public class Playlist
    {
        private Dictionary<SongName, Song> m_playlist;
        
        Random m_random;

        public Playlist()
        {
         
            m_random = new Random();
            m_playlist = new Dictionary<SongName, Song>();

        }

        public void LoadContent(ContentManager content)
        {

            // Dictionary.Add throws on a duplicate key, so LoadContent must be called only once
            // and before Next.
            m_playlist.Add(SongName.FunkIt, content.Load<Song>("audio//Funk It"));
            m_playlist.Add(SongName.CasaSerena, content.Load<Song>("audio//Casa Serena"));
            m_playlist.Add(SongName.HelicopterChase, content.Load<Song>("audio//Helicopter Chase"));
            m_playlist.Add(SongName.KitchenConjurements, content.Load<Song>("audio//Kitchen Conjurements"));
            m_playlist.Add(SongName.RoadTripUpperPlenum, content.Load<Song>("audio//Road Trip Upper Plenum"));

       }

        /// <summary>
        /// Return a random song from the playlist.
        /// </summary>
        public Song Next()
        {
            // Random.Next(1, 6) returns 1 to 5 inclusive, so the five SongName members loaded
            // above must have those underlying values; for example, a roll of 3 picks the song
            // whose enum value is 3.
            SongName name = (SongName)m_random.Next(1, 6);
            return m_playlist[name];
        }

    }
}
