/*
 * Runs the server side of the lobby and game protocol. Each incoming message goes to a Process
 * overload. The overload checks the sender's recorded ClientState and resolves its nickname and
 * lobby. It then replies to the sender, changes lobby membership, or passes a move to the lobby's
 * Game and broadcasts the outcome. Shared state is held in dictionaries keyed by client Guid,
 * nickname and lobby id, and the Register/Unregister helpers keep them in step. A client must join
 * the server, then view the lobbies list, then create or join a lobby; the host later starts
 * character choice and play. Disconnected players become AFK seats whose turns SkipAfkPlayersTurns
 * advances on later calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bang.Common.Utils;
using Bang.GameLogic;
using Bang.Networking.ClientSide;
using Bang.Networking.Common;
using Bang.Networking.NetworkMessages;
using Cards = Bang.GameLogic.Cards;

namespace Bang.Networking.ServerSide
{
    /// <summary>
    /// Every reply and broadcast leaves through the single sender passed to the constructor; the
    /// class itself only keeps the in-memory bookkeeping.
    /// </summary>
    public class ServerMessageProcessor : IServerMessageProcessor
    {
        /// <summary>
        /// Lobbies that can be seen in lobbies list.
        /// Public lobbies are meant for people that want to play against strangers.
        /// </summary>
        private readonly Dictionary<string, Lobby> _publicLobbies = new Dictionary<string, Lobby>();

        /// <summary>
        /// Private lobbies are meant for people that want to play with trusted friends.
        /// Players in private lobbies cannot be seen in lobbies list.
        /// </summary>
        private readonly Dictionary<string, Lobby> _privateLobbies = new Dictionary<string, Lobby>();

        /// <summary>
        /// Holds registered clients keyed by connection Guid. An entry exists only after a
        /// successful JoinServer, so its key count is ConnectedPlayersCount, and a lookup here
        /// tells whether a sender has joined.
        /// </summary>
        private readonly Dictionary<Guid, ClientInfo> _guidToClientInfo = new Dictionary<Guid, ClientInfo>();
        /// <summary>
        /// Holds the protocol stage of each registered client. A Guid with no entry reads as
        /// ClientState.Invalid, which fails every state guard in the Process handlers, so messages
        /// from unregistered connections are dropped.
        /// </summary>
        private readonly Dictionary<Guid, ClientState> _guidToClientState = new Dictionary<Guid, ClientState>();
        /// <summary>
        /// Maps a nickname to the id of its lobby. The id is resolved against both lobby maps, so
        /// an id whose lobby has since been removed simply fails the lookup.
        /// </summary>
        private readonly Dictionary<string, string> _nicknameToLobbyId = new Dictionary<string, string>();
        /// <summary>
        /// Reverse of _guidToClientInfo. It is used to reach a player known only by nickname and to
        /// reject duplicate nicknames on join.
        /// </summary>
        private readonly Dictionary<string, Guid> _nicknameToGuid = new Dictionary<string, Guid>();
        /// <summary>
        /// Lists lobbies whose Game has at least one AFK player. A lobby is appended when its
        /// AfkPlayersCount goes from 0 to 1. SkipAfkPlayersTurns removes it once the game is over
        /// or the lobby is empty.
        /// </summary>
        private readonly List<Lobby> _lobbiesWithAfkPlayers = new List<Lobby>();
        private IServerNetworkMessageSender _communicationManager;
        /// <summary>
        /// Counts joined clients only; a connection that has not completed JoinServer is not
        /// counted against Capacity.
        /// </summary>
        public int ConnectedPlayersCount => _guidToClientInfo.Keys.Count;
        public int Capacity { get; protected set; }

        public ServerMessageProcessor(int capacity, IServerNetworkMessageSender communicationManager)
        {
            Capacity = capacity;
            _communicationManager = communicationManager;
        }

        /// <summary>
        /// Replies to the sender with server information.
        /// Can even be sent when the client is playing in a game, because it doesn't involve a social interaction between users.
        /// </summary>
        public void Process(ServerOccupancyNetworkMessage message)
        {
            // The request object is filled in and returned as the reply, the same pattern
            // JoinServer and the JoinLobby failure replies use.
            message.PlayersCount = ConnectedPlayersCount;
            message.Capacity = Capacity;
            _communicationManager.SendToClient(message.SenderGuid, message);
        }

        /// <summary>
        /// Sends the list of all public lobbies currently on the server to the sender.
        /// </summary>
        public void Process(ViewLobbiesListNetworkMessage message)
        {
            ClientState state = GetClientState(message.SenderGuid);
            // Allowed from Joined (first view) or InLobbiesList (refresh); a client in a lobby or
            // game gets no reply and keeps its state.
            if (state != ClientState.Joined && state != ClientState.InLobbiesList)
            {
                return;
            }
            
            // Private lobbies sit in a separate map and so never appear here. Values is the
            // dictionary's live value collection rather than a separate list.
            message.Lobbies = _publicLobbies.Values;
            _communicationManager.SendToClient(message.SenderGuid, message);
            SetClientState(message.SenderGuid, ClientState.InLobbiesList);
        }

        public void Process(CreateLobbyNetworkMessage message)
        {
            // Any failed check drops the request with no reply. The capacity must lie within
            // Game.MinPlayers and Game.MaxPlayers, both inclusive. The sender must be registered
            // so the host entry gets a nickname.
            if (GetClientState(message.SenderGuid) != ClientState.InLobbiesList ||
                message.LobbyCapacity < Game.MinPlayers ||
                Game.MaxPlayers < message.LobbyCapacity ||
                message.LobbyName.Length > Limits.MaxLobbyNameLength ||
                !TryGetSenderNickname(message, out string senderNickname))
            {
                return;
            }

            // The id is unique across both maps, so the later AddLobby cannot collide whichever
            // map the lobby goes to.
            string id = GetUniqueLobbyId();
            var lobby = new Lobby
            {
                Name = message.LobbyName,
                Id = id,
                Capacity = message.LobbyCapacity,
                IsPublic = message.LobbyIsPublic,
            };
            // The creator becomes the first player and the host; ChangeLobbySettings and
            // StartCharacterChoice accept requests only from the host.
            lobby.AddPlayer(new PlayerInLobbyInfo {Nickname = senderNickname, IsHost = true});
            RegisterPlayerLobbyId(senderNickname, id);
            // The lobby is filed into the public or private map by IsPublic; together with the id
            // registered above, TryGetPlayerLobby now resolves for the creator.
            AddLobby(lobby);
            // The creator is the only member, so a direct reply takes the place of a lobby-wide
            // broadcast.
            var joinLobbyReply = new ViewLobbyNetworkMessage {Lobby = lobby};
            _communicationManager.SendToClient(message.SenderGuid, joinLobbyReply);
            SetClientState(message.SenderGuid, ClientState.InLobby);
        }

        public void Process(JoinServerNetworkMessage message)
        {
            // A client that has joined already keeps its nickname.
            if (TryGetClientInfo(message.SenderGuid, out _))
            {
                return;
            }

            // Success starts false, so each failure branch only sets FailReason; the same message
            // goes back to the sender in every case.
            string senderNickname = message.Nickname;
            message.Success = false;
            
            // Checks run in a fixed order and only the first failure is reported. For example, a
            // too-long nickname sent to a full server comes back as ServerFull, not
            // NicknameTooLong.
            if (ConnectedPlayersCount >= Capacity)
            {
                message.FailReason = JoinServerNetworkMessage.FailReasonType.ServerFull;
            }
            else if (IsNicknameTaken(senderNickname))
            {
                message.FailReason = JoinServerNetworkMessage.FailReasonType.NicknameTaken;
            }
            else if (senderNickname.Length > Limits.MaxNicknameLength)
            {
                message.FailReason = JoinServerNetworkMessage.FailReasonType.NicknameTooLong;
            }
            else if (senderNickname.Length == 0)
            {
                message.FailReason = JoinServerNetworkMessage.FailReasonType.NicknameEmpty;
            }
            else
            {
                // success
                message.Success = true;
                // The authenticator is stored next to the nickname; in this class only
                // TryGetSenderAuthenticator reads it back.
                var info = new ClientInfo
                {
                    Nickname = senderNickname,
                    Authenticator = message.Authenticator
                };
                // RegisterClient fills the Guid and nickname maps and sets state Joined, which is
                // the state ViewLobbiesList requires next.
                RegisterClient(message.SenderGuid, info);
            }
            
            _communicationManager.SendToClient(message.SenderGuid, message);
        }

        public void Process(JoinLobbyNetworkMessage message)
        {
            // Wrong-state or unregistered senders get nothing back; only the lobby-level failures
            // below are reported with a status.
            if (GetClientState(message.SenderGuid) != ClientState.InLobbiesList ||
                !TryGetSenderNickname(message, out string nickname))
            {
                return;
            }
            
            string lobbyId = message.LobbyId;
            if (!TryGetLobby(lobbyId, out Lobby lobby))
            {
                message.Status = JoinLobbyNetworkMessage.StatusType.LobbyDoesNotExist;
                _communicationManager.SendToClient(message.SenderGuid, message);
                return;
            }
            // A lobby whose player count has reached its capacity is reported as full.
            if (lobby.Players.Count == lobby.Capacity)
            {
                message.Status = JoinLobbyNetworkMessage.StatusType.LobbyFull;
                _communicationManager.SendToClient(message.SenderGuid, message);
                return;
            }
            // Joining works only while the lobby is waiting. During character choice or play the
            // sender gets GameAlreadyStarted and stays in the lobbies list.
            if (lobby.Game.GamePhase != GamePhase.WaitingInLobby)
            {
                message.Status = JoinLobbyNetworkMessage.StatusType.GameAlreadyStarted;
                _communicationManager.SendToClient(message.SenderGuid, message);
                return;
            }
            
            // success
            lobby.AddPlayer(new PlayerInLobbyInfo {Nickname = nickname});
            // The lobby id is registered before the state change so the new member's later lobby
            // requests can resolve their lobby.
            RegisterPlayerLobbyId(nickname, lobbyId);
            // The state is set before the broadcast, because
            // SendViewLobbyMessageToAllPlayersInLobby only reaches clients in InLobby; otherwise
            // the joiner would miss its own join.
            SetClientState(message.SenderGuid, ClientState.InLobby);
            SendViewLobbyMessageToAllPlayersInLobby(lobby);
        }

        /// <summary>
        /// Replies to the sender with the lobby they are in.
        /// </summary>
        public void Process(ViewLobbyNetworkMessage message)
        {
            // HasPlayer guards against a nickname that still maps to a lobby whose player list no
            // longer contains it.
            if (GetClientState(message.SenderGuid) != ClientState.InLobby ||
                !TryGetSenderNickname(message, out string nickname) ||
                !TryGetPlayerLobby(nickname, out Lobby lobby) ||
                !lobby.HasPlayer(nickname))
            {
                return;
            }

            _communicationManager.SendToClient(message.SenderGuid, new ViewLobbyNetworkMessage {Lobby = lobby});
        }

        public void Process(LeaveLobbyNetworkMessage message)
        {
            if (GetClientState(message.SenderGuid) != ClientState.InLobby ||
                !TryGetSenderNickname(message, out string nickname) ||
                !TryGetPlayerLobby(nickname, out Lobby lobby))
            {
                return;
            }
            
            // The player is removed from the list before the emptiness check below, so a lone
            // player leaving empties the lobby.
            lobby.RemovePlayer(nickname);
            UnregisterPlayerLobbyId(nickname);

            // remove empty lobby
            if (lobby.Players.Count == 0)
            {
                // An emptied lobby is dropped from its map. No remaining player would receive a
                // refresh, and its id becomes free for GetUniqueLobbyId.
                RemoveLobby(lobby);
            }
            else
            {
                // Remaining members get the updated list; the leaver is still InLobby at this
                // point but is no longer in lobby.Players, so it is not included.
                SendViewLobbyMessageToAllPlayersInLobby(lobby);
            }
            
            // The leaver gets the public list at once, matching the InLobbiesList state set next.
            // They can therefore create or join again without a separate ViewLobbiesList request.
            _communicationManager.SendToClient(message.SenderGuid, new ViewLobbiesListNetworkMessage {Lobbies = _publicLobbies.Values});
            SetClientState(message.SenderGuid, ClientState.InLobbiesList);
        }

        public void Process(ReadyInLobbyNetworkMessage message)
        {
            if (GetClientState(message.SenderGuid) != ClientState.InLobby ||
                !TryGetSenderNickname(message, out string senderNickname) ||
                !TryGetPlayerLobby(senderNickname, out Lobby lobby))
            {
                return;
            }

            // The lookup is by nickname; -1 means the lobby no longer lists the player although
            // the nickname map still points at it, and the request is dropped.
            int playerIndex = lobby.Players.FindIndex(player => player.Nickname == senderNickname);
            if (playerIndex == -1)
            {
                return;
            }

            // Only the flag changes; StartCharacterChoice later requires it for every non-host
            // player.
            lobby.Players[playerIndex].IsReady = message.IsReady;
            SendViewLobbyMessageToAllPlayersInLobby(lobby); // refresh
        }

        public void Process(ChangeLobbySettingsNetworkMessage message)
        {
            // Only the host may change settings; anyone else is ignored without a reply.
            if (GetClientState(message.SenderGuid) != ClientState.InLobby ||
                !TryGetSenderNickname(message, out string nickname) ||
                !TryGetPlayerLobby(nickname, out Lobby lobby) ||
                !lobby.TryGetPlayerInfo(nickname, out PlayerInLobbyInfo information) ||
                !information.IsHost) // not authorized
            {
                return;
            }

            // After new settings, players beyond the new capacity are kicked, starting from the
            // end of the list.
            // The lobby is filed again, because its visibility picks the map that holds it.
            RemoveLobby(lobby);
            lobby.ChangeSettings(message.Lobby);
            AddLobby(lobby);

            // Worked example: with 6 players and a new capacity of 4, the loop removes the 6th
            // entry, then the 5th, and keeps the first four. The Any() check stops the loop on an
            // empty list.
            while (lobby.Players.Count > lobby.Capacity && lobby.Players.Any())
            {
                var lastPlayer = lobby.Players[lobby.Players.Count - 1];
                string kickedPlayer = lastPlayer.Nickname;
                if (TryGetClientGuid(kickedPlayer, out Guid kickedPlayerGuid))
                {
                    // The kicked client is told first, then removed from the list and from the
                    // lobby's map, and set back to Joined.
                    _communicationManager.SendToClient(kickedPlayerGuid, new KickedFromLobbyNetworkMessage());
                    // The player is removed by position, since the last entry is exactly the one
                    // just notified.
                    lobby.Players.RemoveAt(lobby.Players.Count - 1);
                    UnregisterPlayerLobbyId(kickedPlayer);
                    // The client is set to Joined rather than InLobbiesList. It must request
                    // ViewLobbiesList before it can create or join a lobby again.
                    SetClientState(kickedPlayerGuid, ClientState.Joined);
                }
            }
            
            // The refresh is sent after all kicks so the remaining members see the final list;
            // kicked clients are no longer InLobby and do not receive it.
            SendViewLobbyMessageToAllPlayersInLobby(lobby); // refresh
        }

        public void Process(StartCharacterChoiceNetworkMessage message)
        {
            // Besides host authority, every non-host player must be ready; the host's own IsReady
            // flag is not consulted.
            if (GetClientState(message.SenderGuid) != ClientState.InLobby ||
                !TryGetSenderNickname(message, out string nickname) ||
                !TryGetPlayerLobby(nickname, out Lobby lobby) ||
                !lobby.TryGetPlayerInfo(nickname, out PlayerInLobbyInfo information) ||
                !information.IsHost ||  // not authorized
                !lobby.AllNonHostPlayersReady())
            {
                return;
            }

            // start a game and send state to clients
            var playerNicknames = new List<string>();
            // Nicknames are passed in lobby order. The later loop uses the same index i for both
            // the game field's players and lobby.Players.
            for (int i = 0; i < lobby.Players.Count; i++)
            {
                playerNicknames.Add(lobby.Players[i].Nickname);
            }

            // If the game refuses to start, no state changes and no client is told.
            if (!lobby.Game.TryStartCharacterChoice(playerNicknames, lobby.Id))
            {
                // failed somehow
                return;
            }
            
            for (int i = 0; i < lobby.Game.Field.Players.Count; i++)
            {
                // Ready flags are cleared as the game starts, so after GoBackToLobbyAfterGameOver
                // everyone has to mark ready again before the next start.
                lobby.Players[i].IsReady = false;
                Player player = lobby.Game.Field.Players[i];
                if (TryGetClientGuid(player.Nickname, out Guid clientGuid))
                {
                    // Each player moves to ChoosingCharacter and privately receives only its own
                    // role and character options; a player with no registered Guid is skipped.
                    SetClientState(clientGuid, ClientState.ChoosingCharacter);
                    var chooseCharacterMessage = new ChooseCharacterNetworkMessage
                    {
                        Role = player.Role,
                        CharactersToChoose = lobby.Game.GetPlayersCharacterTypesToChoose(player.Nickname)
                    };
                    _communicationManager.SendToClient(clientGuid, chooseCharacterMessage);
                }
            }
        }

        public void Process(EndTurnNetworkMessage message)
        {
            // Every in-game move uses this guard: the sender is InGame, belongs to a lobby, and is
            // the field's current player. Requests from anyone else are dropped without a rules
            // message.
            if (GetClientState(message.SenderGuid) != ClientState.InGame ||
                !TryGetSenderNickname(message, out string nickname) ||
                !TryGetPlayerLobby(nickname, out Lobby lobby) ||
                lobby.Game.Field.CurrentPlayer.Nickname != nickname)
            {
                return;
            }

            // The log is built before the move, because ending the turn changes
            // CurrentPlayerPosition; built afterwards it would name the next player.
            var log = new GameLog {LogType = GameLogType.EndTurn, PlayerPosition = lobby.Game.Field.CurrentPlayerPosition};
            
            TurnPhase turnPhase = lobby.Game.Field.TurnPhase;
            // The phase is also captured before EndTurnChecked changes it. Ending a turn from any
            // phase outside these four is applied but not logged.
            bool playerIsInActiveTurnPhase = turnPhase == TurnPhase.PlayingCardsFromHand 
                                             || turnPhase == TurnPhase.ChoosingTarget 
                                             || turnPhase == TurnPhase.ReactingToCard
                                             || turnPhase == TurnPhase.DiscardingCards;
            RulesCheckResult result = lobby.Game.EndTurnChecked();
            if (result == RulesCheckResult.Ok)
            {
                SendGameFieldToAllPlayers(lobby.Game);
                
                // detects user blowing turn, log user action if it affects game
                if (playerIsInActiveTurnPhase)
                {
                    // All lobby members get the log, but only after the new field, so clients see
                    // the state and then the action that led to it.
                    Broadcast(lobby.Players, new GameLogNetworkMessage {GameLog = log});
                }
            }
            else
            {
                // A rejected move changes nothing that is sent out; only the sender learns the
                // reason.
                SendActionAgainstRulesMessage(message.SenderGuid, result);
            }
        }

        public void Process(PlayCardFromHandNetworkMessage message)
        {
            if (GetClientState(message.SenderGuid) != ClientState.InGame ||
                !TryGetSenderNickname(message, out string nickname) ||
                !TryGetPlayerLobby(nickname, out Lobby lobby) ||
                lobby.Game.Field.CurrentPlayer.Nickname != nickname)
            {
                return;
            }
            
            // The card type is read before the play, while the card is still in the hand. An
            // out-of-range index leaves CardType unset and leaves the decision to
            // PlayCardFromHandChecked.
            var log = new GameLog {LogType = GameLogType.PlayCardFromHand, PlayerPosition = lobby.Game.Field.CurrentPlayerPosition};
            List<Cards.Card> currPlayerCardsInHand = lobby.Game.Field.CurrentPlayer.CardsInHand;
            if (0 <= message.CardIndex && message.CardIndex <= currPlayerCardsInHand.Count - 1)
            {
                log.CardType = currPlayerCardsInHand[message.CardIndex].CardType;
            }
            
            RulesCheckResult result = lobby.Game.PlayCardFromHandChecked(message.CardIndex);
            if (result == RulesCheckResult.Ok)
            {
                SendGameFieldToAllPlayers(lobby.Game);
                Broadcast(lobby.Players, new GameLogNetworkMessage {GameLog = log});
            }
            else
            {
                SendActionAgainstRulesMessage(message.SenderGuid, result);
            }
        }

        public void Process(UseCharacterAbilityNetworkMessage message)
        {
            if (GetClientState(message.SenderGuid) != ClientState.InGame ||
                !TryGetSenderNickname(message, out string nickname) ||
                !TryGetPlayerLobby(nickname, out Lobby lobby) ||
                lobby.Game.Field.CurrentPlayer.Nickname != nickname)
            {
                return;
            }
            
            // An ability use carries no card, so only the actor's position is logged.
            var log = new GameLog {LogType = GameLogType.UseCharacterAbility, PlayerPosition = lobby.Game.Field.CurrentPlayerPosition};
            
            RulesCheckResult result = lobby.Game.UseCharacterAbilityChecked();
            if (result == RulesCheckResult.Ok)
            {
                SendGameFieldToAllPlayers(lobby.Game);
                Broadcast(lobby.Players, new GameLogNetworkMessage {GameLog = log});
            }
            else
            {
                SendActionAgainstRulesMessage(message.SenderGuid, result);
            }
        }

        public void Process(UseCardInFrontNetworkMessage message)
        {
            if (GetClientState(message.SenderGuid) != ClientState.InGame ||
                !TryGetSenderNickname(message, out string nickname) ||
                !TryGetPlayerLobby(nickname, out Lobby lobby) ||
                lobby.Game.Field.CurrentPlayer.Nickname != nickname)
            {
                return;
            }

            var log = new GameLog {LogType = GameLogType.UseCardInFront, PlayerPosition = lobby.Game.Field.CurrentPlayerPosition};
            // Same bounds-checked lookup as for hand cards, but on the cards lying in front of the
            // current player.
            List<Cards.Card> currPlayerCardsInFront = lobby.Game.Field.CurrentPlayer.CardsInFront;
            if (0 <= message.CardIndex && message.CardIndex <= currPlayerCardsInFront.Count - 1)
            {
                log.CardType = currPlayerCardsInFront[message.CardIndex].CardType;
            }
            
            RulesCheckResult result = lobby.Game.UseCardInFrontChecked(message.CardIndex);
            if (result == RulesCheckResult.Ok)
            {
                SendGameFieldToAllPlayers(lobby.Game);
                Broadcast(lobby.Players, new GameLogNetworkMessage {GameLog = log});
            }
            else
            {
                SendActionAgainstRulesMessage(message.SenderGuid, result);
            }
        }
        public void Process(DiscardCardFromHandNetworkMessage message)
        {
            if (GetClientState(message.SenderGuid) != ClientState.InGame ||
                !TryGetSenderNickname(message, out string nickname) ||
                !TryGetPlayerLobby(nickname, out Lobby lobby) ||
                lobby.Game.Field.CurrentPlayer.Nickname != nickname)
            {
                return;
            }

            // The discarded card's type is captured before DiscardFromHandChecked removes it from
            // the hand.
            var log = new GameLog {LogType = GameLogType.DiscardFromHand, PlayerPosition = lobby.Game.Field.CurrentPlayerPosition};
            List<Cards.Card> currPlayerCardsInHand = lobby.Game.Field.CurrentPlayer.CardsInHand;
            if (0 <= message.CardIndex && message.CardIndex <= currPlayerCardsInHand.Count - 1)
            {
                log.CardType = currPlayerCardsInHand[message.CardIndex].CardType;
            }
            
            RulesCheckResult result = lobby.Game.DiscardFromHandChecked(message.CardIndex);
            if (result == RulesCheckResult.Ok)
            {
                SendGameFieldToAllPlayers(lobby.Game);
                Broadcast(lobby.Players, new GameLogNetworkMessage {GameLog = log});
            }
            else
            {
                SendActionAgainstRulesMessage(message.SenderGuid, result);
            }
        }

        public void Process(ChooseCharacterNetworkMessage message)
        {
            // Only the ChoosingCharacter stage is checked, not turn order, so players may choose
            // in any order.
            if (GetClientState(message.SenderGuid) != ClientState.ChoosingCharacter ||
                !TryGetSenderNickname(message, out string nickname) ||
                !TryGetPlayerLobby(nickname, out Lobby lobby))
            {
                return;
            }
            
            // The choice is recorded without a reply; no client hears anything until the last
            // player has chosen.
            lobby.Game.HandleCharacterChoice(nickname, message.ChosenCharacterIndex);
            
            // continue only when everyone has chosen their character
            if (!lobby.Game.AllPlayersChoseCharacter())
            {
                return;
            }

            MoveAllPlayersToGame(lobby);
        }

        /// <summary>
        /// Moves every field player with a registered Guid to InGame, then sends each one its view
        /// of the field. Used both by the last real choice and by a disconnect that completes the
        /// choices.
        /// </summary>
        private void MoveAllPlayersToGame(Lobby lobby)
        {
            for (int i = 0; i < lobby.Game.Field.Players.Count; i++)
            {
                Player player = lobby.Game.Field.Players[i];
                if (TryGetClientGuid(player.Nickname, out Guid clientGuid))
                {
                    SetClientState(clientGuid, ClientState.InGame);
                }
            }
            
            SendGameFieldToAllPlayers(lobby.Game);
        }

        public void Process(DrawFromDrawingDeckNetworkMessage message)
        {
            if (GetClientState(message.SenderGuid) != ClientState.InGame ||
                !TryGetSenderNickname(message, out string nickname) ||
                !TryGetPlayerLobby(nickname, out Lobby lobby) ||
                lobby.Game.Field.CurrentPlayer.Nickname != nickname)
            {
                return;
            }
            
            // Drawing has no card index, so the log carries only the drawer's position.
            var log = new GameLog {LogType = GameLogType.DrawFromDrawingDeck, PlayerPosition = lobby.Game.Field.CurrentPlayerPosition};
            RulesCheckResult result = lobby.Game.DrawFromDrawingDeckChecked();
            if (result == RulesCheckResult.Ok)
            {
                SendGameFieldToAllPlayers(lobby.Game);
                Broadcast(lobby.Players, new GameLogNetworkMessage {GameLog = log});
            }
            else
            {
                SendActionAgainstRulesMessage(message.SenderGuid, result);
            }
        }

        public void Process(ChooseCardNetworkMessage message)
        {
            if (GetClientState(message.SenderGuid) != ClientState.InGame ||
                !TryGetSenderNickname(message, out string nickname) ||
                !TryGetPlayerLobby(nickname, out Lobby lobby) || 
                lobby.Game.Field.CurrentPlayer.Nickname != nickname)
            {
                return;
            }

            var log = new GameLog {LogType = GameLogType.ChooseCard, PlayerPosition = lobby.Game.Field.CurrentPlayerPosition};
                
            // When the index is outside the offered cards, CardType stays unset and
            // ChooseCardChecked decides the outcome.
            List<Cards.Card> cardsToChoose = lobby.Game.Field.CardsToChoose;
            if (0 <= message.CardIndex && message.CardIndex <= cardsToChoose.Count - 1)
            {
                // When the choice is private, the log records CardType.None so that other players do not
                // learn which card was taken.
                log.CardType = lobby.Game.Field.CardsToChooseArePrivate ? Cards.CardType.None : cardsToChoose[message.CardIndex].CardType;
            }
            
            RulesCheckResult result = lobby.Game.ChooseCardChecked(message.CardIndex);
            if (result == RulesCheckResult.Ok)
            {
                SendGameFieldToAllPlayers(lobby.Game);
                Broadcast(lobby.Players, new GameLogNetworkMessage {GameLog = log});
            }
            else
            {
                SendActionAgainstRulesMessage(message.SenderGuid, result);
            }
        }

        public void Process(ChooseTargetNetworkMessage message)
        {
            if (GetClientState(message.SenderGuid) != ClientState.InGame ||
                !TryGetSenderNickname(message, out string nickname) ||
                !TryGetPlayerLobby(nickname, out Lobby lobby) || 
                lobby.Game.Field.CurrentPlayer.Nickname != nickname)
            {
                return;
            }

            // The chooser's position is saved before the check, so the log names the chooser even
            // if the accepted target passes play to someone else.
            int currPlayerPosition = lobby.Game.Field.CurrentPlayerPosition;
            RulesCheckResult result = lobby.Game.ChooseTargetChecked(message.TargetPosition);
            // The field is sent whatever the check returns; the target log only for an accepted
            // target, as every other move is logged.
            SendGameFieldToAllPlayers(lobby.Game);
            
            List<Player> players = lobby.Game.Field.Players;
            // The bounds check limits logging to a position that exists on the field.
            if (result == RulesCheckResult.Ok && 0 <= message.TargetPosition && message.TargetPosition <= players.Count - 1)
            {
                var log = new GameLog {LogType = GameLogType.ChooseTarget, TargetPosition = message.TargetPosition, PlayerPosition = currPlayerPosition};
                Broadcast(lobby.Players, new GameLogNetworkMessage {GameLog = log});
            }

            if (result != RulesCheckResult.Ok)
            {
                // A rejected target still leads to a field update above, followed here by the
                // reason sent only to the sender.
                SendActionAgainstRulesMessage(message.SenderGuid, result);
            }
        }

        public void Process(ChooseActionNetworkMessage message)
        {
            if (GetClientState(message.SenderGuid) != ClientState.InGame ||
                !TryGetSenderNickname(message, out string nickname) ||
                !TryGetPlayerLobby(nickname, out Lobby lobby) || 
                lobby.Game.Field.CurrentPlayer.Nickname != nickname)
            {
                return;
            }
            
            var log = new GameLog {LogType = GameLogType.ChooseGameAction, PlayerPosition = lobby.Game.Field.CurrentPlayerPosition};
            
            // The action type is read from the offered actions before ChooseActionChecked replaces
            // them.
            List<GameAction> gameActions = lobby.Game.Field.GameActionsToChoose;
            if (0 <= message.ActionIndex && message.ActionIndex <= gameActions.Count - 1)
            {
                log.GameActionType = gameActions[message.ActionIndex].ActionType;
            }
            
            RulesCheckResult result = lobby.Game.ChooseActionChecked(message.ActionIndex);
            if (result == RulesCheckResult.Ok)
            {
                SendGameFieldToAllPlayers(lobby.Game);
                Broadcast(lobby.Players, new GameLogNetworkMessage {GameLog = log});
            }
            else
            {
                SendActionAgainstRulesMessage(message.SenderGuid, result);
            }
        }

        public void Process(GoBackToLobbyAfterGameOverNetworkMessage message)
        {
            // Each player returns on its own request; the others stay InGame until they ask.
            if (GetClientState(message.SenderGuid) != ClientState.InGame ||
                !TryGetSenderNickname(message, out string senderNickname) ||
                !TryGetPlayerLobby(senderNickname, out Lobby lobby))
            {
                return;
            }

            // Leaving is only allowed after game over; earlier requests get
            // InvalidAction.
            if (!lobby.Game.IsGameOver())
            {
                SendActionAgainstRulesMessage(message.SenderGuid, RulesCheckResult.InvalidAction);
                return;
            }

            // Only the sender's state changes. Lobby membership and the nickname's lobby id were
            // kept during the game, so no re-registration is needed.
            SetClientState(message.SenderGuid, ClientState.InLobby);
            _communicationManager.SendToClient(message.SenderGuid, new ViewLobbyNetworkMessage {Lobby = lobby});
        }

        public bool IsNicknameTaken(string nickname)
        {
            // Exact, case-sensitive match, since the dictionary uses the default string comparer;
            // "Bob" and "bob" are different nicknames.
            return _nicknameToGuid.ContainsKey(nickname);
        }

        public void OnPlayerDisconnected(Guid guid)
        {
            // A Guid that never joined has no entries in any map to clean up.
            if (!_guidToClientInfo.TryGetValue(guid, out ClientInfo info))
            {
                // no need to follow the protocol, the player has disconnected
                return;
            }

            string nickname = info.Nickname;

            // delete player from lobby
            if (!TryGetPlayerLobby(nickname, out Lobby lobby))
            {
                // A client outside any lobby only needs its client entries removed.
                UnregisterClient(guid);
                return;
            }

            // The leaver is removed from the lobby's list, while the game field keeps the player's
            // seat, which is marked AFK below.
            lobby.RemovePlayer(nickname);

            Game game = lobby.Game;

            // remove empty lobby
            if (lobby.Players.Count == 0)
            {
                RemoveLobby(lobby);
            }
            else if (game.GamePhase == GamePhase.Playing && !game.IsGameOver())
            {
                // mark player as AFK
                Player afkPlayer = game.Field.Players.Find(p => p.Nickname == nickname);
                // The seat stays in play, and turns still reach it; SkipAfkPlayersTurns moves past
                // it later.
                afkPlayer.IsAfk = true;
                game.AfkPlayersCount++;
                // The lobby is added only on the first AFK player, so it appears once in
                // _lobbiesWithAfkPlayers.
                if (game.AfkPlayersCount == 1)
                {
                    _lobbiesWithAfkPlayers.Add(lobby);
                }

                // broadcast game log that this player is AFK
                var afkLog = new GameLog {LogType = GameLogType.PlayerDisconnected, PlayerPosition = afkPlayer.PositionInGameField};
                Broadcast(lobby.Players, new GameLogNetworkMessage {GameLog = afkLog});
                
                // play for this player if it's their turn
                if (game.Field.CurrentPlayerPosition == afkPlayer.PositionInGameField)
                {
                    // If the leaver holds the turn, it is skipped at once instead of waiting for
                    // the next SkipAfkPlayersTurns call; here the skip log goes out before the new
                    // field.
                    var skipLog = new GameLog {LogType = GameLogType.PlayerTurnSkipped, PlayerPosition = afkPlayer.PositionInGameField};
                    Broadcast(lobby.Players, new GameLogNetworkMessage {GameLog = skipLog});

                    SkipCurrentPlayerTurnAndBroadcastGameField(game);
                }
            }
            else if (game.GamePhase == GamePhase.CharacterChoice)
            {
                // choose the first offered character for the AFK player
                game.HandleCharacterChoice(nickname, 0);
                // The player is found after the choice has been recorded, so the seat already has
                // a character when it is marked AFK.
                Player afkPlayer = game.Field.Players.Find(p => p.Nickname == nickname);
                afkPlayer.IsAfk = true;
                game.AfkPlayersCount++;
                if (game.AfkPlayersCount == 1)
                {
                    _lobbiesWithAfkPlayers.Add(lobby);
                }
                // The AFK player's choice may be the last one, which starts the game.
                if (game.AllPlayersChoseCharacter())
                {
                    // Without this, the remaining players would wait in ChoosingCharacter forever
                    // once the leaver was the last to choose.
                    MoveAllPlayersToGame(lobby);
                }
            }
            // if player is in lobby
            else if (game.GamePhase == GamePhase.WaitingInLobby)
            {
                // send new player list to other players in lobby
                SendViewLobbyMessageToAllPlayersInLobby(lobby);
            }
            
            // Unregistering comes last, after the lobby and game have been updated. From here the
            // nickname is free again and the Guid maps to ClientState.Invalid.
            UnregisterClient(guid);
        }

        /// <summary>
        /// Handles AFK players in games on this server. Should be called periodically or just once when server starts.
        /// AFK players are only turned into AFK inside OnPlayerDisconnected(), so no need to iterate over all players.
        /// </summary>
        public void SkipAfkPlayersTurns()
        {
            // The list is walked backwards so RemoveAt(i) does not shift entries that are still to
            // be visited.
            for (int i = _lobbiesWithAfkPlayers.Count - 1; i >= 0; i--)
            {
                var lobby = _lobbiesWithAfkPlayers[i];
                // The lobby is removed from its map and from this list in one step.
                if (lobby.Players.Count == 0)
                {
                    RemoveLobby(lobby); // current implementation always removes lobby, when its last person leaves
                    _lobbiesWithAfkPlayers.RemoveAt(i);
                    continue;
                }

                Game game = lobby.Game;
                if (game.IsGameOver())
                {
                    // forget about this lobby, since the game won't be continued anyway; its next
                    // game counts its own AFK players
                    game.AfkPlayersCount = 0;
                    _lobbiesWithAfkPlayers.RemoveAt(i);
                    continue;
                }
                
                // At most one turn per lobby is skipped per call. If the next player is also AFK,
                // their turn is handled on a later call. During character choice there are no
                // turns to skip yet.
                if (game.GamePhase == GamePhase.Playing && game.Field.CurrentPlayer.IsAfk)
                {
                    // get current player position for the log
                    int currentPlayerPosition = game.Field.CurrentPlayerPosition;
                    
                    // make current player skip their turns as long as they are already dead
                    SkipCurrentPlayerTurnAndBroadcastGameField(game);
                    
                    // broadcast new action log
                    var log = new GameLog {LogType = GameLogType.PlayerTurnSkipped, PlayerPosition = currentPlayerPosition};
                    // Here the skip log follows the new field, the reverse of the order in
                    // OnPlayerDisconnected.
                    Broadcast(lobby.Players, new GameLogNetworkMessage {GameLog = log});
                }
            }
        }

        /// <summary>
        /// Skips current player's turn.
        /// Skips multiple player turns if the ones that are skipped are already dead.
        /// Broadcasts a new game field to all player in the given lobby.
        /// </summary>
        private void SkipCurrentPlayerTurnAndBroadcastGameField(Game game)
        {
            // Each pass either advances the turn directly, when the field's standard flow is
            // active, or asks the game to end the turn. The loop repeats until the current
            // position differs from the starting one.
            int initialPosition = game.Field.CurrentPlayerPosition;
            while (game.Field.CurrentPlayerPosition == initialPosition)
            {
                if (game.Field.StandardGameFlowActive())
                {
                    game.Field.SetNextPlayerTurn();
                }
                else
                {
                    game.EndTurnChecked();
                }
            }

            // One field update is sent after all skipping is done, not one per pass.
            SendGameFieldToAllPlayers(game);
        }
        
        /// <summary>
        /// Generates a lobby id that is not used by any public or private lobby.
        /// </summary>
        private string GetUniqueLobbyId()
        {
            // A random id is retried until neither map holds it, so public and private lobbies
            // never share an id and TryGetLobby can check both maps in turn.
            string result = RandomStringGenerator.Generate(Limits.LobbyIdLength);
            while (_publicLobbies.ContainsKey(result) || _privateLobbies.ContainsKey(result))
            {
                result = RandomStringGenerator.Generate(Limits.LobbyIdLength);
            }

            return result;
        }
        
        /// <summary>
        /// Dictionary.Add throws on an existing key; callers pass either a fresh id or a lobby they
        /// have just removed.
        /// </summary>
        private void AddLobby(Lobby lobby)
        {
            if (lobby.IsPublic)
            {
                _publicLobbies.Add(lobby.Id, lobby);
            }
            else
            {
                _privateLobbies.Add(lobby.Id, lobby);
            }
        }

        /// <summary>
        /// This must run while IsPublic still has the value the lobby was filed under; that is why
        /// ChangeLobbySettings removes the lobby before changing its settings.
        /// </summary>
        private void RemoveLobby(Lobby lobby)
        {
            if (lobby.IsPublic)
            {
                _publicLobbies.Remove(lobby.Id);
            }
            else
            {
                _privateLobbies.Remove(lobby.Id);
            }
        }

        /// <summary>
        /// The public map is checked first; ids are unique across both maps, so the order does not
        /// change the result.
        /// </summary>
        private bool TryGetLobby(string id, out Lobby lobby) =>
            _publicLobbies.TryGetValue(id, out lobby) || _privateLobbies.TryGetValue(id, out lobby);

        /// <summary>
        /// Players whose nickname has no registered Guid are skipped. Unlike
        /// SendViewLobbyMessageToAllPlayersInLobby, the client state is not checked.
        /// </summary>
        private void Broadcast(IReadOnlyCollection<PlayerInLobbyInfo> players, NetworkMessage message)
        {
            foreach (PlayerInLobbyInfo player in players)
            {
                if (TryGetClientGuid(player.Nickname, out Guid guid))
                {
                    _communicationManager.SendToClient(guid, message);
                }
            }
        }

        private bool TryGetSenderNickname(NetworkMessage message, out string nickname) => 
            TryGetClientNickname(message.SenderGuid, out nickname);
        
        /// <summary>
        /// This returns false and a null nickname for any Guid that has not successfully joined.
        /// </summary>
        private bool TryGetClientNickname(Guid clientGuid, out string nickname)
        {
            if (_guidToClientInfo.TryGetValue(clientGuid, out ClientInfo info))
            {
                nickname = info.Nickname;
                return true;
            }

            nickname = null;
            return false;
        }
        
        /// <summary>
        /// Same lookup as TryGetClientNickname, but it yields the stored authenticator.
        /// </summary>
        private bool TryGetSenderAuthenticator(NetworkMessage message, out string authenticator)
        {
            if (_guidToClientInfo.TryGetValue(message.SenderGuid, out ClientInfo info))
            {
                authenticator = info.Authenticator;
                return true;
            }

            authenticator = null;
            return false;
        }

        private bool TryGetClientInfo(Guid guid, out ClientInfo clientInfo) =>
            _guidToClientInfo.TryGetValue(guid, out clientInfo);

        private ClientState GetClientState(Guid client)
        {
            // Unknown Guids map to Invalid, so state guards fail for them without a separate
            // registration check.
            return _guidToClientState.TryGetValue(client, out ClientState state) ? state : ClientState.Invalid;
        }

        /// <summary>
        /// The indexer adds a new entry or overwrites an existing one, so this sets the first state
        /// and every later one alike.
        /// </summary>
        private void SetClientState(Guid client, ClientState state) => _guidToClientState[client] = state;
        private void RemoveClientState(Guid client) => _guidToClientState.Remove(client);
        
        /// <summary>
        /// Writes the nickname-to-Guid entry that IsNicknameTaken checks, the initial Joined state,
        /// and the client info.
        /// </summary>
        private void RegisterClient(Guid guid, ClientInfo info)
        {
            SetClientGuid(info.Nickname, guid);
            SetClientState(guid, ClientState.Joined);
            _guidToClientInfo[guid] = info;
        }

        private void UnregisterClient(Guid guid)
        {
            // The nickname entries are removed before the Guid entry, because the nickname is read
            // from _guidToClientInfo.
            if (TryGetClientNickname(guid, out string nickname))
            {
                RemoveClientGuid(nickname);
                UnregisterPlayerLobbyId(nickname);
            }

            RemoveClientState(guid);
            _guidToClientInfo.Remove(guid);
        }

        private bool TryGetClientGuid(string nickname, out Guid clientGuid) => _nicknameToGuid.TryGetValue(nickname, out clientGuid);
        private void SetClientGuid(string nickname, Guid clientGuid) => _nicknameToGuid[nickname] = clientGuid;
        private void RemoveClientGuid(string nickname) => _nicknameToGuid.Remove(nickname);

        private void RegisterPlayerLobbyId(string nickname, string id) => _nicknameToLobbyId[nickname] = id;
        private void UnregisterPlayerLobbyId(string nickname) => _nicknameToLobbyId.Remove(nickname);

        /// <summary>
        /// Sends a different perspective to each player.
        /// Done, because server authorative architecture. Clients can't see each other's hand cards and other hidden information.
        /// </summary>
        private void SendGameFieldToAllPlayers(Game game)
        {
            // Players are reached through the field's own list, so AFK seats that are still on the
            // field count too.
            GameField field = game.Field;
            
            for (int i = 0; i < field.Players.Count; i++)
            {
                string nickname = field.Players[i].Nickname;
                if (TryGetClientGuid(nickname, out Guid clientGuid))
                {
                    // The single GameField object is reused for every receiver.
                    // ReceiverClientPlayerPosition is set to that player's index just before their
                    // send, so each message is prepared for its own receiver.
                    field.ReceiverClientPlayerPosition = i;
                    var message = new CurrentGameFieldNetworkMessage {GameField = field};
                    _communicationManager.SendToClient(clientGuid, message);
                }
            }
        }

        private bool TryGetPlayerLobby(string nickname, out Lobby lobby)
        {
            // This is a two-step lookup, nickname to lobby id and then id to lobby; either step
            // can fail and both yield false.
            if (!_nicknameToLobbyId.TryGetValue(nickname, out string lobbyId))
            {
                lobby = null;
                return false;
            }

            return TryGetLobby(lobbyId, out lobby);
        }

        private void SendActionAgainstRulesMessage(Guid clientGuid, RulesCheckResult reason)
        {
            var message = new LastActionAgainstRulesNetworkMessage
            {
                Reason = reason
            };
            // Sent only to the client whose action failed; no other player is told.
            _communicationManager.SendToClient(clientGuid, message);
        }

        private void SendViewLobbyMessageToAllPlayersInLobby(Lobby lobby)
        {
            // One message object is built and sent to every qualifying member.
            var message = new ViewLobbyNetworkMessage {Lobby = lobby};
            for (int i = 0; i < lobby.Players.Count; i++)
            {
                // TryGetClientGuid could fail in case another client is disconnected unexpectedly.
                if (TryGetClientGuid(lobby.Players[i].Nickname, out Guid guid) && 
                    GetClientState(guid) == ClientState.InLobby)
                {
                    // Only members in InLobby receive it, so players still in a finished game or
                    // choosing characters are not sent lobby views.
                    _communicationManager.SendToClient(guid, message);
                }
            }
        }
    }
}
