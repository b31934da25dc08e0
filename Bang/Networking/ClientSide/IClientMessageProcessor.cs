/*
 * Handles messages on the client side, with one Process overload per message kind the client
 * accepts. Lobby listings, lobby views, server and lobby joins, kicks, character choice, the
 * current game field, rule violations and game logs each reach their own method.
 */
using Bang.Networking.NetworkMessages;

namespace Bang.Networking.ClientSide
{
    public interface IClientMessageProcessor
    {
        void Process(ViewLobbiesListNetworkMessage message);
        void Process(ViewLobbyNetworkMessage message);
        void Process(JoinServerNetworkMessage message);
        void Process(JoinLobbyNetworkMessage message);
        void Process(KickedFromLobbyNetworkMessage message);
        void Process(ChooseCharacterNetworkMessage message);
        void Process(CurrentGameFieldNetworkMessage message);
        void Process(LastActionAgainstRulesNetworkMessage message);
        void Process(GameLogNetworkMessage message);
    }
}
