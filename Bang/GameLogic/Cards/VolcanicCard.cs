/*
 * A weapon card with range 1 that sets its holder's TemporaryTurnState.CanPlayBang to true when it
 * is equipped and again at the start of each standard turn.
 */
namespace Bang.GameLogic.Cards
{
    public sealed class VolcanicCard : WeaponCard
    {
        #region ICard properties
        public override CardType CardType => CardType.Volcanic;
        #endregion

        #region IWeaponCard properties
        public override int Range => 1;
        #endregion

        #region Constructors
        public VolcanicCard() { }

        public VolcanicCard(CardSuit suit, CardValue value, GameField gameField) : base(suit, value, gameField) { }

        private VolcanicCard(VolcanicCard other, GameField gameField) : this(other.Suit, other.Value, gameField) { }
        #endregion

        public override Card CreateSnapshot(GameField gameField)
        {
            return new VolcanicCard(this, gameField);
        }
        
        public override void BeforeAddedInFront(Player player)
        {
            base.BeforeAddedInFront(player);
            // Set on equip so that Bang becomes playable in the same turn the card is placed.
            Owner.TemporaryTurnState.CanPlayBang = true;
        }

        public override void Notify(Notification notification, object notifiedBy, params object[] data)
        {
            // Applied again at every standard turn start, since the flag lives in per-turn state.
            if (notification == Notification.StartOfStandardTurn)
            {
                Owner.TemporaryTurnState.CanPlayBang = true;
            }
        }
    }
}
