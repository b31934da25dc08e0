/*
 * Handles messages on the server side, with one Process overload per message kind the server
 * accepts. Lobby traffic covers server occupancy, lobby listing, creating, joining, viewing,
 * leaving, readiness and settings. The gameplay overloads cover starting character choice,
 * choosing a character, ending the turn, playing, using and discarding cards, drawing, the three
 * kinds of choice, and returning to the lobby after game over.
 */
using Bang.Networking.NetworkMessages;

namespace Bang.Networking.ServerSide
{
    public interface IServerMessageProcessor
    {
        void Process(ServerOccupancyNetworkMessage message);
        void Process(ViewLobbiesListNetworkMessage message);
        void Process(CreateLobbyNetworkMessage message);
        void Process(JoinServerNetworkMessage message);
        void Process(JoinLobbyNetworkMessage message);
        void Process(ViewLobbyNetworkMessage message);
        void Process(LeaveLobbyNetworkMessage message);
        void Process(ReadyInLobbyNetworkMessage message);
        void Process(ChangeLobbySettingsNetworkMessage message);
        void Process(StartCharacterChoiceNetworkMessage message);
        void Process(EndTurnNetworkMessage message);
        void Process(PlayCardFromHandNetworkMessage message);
        void Process(UseCharacterAbilityNetworkMessage message);
        void Process(UseCardInFrontNetworkMessage message);
        void Process(DiscardCardFromHandNetworkMessage message);
        void Process(ChooseCharacterNetworkMessage message);
        void Process(DrawFromDrawingDeckNetworkMessage message);
        void Process(ChooseCardNetworkMessage message);
        void Process(ChooseTargetNetworkMessage message);
        void Process(ChooseActionNetworkMessage message);
        void Process(GoBackToLobbyAfterGameOverNetworkMessage message);
    }
}
