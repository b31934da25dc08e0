/*
 * Card ranks stored as a byte, numbered so that Ace is 1 and King is 13, with None as zero.
 */
namespace Bang.GameLogic.Cards
{
    public enum CardValue : byte
    {
        None = 0,
        Ace = 1,
        Two = 2,
        Three = 3,
        Four = 4,
        Five = 5,
        Six = 6,
        Seven = 7,
        Eight = 8,
        Nine = 9,
        Ten = 10,
        Jack = 11,
        Queen = 12,
        King = 13
    }
}
