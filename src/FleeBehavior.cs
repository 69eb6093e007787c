using Microsoft.Xna.Framework;

namespace Fishbowl
{
    /// <summary>
    /// Pushes a shrimp away from a danger within the detection distance, harder the closer it
    /// is, and marks the shrimp as fleeing.
    /// </summary>
    class FleeBehavior : Behavior
    {
        public FleeBehavior(Shrimp animal) : base(animal) { }

        public override void Update(Shrimp otherAnimal, AIParameters aiParams)
        {
            Flee(aiParams);
        }

        public override void Update(Fish otherAnimal, AIParameters aiParams)
        {
            Flee(aiParams);
        }

        public override void Update(Mine otherAnimal, AIParameters aiParams)
        {
            Flee(aiParams);
        }

        /// <summary>
        /// Reads the owning shrimp's ReactionDistance and ReactionLocation, set for the danger at
        /// hand. The weight falls linearly from perDangerWeight at the danger to 0 at detectionDist.
        /// </summary>
        void Flee(AIParameters aiParams)
        {
            ResetReaction();

            if (Animal.ReactionDistance > 0 && Animal.ReactionDistance < aiParams.detectionDist)
            {
                Vector2 away = Animal.Location - Animal.ReactionLocation;
                Vector2.Normalize(ref away, out away);

                reaction = away * aiParams.perDangerWeight *
                           (1 - Animal.ReactionDistance / aiParams.detectionDist);
                reacted = true;
                Animal.Fleeing = true;
            }
        }
    }
}
