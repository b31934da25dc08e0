/*
 * A weapon card with range 5; targeting and equip behaviour come from WeaponCard.
 */
namespace Bang.GameLogic.Cards
{
    public sealed class WinchesterCard : WeaponCard
    {
        #region ICard properties
        public override CardType CardType => CardType.Winchester;
        #endregion

        #region IWeaponCard properties
        public override int Range => 5;
        #endregion

        #region Constructors
        public WinchesterCard() { }

        public WinchesterCard(CardSuit suit, CardValue value, GameField gameField) : base(suit, value, gameField) { }

        private WinchesterCard(WinchesterCard other, GameField gameField) : this(other.Suit, other.Value, gameField) { }
        #endregion

        /// <summary>
        /// The snapshot copies only suit and value and binds the copy to the given game field.
        /// </summary>
        public override Card CreateSnapshot(GameField gameField)
        {
            return new WinchesterCard(this, gameField);
        }
    }
}
