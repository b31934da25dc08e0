/*
 * Kinds of game log entry, stored as a byte. The first nine match the player command kinds, and
 * the last two record a skipped turn and a disconnect.
 */
namespace Bang.Networking
{
    public enum GameLogType : byte
    {
        ChooseCard = 0,
        ChooseGameAction = 1,
        ChooseTarget = 2,
        DiscardFromHand = 3,
        DrawFromDrawingDeck = 4,
        EndTurn = 5,
        PlayCardFromHand = 6,
        UseCardInFront = 7,
        UseCharacterAbility = 8,

        PlayerTurnSkipped = 9,
        PlayerDisconnected = 10
    }
}
