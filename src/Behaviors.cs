using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Fishbowl
{
    /// <summary>
    /// A named List of Behavior that adds no members of its own.
    /// </summary>
    public class Behaviors : List<Behavior>
    {
        /// <summary>
        /// Empty default constructor for Behaviors.
        /// </summary>
        public Behaviors() : base()
        {
        }
    }
}
