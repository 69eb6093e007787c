/*
 * Adds a linear search to gamer collections that returns the first gamer whose Id equals the given
 * byte, or null when none matches.
 */
using Microsoft.Xna.Framework.Net;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Extension methods for various XNA framework types.
    /// </summary>
    public static class Extensions
    {
        public static T Find<T>(this GamerCollection<T> collection, byte id) 
            where T : NetworkGamer
        {
            foreach (T gamer in collection)
            {
                if (gamer.Id == id)
                    return gamer;
            }

            return null;
        }
    }
}
