/*
 * A brown card that asks each living target in turn to answer with a card that counts as a miss,
 * and deals 1 damage to any target who ends their reaction without one. ExecuteEffect saves the
 * turn context, drops dead targets, moves the game field's current position to the first target
 * and puts the card in control. The target's actions then arrive through the IGameFlowController
 * members. MissedEffect or EndTurnChecked advances to the next target, and after the last one the
 * saved turn context is restored and control is released.
 */
using System.Collections.Generic;
using System.IO;
using Bang.GameLogic.Cards.InterfaceCards;
using Bang.GameLogic.GameFlowControllers;

namespace Bang.GameLogic.Cards
{
    public sealed class GatlingCard : BrownCard, IGameFlowController, IRequireMissedEffectCard
    {
        private const int DEFAULT_MISSES_NEEDED = 1;

        private const int DEFAULT_DAMAGE = 1;

        #region Private fields

        /// <summary>
        /// Misses still owed by the current target. It is reset to 1 for each target and counted
        /// down by MissedEffect.
        /// </summary>
        private int _missesNeeded;

        /// <summary>
        /// Living targets captured at play time, kept in the order they were given.
        /// </summary>
        private List<Player> _targets;

        private int _currTargetIndex;

        /// <summary>
        /// The player who played the card; they are passed to TakeDamage as the damage source.
        /// </summary>
        private Player _player;

        #endregion Private fields

        #region ICard properties
        public override TargetType Target => TargetType.AllOpponentsStartingWithTheNextInTurn;

        public override CardType CardType => CardType.Gatling;
        #endregion

        #region IGameFlowController properties
        public GameFlowControllerType ControllerType => GameFlowControllerType.GatlingCard;
        #endregion

        #region Constructors
        public GatlingCard() {}

        public GatlingCard(CardSuit suit, CardValue value, GameField gameField) : base(suit, value, gameField) { }

        private GatlingCard(GatlingCard other, GameField gameField) : this(other.Suit, other.Value, gameField) { }
        #endregion

        public override Card CreateSnapshot(GameField gameField)
        {
            return new GatlingCard(this, gameField);
        }

        /// <summary>
        /// With one miss needed, the first miss takes the count to zero and moves straight on to
        /// the next target.
        /// </summary>
        public void MissedEffect()
        {
            _missesNeeded--;

            if (_missesNeeded == 0)
            {
                SetNextPlayerTurn();
            }
        }

        void IGameFlowController.SerializeSnapshotData(BinaryWriter writer) { }

        void IGameFlowController.DeserializeSnapshotData(BinaryReader reader, GameField gameField)
        {
            GameField = gameField;
        }

        IGameFlowController IGameFlowController.CreateControllerSnapshot(GameField gameField)
        {
            return new GatlingCard(this, gameField);
        }

        RulesCheckResult IGameFlowController.PlayCardFromHandChecked(int cardIndex)
        {
            // currPlayer is captured before the reaction runs, because an accepted Missed calls
            // MissedEffect, which can move the current position to the next target. The card must
            // still come out of the hand of the player who played it.
            Player currPlayer = GameField.CurrentPlayer;
            Card card = currPlayer.CardsInHand[cardIndex];
            // A card that refuses TryPlayAsReactionTo stays in hand and the turn does not move on.
            if (!card.TryPlayAsReactionTo(this))
            {
                return RulesCheckResult.CannotMissWithThisCard;
            }

            currPlayer.RemoveCardInHandAndNotify(cardIndex);
            GameField.AddToDiscardDeck(card);

            return RulesCheckResult.Ok;
        }

        RulesCheckResult IGameFlowController.UseCardInFrontChecked(int cardIndex)
        {
            Player currPlayer = GameField.CurrentPlayer;
            return currPlayer.CardsInFront[cardIndex].UseAsCardInFrontChecked(currPlayer);
        }

        /// <summary>
        /// The target and whether a miss is still owed are read before advancing, because
        /// SetNextPlayerTurn moves the index and resets the counter. The damage is then dealt after
        /// the turn has already passed on.
        /// </summary>
        RulesCheckResult IGameFlowController.EndTurnChecked()
        {
            var target = _targets[_currTargetIndex];
            bool wentUnchecked = _missesNeeded > 0;
            SetNextPlayerTurn();

            if (wentUnchecked)
            {
                target.TakeDamage(_player, DEFAULT_DAMAGE);
            }

            return RulesCheckResult.Ok;
        }

        public override RulesCheckResult CheckRulesBeforePlayingFromHand(Player player, List<Player> targets)
        {
            return RulesCheckResult.Ok;
        }

        public override void ExecuteEffect(Player player, List<Player> targets)
        {
            // The turn context is saved first so it can be restored once the last target has been
            // handled.
            SaveOriginalPlayerTurnContext();

            // We must not allow to play Gatling on dead players
            _targets = new List<Player>();
            // Targets at health 0 or below are left out. Of four targets with one dead, only three
            // are asked to react.
            for (int i = 0; i < targets.Count; i++)
            {
                if (targets[i].CurrentHealth > 0)
                {
                    _targets.Add(targets[i]);
                }
            }

            _currTargetIndex = 0;
            SetCurrentTargetTurn();

            _player = player;
            GameField.PutInControl(this);
            GameField.CardInEffect = this;
        }

        /// <summary>
        /// Notifies the target that it is under a bang effect before switching the phase to
        /// ReactingToCard and moving the current position onto that target.
        /// </summary>
        private void SetCurrentTargetTurn()
        {
            var target = _targets[_currTargetIndex];
            target.Notify(Notification.TargetedByBangEffect, this);
            GameField.TurnPhase = TurnPhase.ReactingToCard;
            GameField.CurrentPlayerPosition = target.PositionInGameField;
            _missesNeeded = DEFAULT_MISSES_NEEDED;
        }

        private bool TrySetNextTargetTurn()
        {
            _currTargetIndex++;
            if (_currTargetIndex < _targets.Count)
            {
                SetCurrentTargetTurn();
                return true;
            }
            return false;
        }

        /// <summary>
        /// When no target remains, the original turn is restored and control is given back to the
        /// game field.
        /// </summary>
        private void SetNextPlayerTurn()
        {
            if (!TrySetNextTargetTurn())
            {
                RestoreOriginalPlayerTurnContext();
                GameField.RemoveFromControl(this);
            }
        }
    }
}
