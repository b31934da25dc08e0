/*
 * Weapon card with range 4. WeaponCard copies this value into the holder's WeaponRange when the
 * card is placed in front.
 */
namespace Bang.GameLogic.Cards
{
    public sealed class CarabineCard : WeaponCard
    {
        public override CardType CardType => CardType.Carabine;

        public override int Range => 4;

        public CarabineCard()
        {
        }

        public CarabineCard(CardSuit suit, CardValue value, GameField gameField)
            : base(suit, value, gameField)
        {
        }

        private CarabineCard(CarabineCard other, GameField gameField)
            : base(other.Suit, other.Value, gameField)
        {
        }

        public override Card CreateSnapshot(GameField gameField)
        {
            return new CarabineCard(this, gameField);
        }
    }
}
