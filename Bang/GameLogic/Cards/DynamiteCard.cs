/*
 * A blue card that starts a draw effect at the start of its holder's standard turn. The drawn card
 * decides whether it explodes for 3 damage on the holder or moves on to the next player.
 * StartDrawEffect, the saved turn context and taking control come from the base class.
 * UseForDrawEffect is the callback that ends the effect: it restores the interrupted turn, applies
 * the outcome, and then resumes the current player's standard turn if they are still alive.
 */
using System.Collections.Generic;
using Bang.GameLogic.GameFlowControllers;

namespace Bang.GameLogic.Cards
{
    public sealed class DynamiteCard : DrawEffectBlueCard
    {
        private const int DEFAULT_DAMAGE = 3;

        #region ICard properties
        public override TargetType Target => TargetType.Player;

        public override CardType CardType => CardType.Dinamite;
        #endregion

        #region IGameFlowController properties
        public override GameFlowControllerType ControllerType => GameFlowControllerType.DynamiteCard;
        #endregion

        #region Constructors
        public DynamiteCard() { }

        public DynamiteCard(CardSuit suit, CardValue value, GameField gameField) : base(suit, value, gameField) { }

        private DynamiteCard(DynamiteCard other, GameField gameField) : this(other.Suit, other.Value, gameField) { }
        #endregion

        public override Card CreateSnapshot(GameField gameField)
        {
            return new DynamiteCard(this, gameField);
        }

        public override IGameFlowController CreateControllerSnapshot(GameField gameField)
        {
            return new DynamiteCard(this, gameField);
        }

        /// <summary>
        /// Only StartOfStandardTurn starts the draw; every other notification is ignored.
        /// </summary>
        public override void Notify(Notification notification, object notifiedBy, params object[] data)
        {
            if (notification == Notification.StartOfStandardTurn)
            {
                StartDrawEffect();
            }
        }

        public override void UseForDrawEffect(Card card)
        {
            // The turn context is restored and control released before the outcome. This way the
            // closing StartOfStandardTurn notification reaches the player whose turn was
            // interrupted, not the draw-effect state.
            RestoreOriginalPlayerTurnContext();
            GameField.RemoveFromControl(this);
            if (WillCardCauseThisToExplode(card))
            {
                Explode();
            }
            else
            {
                PassToNextAlivePlayer();
            }
            
            // If the current player's health is at zero or below, for instance after the
            // explosion, their turn is not resumed.
            if (GameField.CurrentPlayer.CurrentHealth > 0)
            {
                GameField.CurrentPlayer.Notify(Notification.StartOfStandardTurn, this);
            }
        }

        /// <summary>
        /// Explodes only on a spade from Two to Nine inclusive. A spade at Nine explodes, a spade
        /// at Ten does not, and a heart never does.
        /// </summary>
        public bool WillCardCauseThisToExplode(Card other)
        {
            return other.Suit == CardSuit.Spades && CardValue.Two <= other.Value && other.Value <= CardValue.Nine;
        }

        private void Explode()
        {
            // The card is discarded first, then the damage is dealt, then it is removed from the
            // owner's cards in front by the index found through reference equality.
            GameField.AddToDiscardDeck(this);
            Owner.TakeDamage(this, DEFAULT_DAMAGE);

            // Remove self from list of cards in front
            int index = Owner.CardsInFront.FindIndex(c => c == this);
            Owner.RemoveCardInFrontAndTriggerEvent(index);
        }

        /// <summary>
        /// Takes the card off its current holder, then plays it onto the player at
        /// GetNextPlayerPosition. It goes through PlayFromHand, with that player as both the player
        /// and the sole target.
        /// </summary>
        private void PassToNextAlivePlayer()
        {
            // Remove self from list of cards in front
            int index = Owner.CardsInFront.FindIndex(c => c == this);
            Owner.RemoveCardInFrontAndTriggerEvent(index);
            var target = GameField.Players[GameField.GetNextPlayerPosition()];
            PlayFromHand(target, new List<Player> { target });
        }
    }
}
