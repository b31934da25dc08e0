using Bang.Client.Scenes.Settings;
using Bang.Commands;
using Bang.GameLogic;
using Bang.Networking.ClientSide;
using Bang.Networking.NetworkMessages;

namespace Bang.Ai
{
    /// <summary>
    /// Class for the client to process messages as client when the bot executes on this device.
    /// </summary>
    internal class AiClientMessageProcessor : ClientMessageProcessor
    {
        private readonly BangAi _bangAi;

        private readonly ICommandExecutor _commandExecutor;

        private GameField _lastGameFieldState;

        /// <param name="bangAi">The instance of the bot.</param>
        /// <param name="commandExecutor">The command executor.</param>
        public AiClientMessageProcessor(BangAi bangAi, ICommandExecutor commandExecutor)
        {
            _bangAi = bangAi;
            _commandExecutor = commandExecutor;
        }

        /// <summary>
        /// Send the bot that the game field changed.
        /// </summary>
        /// <param name="message">The message to process.</param>
        public override sealed void Process(CurrentGameFieldNetworkMessage message)
        {
            base.Process(message);

            // Kept so a later rule rejection can ask the bot again with the same state.
            _lastGameFieldState = message.GameField;
            _bangAi.ReceiveCurrentGameField(_lastGameFieldState);

            // The bot always receives the field, but only answers with a move on its own turn,
            // and, once the game is over, confirms it to go back to the lobby as every player does.
            if (_lastGameFieldState.IsReceiverClientTurn() || IsGameOver(_lastGameFieldState))
            {
                _bangAi.GetReactionToGameField(_lastGameFieldState).Execute(_commandExecutor);
            }
        }

        private static bool IsGameOver(GameField gameField)
        {
            return gameField.TurnPhase == TurnPhase.RenegadeVictory
                   || gameField.TurnPhase == TurnPhase.OutlawsVictory
                   || gameField.TurnPhase == TurnPhase.SheriffAndDeputiesVictory;
        }

        /// <summary>
        /// Send the bot that the last reaction was against the rules.
        /// </summary>
        /// <param name="message">The message to process.</param>
        public override sealed void Process(LastActionAgainstRulesNetworkMessage message)
        {
            base.Process(message);

            _bangAi.OnLastReactionAgainstRules(message.Reason);

            // Re-asks the bot with the last stored field so it can retry after the server rejected
            // its move; no new field is sent for this.
            if (_lastGameFieldState.IsReceiverClientTurn())
            {
                _bangAi.GetReactionToGameField(_lastGameFieldState).Execute(_commandExecutor);
            }
        }

        /// <summary>
        /// Send the bot the data of the choose character message.
        /// </summary>
        /// <param name="message">The message to process.</param>
        public override sealed void Process(ChooseCharacterNetworkMessage message)
        {
            base.Process(message);

            var chosenCharacterIndex = _bangAi.ChooseCharacter(message.CharactersToChoose, message.Role);
            // The answer reuses the same message type, carrying only the chosen index.
            var answer = new ChooseCharacterNetworkMessage()
            {
                ChosenCharacterIndex = chosenCharacterIndex,
            };
            ClientCommunicationManager.Singleton.SendToServer(answer);
        }

        public override sealed void Process(ViewLobbyNetworkMessage message)
        {
            base.Process(message);

            // Get the nickname and the corresponding player info.
            string myNickname = GameSettingsForm.GameSettings.Nickname;
            // Matches this bot to its lobby entry by nickname; if none matches, nothing is sent.
            var myPlayerInfoIndex = message.Lobby.Players.FindIndex(p => p.Nickname == myNickname);
            if (myPlayerInfoIndex == -1)
            {
                return;
            }

            var myPlayerInfo = message.Lobby.Players[myPlayerInfoIndex];

            // Evaluate the situation.
            bool iAmHost = myPlayerInfo.IsHost;
            if (iAmHost)
            {
                // The host never marks itself ready; it starts character choice once every other
                // player is ready.
                bool allReady = message.Lobby.AllNonHostPlayersReady();
                if (allReady)
                {
                    ClientCommunicationManager.Singleton.SendToServer(new StartCharacterChoiceNetworkMessage());
                }
            }
            else if (!myPlayerInfo.IsReady)
            {
                // Sent only while not ready, so repeated lobby views don't send ready again.
                ClientCommunicationManager.Singleton.SendToServer(new ReadyInLobbyNetworkMessage() { IsReady = true });
            }
        }
    }
}
