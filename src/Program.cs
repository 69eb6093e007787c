/*
 * Entry point that creates the game, runs it until it exits, then disposes it.
 */
using System.Collections.Generic;
namespace Fishbowl
{
    static class Program
    {
        static void Main()
        {
            using (FishbowlGame game = new FishbowlGame())
            {
                game.Run();
            }
        }

        public static List<int> BPS = new List<int>();
    }
}
