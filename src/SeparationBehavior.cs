using System;
using Microsoft.Xna.Framework;
 
namespace Fishbowl
{
    /// <summary>
    /// Pushes a shrimp away from a neighbouring shrimp that is too close.
    /// </summary>
    class SeparationBehavior : Behavior
    {
        public SeparationBehavior(Shrimp animal) : base(animal)
        { }
        	/// <summary>
		/// Update this animal's reaction, if any, to another animal.
		/// </summary>
		/// <param name="otherAnimal">The other animal.</param>
		/// <param name="aiParams">The ai parameters.</param>
        public override void Update(Shrimp otherAnimal, AIParameters aiParams)
        {
            // Reads the owning shrimp's ReactionDistance and ReactionLocation, so these must
            // describe the neighbour at hand before the call.
            ResetReaction();
 
 
            Vector2 offset = Vector2.Zero;
            float myweight = aiParams.perMemberWeight;
			// Check the reaction distance to see if this animal needs to react.
            if (Animal.ReactionDistance > 0 && Animal.ReactionDistance <= aiParams.separationDist)
            {
                offset = Animal.Location - Animal.ReactionLocation;
                Vector2.Normalize(ref offset, out offset);
 
                // The weight falls linearly with distance. With separationDist 40 and distance 10,
                // it keeps 0.75 of perMemberWeight, and it reaches 0 at separationDist.
                myweight *= (1 - (float)Animal.ReactionDistance / aiParams.separationDist);
 
                offset *= myweight;
 
                reacted = true;
                reaction+= offset;
 
            }
        }

        /// <summary>
        /// Only shrimp neighbours cause separation; these overloads leave Reaction and Reacted
        /// untouched.
        /// </summary>
        public override void Update(Fish otherAnimal, AIParameters aiParams)
        {
        }
        public override void Update(Mine otherAnimal, AIParameters aiParams)
        {
        }
    }
}
