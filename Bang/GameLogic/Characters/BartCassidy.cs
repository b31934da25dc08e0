/*
 * Gives this character one card from the draw pile per life point reported by a damage
 * notification, and it holds no state of its own, so a snapshot needs only the new game field.
 */
using Bang.GameLogic.Cards;

namespace Bang.GameLogic.Characters
{
    public sealed class BartCassidy : Character
    {
        public override CharacterType CharacterType => CharacterType.BartCassidy;
        public override int MaxHealth => 4;

        public BartCassidy() {}

        public BartCassidy(GameField gameField) : base(gameField) {}

        BartCassidy(BartCassidy other, GameField gf) : this(gf) {}

        public override Character CreateSnapshot(Player owner, GameField gf)
        {
            return new BartCassidy(this, gf);
        }

        public override void Notify(Notification notification, object notifiedBy, params object[] data)
        {
            // Any other notification, or one without data, is ignored. The damage amount is
            // expected as the first data item.
            if (notification != Notification.PlayerTookDamage || data.Length == 0)
                return;

            if (!(data[0] is int numberOfLifePointsTaken))
                return;

            // An owner at zero health or below draws nothing. For example, 2 damage taking the
            // owner from 1 to -1 gives no cards.
            if (Owner.CurrentHealth <= 0)
                return;

            for (int i = 0; i < numberOfLifePointsTaken; i++)
            {
                Card drawnCard = GameField.DrawCard();
                Owner.CardsInHand.Add(drawnCard);
            }
        }
    }
}
