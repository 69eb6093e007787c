using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace Fishbowl
{
    // The lobby is displayed while waiting for a network session to start: it lists
    // all the gamers who are taking part in the session, plus a message saying
    // whether or not they are ready. It also lets each local gamer select their fish.
    internal class LobbyScreen : GameScreen
    {
        #region Fields
        // data
        private NetworkSession networkSession;
        private PacketWriter packetWriter = new PacketWriter();
        private PacketReader packetReader = new PacketReader();
        private FishCollection fishCollection;

        // buttons help, move forwared since last send data
        private Texture2D lobby1, lobby2, lobby3, lobby4;
        private int framesSinceLastSend;
        private int framesBetweenPackets = 20;

        // game Type
        private GameType Type;

        private Random random = new Random();
        #endregion

        #region Initialization
        /// <summary>
        /// The lobby constructor
        /// </summary>
        /// <param name="networkSession"></param>
        public LobbyScreen(NetworkSession networkSession)
        {
            this.networkSession = networkSession;
            // the handler for the GamerJoined event
            this.networkSession.GamerJoined += new EventHandler<GamerJoinedEventArgs>(GamerJoined);
            // the handler for the SignedInGamer.SignedIn event
            SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(LocalGamer_SignedIn);
            
            fishCollection = new FishCollection();

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            // SessionProperties[0] holds the game type as an int. The host writes 0 for Single and
            // 1 for Team below.
            Type = (GameType)networkSession.SessionProperties[0].Value;

            // stop all vibration
            GamePad.SetVibration(PlayerIndex.One, 0f, 0f);
            GamePad.SetVibration(PlayerIndex.Two, 0f, 0f);
            GamePad.SetVibration(PlayerIndex.Three, 0f, 0f);
            GamePad.SetVibration(PlayerIndex.Four, 0f, 0f);
        }

        /// <summary>
        /// Load graphics content for the lobby
        /// </summary>
        public override void LoadContent()
        {
            // get content manager
            ContentManager content = ScreenManager.Game.Content;

            // load images
            lobby1 = content.Load<Texture2D>("lobby1");
            lobby2 = content.Load<Texture2D>("lobby2");
            lobby3 = content.Load<Texture2D>("lobby3");
            lobby4 = content.Load<Texture2D>("lobby4");

            fishCollection.LoadContent(content);
        }

        /// <summary>
        /// The lobby is gone: profiles that sign in later are no business of its session.
        /// </summary>
        public override void UnloadContent()
        {
            SignedInGamer.SignedIn -= LocalGamer_SignedIn;
        }
        #endregion

        #region Handle Event
        /// <summary>
        /// Event handler for when gamer Join
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event data</param>
        void GamerJoined(object sender, GamerJoinedEventArgs e)
        {
            // init gamer association
            if (e.Gamer.Tag == null)
            {
                PlayerIndex? index;
                if (e.Gamer.IsLocal)
                    index = ((LocalNetworkGamer)e.Gamer).SignedInGamer.PlayerIndex;
                else
                    index = null;

                // Random.Next excludes the upper bound, so the starting fish ID is 1 through 12.
                int fishID = random.Next(1, 13);

                Fish fish = new Fish(fishID, e.Gamer.Gamertag, index);
                // In team mode a new gamer starts on Blue until teams are assigned or shared by
                // the host.
                if (Type == GameType.Team)
                    fish.Group = Team.Blue;

                // Setting Tag only when it is null means a gamer keeps the fish they already have
                // if the event fires again.
                e.Gamer.Tag = fish;
            }
        }
        #endregion

        #region Update and Draw
        /// <summary>
        /// Update the lobby
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values</param>
        /// <param name="otherScreenHasFocus">Indicate if another game screen has focus</param>
        /// <param name="coveredByOtherScreen">Indicate if the screen is covered by another screen</param>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            //base update
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (IsExiting == false)
            {
                // check game Type
                Type = (GameType)networkSession.SessionProperties[0].Value;

                // Make sure we don't time out while in the lobby.
                foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                    gamer.Presence.PresenceMode = GamerPresenceMode.InParty;

                // Periodically send datas.
                framesSinceLastSend++;
                // With framesBetweenPackets at 20, each local gamer's fish choice is resent every
                // 20th Update, which is three times a second at 60 updates a second.
                if (framesSinceLastSend >= framesBetweenPackets)
                {
                    framesSinceLastSend = 0;
                    foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
                        WritePackets(gamer);

                    if (Type == GameType.Team)
                    {
                        // Teams are computed by the host of a networked session and then sent to
                        // the others. In a local session, teams come from CreateLocalTeams or the
                        // Up/Down keys.
                        if (networkSession.SessionType != NetworkSessionType.Local && networkSession.IsHost)
                            CreateTeams();
                    }
                }

                    // Read datas.
                    // Every local gamer's receive queue is drained; the packets are the same for
                    // each, and applying one twice changes nothing.
                    foreach (LocalNetworkGamer localGamer in networkSession.LocalGamers)
                        ReadPackets(localGamer);

                    // If the game has started, send each local player to the gameplay screen.
                    if (networkSession.SessionState == NetworkSessionState.Playing)
                    {
                        // Returning right after loading the gameplay screen stops this screen from
                        // reading packets or starting the game again this frame.
                        LoadingScreen.Load(ScreenManager, true, null,
                                           new BackgroundScreen(),
                                           new NetworkGameplayScreen(networkSession));
                        return;
                    }

                    // host starts the game when everyone is ready and enough players are present
                    if (networkSession.IsHost)
                        if (networkSession.IsEveryoneReady && networkSession.AllGamers.Count > 1)
                            networkSession.StartGame();
            }
        }

        /// <summary>
        /// Reads incoming data and handles it
        /// </summary>
        private void ReadPackets(LocalNetworkGamer gamer)
        {
            try
            {
                while (gamer.IsDataAvailable)
                {
                    NetworkGamer sender;
                    gamer.ReceiveData(packetReader, out sender);

                    // Packets from gamers on this machine are skipped, so the host never
                    // re-applies its own team packet or fish choice. Local fish already hold these
                    // values.
                    if (!sender.IsLocal)
                    {
                        // The packet type is read first, so each branch must read the rest of the
                        // body in the same order the sender wrote it.
                        PacketType type = Packet.ReadPacketType(packetReader);
                        if (type == PacketType.FishType)
                        {
                            int fishID = packetReader.ReadInt32();
                            Fish fish = (Fish)sender.Tag;
                            // The old ID is kept so that an ID the collection cannot resolve,
                            // whether it returns null or throws, leaves the fish as it was.
                            int previousID = fish.TextureID;
                            fish.TextureID = fishID;
                            // keep the previous fish if the collection has no texture for this ID
                            try
                            {
                                if (fishCollection.GetFish(fish) == null)
                                    fish.TextureID = previousID;
                            }
                            catch (Exception)
                            {
                                fish.TextureID = previousID;
                            }
                        }
                        else if (type == PacketType.Team)
                        {
                            int blueCount = packetReader.ReadInt32();
                            for (int i = 0; i < blueCount; ++i)
                            {
                                byte id = packetReader.ReadByte();
                                // If no gamer in the session has this id, First throws and the
                                // outer catch ends the read loop, so any packets still queued wait
                                // until the next Update.
                                NetworkGamer teamGamer = networkSession.AllGamers.OfType<NetworkGamer>().Where(g => g.Id == id).First();
                                Fish fishTeam = teamGamer.Tag as Fish;
                                if (fishTeam != null)
                                    fishTeam.Group = Team.Blue;
                            }

                            int redCount = packetReader.ReadInt32();
                            for (int i = 0; i < redCount; ++i)
                            {
                                byte id = packetReader.ReadByte();
                                NetworkGamer teamGamer = networkSession.AllGamers.OfType<NetworkGamer>().Where(g => g.Id == id).First();
                                Fish fishTeam = teamGamer.Tag as Fish;
                                if (fishTeam != null)
                                    fishTeam.Group = Team.Red;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Writes outgoing data
        /// </summary>
        private void WritePackets(LocalNetworkGamer gamer)
        {
            // get gamer fish
            Fish fish = gamer.Tag as Fish;

            // write texture ID and sent
            Packet.Write(packetWriter, PacketType.FishType);
            packetWriter.Write(fish.TextureID);
            gamer.SendData(packetWriter, SendDataOptions.InOrder);
        }

        /// <summary>
        /// Handles user inputs
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // player has pressed buttons, add to lobby
            {
                PlayerIndex player;
                if (input.IsMenuSelect(null, out player))
                {
                    // A gamer can only join when their controller is not yet used by any local
                    // gamer in the session. The sign-in guide allows up to 4 panes.
                    if (networkSession.LocalGamers.OfType<LocalNetworkGamer>().Where(g => g.SignedInGamer.PlayerIndex == player).Count() == 0)
                    {
                        // Someone is joining, add him
                        Guide.ShowSignIn(4, NetworkSessionComponent.IsOnlineSessionType(networkSession.SessionType));
                    }
                }
            }

            foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
            {
                PlayerIndex playerIndex = gamer.SignedInGamer.PlayerIndex;
                PlayerIndex player;

                // button input
                // start: start game
                if (input.IsMenuSelect(playerIndex, out player))
                    HandleMenuSelect(gamer);
                // back: leave game
                if (input.IsMenuCancel(playerIndex, out player))
                    HandleMenuCancel(gamer);

                // left: change character left
                if (input.IsNewKeyPress(Keys.Left, playerIndex, out player) ||
                    input.IsNewButtonPress(Buttons.DPadLeft, playerIndex, out player) ||
                     input.IsNewButtonPress(Buttons.LeftShoulder, playerIndex, out player) ||
                    input.IsNewButtonPress(Buttons.LeftThumbstickLeft, playerIndex, out player))
                {
                    fishCollection.Left(gamer);
                }
                // right: change character right
                if (input.IsNewKeyPress(Keys.Right, playerIndex, out player) ||
                    input.IsNewButtonPress(Buttons.DPadRight, playerIndex, out player) ||
                     input.IsNewButtonPress(Buttons.RightShoulder, playerIndex, out player) ||
                    input.IsNewButtonPress(Buttons.LeftThumbstickRight, playerIndex, out player))
                {
                    fishCollection.Right(gamer);
                }

                // only host can change settings
                if (gamer.IsHost)
                {
                    // X key / Y button = set type to Single
                    if (input.IsNewKeyPress(Keys.X, playerIndex, out player) ||
                        input.IsNewButtonPress(Buttons.Y, playerIndex, out player))
                    {
                        // The session property is set as well as the field, so the other consoles
                        // pick up the change in their Update.
                        networkSession.SessionProperties[0] = 0;
                        Type = GameType.Single;
                    }
                    // Y key / X button = set type to Team
                    if (input.IsNewKeyPress(Keys.Y, playerIndex, out player) ||
                        input.IsNewButtonPress(Buttons.X, playerIndex, out player))
                    {
                        networkSession.SessionProperties[0] = 1;
                        Type = GameType.Team;

                        // Teams are assigned alternately right away so every fish has a colour
                        // before the periodic CreateTeams runs.
                        CreateLocalTeams();
                    }
                }

                // in local sessions, each can change his team
                if (networkSession.SessionType == NetworkSessionType.Local)
                {
                    // up: change team
                    if (input.IsNewKeyPress(Keys.Up, playerIndex, out player) ||
                        input.IsNewButtonPress(Buttons.DPadUp, playerIndex, out player) ||
                        input.IsNewButtonPress(Buttons.LeftThumbstickUp, playerIndex, out player))
                    {
                        Fish fish = gamer.Tag as Fish;
                        switch (fish.Group)
                        {
                            // Up cycles None to Blue, then Blue and Red swap.
                            case Team.None:
                                fish.Group = Team.Blue;
                                break;
                            case Team.Blue:
                                fish.Group = Team.Red;
                                break;
                            case Team.Red:
                                fish.Group = Team.Blue;
                                break;
                            default:
                                break;
                        }
                    }
                    // down: change team
                    if (input.IsNewKeyPress(Keys.Down, playerIndex, out player) ||
                        input.IsNewButtonPress(Buttons.DPadDown, playerIndex, out player) ||
                        input.IsNewButtonPress(Buttons.LeftThumbstickDown, playerIndex, out player))
                    {
                        Fish fish = gamer.Tag as Fish;
                        switch (fish.Group)
                        {
                            // Down sends None to Red, then Blue and Red swap.
                            case Team.None:
                                fish.Group = Team.Red;
                                break;
                            case Team.Blue:
                                fish.Group = Team.Red;
                                break;
                            case Team.Red:
                                fish.Group = Team.Blue;
                                break;
                            default:
                                break;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Handle event fires when a signed in gammer has signed in
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event data</param>
        void LocalGamer_SignedIn(object sender, SignedInEventArgs e)
        {
            try
            {
                // silently try to add the new gamer to the session
                networkSession.AddLocalGamer(e.Gamer);
            }
            catch (Exception)
            {
                // maybe the network session is not open or does not accept local gamers
                // things happen...
            }
        }

        /// <summary>
        /// Handle player "ready" when select a button
        /// If the player is already ready, the host is asked to start the game
        /// </summary>
        /// <param name="gamer">gamer</param>
        private void HandleMenuSelect(LocalNetworkGamer gamer)
        {
            // if player have not ready, ready it
            if (!gamer.IsReady)
            {
                // Returning here means a single press only marks the gamer ready. A second press
                // is needed to open the start prompt.
                gamer.IsReady = true;
                return;
            }

            // if host, ask start game
            if (gamer.IsHost)
            {
                MessageBoxScreen message;

                // if host is alone in the lobby, ask his "single player" decision
                if (networkSession.AllGamers.Count == 1)
                {
                    message = new MessageBoxScreen(Resources.SinglePlayer);
                    message.Accepted += ConfirmStartGameMessageBoxAccepted;
                    ScreenManager.AddScreen(message, gamer.SignedInGamer.PlayerIndex);
                }
                // if host is with other gamer, ask his "force game start" decision
                else
                {
                    message = new MessageBoxScreen(Resources.ConfirmForceStartGame);
                    message.Accepted += ConfirmStartGameMessageBoxAccepted;
                    ScreenManager.AddScreen(message, gamer.SignedInGamer.PlayerIndex);
                }
            }
        }

        /// <summary>
        /// Starts the game when the host confirms, if the session is still in the lobby.
        /// </summary>
        private void ConfirmStartGameMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // The session may have started, or gone past the lobby, while the message box was
            // open, so StartGame is only called from Lobby.
            if (networkSession.SessionState == NetworkSessionState.Lobby)
            {
                networkSession.StartGame();
            }
        }

        /// <summary>
        /// Handle player "un-ready" when press back button
        /// If player is not ready: he leave the lobby
        /// </summary>
        /// <param name="gamer">the gamer</param>
        void HandleMenuCancel(LocalNetworkGamer gamer)
        {
            // if player have has ready, un-ready it
            if (gamer.IsReady)
            {
                // Returning here means backing out of ready and leaving the session take two
                // separate presses.
                gamer.IsReady = false;
                return;
            }

            // Guests do not leave on their own. Only a signed-in profile's Back press takes the
            // controller out of the session.
            if (!gamer.IsGuest)
            {
                PlayerIndex? playerIndex = gamer.SignedInGamer.PlayerIndex;
                // Local gamers always have a PlayerIndex, so Value is set here.
                NetworkSessionComponent.LeaveSession(ScreenManager, playerIndex.Value);
            }
        }

        // create team for local game
        private void CreateLocalTeams()
        {
            // choose blue team
            Team turn = Team.Blue;
            // for each gamer, add him in a team
            foreach (NetworkGamer player in networkSession.AllGamers)
            {
                // set opponent
                Fish fish = player.Tag as Fish;
                // Gamers alternate by their order in AllGamers. With five gamers, Blue gets 3 and
                // Red gets 2.
                fish.Group = turn;

                // next team
                if (turn == Team.Blue)
                    turn = Team.Red;
                else
                    turn = Team.Blue;
            }
        }

        // create team for network game
        private void CreateTeams()
        {          
            // choose blue team
            Team turn = Team.Blue;
            // create dictionary for arranging gamers in teams
            Dictionary<Team, List<NetworkGamer>> teams = new Dictionary<Team, List<NetworkGamer>>();
            teams[Team.Blue] = new List<NetworkGamer>();
            teams[Team.Red] = new List<NetworkGamer>();

            // order machines by number of gamers was logged in
            var machines = networkSession.AllGamers.OfType<NetworkGamer>().GroupBy(g => g.Machine).
                                             OrderBy(d => d.Count());
            // create teams
            foreach (var machine in machines)
            {
                // if team are full, next team
                if (machine.Count() > 4 - teams[turn].Count)
                {
                    // This machine does not fit the current team, so the other team is tried.
                    turn = (turn == Team.Blue ? Team.Red : Team.Blue);

                    // maybe opponents are left, add them in (missing then others do)
                    if (machine.Count() < 4 - teams[turn].Count)
                    {
                        foreach (NetworkGamer gamer in machine)
                            teams[turn].Add(gamer);
                    }
                    // all opponents are present, 8 on a screen (1 tv support team mode)
                    else
                    {
                        // The split starts from Red and moves to Blue once Red has 4, starting
                        // with the gamer that triggers the switch.
                        turn = Team.Red;
                        foreach (NetworkGamer gamer in machine)
                        {
                            if (teams[turn].Count < 4)
                            {
                                teams[turn].Add(gamer);
                            }
                            else
                            {
                                turn = Team.Blue;
                                teams[turn].Add(gamer);
                            }
                        }
                    }
                }
                // add all in same team (save computer)
                else
                {
                    // All gamers on one machine join the same team while it has room.
                    foreach (NetworkGamer gamer in machine)
                    {
                        teams[turn].Add(gamer);
                    }

                    // next team
                    turn = (turn == Team.Blue ? Team.Red : Team.Blue);
                }
            }

            // set fish team
            foreach (NetworkGamer gamer in networkSession.AllGamers)
            {
                // Gamers in neither list keep their current Group.
                if (teams[Team.Blue].Contains(gamer))
                {
                    Fish fish = gamer.Tag as Fish;
                    fish.Group = Team.Blue;
                }
                if (teams[Team.Red].Contains(gamer))
                {
                    Fish fish = gamer.Tag as Fish;
                    fish.Group = Team.Red;
                }
            }

            // write data
            Packet.Write(packetWriter, PacketType.Team);
            // This layout must match the reader in ReadPackets: an Int32 count, then one byte id
            // per gamer, first for Blue and then for Red.
            packetWriter.Write(teams[Team.Blue].Count);
            foreach (NetworkGamer gamer in teams[Team.Blue])
            {
                packetWriter.Write(gamer.Id);
            }
            packetWriter.Write(teams[Team.Red].Count);
            foreach (NetworkGamer gamer in teams[Team.Red])
            {
                packetWriter.Write(gamer.Id);
            }
            // sent
            LocalNetworkGamer host = networkSession.Host as LocalNetworkGamer;
            // CreateTeams is only called when this machine is host, so the host is a local gamer
            // here and the cast gives a sender.
            host.SendData(packetWriter, SendDataOptions.InOrder);
        }

        /// <summary>
        /// Draws the lobby screen
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values</param>
        public override void Draw(GameTime gameTime)
        {
            // get font
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Menu;

            // Fade list of gamers in and out
            Vector2 position;
            position = new Vector2(100, 150);

            // Squaring eases the slide. At TransitionPosition 0.5 the offset is 0.25, which moves
            // the list 64 pixels left while transitioning on, or 128 right while transitioning
            // off.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            if (ScreenState == ScreenState.TransitionOn)
                position.X -= transitionOffset * 256;
            else
                position.X += transitionOffset * 512;

            // begin
            spriteBatch.Begin();

            // list players, 4 max by column
            int count = 0;
            foreach (NetworkGamer gamer in networkSession.AllGamers)
            {
                DrawGamer(gamer, position);

                // change column at 4
                if (++count == 4)
                {
                    position.X += 500;
                    position.Y = 150;
                }
                // else, next line
                else
                {
                    // The row height is the menu font line spacing plus 15 pixels of padding.
                    position.Y += this.ScreenManager.Menu.LineSpacing + 15;
                }
            }

            // draw the menu title
            string title = Resources.Lobby;
            if (Type == GameType.Team)
                title += " - Team";

            Vector2 titlePosition = new Vector2(533, 80);
            // Half the measured size is used as the origin, so the title is centred on
            // titlePosition.
            Vector2 titleOrigin = font.MeasureString(title) / 2;
            Color titleColor = new Color(Color.DarkBlue, TransitionAlpha);
            float titleScale = 1.25f;

            // The title slides up by as much as 100 pixels while transitioning.
            titlePosition.Y -= transitionOffset * 100;
            spriteBatch.DrawString(font, title, titlePosition, titleColor, 0,
                                   titleOrigin, titleScale, SpriteEffects.None, 0);

            // buttons help
            spriteBatch.Draw(lobby1, new Vector2(50, 500), new Color(Color.White, TransitionAlpha));
            spriteBatch.Draw(lobby2, new Vector2(300, 500), new Color(Color.White, TransitionAlpha));
            // The team-change help only appears where Up and Down actually change teams: local
            // sessions in team mode.
            if (networkSession.SessionType == NetworkSessionType.Local && Type == GameType.Team)
                spriteBatch.Draw(lobby3, new Vector2(600, 500), new Color(Color.White, TransitionAlpha));
            // Only the host sees the game-type help, since only the host can change the type.
            if (networkSession.IsHost)
                spriteBatch.Draw(lobby4, new Vector2(900, 500), new Color(Color.White, TransitionAlpha));

            // end
            spriteBatch.End();
        }

        /// <summary>
        /// Helper draws a single gamer as part of the gamer list
        /// </summary>
        private void DrawGamer(NetworkGamer gamer, Vector2 position)
        {
            // if gamer is not setup, don't handle it
            if (gamer.Tag == null)
                return;

            // get fish
            Fish fish = gamer.Tag as Fish;

            // get font
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Menu;

            // flip fish if player is ready
            SpriteEffects fishEffect = SpriteEffects.FlipHorizontally;
            // A gamer who is not ready has their fish drawn mirrored. Being ready turns it to face
            // the other way.
            if (gamer.IsReady)
                fishEffect = SpriteEffects.None;

            // draw fish
            Vector2 fishPosition = position;
            // Fish textures are drawn at half size, with the name placed 60 pixels to the right.
            spriteBatch.Draw(fishCollection.GetFish(fish), fishPosition, null, FadeAlphaDuringTransition(Color.White), 0f, Vector2.Zero, 0.5f, fishEffect, 0f);

            // draw name
            if (Type == GameType.Single)
            {
                // highlight local gamers
                Color color = gamer.IsLocal ? Color.DarkBlue : Color.White;
                spriteBatch.DrawString(font, gamer.Gamertag, position + new Vector2(60, 0), FadeAlphaDuringTransition(color));
            }
            else if (Type == GameType.Team)
            {
                // highlight team
                if (fish.Group == Team.None)
                {
                    spriteBatch.DrawString(font, gamer.Gamertag, position + new Vector2(60, 0), FadeAlphaDuringTransition(Color.White));
                }
                else if (fish.Group == Team.Blue)
                {
                    spriteBatch.DrawString(font, gamer.Gamertag, position + new Vector2(60, 0), FadeAlphaDuringTransition(Color.Blue));
                }
                else if (fish.Group == Team.Red)
                {
                    spriteBatch.DrawString(font, gamer.Gamertag, position + new Vector2(60, 0), FadeAlphaDuringTransition(Color.Red));
                }
            }
        }

        /// <summary>
        /// Applies the screen transition alpha to a color
        /// </summary>
        private Color FadeAlphaDuringTransition(Color color)
        {
            // The colour's RGB is kept and only the alpha is replaced with the transition alpha.
            return new Color(color.R, color.G, color.B, TransitionAlpha);
        }
#endregion
}
}
