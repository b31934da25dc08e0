/*
 * A brown card that asks each living target in turn to answer with a Bang card, and deals 1 damage
 * to any target who ends their reaction without one. ExecuteEffect saves the turn context, drops
 * dead targets, moves the current position to the first target in the ReactingToCard phase and
 * takes control. PlayCardFromHandChecked accepts only BangCard instances. PlayBangCard or
 * EndTurnChecked advances through the targets, and after the last one the saved turn is restored
 * and control is released.
 */
using System.Collections.Generic;
using System.IO;
using Bang.GameLogic.Cards.InterfaceCards;
using Bang.GameLogic.GameFlowControllers;

namespace Bang.GameLogic.Cards
{
    public sealed class IndiansCard : BrownCard, IGameFlowController, IRequirePlayingBangCard
    {
        private const int DEFAULT_BANGS_NEEDED = 1;

        private const int DEFAULT_DAMAGE = 1;

        #region Private fields

        /// <summary>
        /// Bang cards still owed by the current target. It is reset to 1 for each target and
        /// counted down by PlayBangCard.
        /// </summary>
        private int _bangsNeeded;

        private List<Player> _targets;

        private int _currTargetIndex;

        /// <summary>
        /// The player who played the card, passed to TakeDamage as the damage source.
        /// </summary>
        private Player _player;

        #endregion Private fields

        #region ICard properties
        public override TargetType Target => TargetType.AllOpponentsStartingWithTheNextInTurn;

        public override CardType CardType => CardType.Indiani;
        #endregion

        #region IGameFlowController properties
        public GameFlowControllerType ControllerType => GameFlowControllerType.IndiansCard;
        #endregion

        #region Constructors
        public IndiansCard() { }

        public IndiansCard(CardSuit suit, CardValue value, GameField gameField) : base(suit, value, gameField) { }

        private IndiansCard(IndiansCard other, GameField gameField) : this(other.Suit, other.Value, gameField) { }
        #endregion

        public override Card CreateSnapshot(GameField gameField)
        {
            return new IndiansCard(this, gameField);
        }

        public override RulesCheckResult CheckRulesBeforePlayingFromHand(Player player, List<Player> targets)
        {
            return RulesCheckResult.Ok;
        }

        /// <summary>
        /// With one Bang needed, the first one takes the count to zero and moves on to the next
        /// target.
        /// </summary>
        public void PlayBangCard()
        {
            _bangsNeeded--;

            if (_bangsNeeded == 0)
            {
                SetNextPlayerTurn();
            }
        }

        public override void ExecuteEffect(Player player, List<Player> targets)
        {
            SaveOriginalPlayerTurnContext();

            // We must not allow to play Indians on dead players
            _targets = new List<Player>();
            // Targets at health 0 or below are left out, so they are never asked to react or
            // damaged.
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
        /// Unlike a bang effect, the target gets no notification here; only the phase, the current
        /// position and the counter are set.
        /// </summary>
        private void SetCurrentTargetTurn()
        {
            var target = _targets[_currTargetIndex];
            GameField.TurnPhase = TurnPhase.ReactingToCard;
            GameField.CurrentPlayerPosition = target.PositionInGameField;
            _bangsNeeded = DEFAULT_BANGS_NEEDED;
        }

        private void SetNextPlayerTurn()
        {
            _currTargetIndex++;
            if (_currTargetIndex < _targets.Count)
            {
                SetCurrentTargetTurn();
            }
            else
            {
                RestoreOriginalPlayerTurnContext();
                GameField.RemoveFromControl(this);
            }
        }

        void IGameFlowController.SerializeSnapshotData(BinaryWriter writer) { }

        void IGameFlowController.DeserializeSnapshotData(BinaryReader reader, GameField gameField)
        {
            GameField = gameField;
        }

        IGameFlowController IGameFlowController.CreateControllerSnapshot(GameField gameField)
        {
            return new IndiansCard(this, gameField);
        }

        RulesCheckResult IGameFlowController.PlayCardFromHandChecked(int cardIndex)
        {
            // currPlayer is captured first, because a Bang reaction can reach PlayBangCard and
            // move the current position to the next target before the card is removed.
            Player currPlayer = GameField.CurrentPlayer;
            Card card = currPlayer.CardsInHand[cardIndex];
            // Any other card, a Missed included, is refused with CanOnlyRespondWithBang and stays
            // in hand.
            if (!(card is BangCard))
            {
                return RulesCheckResult.CanOnlyRespondWithBang;
            }

            // The return value is not used here: once the type check passes, the card is removed
            // and discarded whatever TryPlayAsReactionTo reports.
            card.TryPlayAsReactionTo(this);

            currPlayer.RemoveCardInHandAndNotify(cardIndex);
            GameField.AddToDiscardDeck(card);

            return RulesCheckResult.Ok;
        }

        /// <summary>
        /// The target and whether a Bang is still owed are read before SetNextPlayerTurn moves the
        /// index and resets the counter. The damage lands after the turn has passed on.
        /// </summary>
        RulesCheckResult IGameFlowController.EndTurnChecked()
        {
            var target = _targets[_currTargetIndex];
            bool wentUnchecked = _bangsNeeded > 0;
            SetNextPlayerTurn();

            if (wentUnchecked)
            {
                target.TakeDamage(_player, DEFAULT_DAMAGE);
            }

            return RulesCheckResult.Ok;
        }
    }
}
