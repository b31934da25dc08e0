/*
 * Game events sent through INotifiable.Notify, such as a played Bang card, damage taken, a death,
 * an empty hand or a turn start.
 */
namespace Bang.GameLogic
{
    public enum Notification : int
    {
        PlayedBangCard = 0,
        TargetedByBangEffect = 1,
        PlayerTookDamage = 2,
        StartOfStandardTurn = 3,
        PlayerTookLethalDamage = 4,
        PlayerDied = 5,
        EmptyHand = 6,
        PlayerDrewCardsFromDrawingDeckAtStartOfTurn = 7
    }
}
