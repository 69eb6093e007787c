/*
 * Steers a shrimp toward its reaction location, pulling harder the further beyond the separation
 * distance that location lies. Only the Shrimp overload acts; the Fish and Mine overloads do
 * nothing.
 */
using System;
using Microsoft.Xna.Framework;

namespace Fishbowl
{
    class CohesionBehavior : Behavior
    {
        public CohesionBehavior(Shrimp animal) 
            : base(animal)
        {

        }

        public override void Update(Shrimp otherAnimal, AIParameters aiParams)
        {
            ResetReaction();

            Vector2 reaction = Vector2.Zero;
            float strength = aiParams.perMemberWeight;

            if (Animal.ReactionDistance > 0 &&
                Animal.ReactionDistance > aiParams.separationDist)
            {
                reaction = -(Animal.Location - Animal.ReactionLocation);

                Vector2.Normalize(ref reaction, out reaction);

                // This scales the weight by the square of how far into the band from separation to
                // detection distance the target lies. With separation 10, detection 50 and
                // distance 30, (20/40)^2 gives 0.25 times the per-member weight.
                strength *= (float)Math.Pow((double)(Animal.ReactionDistance - aiParams.separationDist) / (double)(aiParams.detectionDist - aiParams.separationDist), 2);

                reaction *= strength;

                this.reacted = true;
                this.reaction = reaction;
            }
        }

        public override void Update(Fish otherAnimal, AIParameters aiParams)
        {
            
        }

        public override void Update(Mine otherAnimal, AIParameters aiParams)
        {
            
        }
    }
}
