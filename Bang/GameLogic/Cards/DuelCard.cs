/*
 * Duel card in which the targeted opponent and the card's player take turns answering with a Bang.
 * ExecuteEffect takes control and makes the target the current player. Each Bang played as a
 * reaction calls PlayBangCard, which swaps the roles and hands the turn to the other side. Ending
 * the turn without answering restores the original context, releases control and deals one damage
 * to whoever had to answer, credited to the card's player.
 */
using System.Collections.Generic;
using System.IO;
using Bang.GameLogic.Cards.InterfaceCards;
using Bang.GameLogic.GameFlowControllers;

namespace Bang.GameLogic.Cards
{
    public sealed class DuelCard : BrownCard, IGameFlowController, IRequirePlayingBangCard
    {
        private const int DEFAULT_DAMAGE = 1;
        private const int DEFAULT_BANGS_NEEDED = 1;

        private Player _winner;
        private Player _loser;
        private Player _whoPlayedThis;
        /// <summary>
        /// Bangs the current responder still owes; it is set to one at the start and again on each
        /// swap.
        /// </summary>
        private int _bangsNeeded;

        public override TargetType Target => TargetType.AnyChosenOpponent;

        public override CardType CardType => CardType.Duello;

        public GameFlowControllerType ControllerType => GameFlowControllerType.DuelCard;

        public DuelCard()
        {
        }

        public DuelCard(CardSuit suit, CardValue value, GameField gameField) : base(suit, value, gameField)
        {
        }

        private DuelCard(DuelCard other, GameField gameField)
            : this(other.Suit, other.Value, gameField)
        {
        }

        public override Card CreateSnapshot(GameField gameField)
        {
            return new DuelCard(this, gameField);
        }

        public void PlayBangCard()
        {
            // With the default of one, a single Bang swaps the roles. For example, when the target
            // answers, the card's player must answer next and becomes the current player.
            _bangsNeeded--;
            if (_bangsNeeded == 0)
                SwapTurns();
        }

        public override RulesCheckResult CheckRulesBeforePlayingFromHand(Player player, List<Player> targets)
        {
            if (targets[0].CurrentHealth <= 0)
                return RulesCheckResult.CannotTargetDeadPlayer;
            // Seats are compared rather than player references.
            if (targets[0].PositionInGameField == player.PositionInGameField)
                return RulesCheckResult.CannotTargetSelf;
            return RulesCheckResult.Ok;
        }

        public override void ExecuteEffect(Player player, List<Player> targets)
        {
            SaveOriginalPlayerTurnContext();

            GameField.PutInControl(this);

            GameField.CardInEffect = this;
            // The target answers first.
            GameField.CurrentPlayerPosition = targets[0].PositionInGameField;
            GameField.TurnPhase = TurnPhase.ReactingToCard;

            _whoPlayedThis = player;

            // _loser names the side that must answer now, and _winner the side that answered last.
            _winner = player;
            _loser = targets[0];

            _bangsNeeded = DEFAULT_BANGS_NEEDED;
        }

        void IGameFlowController.SerializeSnapshotData(BinaryWriter writer)
        {
            // bang! state does not need to be saved, so nothing needs to be serialized
        }

        void IGameFlowController.DeserializeSnapshotData(BinaryReader reader, GameField gameField)
        {
            GameField = gameField;
            // bang! state does not need to be saved, so nothing needs to be deserialized
        }

        IGameFlowController IGameFlowController.CreateControllerSnapshot(GameField gameField)
        {
            return new DuelCard(this, gameField);
        }

        RulesCheckResult IGameFlowController.PlayCardFromHandChecked(int cardIndex)
        {
            var playerWithRevolverCard = GameField.CurrentPlayer;
            var bangCard = playerWithRevolverCard.CardsInHand[cardIndex];

            // Only BangCard instances are accepted here, whatever other cards
            // CanBePlayedAsReactionTo would allow.
            if (!(bangCard is BangCard))
                return RulesCheckResult.CanOnlyRespondWithBang;

            // BangCard's reaction calls PlayBangCard on this duel, which moves the turn. The
            // responder was captured before this call, so the card is still removed from the
            // responder's hand.
            bangCard.TryPlayAsReactionTo(this);

            playerWithRevolverCard.RemoveCardInHandAndNotify(cardIndex);
            GameField.AddToDiscardDeck(bangCard);

            return RulesCheckResult.Ok;
        }

        RulesCheckResult IGameFlowController.EndTurnChecked()
        {
            if (_bangsNeeded == 0)
            {
                SwapTurns();
                return RulesCheckResult.Ok;
            }

            // Not answering ends the duel. The original context returns, control is released, and
            // the current responder takes 1 damage credited to the duel's player, even when that
            // is the player themself.
            RestoreOriginalPlayerTurnContext();
            GameField.RemoveFromControl(this);
            _loser.TakeDamage(_whoPlayedThis, DEFAULT_DAMAGE);

            return RulesCheckResult.Ok;
        }

        private void SwapTurns()
        {
            var originalWinner = _winner;
            var originalLoser = _loser;
            _winner = originalLoser;
            _loser = originalWinner;
            // The new responder becomes the current player and owes a fresh Bang.
            GameField.CurrentPlayerPosition = _loser.PositionInGameField;
            _bangsNeeded = DEFAULT_BANGS_NEEDED;
        }
    }
}
