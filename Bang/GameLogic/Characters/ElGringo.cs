/*
 * Lets this character take a random card from whoever damaged it, once per life point lost,
 * stopping when that player's hand is empty. Damage from a non-player, from itself, or taken while
 * its health is zero or below gives nothing.
 */
namespace Bang.GameLogic.Characters
{
    public sealed class ElGringo : Character
    {
        public override CharacterType CharacterType => CharacterType.ElGringo;
        public override int MaxHealth => 3;

        public ElGringo() {}

        public ElGringo(GameField gameField) : base(gameField) {}

        ElGringo(ElGringo other, GameField gf) : this(gf) {}


        public override Character CreateSnapshot(Player owner, GameField gameField)
        {
            return new ElGringo(this, gameField);
        }

        public override void Notify(Notification notification, object notifiedBy, params object[] data)
        {
            if (notification != Notification.PlayerTookDamage)
                return;

            // The damage source must be a player in a different seat from the owner;
            // self-inflicted damage takes nothing.
            if (!(notifiedBy is Player damager) || Owner.PositionInGameField == damager.PositionInGameField)
                return;

            if (damager.CardsInHand.Count == 0 || data.Length == 0)
                return;

            if (!(data[0] is int numberOfLifePointsTaken))
                return;

            if (Owner.CurrentHealth <= 0)
                return;

            // For example, 2 damage from a player with 1 card moves that card, then the empty-hand
            // check ends the loop.
            for (int i = 0; i < numberOfLifePointsTaken; i++)
            {
                if (damager.CardsInHand.Count == 0)
                    break;
                int randomCardIndex = GameField.Random.Next(damager.CardsInHand.Count);
                var card = damager.CardsInHand[randomCardIndex];
                // The card is added to the owner before it is removed from the damager's hand, and
                // that removal goes through the damager's notifying method.
                Owner.CardsInHand.Add(card);
                damager.RemoveCardInHandAndNotify(randomCardIndex);
            }
        }
    }
}
