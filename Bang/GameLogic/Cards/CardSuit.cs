/*
 * Card suits stored as a byte, with None as the zero value.
 */
namespace Bang.GameLogic.Cards
{
    public enum CardSuit : byte
    {
        None = 0,
        Hearts = 1,
        Diamonds = 2,
        Clubs = 3,
        Spades = 4
    }
}
