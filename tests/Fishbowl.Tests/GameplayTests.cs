/*
 * Drives the game through TestGame to check a round's rules. Most tests go from the main menu
 * through a local match's lobby into a round, then reach into the gameplay screen's private fields
 * (mines, pearls, flock, parameters) and change them directly. Remote state is faked by building
 * packets in the order the Fish and Shrimp readers take them. That order places a fish, sets its
 * power-up, or brings a shrimp to life at a chosen spot and heading. Direct updates count in fixed
 * frames of one sixtieth of a second, while game.Wait counts seconds and game.Step counts frames
 * of the whole game.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace Fishbowl.Tests
{
    /// <summary>
    /// A round and the rules it rests on: eating, fleeing, mines, pearls, power-ups, the end.
    /// </summary>
    public class GameplayTests
    {
        /// <summary>
        /// One frame of one sixtieth of a second, reused by every direct UpdateLocal and
        /// ReadNetworkPacket call here, so 60 calls make one second and 5 * 60 make five.
        /// </summary>
        static readonly GameTime frame = new GameTime(TimeSpan.FromSeconds(10), TimeSpan.FromSeconds(1 / 60.0));

        /// <summary>
        /// From the lobby: ready, then the lone host's second Enter and "Single Player".
        /// </summary>
        internal static NetworkGameplayScreen StartRound(TestGame game)
        {
            game.Press(Keys.Enter, 0);
            game.Press(Keys.Enter);
            Assert.Equal(Resources.SinglePlayer, SessionTests.Message(game.TopScreen));
            game.Press(Keys.Enter);
            game.Until(() => game.TopScreen is NetworkGameplayScreen);
            // The screen is handed back only after 1.6 more seconds, so the tests' timings start
            // from that point rather than from the screen's appearance.
            game.Wait(1.6);
            return (NetworkGameplayScreen)game.TopScreen;
        }

        internal static NetworkGameplayScreen StartLocalRound(TestGame game)
        {
            SessionTests.CreateLocalMatch(game);
            return StartRound(game);
        }

        static Fish HostFish(NetworkGameplayScreen gameplay)
        {
            // AllGamers keeps the order gamers were added in, and the host's profile is added
            // first, so index 0 is the host's gamer, whose Tag carries its Fish.
            return (Fish)SessionTests.SessionOf(gameplay).AllGamers[0].Tag;
        }

        /// <summary>
        /// Reads a packet as a remote fish's or shrimp's state arrives; with prediction over one
        /// frame of latency the position also moves its bounds.
        /// </summary>
        static PacketReader Packet(Action<PacketWriter> write)
        {
            PacketWriter writer = new PacketWriter();
            write(writer);
            PacketReader reader = new PacketReader();
            // The writer's bytes are copied into a fresh reader's stream and the position is
            // rewound to 0; Write leaves it at the end, where reading would find nothing.
            reader.BaseStream.Write(((MemoryStream)writer.BaseStream).ToArray());
            reader.BaseStream.Position = 0;
            return reader;
        }

        static void MoveFish(Fish fish, Vector2 location, PowerUp powerUp = PowerUp.None)
        {
            PacketReader reader = Packet(w =>
            {
                // The reader takes these values back in exactly this order from a plain byte
                // stream, so the layout must stay in step with Fish.ReadNetworkPacket; the byte in
                // fifth place carries the power-up.
                w.Write(10f);
                w.Write(location);
                w.Write(Vector2.Zero);
                w.Write(0f);
                w.Write((byte)powerUp);
                w.Write(Vector2.Zero);
            });
            fish.ReadNetworkPacket(reader, frame, TimeSpan.FromSeconds(1 / 60.0), true, false);
        }

        static void MoveShrimp(Shrimp shrimp, Vector2 location, Vector2 direction)
        {
            PacketReader reader = Packet(w =>
            {
                // The same layout rule holds for Shrimp.ReadNetworkPacket. Shrimp of a new Flock
                // are not eaten until such a packet arrives (see the Eat test), and the last
                // vector sets the heading the shrimp tests check.
                w.Write(10f);
                w.Write(true);
                w.Write(location);
                w.Write(Vector2.Zero);
                w.Write(direction);
            });
            shrimp.ReadNetworkPacket(reader, frame, TimeSpan.FromSeconds(1 / 60.0), true, false);
        }

        static Fish NewFish(TestGame game)
        {
            Fish fish = new Fish(1, "fish", null);
            fish.Texture = new Texture2D(game.GraphicsDevice, 64, 48);
            // Uses the same 1280 by 720 numbers the flock and shrimp here are built with.
            fish.Setup(0, 1280, 720);
            return fish;
        }

        [Fact]
        public void RollingAverageAveragesTheLastSamplesOnly()
        {
            // A window of three. After 1 and 2 the average is 1.5, taken over the samples so far
            // rather than over three slots with a zero. After 3 and 10 the 1 has dropped out,
            // giving (2 + 3 + 10) / 3 = 5.
            RollingAverage average = new RollingAverage(3);
            average.AddValue(1);
            average.AddValue(2);
            Assert.Equal(1.5f, average.AverageValue);
            average.AddValue(3);
            average.AddValue(10);
            Assert.Equal(5f, average.AverageValue);
        }

        [Fact]
        public void AFishEatsLiveShrimpForTwoPointsEachAndFourWithThePointsPearl()
        {
            using (TestGame game = new TestGame())
            {
                Texture2D shrimpTexture = new Texture2D(game.GraphicsDevice, 24, 12);
                Flock flock = new Flock(shrimpTexture, 1280, 720, new AIParameters());
                Fish fish = NewFish(game);

                // Dead shrimp are not food.
                fish.Eat(flock);
                Assert.Equal(0, fish.Points);

                // Two shrimp placed on the fish give 2 + 2 = 4 points. An eaten shrimp dies, so a
                // later Eat does not count it again.
                MoveShrimp(flock.School[0], fish.Location, Vector2.UnitY);
                MoveShrimp(flock.School[1], fish.Location, Vector2.UnitY);
                fish.Eat(flock);
                Assert.Equal(4, fish.Points);
                Assert.False(flock.School[0].IsAlive);

                // With the points pearl one more shrimp adds 4, taking the total from 4 to 8.
                fish.Powerup = PowerUp.Points;
                MoveShrimp(flock.School[2], fish.Location, Vector2.UnitY);
                fish.Eat(flock);
                Assert.Equal(8, fish.Points);
            }
        }

        [Fact]
        public void ShrimpFleeAFishThatComesClose()
        {
            using (TestGame game = TestGame.AtMainMenu())
            {
                // Takes the round's own flock parameters from the screen, so this shrimp reacts as
                // one in play does.
                AIParameters parameters = TestGame.Field<AIParameters>(StartLocalRound(game), "flockParams");
                Shrimp shrimp = new Shrimp(0, new Texture2D(game.GraphicsDevice, 24, 12), 1280, 720, ref parameters);
                Fish fish = NewFish(game);
                // 40 px to the fish's right is close enough to flee; 300 px further on, checked
                // below, is not.
                Vector2 start = fish.Location + new Vector2(40, 0);
                MoveShrimp(shrimp, start, Vector2.UnitY);

                shrimp.ResetThink();
                shrimp.ReactTo(fish);
                Assert.True(shrimp.Fleeing);

                // Thirty frames, half a second, of reacting and moving. The shrimp must turn
                // right, away from the fish, with the X of its heading above 0.5, and open the gap
                // from 40 to over 50.
                for (int i = 0; i < 30; i++)
                {
                    shrimp.ResetThink();
                    shrimp.ReactTo(fish);
                    shrimp.UpdateLocal(frame);
                }

                Assert.True(shrimp.Direction.X > 0.5f);
                Assert.True(Vector2.Distance(shrimp.Location, fish.Location) > 50);

                // Out of reach, nothing is fled.
                MoveShrimp(shrimp, fish.Location + new Vector2(300, 0), Vector2.UnitY);
                shrimp.ResetThink();
                shrimp.ReactTo(fish);
                Assert.False(shrimp.Fleeing);

                // Alone and without noise, a shrimp heading left (at ±π) keeps its heading.
                parameters.moveInRandomDirInfluence = 0;
                Shrimp lone = new Shrimp(1, new Texture2D(game.GraphicsDevice, 24, 12), 1280, 720, ref parameters);
                MoveShrimp(lone, new Vector2(640, 360), -Vector2.UnitX);
                for (int i = 0; i < 30; i++)
                {
                    lone.ResetThink();
                    lone.UpdateLocal(frame);
                }
                Assert.InRange(lone.Direction.Y, -0.01f, 0.01f);
            }
        }

        [Fact]
        public void TheSpeedPearlMakesAFishFasterUntilItWearsOff()
        {
            using (TestGame game = new TestGame())
            {
                Fish plain = NewFish(game);
                Fish fast = NewFish(game);
                fast.Powerup = PowerUp.Speed;

                // One second of swimming right: the fish with the speed pearl must end more than
                // 10 px ahead.
                for (int i = 0; i < 60; i++)
                {
                    plain.UpdateLocal(frame, Vector2.UnitX);
                    fast.UpdateLocal(frame, Vector2.UnitX);
                }

                Assert.True(fast.Location.X > plain.Location.X + 10);

                // Five seconds with no input, the power-up's lifetime, clear it.
                for (int i = 0; i < 5 * 60; i++)
                    fast.UpdateLocal(frame, Vector2.Zero);
                Assert.Equal(PowerUp.None, fast.Powerup);

                // A mine hit takes the power-up and its time with it: the next lasts its own five seconds.
                fast.Powerup = PowerUp.Speed;
                // Four seconds of speed, a Flash, then four seconds of points make 8 seconds in
                // all, past five. Points still remains, so Flash must restart the power-up's
                // clock.
                for (int i = 0; i < 4 * 60; i++)
                    fast.UpdateLocal(frame, Vector2.Zero);
                fast.Flash();
                fast.Powerup = PowerUp.Points;
                for (int i = 0; i < 4 * 60; i++)
                    fast.UpdateLocal(frame, Vector2.Zero);
                Assert.Equal(PowerUp.Points, fast.Powerup);
            }
        }

        [Fact]
        public void MinesFallEveryOneAndAHalfSecondsAndAHitZeroesThePointsUnlessShielded()
        {
            using (TestGame game = TestGame.AtMainMenu())
            {
                NetworkGameplayScreen gameplay = StartLocalRound(game);
                MineCollection mines = TestGame.Field<MineCollection>(gameplay, "mineCollection");
                Fish fish = HostFish(gameplay);

                // A drop every 1500 ms of whole-millisecond frame times: 94 frames of 16 ms.
                mines.Mines.Clear();
                game.Until(() => mines.Mines.Count > 0);
                mines.Mines.Clear();
                game.Step(93);
                Assert.Empty(mines.Mines);
                game.Step();
                Mine dropped = Assert.Single(mines.Mines);
                // A new mine starts above Y = 0, at a Y between -60 and -55.
                Assert.InRange(dropped.Location.Y, -60, -55);

                // The shrimp came alive after four seconds.
                game.Wait(2.5);
                Assert.All(TestGame.Field<Flock>(gameplay, "flock").School, shrimp => Assert.True(shrimp.IsAlive));

                // A mine added at the fish's location less (25, 25) with a zero time hits it on
                // the next step. With Sheild the points stay at 50 and the mine dies.
                fish.Points = 50;
                fish.Powerup = PowerUp.Sheild;
                mines.Add(fish.Location - new Vector2(25, 25), TimeSpan.Zero);
                Mine mine = mines.Mines.Last();
                game.Step();
                Assert.Equal(50, fish.Points);
                Assert.False(mine.IsAlive);

                // Without the shield the same hit zeroes the 50 points and sets the fish's private
                // flashing field.
                fish.Powerup = PowerUp.None;
                mines.Add(fish.Location - new Vector2(25, 25), TimeSpan.Zero);
                game.Step();
                Assert.Equal(0, fish.Points);
                Assert.True(TestGame.Field<bool>(fish, "flashing"));
            }
        }

        [Fact]
        public void APearlComesEverySixSecondsAndGivesItsPowerUp()
        {
            using (TestGame game = TestGame.AtMainMenu())
            {
                NetworkGameplayScreen gameplay = StartLocalRound(game);
                PearlManager pearls = TestGame.Field<PearlManager>(gameplay, "pearlManager");
                Fish fish = HostFish(gameplay);

                // A round starts with no pearl. Five seconds on top of the 1.6 that StartRound
                // waited pass the six-second mark.
                Assert.Equal(PowerUp.None, pearls.Powerup);
                game.Wait(5);
                Assert.NotEqual(PowerUp.None, pearls.Powerup);

                // A drain pearl is swapped for points so the fish gains a power-up to check.
                // Moving the fish to (590, 660) and taking one step hands the power-up over and
                // empties the pearl.
                PowerUp powerUp = pearls.Powerup == PowerUp.Drain ? PowerUp.Points : pearls.Powerup;
                pearls.Powerup = powerUp;
                MoveFish(fish, new Vector2(590, 660));
                game.Step();
                Assert.Equal(powerUp, fish.Powerup);
                Assert.Equal(PowerUp.None, pearls.Powerup);

                // The drain pearl flashes every fish and takes its points.
                fish.Powerup = PowerUp.None;
                fish.Points = 30;
                pearls.Powerup = PowerUp.Drain;
                game.Step();
                Assert.Equal(0, fish.Points);
                Assert.True(TestGame.Field<bool>(fish, "flashing"));
            }
        }

        [Fact]
        public void AtOneHundredPointsTheRoundEndsAndContinueLeadsToASecondRound()
        {
            using (TestGame game = TestGame.AtMainMenu())
            {
                NetworkGameplayScreen gameplay = StartLocalRound(game);
                NetworkSession session = SessionTests.SessionOf(gameplay);
                Fish fish = HostFish(gameplay);

                // 100 points ends the round within 0.6 seconds. The winner byte is the host
                // gamer's Id, and the gameplay screen is gone from the stack.
                fish.Points = 100;
                game.Wait(0.6);
                RoundOverScreen roundOver = Assert.IsType<RoundOverScreen>(game.TopScreen);
                Assert.Equal(session.AllGamers[0].Id, TestGame.Field<byte>(roundOver, "winner"));
                Assert.Null(game.Top<NetworkGameplayScreen>());

                // Enter, then 1.2 seconds, returns to the lobby and puts the session back in
                // Lobby, the state EndGame sets.
                game.Press(Keys.Enter, 1.2);
                Assert.IsType<LobbyScreen>(game.TopScreen);
                Assert.Equal(NetworkSessionState.Lobby, session.SessionState);

                // The second round is a new screen with the session Playing again. The same Fish
                // object from the first round is back at 0 points, so it is reused and reset.
                NetworkGameplayScreen second = StartRound(game);
                Assert.NotSame(gameplay, second);
                Assert.Equal(NetworkSessionState.Playing, session.SessionState);
                Assert.Equal(0, fish.Points);
            }
        }
    }
}
