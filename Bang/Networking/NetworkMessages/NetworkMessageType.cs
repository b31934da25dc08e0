/*
 * Identifies each network message kind as a byte, with Unknown as zero. It covers server and lobby
 * management, starting a game, player moves during play such as ending the turn, playing or
 * discarding cards and making choices, and the server's replies with the game field, rule
 * violations and logs.
 */
namespace Bang.Networking.NetworkMessages
{
    public enum NetworkMessageType : byte
    {
        Unknown = 0,
        ServerOccupancy = 1,
        ChannelList = 2,
        LobbiesList = 3,
        CreateLobby = 4,
        ViewLobby = 5,
        JoinServer = 6,
        JoinLobby = 7,
        LeaveLobby = 8,
        ReadyInLobby = 9,
        ChangeLobbySettings = 10,
        KickedFromLobby = 11,
        StartGame = 12,
        EndTurn = 13,
        PlayCardFromHandOnTarget = 14,
        UseCharacterAbility = 15,
        UseActiveBlueCard = 16,
        DiscardFromHand = 17,
        ChooseCharacter = 18,
        CurrentGameField = 19,
        ActionAgainstRules = 20,
        DrawFromDrawingDeck = 21,
        ChooseCard = 22,
        ChooseTarget = 23,
        ChooseAction = 24,
        GoBackToLobbyAfterGameOver = 25,
        GameLog = 26
    }
}
