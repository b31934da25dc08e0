/*
 * Handles each server message on the human client by turning it into a ClientView call, or into a
 * callback on the connecting screen for join replies. Four of the overloads are virtual so that a
 * subclass can change how lobby, character-choice, game-field and rule-violation messages are
 * handled.
 */
using Bang.Client.Scenes.ConnectingToServer;
using Bang.Networking.ClientSide;
using Bang.Networking.NetworkMessages;

namespace Bang.Networking.ClientSide
{
    internal class ClientMessageProcessor : IClientMessageProcessor
    {
        public void Process(ViewLobbiesListNetworkMessage message)
        {
            ClientView.ViewLobbiesList(message.Lobbies);
        }

        public virtual void Process(ViewLobbyNetworkMessage message)
        {
            ClientView.ViewLobby(message.Lobby);
        }

        public void Process(JoinServerNetworkMessage message)
        {
            // The connecting screen must exist when a join reply arrives, because its singleton is
            // dereferenced without a check.
            if (message.Success)
            {
                ConnectingToServerScreen.Singleton!.OnJoinSuccess();
            }
            else
            {
                ConnectingToServerScreen.Singleton!.OnJoinFailure(message.FailReason);
            }

        }

        public void Process(JoinLobbyNetworkMessage message)
        {
            // Whatever status the message carries is handed on as is, and the lobbies list is
            // reloaded to show it.
            ClientView.ViewJoiningLobbyFailed(message.Status);
        }

        public void Process(KickedFromLobbyNetworkMessage message)
        {
            ClientView.ViewGotKickedPopup();
        }

        public virtual void Process(ChooseCharacterNetworkMessage message)
        {
            ClientView.ViewCharacterChoiceScreen(message.CharactersToChoose, message.Role);
        }

        public virtual void Process(CurrentGameFieldNetworkMessage message)
        {
            ClientView.ViewGameField(message.GameField);
        }

        public virtual void Process(LastActionAgainstRulesNetworkMessage message)
        {
            ClientView.ViewLastActionAgainstRules(message.Reason);
        }

        public void Process(GameLogNetworkMessage message)
        {
            ClientView.ViewGameLog(message.GameLog);
        }
    }
}
