/*
 * A brown card that draws three cards from the game field straight into the hand of the player who
 * played it. It has no rule checks and ignores its targets.
 */
using System.Collections.Generic;

namespace Bang.GameLogic.Cards
{
    public sealed class WellsFargoCard : BrownCard
    {
        private const int DRAWN_CARDS = 3;

        #region ICard properties
        public override TargetType Target => TargetType.Player;

        public override CardType CardType => CardType.WellsFargo;
        #endregion

        #region Constructors
        public WellsFargoCard() { }

        public WellsFargoCard(CardSuit suit, CardValue value, GameField gameField) : base(suit, value, gameField) { }

        private WellsFargoCard(WellsFargoCard other, GameField gameField) : this(other.Suit, other.Value, gameField) { }
        #endregion

        public override Card CreateSnapshot(GameField gameField)
        {
            return new WellsFargoCard(this, gameField);
        }

        public override RulesCheckResult CheckRulesBeforePlayingFromHand(Player player, List<Player> targets)
        {
            return RulesCheckResult.Ok;
        }

        /// <summary>
        /// Draws are taken one at a time from GameField.DrawCard, and targets are not used.
        /// </summary>
        public override void ExecuteEffect(Player player, List<Player> targets)
        {
            for (int i = 0; i < DRAWN_CARDS; i++)
            {
                player.CardsInHand.Add(GameField.DrawCard());
            }
        }
    }
}
