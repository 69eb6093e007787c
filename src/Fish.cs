using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using System.Collections.Generic;

namespace Fishbowl
{
    /// <summary>
    /// A player's fish. A local fish is simulated directly from input; a remote fish is driven by
    /// packets, with optional prediction and smoothing.
    /// </summary>
    public class Fish
    {
        #region Fields


        // Networked state.
        struct FishState
        {
            public Vector2 Location;
            public Vector2 Velocity;
            public float Rotation;
        }

        // Constants for controlling fish behavior.
        const float TURNRATE = 4;
        /// <summary>
        /// Also used as the bounding-sphere radius in Setup.
        /// </summary>
        const float SPEED = 30;
        /// <summary>
        /// Applied once per update, not per second: velocity 10 becomes 9, then 8.1, so the decay
        /// depends on the frame rate.
        /// </summary>
        const float FRICTION = 0.9f;
        /// <summary>
        /// In milliseconds: a power-up expires after 5000 ms of accumulated elapsed time.
        /// </summary>
        const int POWERUPRATE = 5000;

        // Physical state of the fish.
        FishState simulationState;
        /// <summary>
        /// While smoothing, this holds the display state from before the last packet and keeps
        /// being simulated.
        /// </summary>
        FishState previousState;
        FishState displayState;

        // For animation and flashing when touching Death Kisses
        private int frameCounter;
        /// <summary>
        /// Set to 1 when a packet arrives with smoothing on, then drained to 0 over the frames
        /// until the next packet.
        /// </summary>
        private float currentSmoothing;
        private Vector2 Input;
        private bool flashing;
        private byte alpha;
        private Vector2 screenSize;
        public Texture2D Texture;
        private Vector2 origin;
        public BoundingSphere Bounds;

        #endregion


        #region Properties
        /// <summary>
        /// Gets the position to use when rendering the fish.
        /// </summary>
        public Vector2 Location
        {
            get { return displayState.Location; }
        }

        public AnimalType AnimalType { get; protected set; }

        public Team Group { get; set; }

        /// <summary>
        /// Nicknames for our fish
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Which texture to use for this fish
        /// </summary>
        public int TextureID { get; set; }

        public int Points { get; set; }

        /// <summary>
        /// Which vibration to use for this fish
        /// </summary>
        public Vibration Vibrator { get; set; }

        /// <summary>
        /// PowerUps for each fish
        /// </summary>
        public PowerUp Powerup { get; set; }
        #endregion


        #region Initialization

        /// <summary>
        /// Averages the local-minus-sender clock differences of arriving packets.
        /// </summary>
        RollingAverage clockDelta = new RollingAverage(100);
         private List<Shrimp> Food = new List<Shrimp>();
        /// <summary>
        /// Constructs a new Fish object.
        /// </summary>
        public Fish(int id, string name, PlayerIndex? index)
        {
            Vibrator = new Vibration(index);
            Name = name;
            Group = Team.None;
            TextureID = id;
        }



        /// <summary>
        /// Texture must be assigned first, because origin is taken from its size. Start x is 128 *
        /// (id + 1): id 0 gives 128 and id 3 gives 512, with y fixed at 360.
        /// </summary>
        public void Setup(int id, int screenWidth, int screenHeight)
        {
            Powerup = PowerUp.None;
            AnimalType = AnimalType.Fish;
            Points = 0;
            // Place different players starting locations spread along a row.
            float x = 128f * (id + 1);
            float y = 360;

            // Bound the fish to stay within the viewport.
            screenSize = new Vector2(screenWidth, screenHeight);

            simulationState = new FishState();
            simulationState.Location = new Vector2(x, y);
            previousState = simulationState;
            displayState = simulationState;
            // Integer division, so an odd-sized texture's origin rounds down.
            origin = new Vector2(Texture.Width / 2, Texture.Height / 2);

            Bounds = new BoundingSphere(new Vector3(simulationState.Location, 0), SPEED);
        }
        
        #endregion


        #region Update

        /// <summary>
        /// Updates the fish state, for a fish owned by the local player who
        /// directly controls its movement.
        /// </summary>
        public void UpdateLocal(GameTime gameTime, Vector2 input)
        {
            Vibrator.Update(gameTime);
            Input = input;

            if (Powerup != PowerUp.None)
            {
                // Milliseconds is only the 0–999 component of the elapsed time, which is enough
                // for per-frame steps.
                frameCounter += gameTime.ElapsedGameTime.Milliseconds;
                // The counter is reset here and by Flash, which takes the power-up away.
                if (frameCounter >= POWERUPRATE)
                {
                    frameCounter = 0;
                    Powerup = PowerUp.None;
                }
            }

            // Update the simulation state.
            UpdateState(gameTime, ref simulationState);

            // Always display the directly simulated fish state.
            displayState = simulationState;
        }


        /// <summary>
        /// Updates the fish state, for a fish controlled by a remote network player.
        /// </summary>
        public void UpdateRemote(GameTime gameTime, int framesBetweenPackets,
                                 bool enablePrediction)
        {
            Vibrator.Update(gameTime);
            // Gradually blend out any smoothing correction from the previous packet.
            float deltaTime = 1f / framesBetweenPackets;
            // Smoothing drains by 1/framesBetweenPackets per update. With 4 frames it goes 1,
            // 0.75, 0.5, 0.25, 0, fully faded by the next packet. A value of 0 gives an infinite
            // step, which the clamp turns into 0.
            currentSmoothing -= deltaTime;
            if (currentSmoothing < 0)
            {
                currentSmoothing = 0;
            }

            // Do we want to do velocity based prediction?
            if (enablePrediction)
            {
                // Update the simulated state.
                UpdateState(gameTime, ref simulationState);

                // Update the temporary prediction state (if it is currently in use).
                if (currentSmoothing > 0)
                {
                    // The old state is advanced too, so the blend is between two moving
                    // simulations rather than toward a frozen point.
                    UpdateState(gameTime, ref previousState);
                }
            }

            if (currentSmoothing > 0)
            {
                // If we are smoothing out corrections from a previous packet,
                // display a blend of two different simulations.
                ApplySmoothing();
            }
            else
            {
                // If we don't have a previous simulation to smooth out against,
                // just display the current simulated state.
                displayState = simulationState;
            }
        }


        /// <summary>
        /// Makes the currently displayed state transition smoothly toward
        /// wherever two different simulations had managed to get to.
        /// </summary>
        void ApplySmoothing()
        {
            // Smoothly interpolate between the two simulation states.
            displayState.Location = Vector2.Lerp(simulationState.Location,
                                                 previousState.Location,
                                                 currentSmoothing);

            // The weight is currentSmoothing: 1 shows the old state, 0 shows the packet's
            // simulation, and 0.25 is 75% simulation.
            displayState.Velocity = Vector2.Lerp(simulationState.Velocity,
                                                 previousState.Velocity,
                                                 currentSmoothing);

            displayState.Rotation = MathHelper.Lerp(simulationState.Rotation,
                                                    previousState.Rotation,
                                                    currentSmoothing);
        }


        #endregion


        #region Networking


        /// <summary>
        /// Writes the locally controlled fish state into a network packet.
        /// </summary>
        public void WriteNetworkPacket(PacketWriter packetWriter, GameTime gameTime)
        {
            // Write the packet timestamp.
            Packet.Write(packetWriter, PacketType.Fish);
            // ReadNetworkPacket starts reading at this timestamp and expects the fields that
            // follow in this exact order.
            packetWriter.Write((float)gameTime.TotalGameTime.TotalSeconds);

            // Write the state that is being directly simulated by the local fish object.
            packetWriter.Write(simulationState.Location);
            packetWriter.Write(simulationState.Velocity);
            packetWriter.Write(simulationState.Rotation);
            Packet.Write(packetWriter, Powerup);
            // Include the current input state.
            packetWriter.Write(Input);
        }


        /// <summary>
        /// Reads the state of a remotely controlled fish from a network packet.
        /// </summary>
        public void ReadNetworkPacket(PacketReader packetReader, GameTime gameTime,
                                      TimeSpan latency, bool enablePrediction,
                                      bool enableSmoothing)
        {
            // Do we want smooth interpolation between the previous state and the new
            // one, in order to hide any large position corrections that occur after
            // extrapolating too far?
            if (enableSmoothing)
            {
                // Store our old display state so we can interpolate it by blending
                // between this and the last two simulated positions.
                previousState = displayState;

                // Each packet restarts the blend at full weight on the old display state.
                currentSmoothing = 1;
            }
            else
            {
                currentSmoothing = 0;
            }

            // Read the state data from the packet
            float timeStamp = packetReader.ReadSingle();
            // The read order must mirror WriteNetworkPacket: location, velocity, rotation,
            // power-up, input.
            simulationState.Location = packetReader.ReadVector2();
            simulationState.Velocity = packetReader.ReadVector2();
            simulationState.Rotation = packetReader.ReadSingle();
            Powerup = Packet.ReadPowerUp(packetReader);

            // Include the current input state.
            Input = packetReader.ReadVector2();

            // Do we want to do velocity based prediction?
            if (enablePrediction)
            {
                ApplyPrediction(gameTime, latency, timeStamp);
            }
        }


        /// <summary>
        /// Estimates the current fish state by extrapolating forward
        /// based on the knowledge of how old this packet is.
        /// </summary>
        void ApplyPrediction(GameTime gameTime, TimeSpan latency, float packetSendTime)
        {
            float latencySeconds;

            // Work out the difference in our current local time, compared
            // to the time at which this packet was sent at the other end.
            float localTime = (float)gameTime.TotalGameTime.TotalSeconds;

            // The difference includes both transit time and any offset between the two machines'
            // clocks. Subtracting the average below cancels the constant offset.
            float timeDifference = localTime - packetSendTime;

            // Maintain a rolling average of how the time differences look
            // on packets that are arriving.
            clockDelta.AddValue(timeDifference);

            // Adjust our latency by the difference between this packet and
            // the average. The idea is that some packets will get bunched
            // together on the network, and one packet might randomly arrive
            // faster than usual because it happens to be first in such a bunch.
            // If we used its latency value, the fish might skip forward
            // unrealistically far, then have to rewind back to a more typical
            // position when the next few packets arrive.
            latencySeconds = timeDifference - clockDelta.AverageValue;

            // Example: latency 50 ms, difference 0.30 s and average 0.32 s give an adjustment of
            // -0.02 s, so 30 ms is used.
            latency += TimeSpan.FromSeconds(latencySeconds);

            // Apply enough simulation steps to catch up with the latency.
            TimeSpan stepSize = TimeSpan.FromSeconds(1 / 60.0);

            // The remainder below 1/60 s is dropped. 30 ms gives one step and negative latency
            // gives none. Each step advances by the frame's ElapsedGameTime, not by stepSize.
            while (latency >= stepSize)
            {
                UpdateState(gameTime, ref simulationState);

                latency -= stepSize;
            }
        }


        #endregion



        /// <summary>
        /// Advances the fish physics simulation by one time step.
        /// </summary>
        void UpdateState(GameTime gameTime, ref FishState state)
        {
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // The Speed power-up raises the turn rate from 4 to 9.
            float turnRate = Powerup == PowerUp.Speed ? TURNRATE * 2.25f : TURNRATE;

            // Rotate to face net-controlled direction.
            state.Rotation = TurnToFace(state.Rotation, Input, turnRate * elapsedTime);

            // find out which way the fish is facing.
            Vector2 heading = new Vector2((float)Math.Cos(state.Rotation),
                                          (float)Math.Sin(state.Rotation));

            // Get the input Vector
            Vector2 stick = new Vector2(Input.X, -Input.Y);

            // Thrust is applied only when the stick is within 90° of the heading. Squaring the dot
            // product makes it fall off fast: 60° off gives a dot of 0.5 and a quarter of the
            // thrust.
            float dot = Vector2.Dot(heading, stick);
            if (dot > 0)
            {
                // The Speed power-up raises acceleration from 30 to 40.
                float acceleration = Powerup == PowerUp.Speed ? 40f : SPEED;

                // Example: dot 1, acceleration 30 and a 1/60 s frame add 0.5 to the velocity.
                float speed = dot * dot * acceleration * elapsedTime;
                state.Velocity = state.Velocity + heading * speed;
            }

            // Apply velocity.
            state.Location = state.Location + state.Velocity;
            // Friction is applied after moving, so this frame's full velocity is used first.
            state.Velocity = state.Velocity * FRICTION;

            // Keep the fish within the bounds.
            state.Location = Vector2.Clamp(state.Location, Vector2.Zero, screenSize);
            // Follows whichever state was updated last. When smoothing a remote fish, that is
            // previousState.
            Bounds.Center = new Vector3(state.Location, 0f);
        }






        /// <summary>
        /// Helper used by UpdateState to interpolate between two angles.
        /// </summary>
        static float TurnToFace(float rotation, Vector2 target,
                                float turnRate)
        {
            //if there is no input, do not rotate
            if (target == Vector2.Zero)
            {
                // With no input the fish keeps its heading instead of turning toward angle 0.
                return rotation;
            }

            // Y is negated because stick up is positive while screen Y grows downward.
            float angle = (float)Math.Atan2(-target.Y, target.X);

            float difference = rotation - angle;

            // Wraps the difference into [-π, π] so the fish turns the shorter way round.
            while (difference > Math.PI)
                difference -= MathHelper.TwoPi;
            while (difference < -Math.PI)
                difference += MathHelper.TwoPi;

            // Scaling by the remaining angle eases the turn near the target, and Math.Min prevents
            // overshoot. Example: 1 rad off with 4/60 gives a 0.067 rad step.
            turnRate *= Math.Abs(difference);
            if (difference < 0)
                return MathHelper.WrapAngle(rotation +
                    Math.Min(turnRate, -difference));
            else
                return MathHelper.WrapAngle(rotation -
                    Math.Min(turnRate, difference));
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // Flipped when facing left, past ±90°, so the sprite does not render upside down.
            spriteBatch.Draw(Texture,
                                displayState.Location,
                                null,
                                FlashColor(),
                                displayState.Rotation,
                                origin,
                                1,
                                displayState.Rotation > (Math.PI / 2) || displayState.Rotation < -(Math.PI / 2) ? SpriteEffects.FlipVertically : SpriteEffects.None,
                                0);
    
        }

        public Color FlashColor()
        {
            if (flashing)
            {
                // Alpha starts at 0 and rises by 5, reaching exactly 255 after 51 frames without
                // byte overflow, because 255 is a multiple of 5.
                alpha += 5;
                if (alpha >= byte.MaxValue)
                {
                    alpha = 255;
                }

                Color color = new Color(Color.White, alpha);
                if (alpha == 255)
                {
                    alpha = 0;
                    flashing = false;
                }

                return color;
            }
            else
            {
                return Color.White;
            }
        }
        /// <summary>
        /// Each live shrimp whose bounds overlap this fish is killed and scores 2, or 4 with the
        /// Points power-up. Food is rebuilt on every call.
        /// </summary>
        public void Eat(Flock flock)
        {
            Food.Clear();
            foreach (Shrimp dude in flock.School)
            {
                if ((dude.IsAlive) && (dude.Bounds.Intersects(Bounds)))
                {
                    dude.Kill();
                    Food.Add(dude);
                }
            }
            // Example: 3 shrimp give 6, or 12 with the Points power-up.
            int count = Food.Count * 2;
            count = Powerup == PowerUp.Points ? count * 2 : count;
            Points += count;
        }
        /// <summary>
        /// Triggers vibration, clears the power-up and the score, and starts the fade-in.
        /// </summary>
        public void Flash(){
            Vibrator.Set();
            Powerup = PowerUp.None;
            frameCounter = 0;
            Points = 0;
            flashing = true;
        }
    }
}
