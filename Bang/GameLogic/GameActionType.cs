/*
 * Kinds of choosable game action, with None used when a chosen action index is out of range.
 */
namespace Bang.GameLogic
{
    public enum GameActionType : byte
    {
        None = 0,
        DrawFirstCardFromAnotherPlayer = 1,
        DrawFirstCardFromDrawingDeck = 2,
        DrawFirstCardFromDiscardDeck = 3
    }
}
