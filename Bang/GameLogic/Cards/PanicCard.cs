/*
 * A brown card that takes one card, from hand or from in front, from a living player at distance
 * 1, and gives it to the player who played it. The choosing flow and the target and originalPlayer
 * fields come from ChooseCardOfTargetBrownCard. This class supplies the liveness and range checks
 * and decides where the chosen card goes.
 */
using System.Collections.Generic;
using Bang.GameLogic.GameFlowControllers;

namespace Bang.GameLogic.Cards
{
    public sealed class PanicCard : ChooseCardOfTargetBrownCard
    {
        private const int MAX_DISTANCE = 1;

        public override TargetType Target => TargetType.AnyChosenPlayer;

        public override CardType CardType => CardType.Panico;

        public override GameFlowControllerType ControllerType => GameFlowControllerType.PanicCard;
        
        #region Constructors
        public PanicCard() { }

        public PanicCard(CardSuit suit, CardValue value, GameField gameField) : base(suit, value, gameField) { }

        private PanicCard(PanicCard other, GameField gameField) : this(other.Suit, other.Value, gameField) { }
        #endregion

        public override Card CreateSnapshot(GameField gameField)
        {
            return new PanicCard(this, gameField);
        }

        public override IGameFlowController CreateControllerSnapshot(GameField gameField)
        {
            return new PanicCard(this, gameField);
        }
        
        public override RulesCheckResult CheckRulesBeforePlayingFromHand(Player player, List<Player> targets)
        {
            // The dead-target check comes before the range check. A living target at Distance 1 is
            // Ok, and at 2 returns TargetOutOfRange.
            if (targets[0].CurrentHealth <= 0)
            {
                return RulesCheckResult.CannotTargetDeadPlayer;
            }

            if (GameField.Distance(player, targets[0]) > MAX_DISTANCE)
            {
                return RulesCheckResult.TargetOutOfRange;
            }

            return RulesCheckResult.Ok;
        }

        protected override void OnCardInFrontChosen(int cardIndex)
        {
            // The card is read before it is removed, since removal shifts the list. It goes
            // straight into originalPlayer's hand and is never discarded.
            Card card = target.CardsInFront[cardIndex];
            target.RemoveCardInFrontAndTriggerEvent(cardIndex);
            originalPlayer.CardsInHand.Add(card);
        }

        protected override void OnCardInHandChosen(int cardIndex)
        {
            // Same as from in front: the card is read first, taken out of the target's hand with a
            // notification, then added to originalPlayer's hand.
            Card card = target.CardsInHand[cardIndex];
            target.RemoveCardInHandAndNotify(cardIndex);
            originalPlayer.CardsInHand.Add(card);
        }
    }
}
