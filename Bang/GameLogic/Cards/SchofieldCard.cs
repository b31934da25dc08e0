/*
 * A weapon card with range 2; targeting and equip behaviour come from WeaponCard.
 */
namespace Bang.GameLogic.Cards
{
    public sealed class SchofieldCard : WeaponCard
    {
        #region ICard properties
        public override CardType CardType => CardType.Schofield;
        #endregion

        #region IWeaponCard properties
        public override int Range => 2;
        #endregion

        #region Constructors
        public SchofieldCard() { }

        public SchofieldCard(CardSuit suit, CardValue value, GameField gameField) : base(suit, value, gameField) { }

        private SchofieldCard(SchofieldCard other, GameField gameField) : this(other.Suit, other.Value, gameField) { }
        #endregion

        /// <summary>
        /// The snapshot copies only suit and value and binds the copy to the given game field.
        /// </summary>
        public override Card CreateSnapshot(GameField gameField)
        {
            return new SchofieldCard(this, gameField);
        }
    }
}
