/*
 * A weapon card with range 3; targeting and equip behaviour come from WeaponCard.
 */
namespace Bang.GameLogic.Cards
{
    public sealed class RemingtonCard : WeaponCard
    {
        #region ICard properties
        public override CardType CardType => CardType.Remington;
        #endregion

        #region IWeaponCard properties
        public override int Range => 3;
        #endregion

        #region Constructors
        public RemingtonCard() { }

        public RemingtonCard(CardSuit suit, CardValue value, GameField gameField) : base(suit, value, gameField) { }

        private RemingtonCard(RemingtonCard other, GameField gameField) : this(other.Suit, other.Value, gameField) { }
        #endregion

        /// <summary>
        /// The snapshot copies only suit and value and binds the copy to the given game field.
        /// </summary>
        public override Card CreateSnapshot(GameField gameField)
        {
            return new RemingtonCard(this, gameField);
        }
    }
}
