/*
 * Brown card that heals its player by one health, but only while at least three players are alive.
 * Its rules check always allows it to be played.
 */
using System.Collections.Generic;
using Bang.GameLogic.GameFlowControllers;

namespace Bang.GameLogic.Cards
{
    public sealed class BeerCard : BrownCard
    {
        private const int HEAL_AMOUNT = 1;
        private const int MIN_ALIVE_PLAYERS_NEEDED_FOR_EFFECT = 3;

        public override TargetType Target => TargetType.Player;

        public override CardType CardType => CardType.Birra;

        public BeerCard()
        {
        }

        public BeerCard(CardSuit suit, CardValue value, GameField gameField) 
            : base(suit, value, gameField)
        {
        }

        private BeerCard(BeerCard other, GameField gameField)
            : this(other.Suit, other.Value, gameField)
        {
        }

        public override Card CreateSnapshot(GameField gameField)
        {
            return new BeerCard(this, gameField);
        }

        public override RulesCheckResult CheckRulesBeforePlayingFromHand(Player player, List<Player> targets)
        {
            return RulesCheckResult.Ok;
        }

        public override void ExecuteEffect(Player player, List<Player> targets)
        {
            var alivePlayersCount = GameField.Players.FindAll(p => p.CurrentHealth > 0).Count;
            // This counts players with health above zero. With two alive, the card is still played
            // but heals nothing; with three or more alive, it heals 1.
            if (alivePlayersCount < MIN_ALIVE_PLAYERS_NEEDED_FOR_EFFECT)
                return;

            player.RestoreHealth(HEAL_AMOUNT);
        }
    }
}
