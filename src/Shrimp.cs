#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
#endregion

namespace Fishbowl
{
  public class Shrimp
    {
        #region Float Generic Movement Variables
        //a lower value makes the fish take wider turns
        //a higher value makes the fish more sensitive to turning
        const float ShrimpTurnRate = 0.02f;

        //the higher this value is, the higher the top speed is
        const float ShrimpSpeed = 0.6f;

        //how slippery the surface is, the higher this is, the longer it takes to slow down
        const float ShrimpFriction = 0.9f;
        #endregion

        public const int RESETRATE = 4000;

        // AI Varables
        protected Vector2 aiNewDir;
        protected int aiNumSeen;

        // Movement Variables
        protected Vector2 textureCenter;
        protected float moveSpeed;

        // AI Parameters
        protected AIParameters aiParams;  
        protected Random random;
        protected int resetTimer;  // make the animal alive after 4 seconds

        protected Dictionary<AnimalType, Behaviors> behaviors;

        // The structure containing all the interesting state about our shrimp
        private struct ShrimpState
        {
            public Vector2 Location;
            public Vector2 Direction;
            public Vector2 Velocity;
        }
        private ShrimpState simulationState;
        private ShrimpState previousState;
        private ShrimpState displayState;

        // How much smoothing is currently being applied?
        private float currentSmoothing;

        // Other public state that doesn't need to be predicted or smoothed.
        private Texture2D Texture;
        private Vector2 screenSize;
        public BoundingSphere Bounds;
        public float ReactionDistance;
        public Vector2 ReactionLocation;
        public int Id;
        public bool IsAlive;
        public bool Fleeing;
        public Vector2 Location { get { return displayState.Location; } }
        public Vector2 Direction { get { return displayState.Direction; } }

        public AnimalType AnimalType { get; protected set; }

        // Tracks the difference in the two machine's clocks
        private RollingAverage clockDelta = new RollingAverage(100);

        public Shrimp(int id, Texture2D texture, 
            int screenWidth, int screenHeight, ref AIParameters aiParams)
        {
            this.Id = id;
            // Seeded by id, so two shrimp with the same id draw the same random sequence.
            this.random = new Random(id);

            
            this.aiParams = aiParams;
            this.behaviors = new Dictionary<AnimalType,Behaviors>();
            this.AnimalType = AnimalType.Shrimp;

            this.Texture = texture;
            // Integer division, so an odd size rounds down. Example: width 31 gives 15.
            this.textureCenter = new Vector2(texture.Width / 2, texture.Height / 2);

            // Location is still zero at this point, so the sphere starts at the origin until the
            // first update.
            this.Bounds = new BoundingSphere(new Vector3(simulationState.Location, 0), 15); 
            this.screenSize = new Vector2(screenWidth, screenHeight);
            this.moveSpeed = 125;
            this.Fleeing = false;

            BuildBehaviors();
        }


        public void UpdateLocal(GameTime gameTime)
        {
            // Every RESETRATE (4000) ms of accumulated frame time, the timer restarts and the
            // shrimp is marked alive.
            resetTimer = resetTimer + gameTime.ElapsedGameTime.Milliseconds;
            if (resetTimer >= RESETRATE)
            {
                resetTimer = 0;
                IsAlive = true;
            }
            UpdateState(gameTime, ref simulationState);
            // Locally there is nothing to predict or smooth, so the display state simply follows
            // the simulation.
            displayState = simulationState;
        }


        public void UpdateRemote(GameTime gameTime, int framesBetweenPackets, bool enablePrediction)
        {
            // Apply the final smoothing corrections from our previous packet
            float amount = 1.0f / framesBetweenPackets;

            // currentSmoothing falls from 1 to 0 over one packet interval. Example: 4 frames
            // between packets gives 0.75, 0.5, 0.25, 0. A value of 0 makes amount infinite as a
            // float, which clamps straight to 0 and turns smoothing off.
            currentSmoothing -= amount;
            if (currentSmoothing < 0)
            {
                currentSmoothing = 0;
            }
            
            // Update both states as appropriate
            if (enablePrediction)
            {
                UpdateState(gameTime, ref simulationState);
                if (currentSmoothing > 0)
                {
                    // The old trajectory is advanced too, so the blend runs between two moving
                    // states rather than toward a frozen point.
                    UpdateState(gameTime, ref previousState);
                }
            }

            // If we still have smoothing corrections to apply, do so now
            if (currentSmoothing > 0)
            {
                ApplySmoothing();
            }
            else
            {
                // If there's no smoothing, we can trust the simulation state
                displayState = simulationState;
            }
        }

        private void ApplySmoothing()
        {
            // Lerp runs from the simulation state at 0 to the old display state at 1. At 0.25 the
            // result is 75% new state and 25% old.
            displayState.Location = Vector2.Lerp(simulationState.Location,
                previousState.Location, currentSmoothing);
            displayState.Velocity = Vector2.Lerp(simulationState.Velocity,
                previousState.Velocity, currentSmoothing);
            displayState.Direction = Vector2.Lerp(simulationState.Direction,
                previousState.Direction, currentSmoothing);
        }

        public void WriteNetworkPacket(PacketWriter packetWriter, GameTime gameTime)
        {
            // Send the time this packet was sent
            packetWriter.Write((float)gameTime.TotalGameTime.TotalSeconds);

            // Write all the values for the current state
            packetWriter.Write(IsAlive);
            packetWriter.Write(simulationState.Location);
            packetWriter.Write(simulationState.Velocity);
            packetWriter.Write(simulationState.Direction);
        }

        public void ReadNetworkPacket(PacketReader packetReader,
            GameTime gameTime, TimeSpan latency, 
            bool enablePrediction, bool enableSmoothing)
        {
            // Prepare smoothing if applicable
            if (enableSmoothing)
            {
                // The blend must start from what is on screen now, so the display state is saved
                // before the packet overwrites the simulation state.
                previousState = displayState;
                currentSmoothing = 1.0f;
            }
            else
            {
                currentSmoothing = 0;
            }

            // Store the packet time, then read in the values
            float packetSendTime = packetReader.ReadSingle();
            bool packetIsAlive = packetReader.ReadBoolean();
            Vector2 packetLocation = packetReader.ReadVector2();
            Vector2 packetVelocity = packetReader.ReadVector2();
            Vector2 packetDirection = packetReader.ReadVector2();

            simulationState.Velocity = packetVelocity;
            simulationState.Direction = packetDirection;
            simulationState.Location = packetLocation;
            IsAlive = packetIsAlive;

            if (enablePrediction)
            {
                ApplyPrediction(gameTime, latency, packetSendTime);
            }
        }

        /// <summary>
        /// Runs the simulation forward until it's caught up to where
        /// the server says we should be at the present time.
        /// </summary>
        private void ApplyPrediction(GameTime gameTime,
            TimeSpan latency, float packetSendTime)
        {
            // What time is it now?
            float clockNow = (float)gameTime.TotalGameTime.TotalSeconds;

            // Calculate the time delta, smoothed over the last 100 samples
            float timeDifference = clockNow - packetSendTime;
            clockDelta.AddValue(timeDifference);
            // timeDifference holds this packet's raw gap, which mixes latency with any fixed
            // offset between the two clocks. Subtracting the rolling average in clockDelta
            // removes the steady offset and leaves only this packet's jitter.
            float smoothDelta = timeDifference - clockDelta.AverageValue;

            // How far off are we from having the correct state?
            TimeSpan timeBehind = latency + TimeSpan.FromSeconds(smoothDelta);

            // Apply as much prediction as we need
            TimeSpan frameTime = TimeSpan.FromSeconds(1.0 / 60.0);
            // Each pass steps the simulation one 1/60 s frame. Example: 100 ms latency and zero
            // jitter gives 6 steps, and the 0.67 ms left over is dropped. A negative timeBehind
            // gives no steps.
            while (timeBehind >= frameTime)
            {
                UpdateState(gameTime, ref simulationState);
                timeBehind -= frameTime;                
            }
        }

        private void UpdateState(GameTime gameTime, ref ShrimpState state)
        {
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Find some random movement to add to any boids behaviours
            Vector2 randMovement = Vector2.Zero;
            randMovement.X = (float)random.NextDouble()  - 0.5f;// [-0.5, 0.5); 
            randMovement.Y = (float)random.NextDouble() - 0.5f;
            // Centring NextDouble on zero before normalizing gives a unit vector in a random
            // direction.
            Vector2.Normalize(ref randMovement, out randMovement);

            //Average out the new directions from each given behaviour
            if (aiNumSeen > 0)
            {
                // aiNewDir holds the sum of every reaction added by ReactTo since the last
                // ResetThink. Dividing by aiNumSeen turns that sum into an average, so a large
                // flock does not outweigh the old direction.
                aiNewDir = state.Direction * aiParams.moveInOldDirInfluence + 
                           aiNewDir * (aiParams.moveInFlockDirInfluence / aiNumSeen); 
            }
            else
            {
                aiNewDir = state.Direction * aiParams.moveInOldDirInfluence;       
            }

            //Add a little bit of noise
            aiNewDir += randMovement * aiParams.moveInRandomDirInfluence;

            // normalise the direction so that it is a unit vector
             Vector2.Normalize(ref aiNewDir, out aiNewDir);

            //Apply max turning rate as appropriate
            aiNewDir = ChangeDirection(state.Direction, aiNewDir, 
                                       aiParams.maxTurnRadians * elapsedTime);

            //Update the current state with the new direction
            state.Direction = aiNewDir;

            //Move the fish along based on its movement speed
            if (state.Direction.LengthSquared() > 0.01f)
            {
                // At a speed of 125 pixels per second and 1/60 s per frame, this is about 2.08
                // pixels per frame.
                Vector2 moveVector = state.Direction * moveSpeed * elapsedTime;
                state.Location = state.Location + moveVector;

                //Turn if they get too close to the edges
                Vector2 screenMid =
                    new Vector2(screenSize.X / 2, screenSize.Y / 2);

                if (state.Location.X < 10)
                {
                    // Within 10 pixels of an edge the heading points at the screen centre. It is
                    // not normalized here; the next update scales it and normalizes it.
                    state.Direction = screenMid - state.Location;
                }
                else if (state.Location.X > screenSize.X - 10)
                {
                    state.Direction = screenMid - state.Location;

                }
                if (state.Location.Y < 10)
                {
                    state.Direction = screenMid - state.Location;
                }
                else if (state.Location.Y > screenSize.Y - 10)
                {
                    state.Direction = screenMid - state.Location;
                }
            }

            //Fix bounding sphere
            Bounds.Center = new Vector3(state.Location, 0);

        }

        private bool FlipToFace(bool direction, Vector2 target)
        {
            if (target.X > 0)
            {
                return true;
            }
            else if (target.X < 0)
            {
                return false;
            }
            return direction;
        }
        private float FlipToFace(float rotation, Vector2 target)
        {
            //Rotate to face the direction of travel
            Vector2 direction = new Vector2((float)Math.Cos(rotation),
                (float)Math.Sin(rotation));
            Vector2 truetarget = new Vector2(target.X, -target.Y);
            float turnAngle = Vector2.Dot(direction, truetarget);

            if (turnAngle < 0)
            {
                //If angle is negative, turn by 180 degrees in direction of target
                return rotation + MathHelper.Pi;
            }

            //turnAngle has to be positive here
            return rotation;


        }

        private static float TurnToFace(float rotation, Vector2 target, float turnRate)
        {
            // Do nothing if there's no direction to face
            if (target == Vector2.Zero)
            {
                return rotation;
            }

            // 'Rotation' should be the inverse tan of the movement vector's
            // 'Y' component, divided by the vector's 'X' component
            float desiredAngle = (float)
                Math.Atan2(-target.Y, target.X);

            // Find the difference between the angles
            float difference = rotation - desiredAngle;

            // Put the difference in the range [-pi, pi]
            while (difference > MathHelper.Pi)
                difference -= MathHelper.TwoPi;
            while (difference < -MathHelper.Pi)
                difference += MathHelper.TwoPi;

            // Limit the turn rate by the time it's been since the last frame
            turnRate *= Math.Abs(difference);

            // Implement the turn
            if (difference < 0)
            {
                return rotation + Math.Min(turnRate, -difference);
            }
            else
            {
                return rotation - Math.Min(turnRate, difference);
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (!IsAlive)
                return;

            //Draw the Shrimp
            float rotation = (float)Math.Atan2(displayState.Direction.Y, 
                                                displayState.Direction.X);
            spriteBatch.Draw(Texture, displayState.Location, null,
                                      Color.White, rotation, textureCenter,
                                      1f, SpriteEffects.None, 0);
        }




        /// <summary>
        /// Construct the behaviors this animal will react to
        /// Stored by animaltype - fishes will flock with other fishes and fish
        /// types etc...
        /// </summary>
        public void BuildBehaviors()
        {
            //Generic sea animals
            Behaviors generic = new Behaviors();
            generic.Add(new FleeBehavior(this));
            behaviors.Add(AnimalType.Generic, generic);

            //Mine sea animals
            Behaviors mine = new Behaviors();
            mine.Add(new FleeBehavior(this));
            behaviors.Add(AnimalType.Mine, mine);

            //fish sea animals
            Behaviors group = new Behaviors();
            group.Add(new FleeBehavior(this));
            behaviors.Add(AnimalType.Fish, group);

            //shrimp sea animals
            Behaviors shrimp = new Behaviors();
            shrimp.Add(new AlignBehavior(this));
            shrimp.Add(new CohesionBehavior(this));
            shrimp.Add(new SeparationBehavior(this));
            behaviors.Add(AnimalType.Shrimp, shrimp);
        }
        /// <summary>
        /// Must run before each round of ReactTo calls, or reactions and counts carry over into the
        /// next average.
        /// </summary>
        public void ResetThink()
        {
            this.Fleeing = false;
            aiNewDir = Vector2.Zero;
            aiNumSeen = 0;
            this.ReactionDistance = 0f;
            this.ReactionLocation = Vector2.Zero;
        }
        private void ClosestLocation(ref Vector2 srcLocation, 
            ref Vector2 destLocation, out Vector2 outLocation)
        {
            outLocation = new Vector2();
            float locationX = destLocation.X;
            float locationY = destLocation.Y;
            float distX = Math.Abs(destLocation.X - srcLocation.X);
            float distY = Math.Abs(destLocation.Y - srcLocation.Y);

            //Find the closest version of the location in the plane
            //to deal with edges
            if (Math.Abs(screenSize.X - destLocation.X + srcLocation.X) < distX)
            {
                distX = screenSize.X - destLocation.X + srcLocation.X;
                locationX = destLocation.X - screenSize.X;
            }
            // This compares against distX as the first check may have left it, so the shift to the
            // right wins only if it is nearer still.
            if (Math.Abs(screenSize.X - srcLocation.X + destLocation.X) < distX)
            {
                distX = screenSize.X - srcLocation.X + destLocation.X;
                locationX = destLocation.X + screenSize.X;
            }

            if (Math.Abs(screenSize.Y - destLocation.Y + srcLocation.Y) < distY)
            {
                distY = screenSize.Y - destLocation.Y + srcLocation.Y;
                locationY = destLocation.Y - screenSize.Y;
            }
            if (Math.Abs(screenSize.Y - srcLocation.Y + destLocation.Y) < distY)
            {
                distY = screenSize.Y - srcLocation.Y + destLocation.Y;
                locationY = destLocation.Y + screenSize.Y;
            }

            outLocation.X = locationX;
            outLocation.Y = locationY;

        }
        public void ReactTo(Shrimp theAnimal)
        {
            if (theAnimal != null)
            {
                if (this.IsAlive)
                {
                    Vector2 location = theAnimal.Location;

                    /* Check to see if we're close to the animal */
                    ClosestLocation(ref simulationState.Location, ref location, out ReactionLocation);
                    // The distance uses the wrapped copy of the target, so shrimp on opposite
                    // edges count as neighbours.
                    this.ReactionDistance = Vector2.Distance(simulationState.Location, ReactionLocation);
                    if (ReactionDistance < this.aiParams.detectionDist)
                    {
                        /* Get the behaviours for the animal and react using
                        * each behaviour in turn... */
                        Behaviors actions = behaviors[theAnimal.AnimalType];
                        foreach (Behavior behavior in actions)
                        {
                            behavior.Update(theAnimal, aiParams);
                            if (behavior.Reacted)
                            {
                                aiNewDir += behavior.Reaction;
                                aiNumSeen++;
                            }
                        }
                    }
                }
                else
                {
                    Vector2 locationNotAlive = theAnimal.Location;
                    /* Check to see if we're close to the animal and need to flee*/
                    ClosestLocation(ref simulationState.Location, ref locationNotAlive, out ReactionLocation);
                    this.ReactionDistance = Vector2.Distance(simulationState.Location, ReactionLocation);
                    if (ReactionDistance < this.aiParams.detectionDist)
                    {
                        /* Get the behaviours for the animal and react using
                        * each behaviour in turn... */
                        Behaviors actions = behaviors[AnimalType.Generic];
                        foreach (Behavior behavior in actions)
                        {
                            behavior.Update(theAnimal, aiParams);
                            if (behavior.Reacted)
                            {
                                aiNewDir += behavior.Reaction;
                                aiNumSeen++;
                            }
                        }
                    }
                }
            }
        }
        public void ReactTo(Fish theAnimal)
        {
            if (theAnimal != null)
            {
                Vector2 location = theAnimal.Location;

                /* Check to see if we're close to the animal */
                ClosestLocation(ref simulationState.Location, ref location, out ReactionLocation);
                this.ReactionDistance = Vector2.Distance(simulationState.Location, ReactionLocation);
                if (ReactionDistance < this.aiParams.detectionDist)
                {
                    /* Get the behaviours for the animal and react using
                        * each behaviour in turn... */
                    Behaviors actions = behaviors[theAnimal.AnimalType];
                    foreach (Behavior behavior in actions)
                    {
                        behavior.Update(theAnimal, aiParams);
                        if (behavior.Reacted)
                        {
                            aiNewDir += behavior.Reaction;
                            aiNumSeen++;
                        }
                    }
                }
            }
        }
        public void ReactTo(Mine theAnimal)
        {
            if (theAnimal != null)
            {
                Vector2 location = theAnimal.Location;

                /* Check to see if we're close to the animal */
                ClosestLocation(ref simulationState.Location, ref location, out ReactionLocation);
                this.ReactionDistance = Vector2.Distance(simulationState.Location, ReactionLocation);
                if (ReactionDistance < this.aiParams.detectionDist)
                {
                    /* Get the behaviours for the animal and react using
                        * each behaviour in turn... */
                    Behaviors actions = behaviors[theAnimal.AnimalType];
                    foreach (Behavior behavior in actions)
                    {
                        behavior.Update(theAnimal, aiParams);
                        if (behavior.Reacted)
                        {
                            aiNewDir += behavior.Reaction;
                            aiNumSeen++;
                        }
                    }
                }
            }
        }


      //ALL THE TRIGONOMETRY IS HERE
        private static Vector2
            ChangeDirection(Vector2 oldDir, Vector2 newDir, float maxTurnRadians)
        {
            //Find the angle
            float oldAngle = (float)(Math.Atan2(oldDir.Y, oldDir.X));
            float newAngle = (float)(Math.Atan2(newDir.Y, newDir.X));

            //Clamp it against the max turn movement
            float clampedAngle = oldAngle + MathHelper.Clamp(WrapAngle(newAngle - oldAngle),
                -maxTurnRadians, maxTurnRadians);

            //Create and return new adjusted direction
            return new Vector2((float)Math.Cos(clampedAngle),
                (float)Math.Sin(clampedAngle));
        }

        private static float WrapAngle(float radians)
        {
            while (radians < -MathHelper.Pi)
            {
                radians += MathHelper.TwoPi;
            }
            while (radians > MathHelper.Pi)
            {
                radians -= MathHelper.TwoPi;
            }

            return radians;
        }
        public void Kill()
        {
            IsAlive = false;

            Vector2 location =
              new Vector2(
                random.Next((int)screenSize.X),
                random.Next((int)screenSize.Y));
            Vector2 direction =
               new Vector2(
                  (float)random.NextDouble() - 0.5f,
                  (float)random.NextDouble() - 0.5f);
            direction.Normalize();

            simulationState.Location = location;
            simulationState.Direction = direction;
            // Setting all three states to the respawn point stops smoothing from gliding in from
            // the old position. Velocity is left as it was.
            previousState = simulationState;
            displayState = simulationState;

        }
    }
  
}
