/*
 * Plays System Link against extra sessions the test opens itself, each joining the game's hosted
 * session as another machine would. CreateMatch hosts through the menus, and Join finds and joins
 * through the platform calls, running game frames until each asynchronous result completes. After
 * that, the test drives the other side by writing and reading packets directly and calls its
 * sessions' Update in every waiting frame. Packet fields are read back in the order they were
 * written, so the layouts here must follow the game's field order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace Fishbowl.Tests
{
    /// <summary>
    /// A second machine, here a session of the test's own, playing a round with the game as host.
    /// </summary>
    public class SystemLinkTests
    {
        /// <summary>
        /// System Link, then its Create entry, as a player picks them; the game hosts the session.
        /// </summary>
        static NetworkSession CreateMatch(TestGame game)
        {
            game.Choose(Resources.SystemLink);
            game.Choose(Resources.CreateMatch, 0);
            game.Until(() => game.TopScreen is LobbyScreen);
            return SessionTests.SessionOf(game.TopScreen);
        }

        /// <summary>
        /// Another machine, with the keyboard's profile, finds the game's session and joins it.
        /// </summary>
        static NetworkSession Join(TestGame game, NetworkSession host)
        {
            // Frames keep running while the search is pending so the game's host session can
            // answer it, and exactly one session, the game's, must be found.
            IAsyncResult find = NetworkSession.BeginFind(NetworkSessionType.SystemLink,
                                                         new[] { SessionTests.Profile() }, null, null, null);
            game.Until(() => find.IsCompleted);
            AvailableNetworkSessionCollection found = NetworkSession.EndFind(find);
            Assert.Equal(host.Host.Gamertag, Assert.Single(found).HostGamertag);

            // The test joins the only session found, again running game frames until the join
            // completes.
            IAsyncResult join = NetworkSession.BeginJoin(found[0], null, null);
            game.Until(() => join.IsCompleted);
            return NetworkSession.EndJoin(join);
        }

        [Fact]
        public void ASecondMachineFindsJoinsAndPlaysOneRoundWithTheHost()
        {
            SessionTests.UsePort(14304);
            using (TestGame game = TestGame.AtMainMenu())
            {
                NetworkSession host = CreateMatch(game);
                NetworkSession client = Join(game, host);
                LocalNetworkGamer other = client.LocalGamers[0];
                game.Until(() => host.AllGamers.Count == 2 && client.AllGamers.Count == 2, client.Update);
                // On the host, the joined gamer's tag is already a Fish, like a local gamer's.
                Fish otherFish = Assert.IsType<Fish>(host.RemoteGamers[0].Tag);

                // Everyone ready: the host's lobby starts the round on both machines.
                other.IsReady = true;
                // The remote gamer is set ready by hand and Enter readies the host's own gamer.
                // The wait also needs the client to have updated into the Playing state.
                game.Press(Keys.Enter, 0);
                game.Until(() => game.TopScreen is NetworkGameplayScreen &&
                                 client.SessionState == NetworkSessionState.Playing, client.Update);

                // The host's simulation reaches the other machine as packets.
                PacketReader reader = new PacketReader();
                HashSet<PacketType> seen = new HashSet<PacketType>();
                bool otherPoints = false;
                // Each frame reads every packet waiting for the other gamer, and every one must
                // come from the host. A Points packet counts only when its first byte is this
                // gamer's Id. The wait ends once such a Points packet and Fish, Shrimp and Mine
                // packets have all been seen.
                game.Until(() =>
                {
                    while (other.IsDataAvailable)
                    {
                        NetworkGamer sender;
                        other.ReceiveData(reader, out sender);
                        Assert.True(sender.IsHost);
                        PacketType type = reader.ReadPacketType();
                        seen.Add(type);
                        if (type == PacketType.Points && reader.ReadByte() == other.Id)
                            otherPoints = true;
                    }
                    return otherPoints && seen.IsSupersetOf(new[] { PacketType.Fish, PacketType.Shrimp, PacketType.Mine });
                }, client.Update, 10);

                // The other fish moves on the host's screen as its packets say.
                Vector2 target = new Vector2(700, 400);
                PacketWriter writer = new PacketWriter();
                game.Until(() =>
                {
                    // Each frame builds a Fish packet in this order: a float 10, the target
                    // location, a zero vector, a float 0, no power-up and another zero vector. The
                    // packet is sent in order until the host's copy of the fish lies within 5
                    // units of (700, 400).
                    writer.Write(PacketType.Fish);
                    writer.Write(10f);
                    writer.Write(target);
                    writer.Write(Vector2.Zero);
                    writer.Write(0f);
                    writer.Write(PowerUp.None);
                    writer.Write(Vector2.Zero);
                    other.SendData(writer, SendDataOptions.InOrder);
                    return Vector2.Distance(otherFish.Location, target) < 5;
                }, client.Update);

                // Its win travels too, and the host's Continue brings both back to the lobby.
                writer.Write(PacketType.Over);
                // The Over packet is sent reliably, and the host's round-over screen then names
                // this gamer's Id as winner.
                other.SendData(writer, SendDataOptions.Reliable);
                game.Until(() => game.TopScreen is RoundOverScreen, client.Update);
                Assert.Equal(other.Id, TestGame.Field<byte>(game.TopScreen, "winner"));
                // Enter on the host's round-over screen returns both sessions to the Lobby state.
                game.Press(Keys.Enter, 0);
                game.Until(() => game.TopScreen is LobbyScreen &&
                                 client.SessionState == NetworkSessionState.Lobby, client.Update);

                // Its leaving is told on the host's screen.
                string gamertag = other.Gamertag;
                // Disposing the client removes its gamer, so the host counts one gamer again and
                // posts the left message with that gamertag.
                client.Dispose();
                game.Until(() => host.AllGamers.Count == 1);
                var messages = TestGame.Field<List<string>>(
                    game.Components.OfType<MessageDisplayComponent>().Single(), "messages");
                Assert.Contains(string.Format(Resources.MessageGamerLeft, gamertag), messages);
            }
        }

        [Fact]
        public void InATeamGameTheHostSendsEveryMachineEachGamersTeam()
        {
            SessionTests.UsePort(14305);
            using (TestGame game = TestGame.AtMainMenu())
            {
                NetworkSession host = CreateMatch(game);

                // Machines of 1, 1 and 4 gamers: two join, and three more players sign in on the
                // host's, whose lobby adds them.
                NetworkSession first = Join(game, host);
                NetworkSession second = Join(game, host);
                // Both joined sessions need updating in every waiting frame, so one action runs
                // them together.
                Action update = () => { first.Update(); second.Update(); };
                try
                {
                    // Six gamers in all: the host's own gamer, three more signed in on the host,
                    // and one from each joined session.
                    for (int i = 0; i < 3; i++)
                        Guide.ShowSignIn(1, false);
                    game.Until(() => host.AllGamers.Count == 6 && first.AllGamers.Count == 6, update);

                    // Y turns on the team game, the same key that sets session property 0 to 1 in
                    // the lobby test.
                    game.Press(Keys.Y, 0);
                    LocalNetworkGamer other = first.LocalGamers[0];
                    PacketReader reader = new PacketReader();
                    List<byte> teams = null;
                    game.Until(() =>
                    {
                        while (other.IsDataAvailable)
                        {
                            NetworkGamer sender;
                            other.ReceiveData(reader, out sender);
                            if (reader.ReadPacketType() != PacketType.Team)
                                continue;
                            // A Team packet holds two lists, each an Int32 count followed by that
                            // many gamer Id bytes, and the two lists are joined into one.
                            teams = Enumerable.Range(0, reader.ReadInt32()).Select(i => reader.ReadByte()).ToList();
                            teams.AddRange(Enumerable.Range(0, reader.ReadInt32()).Select(i => reader.ReadByte()).ToList());
                        }
                        return teams != null;
                    }, update);

                    // Once sorted, the joined lists hold every gamer's Id exactly once, so each of
                    // the six gamers is on exactly one team.
                    Assert.Equal(host.AllGamers.Select(g => g.Id).OrderBy(id => id), teams.OrderBy(id => id));
                }
                finally
                {
                    // Both extra sessions close and the three extra profiles sign out even on
                    // failure, so later tests do not inherit them.
                    first.Dispose();
                    second.Dispose();
                    SessionTests.SignOutOthers();
                }
            }
        }
    }
}
