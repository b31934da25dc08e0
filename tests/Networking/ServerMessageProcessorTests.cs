/*
 * Drives the server's message processor end to end through a loopback server, with test clients
 * that send network messages over Tcp and assert on the replies they read back. Helpers build up
 * shared state: CreateLobby and JoinLobby return the lobby from the view reply, and StartGame
 * seats four players and hands off to StartNextGame, which readies, starts character choice and
 * collects each player's first game field. ServerGame reaches the server-side Game by reflection
 * so a test can end it directly, and PlayTurn plays a current player's turn through to the next
 * player. A game has to be started before ServerGame or PlayTurn are used, and replies are read in
 * the order the server sends them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Bang.GameLogic;
using Bang.GameLogic.Cards;
using Bang.GameLogic.Roles;
using Bang.Networking;
using Bang.Networking.Common;
using Bang.Networking.NetworkMessages;
using Bang.Networking.ServerSide;
using Bang.Tests.GameLogic;
using Xunit;
using FailReason = Bang.Networking.NetworkMessages.JoinServerNetworkMessage.FailReasonType;
using Status = Bang.Networking.NetworkMessages.JoinLobbyNetworkMessage.StatusType;

namespace Bang.Tests.Networking
{
    public class ServerMessageProcessorTests
    {
        /// <summary>
        /// The sender must already have joined the server; the returned lobby is taken from the
        /// ViewLobby reply, so it carries the server-assigned Id and the host as its player.
        /// </summary>
        private static Lobby CreateLobby(TestClient host, string name = "lobby", int capacity = 4, bool isPublic = true)
        {
            host.Tcp.Send(new CreateLobbyNetworkMessage { LobbyName = name, LobbyCapacity = capacity, LobbyIsPublic = isPublic });
            return host.Expect<ViewLobbyNetworkMessage>().Lobby;
        }

        private static Lobby JoinLobby(TestClient client, string id)
        {
            client.Tcp.Send(new JoinLobbyNetworkMessage { LobbyId = id });
            return client.Expect<ViewLobbyNetworkMessage>().Lobby;
        }

        /// <summary>
        /// Four players in one lobby, all ready, the host starts and each chooses its first
        /// character; returns them in seat order with the field each received.
        /// </summary>
        private static (List<TestClient> clients, List<GameField> fields, string lobbyId) StartGame(LoopbackServer server)
        {
            // Nicknames p0 to p3 join in seat order, with p0 as host; capacity 5 leaves one free
            // place, so the lobby never reports itself full here.
            var clients = Enumerable.Range(0, 4).Select(i => server.Join("p" + i)).ToList();
            var lobby = CreateLobby(clients[0], "game", 5);
            foreach (var client in clients.Skip(1))
                JoinLobby(client, lobby.Id);
            // The lobby id lets later tests reach the running game through ServerGame or try to
            // join it after it started.
            return (clients, StartNextGame(clients), lobby.Id);
        }

        /// <summary>
        /// The four players of a lobby, the host first, ready; the host starts and each chooses
        /// its first character, but the dropper drops once the others have chosen; returns the
        /// field each other player received.
        /// </summary>
        private static List<GameField> StartNextGame(List<TestClient> clients, TestClient dropper = null)
        {
            // The host sends no ready; it waits for a view with four players and all non-hosts
            // ready, so the start request is only sent once every ready has been applied.
            foreach (var client in clients.Skip(1))
                client.Tcp.Send(new ReadyInLobbyNetworkMessage { IsReady = true });
            clients[0].Expect<ViewLobbyNetworkMessage>(m => m.Lobby.Players.Count == 4 && m.Lobby.AllNonHostPlayersReady());
            clients[0].Tcp.Send(new StartCharacterChoiceNetworkMessage());
            // The dropper still gets an offer in the loop below, since that loop runs over all
            // clients, but it never sends a choice.
            var choosers = clients.Where(c => c != dropper).ToList();
            foreach (var client in clients)
            {
                var offer = client.Expect<ChooseCharacterNetworkMessage>();
                // Each offer carries two characters and an already dealt, known role.
                Assert.Equal(2, offer.CharactersToChoose.Count);
                Assert.NotEqual(RoleType.Unknown, offer.Role);
            }
            foreach (var client in choosers)
                client.Tcp.Send(new ChooseCharacterNetworkMessage { ChosenCharacterIndex = 0 });
            if (dropper != null)
            {
                // Each occupancy answer comes after its sender's choice was handled.
                foreach (var client in choosers)
                {
                    client.Tcp.Send(new ServerOccupancyNetworkMessage());
                    client.Expect<ServerOccupancyNetworkMessage>();
                }
                // Because of the round trips above, the drop reaches the server only after every
                // other choice was handled, which makes the dropper the last seat still choosing.
                dropper.Tcp.Disconnect();
            }
            // Fields follow the order of choosers, so with a dropper the indexes no longer match
            // the full clients list.
            return choosers.Select(c => c.Expect<CurrentGameFieldNetworkMessage>().GameField).ToList();
        }

        /// <summary>
        /// Reads the private field named _publicLobbies, so renaming or retyping it fails only at
        /// run time; the lookup finds lobbies created public, as StartGame's lobby is.
        /// </summary>
        private static Game ServerGame(LoopbackServer server, string lobbyId)
        {
            var lobbies = (Dictionary<string, Lobby>)typeof(ServerMessageProcessor)
                .GetField("_publicLobbies", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server.Processor);
            return lobbies[lobbyId].Game;
        }

        [Fact]
        public void OccupancyIsAnsweredWithJoinedPlayersAndCapacity()
        {
            using var server = new LoopbackServer(5);
            server.Join("first");
            // Connect opens a connection without a nickname, so the reply counting 1 shows that
            // only the joined "first" is counted, not this client.
            var client = server.Connect();
            client.Tcp.Send(new ServerOccupancyNetworkMessage());
            var reply = client.Expect<ServerOccupancyNetworkMessage>();
            Assert.Equal(1, reply.PlayersCount);
            Assert.Equal(5, reply.Capacity);
        }

        [Fact]
        public void JoiningTheServerIsRefusedWhenFullTakenTooLongOrEmpty()
        {
            // Capacity 2 with one player joined keeps the server below full, so the three nickname
            // checks are hit before fullness; after "second" joins, the valid nickname "third" is
            // refused only because the server is full.
            using var server = new LoopbackServer(2);
            server.Join("taken");
            var client = server.Connect();
            foreach (var (nickname, reason) in new[] { ("taken", FailReason.NicknameTaken), (new string('x', 17), FailReason.NicknameTooLong), ("", FailReason.NicknameEmpty) })
            {
                client.Tcp.Send(new JoinServerNetworkMessage { Nickname = nickname });
                var reply = client.Expect<JoinServerNetworkMessage>();
                Assert.False(reply.Success);
                Assert.Equal(reason, reply.FailReason);
            }
            server.Join("second");
            client.Tcp.Send(new JoinServerNetworkMessage { Nickname = "third" });
            Assert.Equal(FailReason.ServerFull, client.Expect<JoinServerNetworkMessage>().FailReason);
        }

        [Fact]
        public void LobbiesListShowsPublicLobbiesAndBadLobbiesAreNotCreated()
        {
            using var server = new LoopbackServer(8);
            var host = server.Join("host");
            var other = server.Join("other");
            var created = CreateLobby(host, "open", 5);
            Assert.Equal(5, created.Capacity);
            Assert.True(created.Players.Single().IsHost);
            CreateLobby(other, "hidden", 4, false);

            var third = server.Join("third");
            // Capacities 3 and 8 and a 33-character name are each refused, so none of the three
            // requests yields a lobby view.
            foreach (var (name, capacity) in new[] { ("small", 3), ("big", 8), (new string('n', 33), 4) })
                third.Tcp.Send(new CreateLobbyNetworkMessage { LobbyName = name, LobbyCapacity = capacity, LobbyIsPublic = true });
            Assert.DoesNotContain(third.Receive(), m => m is ViewLobbyNetworkMessage);

            // The private "hidden" lobby is left out of the list, leaving only "open", with its
            // host as the single occupant.
            third.Tcp.Send(new ViewLobbiesListNetworkMessage());
            var listed = third.Expect<ViewLobbiesListNetworkMessage>().Lobbies.Single();
            Assert.Equal(("open", created.Id, 1, 5), (listed.Name, listed.Id, listed.Occupancy, listed.Capacity));
        }

        [Fact]
        public void JoiningALobbyIsRefusedWhenItIsMissingFullOrStarted()
        {
            // Capacity 10 holds the four started players, the host, three guests and "late", nine
            // in all.
            using var server = new LoopbackServer(10);
            var (_, _, startedId) = StartGame(server);
            var host = server.Join("host");
            var full = CreateLobby(host, "full", 4);
            for (int i = 0; i < 3; i++)
                JoinLobby(server.Join("guest" + i), full.Id);

            var client = server.Join("late");
            // Checked in turn: an unknown id, the lobby filled by its host and three guests, and
            // the lobby whose game StartGame began.
            foreach (var (id, status) in new[] { ("missing", Status.LobbyDoesNotExist), (full.Id, Status.LobbyFull), (startedId, Status.GameAlreadyStarted) })
            {
                client.Tcp.Send(new JoinLobbyNetworkMessage { LobbyId = id });
                Assert.Equal(status, client.Expect<JoinLobbyNetworkMessage>().Status);
            }
        }

        [Fact]
        public void InALobbyPlayersReadyTheHostKicksByCapacityAndLeavingPassesTheHost()
        {
            using var server = new LoopbackServer(10);
            var clients = Enumerable.Range(0, 6).Select(i => server.Join("p" + i)).ToList();
            var lobby = CreateLobby(clients[0], "lobby", 6);
            foreach (var client in clients.Skip(1))
                JoinLobby(client, lobby.Id);

            clients[1].Tcp.Send(new ReadyInLobbyNetworkMessage { IsReady = true });
            Assert.True(clients[0].Expect<ViewLobbyNetworkMessage>(m => m.Lobby.Players[1].IsReady).Lobby.Players[1].IsReady);

            // The leaving host gets the lobbies list, while the others see p1, the next in join
            // order, become host at index 0.
            clients[0].Tcp.Send(new LeaveLobbyNetworkMessage());
            clients[0].Expect<ViewLobbiesListNetworkMessage>();
            var left = clients[1].Expect<ViewLobbyNetworkMessage>(m => !m.Lobby.HasPlayer("p0")).Lobby;
            Assert.True(left.Players[0].IsHost);
            Assert.Equal("p1", left.Players[0].Nickname);

            // Dropping capacity from 6 to 4 with five players inside kicks p5, the last to join;
            // the lobby also turns private, so p5 then finds no lobby listed.
            clients[1].Tcp.Send(new ChangeLobbySettingsNetworkMessage { Lobby = new Lobby { Id = lobby.Id, Name = "renamed", Capacity = 4, IsPublic = false } });
            clients[5].Expect<KickedFromLobbyNetworkMessage>();
            var changed = clients[1].Expect<ViewLobbyNetworkMessage>(m => m.Lobby.Name == "renamed").Lobby;
            Assert.Equal(new[] { "p1", "p2", "p3", "p4" }, changed.Players.Select(p => p.Nickname));
            Assert.False(changed.IsPublic);
            clients[5].Tcp.Send(new ViewLobbiesListNetworkMessage());
            Assert.Empty(clients[5].Expect<ViewLobbiesListNetworkMessage>().Lobbies);

            // The kicked player is out of the lobby: his drop during its game frees his nickname.
            StartNextGame(clients.Skip(1).Take(4).ToList());
            clients[5].Tcp.Disconnect();
            // His nickname joins again only once the server counts the drop.
            var deadline = System.DateTime.UtcNow.AddSeconds(10);
            int joined;
            do
            {
                Assert.True(System.DateTime.UtcNow < deadline, "the drop was not handled");
                clients[1].Tcp.Send(new ServerOccupancyNetworkMessage());
                joined = clients[1].Expect<ServerOccupancyNetworkMessage>().PlayersCount;
            } while (joined == 6);
            server.Join("p5");

            // A lobby whose only player leaves is gone, so joining it back reports it missing;
            // Receive drains the leave reply first.
            var lone = CreateLobby(clients[0], "lone");
            clients[0].Tcp.Send(new LeaveLobbyNetworkMessage());
            clients[0].Receive();
            clients[0].Tcp.Send(new JoinLobbyNetworkMessage { LobbyId = lone.Id });
            Assert.Equal(Status.LobbyDoesNotExist, clients[0].Expect<JoinLobbyNetworkMessage>().Status);
        }

        [Fact]
        public void EachPlayerSeesOnlyItsOwnHandAndEveryAcceptedMoveIsLoggedToAll()
        {
            using var server = new LoopbackServer(4);
            var (clients, fields, _) = StartGame(server);
            for (int seat = 0; seat < 4; seat++)
            {
                // Each field names its receiver's seat, which matches join order, so fields[seat]
                // belongs to clients[seat].
                Assert.Equal(seat, fields[seat].ReceiverClientPlayerPosition);
                Assert.All(fields[seat].Players[seat].CardsInHand, c => Assert.IsNotType<BacksideCard>(c));
                // Other players' hands come as card backs and their roles as Unknown, apart from
                // the Sheriff, whose role is shown to all.
                Assert.All(fields[seat].Players.Where((p, i) => i != seat).SelectMany(p => p.CardsInHand), c => Assert.IsType<BacksideCard>(c));
                Assert.All(fields[seat].Players.Where((p, i) => i != seat), p => Assert.Equal(p.Role == RoleType.Sheriff ? RoleType.Sheriff : RoleType.Unknown, p.Role));
            }

            int current = fields[0].CurrentPlayerPosition;
            var mover = clients[current];
            var other = clients[(current + 1) % 4];
            // A draw out of turn gets no reply at all, not even a rules message.
            other.Clear();
            other.Tcp.Send(new DrawFromDrawingDeckNetworkMessage());
            Assert.Empty(other.Receive());

            // The mover's draw adds two cards to its hand, and every client gets the new field
            // before the log entry for the draw.
            mover.Tcp.Send(new DrawFromDrawingDeckNetworkMessage());
            foreach (var client in clients)
            {
                Assert.Equal(fields[0].Players[current].CardsInHand.Count + 2, client.Expect<CurrentGameFieldNetworkMessage>().GameField.Players[current].CardsInHand.Count);
                var log = client.Expect<GameLogNetworkMessage>().GameLog;
                Assert.Equal((GameLogType.DrawFromDrawingDeck, current), (log.LogType, log.PlayerPosition));
            }

            mover.Tcp.Send(new ChooseTargetNetworkMessage { TargetPosition = (current + 1) % 4 });
            // The filter takes whichever comes first, a log or a refusal, so an accepted target
            // would fail the IsType check instead of hanging.
            var answer = mover.Expect<NetworkMessage>(m => m is GameLogNetworkMessage || m is LastActionAgainstRulesNetworkMessage);
            Assert.Equal(RulesCheckResult.CannotChooseTargetNow, Assert.IsType<LastActionAgainstRulesNetworkMessage>(answer).Reason);
            // After the draw a second draw is refused, and going back to the lobby while the game
            // runs is an invalid action.
            mover.Tcp.Send(new DrawFromDrawingDeckNetworkMessage());
            Assert.Equal(RulesCheckResult.CannotDrawNow, mover.Expect<LastActionAgainstRulesNetworkMessage>().Reason);
            mover.Tcp.Send(new GoBackToLobbyAfterGameOverNetworkMessage());
            Assert.Equal(RulesCheckResult.InvalidAction, mover.Expect<LastActionAgainstRulesNetworkMessage>().Reason);
        }

        [Fact]
        public void AfterGameOverPlayersGoBackToTheLobby()
        {
            using var server = new LoopbackServer(4);
            var (clients, fields, lobbyId) = StartGame(server);
            var game = ServerGame(server, lobbyId);
            var sheriff = game.Field.Players.Single(p => p.Role == RoleType.Sheriff);
            // Having an Outlaw kill the Sheriff ends the game on the server without playing it
            // out.
            GameTestHelper.Kill(game, sheriff, game.Field.Players.First(p => p.Role == RoleType.Outlaw));
            Assert.True(game.IsGameOver());

            foreach (var client in clients)
            {
                client.Tcp.Send(new GoBackToLobbyAfterGameOverNetworkMessage());
                Assert.Equal(4, client.Expect<ViewLobbyNetworkMessage>().Lobby.Players.Count);
            }
            // The host's start request right after the return yields no character offers.
            clients[0].Tcp.Send(new StartCharacterChoiceNetworkMessage());
            Assert.Empty(clients[0].Receive().OfType<ChooseCharacterNetworkMessage>());
        }

        [Fact]
        public void APlayerWhoDropsLeavesTheLobbyOrIsSkippedInTheGame()
        {
            // Capacity 6 covers the stranger, the four players and the host.
            using var server = new LoopbackServer(6);
            var stranger = server.Join("stranger");
            var (clients, fields, lobbyId) = StartGame(server);
            var host = server.Join("host");
            JoinLobby(stranger, CreateLobby(host, "other").Id);

            // A drop while in a lobby removes the player, leaving the host alone.
            stranger.Tcp.Disconnect();
            Assert.Equal("host", host.Expect<ViewLobbyNetworkMessage>(m => m.Lobby.Players.Count == 1).Lobby.Players.Single().Nickname);

            int current = fields[0].CurrentPlayerPosition;
            clients[current].Tcp.Disconnect();
            var watcher = clients[(current + 1) % 4];
            // A drop by the current player is logged, then its turn is skipped, and the new field
            // puts the next seat in the Start phase.
            Assert.Equal(GameLogType.PlayerDisconnected, watcher.Expect<GameLogNetworkMessage>().GameLog.LogType);
            Assert.Equal(GameLogType.PlayerTurnSkipped, watcher.Expect<GameLogNetworkMessage>().GameLog.LogType);
            var field = watcher.Expect<CurrentGameFieldNetworkMessage>().GameField;
            Assert.Equal((current + 1) % 4, field.CurrentPlayerPosition);
            Assert.Equal(TurnPhase.Start, field.TurnPhase);

            // Once the turn comes round again, the periodic call skips it.
            for (int i = 1; i < 4; i++)
                PlayTurn(clients[(current + i) % 4]);
            watcher.Clear();
            server.Processor.SkipAfkPlayersTurns();
            Assert.Equal(GameLogType.PlayerTurnSkipped, watcher.Expect<GameLogNetworkMessage>().GameLog.LogType);

            // A drop in the lobby's next game is skipped as well.
            var game = ServerGame(server, lobbyId);
            GameTestHelper.Kill(game, game.Field.Players.Single(p => p.Role == RoleType.Sheriff), game.Field.Players.First(p => p.Role == RoleType.Outlaw));
            server.Processor.SkipAfkPlayersTurns();
            var players = clients.Where((c, i) => i != current).ToList();
            foreach (var client in players)
            {
                client.Tcp.Send(new GoBackToLobbyAfterGameOverNetworkMessage());
                client.Expect<ViewLobbyNetworkMessage>();
            }
            players.Add(server.Join("p4"));
            JoinLobby(players[3], lobbyId);
            // The last player to choose drops instead: his seat is given its character, and the
            // game starts for the others.
            current = StartNextGame(players, players[3])[0].CurrentPlayerPosition;
            // Seat order matches join order, so the dropper sits at seat 3; playing seats from the
            // current one up to 2 brings the turn round to the dropper, which the periodic call
            // then skips.
            for (int seat = current; seat < 3; seat++)
                PlayTurn(players[seat]);
            server.Processor.SkipAfkPlayersTurns();
            players[0].Expect<GameLogNetworkMessage>(m => m.GameLog.LogType == GameLogType.PlayerTurnSkipped);
        }

        /// <summary>
        /// The current player draws and ends its turn, discarding down when it must.
        /// </summary>
        private static void PlayTurn(TestClient mover)
        {
            // Old messages are cleared so the first field read belongs to this draw; the loop then
            // ends turns, discarding the first card while in the discarding phase, until a field
            // shows the turn has passed on.
            mover.Clear();
            mover.Tcp.Send(new DrawFromDrawingDeckNetworkMessage());
            mover.Expect<CurrentGameFieldNetworkMessage>();
            mover.Tcp.Send(new EndTurnNetworkMessage());
            GameField moverField;
            while ((moverField = mover.Expect<CurrentGameFieldNetworkMessage>().GameField).IsReceiverClientTurn())
            {
                if (moverField.TurnPhase == TurnPhase.DiscardingCards)
                    mover.Tcp.Send(new DiscardCardFromHandNetworkMessage { CardIndex = 0 });
                else
                    mover.Tcp.Send(new EndTurnNetworkMessage());
            }
        }
    }
}
