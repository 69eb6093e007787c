using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace Fishbowl
{
    /// <summary>
    /// This carries the controller index of the player that raised an event.
    /// </summary>
    public class PlayerIndexEventArgs : EventArgs
    {
        private PlayerIndex playerIndex;

        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }

        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }
    }

    /// <summary>
    /// The gameplay screen runs the networked game. It drives the local players,
    /// runs the shrimp, mine and pearl simulation on the host and exchanges
    /// packets with the remote gamers.
    /// </summary>
    class NetworkGameplayScreen : GameScreen
    {
        #region Fields

        NetworkSession networkSession;

        ContentManager content;
        SpriteFont gameFont;
        Texture2D background;
        Texture2D rock1;
        Texture2D rock2;
        Texture2D corl;
        Texture2D plants;
        Texture2D shrimp;
        Texture2D bar;
        Texture2D frame;

        Flock flock;
        AIParameters flockParams;

        List<Fish> Fishes = new List<Fish>();

        MineCollection mineCollection;
        PearlManager pearlManager;

        /// <summary>
        /// These are shared by every send and receive on this screen. SendData empties the writer,
        /// so each packet starts with its own Packet.Write.
        /// </summary>
        PacketWriter packetWriter = new PacketWriter();
        PacketReader packetReader = new PacketReader();

        Vector2 m_backgroundLoc = new Vector2(0, 0);
        Vector2 m_rock1Loc = new Vector2(0, 0);
        Vector2 m_rock2Loc = new Vector2(990, 0);
        Vector2 m_corlLoc = new Vector2(500, 580);
        Vector2 m_plant1 = new Vector2(100, 10);
        Vector2 m_plant2 = new Vector2(720, 10);
        /// <summary>
        /// An alpha of 100 out of 255 makes the bars and frames translucent.
        /// </summary>
        Color Singlebar = new Color(Color.DarkBlue, 100);
        Color Bluebar = new Color(Color.Blue, 100);
        Color Redbar = new Color(Color.Red, 100);

        GameType Type;

        int resetTimer = 0;
        /// <summary>
        /// The minimum time, in milliseconds, between outgoing movement and state packets.
        /// </summary>
        const int PACKETRATE = 100;

        bool sendPacketThisFrame = false;
        #endregion

        #region Initialization
        /// <summary>
        /// Constructor.
        /// </summary>
        public NetworkGameplayScreen(NetworkSession networkSession)
        {
            this.networkSession = networkSession;
            // The game type travels in session property 0; it must be set before this screen is
            // created, because casting an unset value throws here.
            Type = (GameType)networkSession.SessionProperties[0];
            
            mineCollection = new MineCollection();
            mineCollection.OnSpawn += new OnSpawnEventHandler(mineCollection_OnSpawn);
            mineCollection.OnIntersects += new OnIntersectMineEventHandler(mineCollection_OnIntersects);

            pearlManager = new PearlManager();
            pearlManager.OnUpdate += new OnUpdateEventHandler(pearlManager_OnUpdate);
            pearlManager.OnIntersects += new OnIntersectPearlEventHandler(pearlManager_OnIntersects);

            foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
            {

                // Presence starts at zero points for every local player.
                SetPresence(gamer, 0);

                foreach (NetworkGamer remote in networkSession.RemoteGamers)
                {
                    // Disable voice for now.
                    gamer.EnableSendVoice(remote, false);
                }
            }

            // fade quickly in and out when this screen is coming and going.
            this.TransitionOnTime = TimeSpan.FromSeconds(1.5);
            this.TransitionOffTime = TimeSpan.FromSeconds(.5);

            flockParams = new AIParameters();
            flockParams.detectionDist = 70.0f;
            flockParams.separationDist = 50.0f;
            flockParams.moveInOldDirInfluence = 1.0f;
            flockParams.moveInFlockDirInfluence = 1.0f;
            flockParams.moveInRandomDirInfluence = 0.06f;
            flockParams.maxTurnRadians = 6.0f;
            flockParams.perMemberWeight = 1.0f;
            flockParams.perDangerWeight = 60.0f;
        }

        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            gameFont = content.Load<SpriteFont>("gamefont");

            background = content.Load<Texture2D>(@"backgrounds\background");
            rock1 = content.Load<Texture2D>(@"backgrounds\rock1");
            rock2 = content.Load<Texture2D>(@"backgrounds\rock2");
            corl = content.Load<Texture2D>(@"backgrounds\corl");

            plants = content.Load<Texture2D>(@"backgrounds\plants");


            shrimp = content.Load<Texture2D>(@"fish\shrimp");

            bar = content.Load<Texture2D>(@"bar");
            frame = content.Load<Texture2D>(@"frame");
            mineCollection.Texture = content.Load<Texture2D>(@"mine\mine");
            
            pearlManager.LoadContent(content);

            for (int i = 0; i < networkSession.AllGamers.Count; ++i)
            {
                NetworkGamer gamer = networkSession.AllGamers[i];
                // Every gamer's Tag must already hold a Fish, or this throws. The index i fixes
                // each fish's starting slot and matches the AllGamers order used for the bars in
                // Draw.
                Fish fish = gamer.Tag as Fish;
                fish.Name = ShortGamerTag(gamer.Gamertag);
                fish.Texture = content.Load<Texture2D>(@"fish\" + string.Format("fish{0}", fish.TextureID));
                fish.Setup(i, viewport.Width, viewport.Height);
            }

            flock = new Flock(shrimp, ScreenManager.GraphicsDevice.Viewport.Width, ScreenManager.GraphicsDevice.Viewport.Height, flockParams);

            // once the load has finished, we use ResetElapsedTime to tell the game's
            // timing mechanism that we have just finished a very long frame, and that
            // it should not try to catch up.
            ScreenManager.Game.ResetElapsedTime();
        }

        /// <summary>
        /// Unload graphics content for the game.
        /// </summary>
        public override void UnloadContent()
        {
            content.Unload();
        }

        /// <summary>
        /// shortens the game tag so that it may not overlay the health bar
        /// </summary>
        private string ShortGamerTag(string gamertag)
        {
            var name = gamertag;

            // This trims one trailing character at a time until the name is at most 100 pixels
            // wide. A name already within that width is returned unchanged. An empty string
            // measures 0, so the loop ends.
            while (gameFont.MeasureString(name).X > 100f)
            {
                name = name.Substring(0, name.Length - 1);
            }

            return name;
        }
      
        protected void SetPresence(LocalNetworkGamer gamer, int points)
        {
            if (networkSession.SessionType == NetworkSessionType.Local || networkSession.SessionType == NetworkSessionType.SystemLink)
            {
                gamer.SignedInGamer.Presence.PresenceMode = GamerPresenceMode.InBattlePlaying;
                gamer.SignedInGamer.Presence.PresenceValue = points;
            }
            else
            {
                gamer.SignedInGamer.Presence.PresenceMode = GamerPresenceMode.InBattlePlaying;
                gamer.SignedInGamer.Presence.PresenceValue = points;
            }
        }
        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the state of the game. This method checks the GameScreen.IsActive
        /// property, so the game will stop updating when the pause menu is active,
        /// or if you tab away to a different application.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The base update runs first because it refreshes IsActive and IsExiting, which are
            // used below.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Update the network session.
            if (networkSession.SessionType == NetworkSessionType.Local)
            {
                if (IsActive)
                    UpdateNetworkSession(gameTime);
            }
            else if (!IsExiting)
            {
                UpdateNetworkSession(gameTime);
            }

            // If the network session has gone back to the lobby, display the lobby UI.
            if (networkSession != null &&
                !IsExiting &&
                networkSession.SessionState == NetworkSessionState.Lobby)
            {
                // The host returned the session to the lobby, so every peer leaves gameplay.
                LoadingScreen.Load(ScreenManager, true, null, new BackgroundScreen(), new LobbyScreen(networkSession));
            }
        }

        private void UpdateServer(GameTime gameTime, bool sendPacketThisFrame)
        {
            // Only the host gets to collect things.
            LocalNetworkGamer host = networkSession.Host as LocalNetworkGamer;

            mineCollection.Update(gameTime);

            pearlManager.Update(gameTime);

            // This is rebuilt every frame so the shrimp react only to fish that currently exist.
            Fishes.Clear();

            foreach (NetworkGamer gamer in networkSession.AllGamers)
            {
                var fish = gamer.Tag as Fish;

                if (fish != null)
                {
                    Fishes.Add(fish);
                    mineCollection.Intersects(fish, gamer);
                    pearlManager.Intersects(fish, gamer);
                    fish.Eat(flock);

                    if (sendPacketThisFrame)
                    {
                        // The field order is type, gamer id byte, points byte. It must match the
                        // Points branch of ReadIncomingPackets. Points are sent as one byte, which
                        // covers the 0 to 100 range the round-over check allows.
                        Packet.Write(packetWriter, PacketType.Points);
                        packetWriter.Write(gamer.Id);
                        packetWriter.Write((byte)fish.Points);
                        host.SendData(packetWriter, SendDataOptions.InOrder);
                    }
                }
            }

            // Update the flock
            foreach (Shrimp member in flock.School)
            {
                // The previous frame's steering is cleared before this frame's reactions are
                // added.
                member.ResetThink();

                // React to the other members of the school
                foreach (Shrimp other in flock.School)
                {
                    if (other != member)
                        member.ReactTo(other);
                }

                // React to the dangerouse fish positions
                foreach (var fish in Fishes)
                {
                    member.ReactTo(fish);
                }

                member.UpdateLocal(gameTime);
            }

            // Write a network packet.
            if (sendPacketThisFrame)
            {
                // One packet carries every shrimp in School order. Clients read them back in that
                // same order, so both sides need the same school size and ordering.
                Packet.Write(packetWriter, PacketType.Shrimp);

                foreach (Shrimp member in flock.School)
                {
                    member.WriteNetworkPacket(packetWriter, gameTime);
                }

                // Send the data to all remote gamers
                host.SendData(packetWriter, SendDataOptions.InOrder);
            }
        }

        void pearlManager_OnUpdate(object sender, PowerUp powerUp)
        {
            // The cast to LocalNetworkGamer holds while the host is local, as it is whenever
            // UpdateServer runs.
            var gamer = (LocalNetworkGamer)networkSession.Host;
            Packet.Write(packetWriter, PacketType.Pearl);
            Packet.Write(packetWriter, powerUp);
            gamer.SendData(packetWriter, SendDataOptions.InOrder);
        }

        // Pearl Events
        void pearlManager_OnIntersects(object sender, NetworkGamer gamer)
        {
            var host = (LocalNetworkGamer)networkSession.Host;

            // Drain affects every fish and goes out reliably so no client misses the flash. Every
            // other power-up is sent only to the gamer who collected the pearl.
            if (pearlManager.Powerup == PowerUp.Drain)
            {
                // Flash everyone
                foreach (NetworkGamer eachGamer in networkSession.AllGamers)
                {
                    var fish = eachGamer.Tag as Fish;
                    fish.Flash();
                }

                Packet.Write(packetWriter, PacketType.Drain);

                host.SendData(packetWriter, SendDataOptions.Reliable);
            }
            else
            {
                // Apply PowerUp to gamer
                Packet.Write(packetWriter, PacketType.PowerUp);
                Packet.Write(packetWriter, pearlManager.Powerup);

                host.SendData(packetWriter, SendDataOptions.InOrder, gamer);
            }

            // Broadcast the respawned pearl
            Packet.Write(packetWriter, PacketType.Pearl);
            Packet.Write(packetWriter, PowerUp.None);

            // Send the data to all remote gamers
            host.SendData(packetWriter, SendDataOptions.InOrder);
        }

        // Mine Events
        void mineCollection_OnSpawn(object sender, Mine mine)
        {
            var gamer = (LocalNetworkGamer)networkSession.Host;
            Packet.Write(packetWriter, PacketType.Mine);
            packetWriter.Write(mine.Location);
            gamer.SendData(packetWriter, SendDataOptions.InOrder);
        }

        void mineCollection_OnIntersects(object sender, NetworkGamer gamer, Fish fish, Mine mine)
        {
            var host = (LocalNetworkGamer)networkSession.Host;

            // Sheild mine?
            if (fish.Powerup == PowerUp.Sheild)
            {
                // Someone hit this mine, and it should be broadcasted
                Packet.Write(packetWriter, PacketType.Detonate);
                packetWriter.Write(mine.Id);

                // Send the data to all remote gamers
                host.SendData(packetWriter, SendDataOptions.InOrder);

            }
            else
            {
                // The host flashes its own copy here because it skips its own broadcasts when
                // reading.
                fish.Flash();

                // Broadcast the hit to all gamers
                Packet.Write(packetWriter, PacketType.Hit);
                packetWriter.Write(mine.Id);
                packetWriter.Write(gamer.Id);

                // Send the data to all remote gamers
                host.SendData(packetWriter, SendDataOptions.InOrder);
            }
        }

        /// <summary>
        /// Draws the gameplay screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            Viewport vp = ScreenManager.GraphicsDevice.Viewport;
            int top = vp.TitleSafeArea.Top;

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();

            spriteBatch.Draw(rock1, m_rock1Loc, Color.White);
            spriteBatch.Draw(rock2, m_rock2Loc, Color.White);
            spriteBatch.Draw(corl, m_corlLoc, Color.White);

            // Draw Pearls
            pearlManager.Draw(spriteBatch);

            flock.Draw(spriteBatch, gameTime);

            mineCollection.Draw(spriteBatch);

            // Draw each fish in our game simulation
            int offset = 128;

            foreach (NetworkGamer gamer in networkSession.AllGamers)
            {
                var fish = gamer.Tag as Fish;

                if (fish != null)
                {
                    // Add an aura around a fish with a powerup
                    if (fish.Powerup != PowerUp.None)
                    {
                        // Auras is looked up by the fish's power-up. None is excluded above, so it
                        // is never used as a key.
                        spriteBatch.Draw(pearlManager.Auras[fish.Powerup], new Vector2(fish.Location.X - 75, fish.Location.Y - 75), Color.White);
                    }

                    fish.Draw(spriteBatch);

                    // Add points bar to each fish
                    int life = fish.Points;
                    // Bars start one slot in: index 0 sits at x 128 and index 2 at x 384.
                    int gamerX = networkSession.AllGamers.IndexOf(gamer) * offset + offset;
                    if (Type == GameType.Single)
                    {
                        // Draw players name
                        spriteBatch.DrawString(gameFont, fish.Name, new Vector2(gamerX, top), Color.DarkBlue);
                        // Draw blue points
                        spriteBatch.Draw(bar, new Rectangle(gamerX + 2, top + 35, life, 10), Singlebar);
                        // Draw a frame
                        spriteBatch.Draw(frame, new Vector2(gamerX, top + 33), Singlebar);
                    }
                    else if (Type == GameType.Team && fish.Group == Team.Blue)
                    {
                        // Draw players name
                        spriteBatch.DrawString(gameFont, fish.Name, new Vector2(gamerX, top), Color.Blue);
                        // Draw blue points
                        spriteBatch.Draw(bar, new Rectangle(gamerX + 2, top + 35, life, 10), Bluebar);
                        // Draw a frame
                        spriteBatch.Draw(frame, new Vector2(gamerX, top + 33), Bluebar);
                    }
                    else if (Type == GameType.Team && fish.Group == Team.Red)
                    {
                        // Draw players name
                        spriteBatch.DrawString(gameFont, fish.Name, new Vector2(gamerX, top), Color.Red);
                        // Draw red points
                        spriteBatch.Draw(bar, new Rectangle(gamerX + 2, top + 35, life, 10), Redbar);
                        // Draw a frame
                        spriteBatch.Draw(frame, new Vector2(gamerX, top + 33), Redbar);
                    }
                }
            }

            // The plants are drawn after the fish so they overlap them.
            spriteBatch.Draw(plants, m_plant1, Color.White);
            spriteBatch.Draw(plants, m_plant2, Color.White);

            spriteBatch.End();

            // The screen fades to black while it transitions on or off.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }

        #endregion

        #region Update helpers

        /// <summary>
        /// Updates the networked session.
        /// </summary>
        private void UpdateNetworkSession(GameTime gameTime)
        {
            sendPacketThisFrame = false;
            // This accumulates frame time until at least PACKETRATE ms have passed. At 16 ms per
            // frame it reaches 112 on the 7th frame, so a packet goes out about every 7 frames.
            // The 12 ms overshoot is dropped when the timer resets.
            resetTimer += gameTime.ElapsedGameTime.Milliseconds;
            if (resetTimer >= PACKETRATE)
            {
                sendPacketThisFrame = true;
                resetTimer = 0;
            }

            if (IsActive)
            {
                foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
                {
                    UpdateLocalGamer(gameTime, gamer, sendPacketThisFrame);
                }
            }

            // If we are the host, update the server simulation.
            if (networkSession.IsHost)
            {
                UpdateServer(gameTime, sendPacketThisFrame);
            }

            if (networkSession == null)
                return;

            // Read network packets sent by each local gamer.
            {
                bool shouldRead = true;
                foreach (LocalNetworkGamer localGamer in networkSession.LocalGamers)
                {
                    // Every local gamer receives its own copy of each broadcast packet, so only
                    // the first one applies shared state. The others still drain their queues so
                    // no packets pile up. Without this, points, hits and mines would be applied
                    // once per local player.
                    ReadIncomingPackets(localGamer, gameTime, shouldRead);
                    // The PowerUp branch ignores this flag: that packet is addressed to one gamer
                    // and applies to that gamer's own fish.
                    shouldRead = false;
                }
            }

            // Packets are processed; now Transition Shrimp and fishes.
            foreach (NetworkGamer gamer in networkSession.RemoteGamers)
            {
                var fish = gamer.Tag as Fish;
                // resetTimer is the time since the last send, which the remote fish uses to place
                // itself between updates.
                fish.UpdateRemote(gameTime, resetTimer, true);
            }

            // Clients also need to update their positional information
            if (!networkSession.IsHost)
            {
                flock.UpdateRemote(gameTime, resetTimer, true);
                mineCollection.UpdateRemote(gameTime);
            }
        }
          #endregion
        #region Networking

        /// <summary>
        /// Helper method for updating a single local gamer.
        /// </summary>
        void UpdateLocalGamer(GameTime gameTime, LocalNetworkGamer gamer, bool sendPacketThisFrame)
        {
            // Look up what fish this local player is controlling.
            Fish fish = gamer.Tag as Fish;

            // Read the inputs controlling this fish.
            PlayerIndex playerIndex = gamer.SignedInGamer.PlayerIndex;
            Vector2 fishInput;

            NetworkGameplayScreen.ReadFishInputs(playerIndex, out fishInput);

            // Apply the input to the fish.
            fish.UpdateLocal(gameTime, fishInput);

            // 100 points ends the round. Checking Playing stops a second Over from being sent once
            // the session has moved on. Reliable delivery makes sure every peer sees the end.
            if (fish.Points >= 100 && networkSession.SessionState == NetworkSessionState.Playing)
            {
                Packet.Write(packetWriter, PacketType.Over);
                gamer.SendData(packetWriter, SendDataOptions.Reliable);

                // The result screen is added before this screen exits so it is never left without
                // a gameplay successor.
                ScreenManager.AddScreen(new RoundOverScreen(networkSession, gamer.Id), gamer.SignedInGamer.PlayerIndex);
                ExitScreen();
            }

            // Send the new movement data to all remote gamers.
            if (sendPacketThisFrame)
            {
                fish.WriteNetworkPacket(packetWriter, gameTime);
                gamer.SendData(packetWriter, SendDataOptions.InOrder);
            }
            
        }

        /// <summary>
        /// Helper for reading incoming network packets.
        /// read data from a single gamer.
        /// </summary>
        void ReadIncomingPackets(LocalNetworkGamer gamer, GameTime gameTime, bool shouldRead)
        {
            // Keep reading as long as incoming packets are available.
            try
            {
                while (gamer.IsDataAvailable)
                {
                    NetworkGamer sender;

                    gamer.ReceiveData(packetReader, out sender);

                    // Discard any data we sent from the local gamer.
                    if (sender.IsLocal)
                        continue;

                    // Work out how long this packet took to arrive.
                    TimeSpan latency = networkSession.SimulatedLatency + TimeSpan.FromTicks(sender.RoundtripTime.Ticks / 2);

                    PacketType packetType = Packet.ReadPacketType(packetReader);

                    if (packetType == PacketType.Fish && shouldRead)
                    {
                        var fish = sender.Tag as Fish;

                        // Read fish data from the network.
                        fish.ReadNetworkPacket(packetReader, gameTime, latency, true, true);
                        continue;
                    }
                    else if (packetType == PacketType.Shrimp)
                    {
                        if (shouldRead)
                        {
                            // Read shrimp data from the network.
                            foreach (Shrimp shrimp in flock.School)
                            {
                                shrimp.ReadNetworkPacket(packetReader, gameTime, latency, true, true);
                            }
                            continue;
                        }
                    }
                    else if (packetType == PacketType.Points && shouldRead)
                    {
                        byte gamerId = packetReader.ReadByte();
                        int points = packetReader.ReadByte();

                        var arrivingGamer = networkSession.AllGamers.Find(gamerId);
                        var fish = arrivingGamer.Tag as Fish;

                        fish.Points = points;
                        continue;
                    }
                    else if (packetType == PacketType.Hit && shouldRead)
                    {
                        int mineId = packetReader.ReadInt32();
                        byte gamerId = packetReader.ReadByte();

                        // remove the mine from the array
                        mineCollection.Remove(mineId);

                        var hitGamer = networkSession.AllGamers.Find(gamerId);
                        var fish = hitGamer.Tag as Fish;

                        fish.Flash();
                        continue;
                    }
                    else if (packetType == PacketType.Drain && shouldRead)
                    {
                        // Flash everyone!
                        foreach (NetworkGamer eachGamer in networkSession.AllGamers)
                        {
                            var fish = eachGamer.Tag as Fish;
                            fish.Flash();
                        }
                        continue;
                    }
                    else if (packetType == PacketType.Detonate && shouldRead)
                    {
                        int mineId = packetReader.ReadInt32();

                        // remove the mine from the array
                        mineCollection.Remove(mineId);
                        continue;
                    }
                    else if (packetType == PacketType.Mine && shouldRead)
                    {
                        Vector2 location = packetReader.ReadVector2();
                        mineCollection.Add(location, latency);
                        continue;
                    }
                    else if (packetType == PacketType.Pearl && shouldRead)
                    {
                        PowerUp powerup = Packet.ReadPowerUp(packetReader);
                        pearlManager.Powerup = powerup;
                        continue;
                    }
                    else if (packetType == PacketType.Over && shouldRead)
                    {
                        // An Over that arrives after the session has left Playing is ignored, so
                        // only one round-over screen is added.
                        if (networkSession.SessionState == NetworkSessionState.Playing)
                        {
                            ScreenManager.AddScreen(new RoundOverScreen(networkSession, sender.Id), null);
                        }
                        continue;
                    }
                    else if (packetType == PacketType.PowerUp)
                    {
                        PowerUp powerup = Packet.ReadPowerUp(packetReader);
                        var fish = gamer.Tag as Fish;
                        fish.Powerup = powerup;
                        continue;
                    }
                }
            }
            catch (Exception)
            { 
            }
        } 

          #endregion

        #region Read inputs helpers

        static void ReadFishInputs(PlayerIndex playerIndex, out Vector2 fishInput)
        {
            GamePadState currentGamePadState = GamePad.GetState(playerIndex);
            fishInput = currentGamePadState.ThumbSticks.Left;

            KeyboardState currentKeyboardState = Keyboard.GetState(playerIndex);

            // A held key overrides the thumbstick on its axis. Left wins over Right and Up over
            // Down. Up is positive Y, matching the thumbstick.
            if (currentKeyboardState.IsKeyDown(Keys.Left))
            {
                fishInput.X = -1;
            }
            else if (currentKeyboardState.IsKeyDown(Keys.Right))
            {
                fishInput.X = 1;
            }

            if (currentKeyboardState.IsKeyDown(Keys.Up))
            {
                fishInput.Y = 1;
            }
            else
                if (currentKeyboardState.IsKeyDown(Keys.Down))
            {
                fishInput.Y = -1;
            }

            // make sure that if the user is pressing multiple keys
            // their fish does not move faster diagonally
            if (fishInput.Length() > 1)
                fishInput.Normalize();
        }

        #endregion

        #region Input handling

        /// <summary>
        /// Handles input for quitting or pausing.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Check for button presses on any local gamers.
            foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
            {
                // Input stops after the first player who pauses, so only one pause menu is added.
                if (!HandlePlayerInput(input, gamer))
                    break;
            }
        }

        /// <summary>
        /// Handles input for quitting or pausing.
        /// </summary>
        private bool HandlePlayerInput(InputState input, LocalNetworkGamer gamer)
        {
            // Check for keyboard input.
            PlayerIndex playerIndex = gamer.SignedInGamer.PlayerIndex;


            KeyboardState keyboardState = input.CurrentKeyboardStates[(int)playerIndex];
            GamePadState gamePadState = input.CurrentGamePadStates[(int)playerIndex];

            // If they pressed pause or back, trigger the screen to pause.
            bool gamePadDisconnected = !gamePadState.IsConnected && input.GamePadWasConnected[(int)playerIndex];

            if (input.IsPauseGame(playerIndex) || gamePadDisconnected)
            {
                // Pause the game.
                ScreenManager.AddScreen(new PauseMenuScreen(networkSession), gamer.SignedInGamer.PlayerIndex);
                return false;
            }
            else
                return true;
        }

        #endregion
    }
}
