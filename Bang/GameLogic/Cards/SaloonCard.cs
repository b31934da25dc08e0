/*
 * A brown card that restores 1 health to every living player in its target list, which starts with
 * the player who played it.
 */
using System.Collections.Generic;

namespace Bang.GameLogic.Cards
{
    public sealed class SaloonCard : BrownCard
    {
        private const int RESTORED_HEALTH = 1;

        #region ICard properties
        public override TargetType Target => TargetType.AllStartingByPlayer;

        public override CardType CardType => CardType.Saloon;
        #endregion

        #region Constructors
        public SaloonCard() { }

        public SaloonCard(CardSuit suit, CardValue value, GameField gameField) : base(suit, value, gameField) { }

        private SaloonCard(SaloonCard other, GameField gameField) : this(other.Suit, other.Value, gameField) { }
        #endregion

        public override Card CreateSnapshot(GameField gameField)
        {
            return new SaloonCard(this, gameField);
        }

        public override RulesCheckResult CheckRulesBeforePlayingFromHand(Player player, List<Player> targets)
        {
            return RulesCheckResult.Ok;
        }

        public override void ExecuteEffect(Player player, List<Player> targets)
        {
            // Players at health 0 or below are skipped, so the Saloon does not bring anyone back;
            // any health cap is left to RestoreHealth.
            foreach (var t in targets)
            {
                if (t.CurrentHealth > 0)
                {
                    t.RestoreHealth(RESTORED_HEALTH);
                }
            }
        }
    }
}
