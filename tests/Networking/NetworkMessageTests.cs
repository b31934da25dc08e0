/*
 * Checks that each kind of network message survives serialization into memory and parsing back
 * with NetworkMessageParser.Singleton. RoundTrip writes with the message's Serialize method,
 * rewinds the stream, parses it with a new sender Guid and asserts the parsed type, the Guid and
 * that every written byte was read. The tests then compare the fields that come back, from plain
 * values up to lobbies, game logs and a whole started game field. A single unknown type byte must
 * parse as an invalid message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bang.GameLogic;
using Bang.GameLogic.Cards;
using Bang.GameLogic.Characters;
using Bang.GameLogic.Roles;
using Bang.Networking;
using Bang.Networking.Common;
using Bang.Networking.NetworkMessages;
using Bang.Tests.GameLogic;
using Xunit;

namespace Bang.Tests.Networking
{
    public class NetworkMessageTests
    {
        private static T RoundTrip<T>(T message) where T : NetworkMessage
        {
            using var stream = new MemoryStream();
            // The writer leaves the stream open so it can be rewound, and disposing the writer
            // before the rewind flushes what it wrote.
            using (var writer = new BinaryWriter(stream, System.Text.Encoding.UTF8, true))
                message.Serialize(writer);
            stream.Position = 0;
            using var reader = new BinaryReader(stream);
            var guid = Guid.NewGuid();
            var parsed = Assert.IsType<T>(NetworkMessageParser.Singleton.Parse(reader, guid));
            Assert.Equal(guid, parsed.SenderGuid);
            // Reading must end exactly at the end of the stream, which catches fields that are
            // written but never read, or read but never written.
            Assert.Equal(stream.Length, stream.Position);
            return parsed;
        }

        [Fact]
        public void MessagesThatCarryDataComeBackAsTheyWereSent()
        {
            // Success is not set here and comes back false alongside the fail reason.
            var join = RoundTrip(new JoinServerNetworkMessage { Nickname = "nick", Authenticator = "auth", FailReason = JoinServerNetworkMessage.FailReasonType.NicknameTaken });
            Assert.Equal(("nick", "auth", false, JoinServerNetworkMessage.FailReasonType.NicknameTaken), (join.Nickname, join.Authenticator, join.Success, join.FailReason));
            var joinLobby = RoundTrip(new JoinLobbyNetworkMessage { LobbyId = "id", Status = JoinLobbyNetworkMessage.StatusType.LobbyFull });
            Assert.Equal(("id", JoinLobbyNetworkMessage.StatusType.LobbyFull), (joinLobby.LobbyId, joinLobby.Status));
            var create = RoundTrip(new CreateLobbyNetworkMessage { LobbyName = "name", LobbyCapacity = 6, LobbyIsPublic = true });
            Assert.Equal(("name", 6, true), (create.LobbyName, create.LobbyCapacity, create.LobbyIsPublic));
            Assert.Equal(3, RoundTrip(new DiscardCardFromHandNetworkMessage { CardIndex = 3 }).CardIndex);
            Assert.Equal(2, RoundTrip(new ChooseTargetNetworkMessage { TargetPosition = 2 }).TargetPosition);
            Assert.True(RoundTrip(new ReadyInLobbyNetworkMessage { IsReady = true }).IsReady);

            var lobby = new Lobby { Name = "lobby", Id = "abc", Capacity = 5, IsPublic = true };
            lobby.AddPlayer(new PlayerInLobbyInfo { Nickname = "host", IsHost = true });
            lobby.AddPlayer(new PlayerInLobbyInfo { Nickname = "guest", IsReady = true });
            var viewed = RoundTrip(new ViewLobbyNetworkMessage { Lobby = lobby }).Lobby;
            // Player order and the host and ready flags survive the round trip.
            Assert.Equal(new[] { ("host", true, false), ("guest", false, true) }, viewed.Players.Select(p => (p.Nickname, p.IsHost, p.IsReady)));
            // A message without a lobby comes back with a null lobby.
            Assert.Null(RoundTrip(new ViewLobbyNetworkMessage()).Lobby);
            var listed = RoundTrip(new ViewLobbiesListNetworkMessage { Lobbies = new List<Lobby> { lobby } }).Lobbies.Single();
            // Occupancy is 2 because two players were added before the lobby was sent.
            Assert.Equal(("lobby", "abc", 2, 5, true), (listed.Name, listed.Id, listed.Occupancy, listed.Capacity, listed.IsPublic));
            Assert.Equal(5, RoundTrip(new ChangeLobbySettingsNetworkMessage { Lobby = lobby }).Lobby.Capacity);

            var choose = RoundTrip(new ChooseCharacterNetworkMessage { Role = RoleType.Outlaw, CharactersToChoose = new List<CharacterType> { CharacterType.ElGringo, CharacterType.KitCarlson }, ChosenCharacterIndex = 1 });
            Assert.Equal((RoleType.Outlaw, 1), (choose.Role, choose.ChosenCharacterIndex));
            // The characters offered keep their order.
            Assert.Equal(new[] { CharacterType.ElGringo, CharacterType.KitCarlson }, choose.CharactersToChoose);
            Assert.Equal(RulesCheckResult.TargetOutOfRange, RoundTrip(new LastActionAgainstRulesNetworkMessage { Reason = RulesCheckResult.TargetOutOfRange }).Reason);
            var log = RoundTrip(new GameLogNetworkMessage { GameLog = new GameLog { LogType = GameLogType.ChooseGameAction, PlayerPosition = 1, TargetPosition = 2, CardType = CardType.Panico, GameActionType = GameActionType.DrawFirstCardFromDiscardDeck } }).GameLog;
            Assert.Equal((GameLogType.ChooseGameAction, 1, 2, CardType.Panico, GameActionType.DrawFirstCardFromDiscardDeck), (log.LogType, log.PlayerPosition, log.TargetPosition, log.CardType, log.GameActionType));
            var occupancy = RoundTrip(new ServerOccupancyNetworkMessage { PlayersCount = 3, Capacity = 8 });
            Assert.Equal((3, 8), (occupancy.PlayersCount, occupancy.Capacity));

            // A game field from a started 4-player game is sent, with the receiver set to seat 2.
            var field = GameTestHelper.StartGame(4, 6).Field;
            field.ReceiverClientPlayerPosition = 2;
            var received = RoundTrip(new CurrentGameFieldNetworkMessage { GameField = field }).GameField;
            Assert.Equal((2, field.CurrentPlayerPosition, field.TurnPhase), (received.ReceiverClientPlayerPosition, received.CurrentPlayerPosition, received.TurnPhase));
            // Only the receiving seat's hand is compared card type by card type, while every
            // seat's character is compared.
            Assert.Equal(field.Players[2].CardsInHand.Select(c => c.CardType), received.Players[2].CardsInHand.Select(c => c.CardType));
            Assert.Equal(field.Players.Select(p => p.Character.CharacterType), received.Players.Select(p => p.Character.CharacterType));
        }

        [Fact]
        public void AnUnknownMessageTypeIsParsedAsInvalid()
        {
            // One byte, 200, taken as an unknown type code, is parsed without a sender Guid and
            // yields an invalid message.
            using var reader = new BinaryReader(new MemoryStream(new byte[] { 200 }));
            Assert.IsType<InvalidNetworkMessage>(NetworkMessageParser.Singleton.Parse(reader));
        }
    }
}
