/*
 * A blue card placed in front of a chosen opponent. At the start of that player's standard turn it
 * runs a draw effect and is discarded, and unless the drawn card is a heart, the turn passes to
 * the next player. CheckRulesBeforePlayingFromHand adds target rules on top of the base ones. The
 * draw effect itself, and saving and restoring the turn, come from DrawEffectBlueCard.
 */
using System.Collections.Generic;
using Bang.GameLogic.GameFlowControllers;
using Bang.GameLogic.Roles;

namespace Bang.GameLogic.Cards
{
    public sealed class JailCard : DrawEffectBlueCard
    {
        #region Private fields

        private Card _drawnCard;

        #endregion Private fields

        #region ICard properties
        public override TargetType Target => TargetType.AnyChosenOpponent;

        public override CardType CardType => CardType.Prigione;
        #endregion

        #region IGameFlowController properties
        public override GameFlowControllerType ControllerType => GameFlowControllerType.JailCard;
        #endregion

        #region Constructors
        public JailCard() { }

        public JailCard(CardSuit suit, CardValue value, GameField gameField) : base(suit, value, gameField) { }

        private JailCard(JailCard other, GameField gameField) : this(other.Suit, other.Value, gameField) { }
        #endregion

        public override Card CreateSnapshot(GameField gameField)
        {
            return new JailCard(this, gameField);
        }
        public override IGameFlowController CreateControllerSnapshot(GameField gameField)
        {
            return new JailCard(this, gameField);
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
            // The card is discarded and the turn restored before the outcome. This way
            // SetNextPlayerTurn, or the renewed StartOfStandardTurn, acts on the jailed player's
            // restored turn and not on the draw-effect state.
            DiscardThis();
            RestoreOriginalPlayerTurnContext();
            GameField.RemoveFromControl(this);
            // A heart lets the turn go ahead; any other suit, for example a spade Ace, skips it.
            if (card.Suit != CardSuit.Hearts)
            {
                GameField.SetNextPlayerTurn();
            }
            else
            {
                GameField.CurrentPlayer.Notify(Notification.StartOfStandardTurn, this);
            }
        }

        public override RulesCheckResult CheckRulesBeforePlayingFromHand(Player player, List<Player> targets)
        {
            // Checks run in order and the first failure wins: base rules, then self, then Sheriff,
            // then a dead target. Only targets[0] is examined, so a Sheriff targeting themselves
            // gets CannotTargetSelf.
            var defaultResult = base.CheckRulesBeforePlayingFromHand(player, targets);
            if (defaultResult != RulesCheckResult.Ok)
            {
                return defaultResult;
            }

            if (player.PositionInGameField == targets[0].PositionInGameField)
            {
                return RulesCheckResult.CannotTargetSelf;
            }

            if (targets[0].Role == RoleType.Sheriff)
            {
                return RulesCheckResult.CannotPlayJailOnSheriff;
            }

            if (targets[0].CurrentHealth <= 0)
            {
                return RulesCheckResult.CannotTargetDeadPlayer;
            }

            return RulesCheckResult.Ok;
        }

        private void DiscardThis()
        {
            // The index is found by reference before the card is discarded and removed from its
            // owner's cards in front.
            int index = Owner.CardsInFront.FindIndex(c => this == c);
            GameField.AddToDiscardDeck(this);
            Owner.RemoveCardInFrontAndTriggerEvent(index);
        }
    }
}
