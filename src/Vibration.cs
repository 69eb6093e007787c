/*
 * Set starts a gamepad rumble, and Update switches it off each time the counter reaches RESETRATE
 * milliseconds. A null player index makes both calls do nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Fishbowl
{
    public class Vibration
    {
        private const int RESETRATE = 1000;
        private PlayerIndex? m_Index;
        private int m_resetCounter;

        public Vibration(PlayerIndex? index)
        {
            m_Index = index;
        }

        public void Update(GameTime gameTime)
        {
            if (m_Index != null)
            {
                // The counter runs whether or not Set was called, so the rumble stops on a fixed
                // one-second cycle: a Set made 900 ms into the cycle stops about 100 ms later.
                m_resetCounter += gameTime.ElapsedGameTime.Milliseconds;
                if (m_resetCounter >= RESETRATE)
                {
                    m_resetCounter = 0;
                    GamePad.SetVibration(m_Index.Value, 0, 0);
                }
            }
        }

        public void Set()
        {
            if (m_Index != null)
            {
                GamePad.SetVibration(m_Index.Value, 0.1f, 0.5f);
            }
        }
    }
}
