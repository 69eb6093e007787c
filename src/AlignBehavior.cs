/*
 * Alignment steering: each nearby shrimp contributes a reaction along its direction, scaled by the
 * per-member weight, while fish and mines contribute nothing.
 */
using Microsoft.Xna.Framework;

namespace Fishbowl
{
    class AlignBehavior : Behavior
    {
        public AlignBehavior(Shrimp animal) : base(animal) { }

        public override void Update(Shrimp otherAnimal, AIParameters aiParams)
        {
            // Change alignment toward the other animal's direction.
            ResetReaction();
            reacted = true;
            reaction = otherAnimal.Direction * aiParams.perMemberWeight;
        }

        /// <summary>
        /// The empty overrides leave the reaction untouched, so fish and mines never sway
        /// alignment.
        /// </summary>
        public override void Update(Fish otherAnimal, AIParameters aiParams) { }
        public override void Update(Mine otherAnimal, AIParameters aiParams) { }
    }
}
