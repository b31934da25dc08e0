/*
 * States a turn can be in, numbered from Invalid at zero. The last three values record which side
 * has won rather than a step of play.
 */
namespace Bang.GameLogic
{
    public enum TurnPhase : int
    {
        Invalid = 0,
        Start = 1,
        PlayingCardsFromHand = 2,
        DiscardingCards = 3,
        ChoosingCard = 4,
        ReactingToCard = 5,
        DrawingForEffect = 6,
        ShowingCardDrawnForEffect = 7,
        ChoosingTarget = 8,
        ChoosingAction = 9,
        RecoveringFromLethalDamage = 10,
        RenegadeVictory = 11,
        OutlawsVictory = 12,
        SheriffAndDeputiesVictory = 13
    }
}
