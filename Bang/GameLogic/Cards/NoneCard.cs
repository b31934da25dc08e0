/*
 * A placeholder card with CardType.None and no game field, returned by CardParser for unknown type
 * tags. Every play path either does nothing or refuses.
 */
using System.Collections.Generic;

namespace Bang.GameLogic.Cards
{
    public sealed class NoneCard : Card
    {
        #region ICard properties
        public override TargetType Target => TargetType.Nobody;

        public override CardType CardType => CardType.None;
        #endregion

        #region Constructors
        /// <summary>
        /// The parameterless constructor is the one CardParser's reflection scan requires of every
        /// Card subclass.
        /// </summary>
        public NoneCard() : base(0, 0, null) { }

        public NoneCard(CardSuit suit, CardValue value) : base(suit, value, null) { }

        private NoneCard(NoneCard other, GameField gameField) : base(other.Suit, other.Value, gameField) { }
        #endregion

        // None card should never be executed
        #region Play card failing methods
        public override Card CreateSnapshot(GameField gameField)
        {
            return new NoneCard(this, gameField);
        }

        /// <summary>
        /// Playing from hand does nothing, even though CheckRulesBeforePlayingFromHand reports Ok.
        /// </summary>
        public override void PlayFromHand(Player player, List<Player> targets) { }

        /// <summary>
        /// Use as a card in front is refused with InvalidAction, and UseAsCardInFront below does
        /// nothing.
        /// </summary>
        public override RulesCheckResult CanBeUsedAsCardInFront(Player player)
        {
            return RulesCheckResult.InvalidAction;
        }

        public override RulesCheckResult CheckRulesBeforePlayingFromHand(Player player, List<Player> targets)
        {
            return RulesCheckResult.Ok;
        }

        protected override void UseAsCardInFront(Player player) { }
        #endregion
    }
}
