/*
 * Brown card that makes its player pick one card from any living player and discards it.
 * ChooseCardOfTargetBrownCard runs the choice. A pick among the hidden hand slots arrives here as
 * a random hand index, and a pick among front cards as an index into CardsInFront.
 */
using Bang.GameLogic.GameFlowControllers;

namespace Bang.GameLogic.Cards
{
    public sealed class CatBalouCard : ChooseCardOfTargetBrownCard, IGameFlowController
    {
        public override TargetType Target => TargetType.AnyChosenPlayer;

        public override CardType CardType => CardType.CatBalou;

        public override GameFlowControllerType ControllerType => GameFlowControllerType.CatBalouCard;

        public CatBalouCard()
        {
        }

        public CatBalouCard(CardSuit suit, CardValue value, GameField gameField)
            : base(suit, value, gameField)
        {
        }

        private CatBalouCard(CatBalouCard other, GameField gameField)
            : this(other.Suit, other.Value, gameField)
        {
        }

        public override Card CreateSnapshot(GameField gameField)
        {
            return new CatBalouCard(this, gameField);
        }

        public override IGameFlowController CreateControllerSnapshot(GameField gameField)
        {
            return new CatBalouCard(this, gameField);
        }

        public override RulesCheckResult CheckRulesBeforePlayingFromHand(Player player, System.Collections.Generic.List<Player> targets)
        {
            // The player may target themself; only dead targets are refused.
            if (targets[0].CurrentHealth <= 0)
                return RulesCheckResult.CannotTargetDeadPlayer;

            return RulesCheckResult.Ok;
        }

        protected override void OnCardInHandChosen(int cardIndex)
        {
            var card = target.CardsInHand[cardIndex];
            // The card is read and put on the discard pile before it is removed from the hand by
            // index.
            GameField.AddToDiscardDeck(card);
            target.RemoveCardInHandAndNotify(cardIndex);
        }

        protected override void OnCardInFrontChosen(int cardIndex)
        {
            var card = target.CardsInFront[cardIndex];
            GameField.AddToDiscardDeck(card);
            // Cards in front are removed with the call that triggers an event; the hand path uses
            // the notifying removal instead.
            target.RemoveCardInFrontAndTriggerEvent(cardIndex);
        }
    }
}
