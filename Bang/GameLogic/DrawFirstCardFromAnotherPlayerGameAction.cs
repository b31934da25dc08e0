/*
 * Runs a draw step where the current player takes one random card from another living player's
 * hand and then one card from the drawing deck. Execute hands control of the field to this object,
 * records who is drawing and switches the turn to target choice. A later ChooseTargetChecked call,
 * or EndTurnChecked choosing a target itself, moves the cards, gives control back and moves on to
 * playing cards. The drawer's position is the only state kept, and it is what snapshots and
 * serialization carry.
 */
using Bang.GameLogic.GameFlowControllers;
using Bang.GameLogic.Cards;
using System;
using System.IO;

namespace Bang.GameLogic
{
    public class DrawFirstCardFromAnotherPlayerGameAction : GameAction, IGameFlowController
    {
        public override GameActionType ActionType => GameActionType.DrawFirstCardFromAnotherPlayer;
        public GameFlowControllerType ControllerType => GameFlowControllerType.DrawFirstCardFromAnotherPlayerGameAction;

        private GameField _gameField;
        private IGameFlowController _originalController;
        /// <summary>
        /// Position of the drawer, captured at Execute; IsTargetValid compares against it so the
        /// drawer cannot pick themselves.
        /// </summary>
        private int _playerWhoExecutedThisPosition;

        /// <summary>
        /// The field is left unset here; CreateControllerSnapshot and DeserializeSnapshotData bind
        /// one afterwards.
        /// </summary>
        public DrawFirstCardFromAnotherPlayerGameAction() { }
        public DrawFirstCardFromAnotherPlayerGameAction(GameField gameField)
        {
            _gameField = gameField;
        }
        public override void Execute()
        {
            // Game forwards ChooseTargetChecked only during the ChoosingTarget phase, so control
            // and phase are switched together here.
            _gameField.PutInControl(this);
            _gameField.TurnPhase = TurnPhase.ChoosingTarget;
            _playerWhoExecutedThisPosition = _gameField.CurrentPlayerPosition;
        }
        public override GameAction CreateSnapshot()
        {
            return new DrawFirstCardFromAnotherPlayerGameAction()
            {
                _playerWhoExecutedThisPosition = _playerWhoExecutedThisPosition
            };
        }

        protected override void SerializeExtra(BinaryWriter writer)
        {
            writer.Write(_playerWhoExecutedThisPosition);
        }
        protected override void DeserializeExtra(BinaryReader reader)
        {
            _playerWhoExecutedThisPosition = reader.ReadInt32();
        }

        RulesCheckResult IGameFlowController.ChooseTargetChecked(int position)
        {
            // Any rejected position, whether the drawer or a dead player, reports CannotTargetSelf
            // and leaves every hand untouched.
            if (!(this as IGameFlowController).IsTargetValid(position))
                return RulesCheckResult.CannotTargetSelf;

            Player target = _gameField.Players[position];
            Player currentPlayer = _gameField.CurrentPlayer;

            if (target.CardsInHand.Count > 0)
            {
                // Random.Next(n) gives 0 to n-1, e.g. a three-card hand yields index 0, 1 or 2.
                int cardIndex = _gameField.Random.Next(target.CardsInHand.Count);
                Card cardFromHand = target.CardsInHand[cardIndex];
                // The card is added to the drawer before it is removed from the target through the
                // notifying removal.
                currentPlayer.CardsInHand.Add(cardFromHand);

                target.RemoveCardInHandAndNotify(cardIndex);
            }

            // The deck card is drawn even when the target had no cards to take.
            Card drawnCard = _gameField.DrawCard();
            currentPlayer.CardsInHand.Add(drawnCard);

            // Giving control back and setting PlayingCardsFromHand closes this step before Ok is
            // returned.
            _gameField.RemoveFromControl(this);
            _gameField.TurnPhase = TurnPhase.PlayingCardsFromHand;

            return RulesCheckResult.Ok;
        }

        RulesCheckResult IGameFlowController.EndTurnChecked()
        {
            // try the first valid target
            for (int i = 0; i < _gameField.Players.Count; i++)
            {
                // Ending the turn mid-choice still completes the draw, using the lowest position
                // that passes IsTargetValid.
                if ((this as IGameFlowController).IsTargetValid(i))
                    return (this as IGameFlowController).ChooseTargetChecked(i);
            }
            // choose a random player as the target
            return (this as IGameFlowController).ChooseTargetChecked(_gameField.Random.Next(_gameField.Players.Count));
        }

        IGameFlowController IGameFlowController.CreateControllerSnapshot(GameField gameField)
        {
            // Unlike CreateSnapshot, this copy is bound to the given field so it can keep acting
            // as a controller.
            return new DrawFirstCardFromAnotherPlayerGameAction()
            {
                _gameField = gameField,
                _playerWhoExecutedThisPosition = _playerWhoExecutedThisPosition
            };
        }

        void IGameFlowController.SerializeSnapshotData(BinaryWriter writer)
        {
            // Snapshot data uses the same single Int32 as action serialization.
            SerializeExtra(writer);
        }
        void IGameFlowController.DeserializeSnapshotData(BinaryReader reader, GameField gameField)
        {
            // The field is bound before reading so the restored controller can act on it.
            _gameField = gameField;
            DeserializeExtra(reader);
        }

        bool IGameFlowController.IsTargetValid(int position)
        {
            // Callers must pass an in-range position; Game.ChooseTargetChecked checks bounds and
            // EndTurnChecked loops within Players.Count.
            return position != _playerWhoExecutedThisPosition && _gameField.Players[position].CurrentHealth > 0;
        }
    }
}
