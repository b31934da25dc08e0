/*
 * A brown card that is refused when played from hand and acts only as a reaction. When answering a
 * card that implements IRequireMissedEffectCard, it calls that card's MissedEffect.
 */
using System.Collections.Generic;
using Bang.GameLogic.Cards.InterfaceCards;

namespace Bang.GameLogic.Cards
{
    public sealed class MissedCard : BrownCard
    {
        #region ICard properties
        public override TargetType Target => TargetType.Nobody;

        public override CardType CardType => CardType.Mancato;
        #endregion

        #region Constructors
        public MissedCard() { }

        public MissedCard(CardSuit suit, CardValue value, GameField gameField) : base(suit, value, gameField) { }

        private MissedCard(MissedCard other, GameField gameField) : this(other.Suit, other.Value, gameField) { }
        #endregion

        public override Card CreateSnapshot(GameField gameField)
        {
            return new MissedCard(this, gameField);
        }

        public override RulesCheckResult CheckRulesBeforePlayingFromHand(Player player, List<Player> targets)
        {
            return RulesCheckResult.CannotPlayMissedFromHand;
        }

        public override void ExecuteEffect(Player player, List<Player> targets)
        {
        }

        /// <summary>
        /// Accepts only cards that implement IRequireMissedEffectCard; IndiansCard, which asks for
        /// a Bang instead, is not one of them.
        /// </summary>
        public override bool CanBePlayedAsReactionTo(Card other)
        {
            return other is IRequireMissedEffectCard;
        }

        protected override void PlayAsReactionTo(Card other)
        {
            ((IRequireMissedEffectCard) other).MissedEffect();
        }
    }
}
