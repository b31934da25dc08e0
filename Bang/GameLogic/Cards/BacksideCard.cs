/*
 * Face-down placeholder card with no target and no effect. Every rules check returns
 * InvalidAction, and both playing it and using it in front do nothing. ChooseCardOfTargetBrownCard
 * uses a list of these, from CardFactory.CreateBacksideCardList, to stand for a target's hidden
 * hand cards.
 */
using System.Collections.Generic;
using Bang.GameLogic.GameFlowControllers;

namespace Bang.GameLogic.Cards
{
    public sealed class BacksideCard : Card
    {
        public override TargetType Target => TargetType.Nobody;

        public override CardType CardType => CardType.Backside;

        public BacksideCard()
        {
        }

        /// <summary>
        /// The game field passed here is null, so a card built this way has no field until a
        /// snapshot or Deserialize gives it one.
        /// </summary>
        public BacksideCard(CardSuit suit, CardValue value) : base(suit, value, null)
        {
        }

        private BacksideCard(BacksideCard other, GameField gameField)
            : base(other.Suit, other.Value, gameField)
        {
        }

        public override Card CreateSnapshot(GameField gameField)
        {
            return new BacksideCard(this, gameField);
        }

        public override RulesCheckResult CheckRulesBeforePlayingFromHand(Player player, List<Player> targets)
        {
            return RulesCheckResult.InvalidAction;
        }

        public override void PlayFromHand(Player player, List<Player> targets)
        {
        }

        public override RulesCheckResult CanBeUsedAsCardInFront(Player player)
        {
            return RulesCheckResult.InvalidAction;
        }

        protected override void UseAsCardInFront(Player player)
        {
        }
    }
}
