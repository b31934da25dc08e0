/*
 * Blue card that lets its owner draw a card when targeted by an effect that accepts misses; a
 * hearts draw cancels the hit. A TargetedByBangEffect notification arms the owner's CanUseBarrel.
 * Using the card from in front records the active IRequireMissedEffectCard controller and starts
 * the draw effect from DrawEffectBlueCard, which later passes the drawn card to UseForDrawEffect.
 */
using Bang.GameLogic.Cards.InterfaceCards;
using Bang.GameLogic.GameFlowControllers;

namespace Bang.GameLogic.Cards
{
    public sealed class BarrelCard : DrawEffectBlueCard
    {
        /// <summary>
        /// This is the controller being answered. It is captured at use time because this card
        /// takes control itself, and the draw result must still reach the original controller.
        /// </summary>
        private IRequireMissedEffectCard _missableCard;

        public override TargetType Target => TargetType.Player;

        public override CardType CardType => CardType.Barile;

        public override GameFlowControllerType ControllerType => GameFlowControllerType.BarrelCard;

        public BarrelCard()
        {
        }

        public BarrelCard(CardSuit suit, CardValue value, GameField gameField) 
            : base(suit, value, gameField)
        {
        }

        private BarrelCard(BarrelCard other, GameField gameField)
            : this(other.Suit, other.Value, gameField)
        {
        }

        public override Card CreateSnapshot(GameField gameField)
        {
            return new BarrelCard(this, gameField);
        }

        public override IGameFlowController CreateControllerSnapshot(GameField gameField)
        {
            return new BarrelCard(this, gameField);
        }

        public override RulesCheckResult CanBeUsedAsCardInFront(Player player)
        {
            // Both conditions must hold: the owner was armed this turn, and the controller in
            // charge accepts misses.
            if (player.TemporaryTurnState.CanUseBarrel
                && GameField.SpecialGameFlowController is IRequireMissedEffectCard)
                return RulesCheckResult.Ok;

            return RulesCheckResult.CannotUseBarrelNow;
        }

        public override void Notify(Notification notification, object notifiedBy, params object[] data)
        {
            if (notification == Notification.TargetedByBangEffect)
            {
                Owner.TemporaryTurnState.CanUseBarrel = true;
            }
        }

        public override void UseForDrawEffect(Card card)
        {
            // The turn context and control are handed back first, so the miss reaches the Bang
            // controller while it is active again.
            RestoreOriginalPlayerTurnContext();
            GameField.RemoveFromControl(this);

            // Only a hearts draw counts as a miss; any other suit leaves the hit in place.
            if (card.Suit == CardSuit.Hearts)
                _missableCard.MissedEffect();
        }

        protected override void UseAsCardInFront(Player player)
        {
            _missableCard = (IRequireMissedEffectCard)GameField.SpecialGameFlowController;

            StartDrawEffect();

            // The barrel is disarmed after one use, so a second use returns CannotUseBarrelNow
            // until it is armed again.
            player.TemporaryTurnState.CanUseBarrel = false;
        }
    }
}
