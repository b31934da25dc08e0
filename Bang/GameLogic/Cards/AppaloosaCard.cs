/*
 * Blue card that, while it lies in front of a player, lowers that player's distance offset to
 * other players by one. The offset is decremented when the card is added and incremented when it
 * is removed, so each add must be paired with a remove.
 */
using Bang.GameLogic.GameFlowControllers;

namespace Bang.GameLogic.Cards
{
    public sealed class AppaloosaCard : BlueCard
    {
        public override TargetType Target => TargetType.Player;

        public override CardType CardType => CardType.Appaloosa;

        public AppaloosaCard()
        {
        }

        public AppaloosaCard(CardSuit suit, CardValue value, GameField gameField) : base(suit, value, gameField)
        {
        }

        private AppaloosaCard(AppaloosaCard other, GameField gameField)
            : this(other.Suit, other.Value, gameField)
        {
        }

        public override Card CreateSnapshot(GameField gameField)
        {
            return new AppaloosaCard(this, gameField);
        }

        public override void BeforeRemovedFromInFront(Player player)
        {
            base.BeforeRemovedFromInFront(player);

            // This undoes the decrement from BeforeAddedInFront, so adding and then removing the
            // card leaves the offset as it was: 0 becomes -1, then 0 again.
            player.DistanceOffsetToPlayers++;
        }

        public override void BeforeAddedInFront(Player player)
        {
            player.DistanceOffsetToPlayers--;
        }
    }
}
