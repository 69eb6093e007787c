using Microsoft.Xna.Framework;

namespace Fishbowl
{
    /// <summary>
    /// Base for one steering rule of a shrimp, with one Update overload per kind of neighbour. Each
    /// overload sets Reacted and adds its push to Reaction.
    /// </summary>
    public abstract class Behavior
    {
        /// <summary>
        /// The shrimp that owns this rule and is moved by its Reaction.
        /// </summary>
        private Shrimp animal;
        protected Vector2 reaction;
        protected bool reacted;
        public abstract void Update(Shrimp otherAnimal, AIParameters aiParams);
        public abstract void Update(Fish otherAnimal, AIParameters aiParams);
        public abstract void Update(Mine otherAnimal, AIParameters aiParams);
 
        /// <summary>
        /// Gets or sets the animal.
        /// </summary>
        /// <value>The animal.</value>
        public Shrimp Animal
        {
            get { return animal; }
            set { animal = value; }
        }
 
        /// <summary>
        /// Gets the reaction.
        /// </summary>
        /// <value>The reaction.</value>
        public Vector2 Reaction
        {
            get { return reaction; }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Behavior"/> is reacted.
        /// </summary>
        /// <value><c>true</c> if reacted; otherwise, <c>false</c>.</value>
        public bool Reacted
        {
            get { return reacted; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Behavior"/> class.
        /// </summary>
        /// <param name="animal">The animal.</param>
        protected Behavior(Shrimp animal)
        {
            this.animal = animal;
        }

        /// <summary>
        /// Resets the reaction.
        /// </summary>
        protected void ResetReaction()
        {
            // Subclasses call this at the start of Update so the push from one neighbour does not
            // carry over into the next.
            reacted = false;
            reaction = Vector2.Zero;
        }
    }
}
