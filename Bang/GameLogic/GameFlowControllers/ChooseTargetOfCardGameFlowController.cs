/*
 * Takes over the game flow while the current player picks a target for a card that needs one.
 * StartControlling takes the card out of the player's hand, saves the field's last played card,
 * card in effect and turn phase, pushes this controller onto the field and switches to the
 * ChoosingTarget phase. ChooseTargetChecked rejects a self-target where the card forbids it;
 * otherwise it undoes those changes and either plays the card against the chosen seat or returns
 * the card to the hand. EndTurnChecked makes the choice automatically, and IsTargetValid tests a
 * seat without changing any state. A snapshot carries only the card, the player and the field, not
 * the saved values.
 */
using Bang.GameLogic.Cards;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Card = Bang.GameLogic.Cards.Card;

namespace Bang.GameLogic.GameFlowControllers
{
    public class ChooseTargetOfCardGameFlowController : IGameFlowController
    {
        private GameField _gameField;
        private Player _player;
        private Card _cardThatChoosesTarget;
        private Card _originalLastPlayedCard;
        private Card _originalCardInEffect;
        private IGameFlowController _originalController;
        private TurnPhase _originalTurnPhase;

        public GameFlowControllerType ControllerType => GameFlowControllerType.ChooseTargetOfCardGameFlowController;

        public ChooseTargetOfCardGameFlowController() { }

        public ChooseTargetOfCardGameFlowController(Card cardThatChoosesTarget)
        {
            _cardThatChoosesTarget = cardThatChoosesTarget;
        }

        public void StartControlling(GameField gameField)
        {
            _gameField = gameField;
            // The owner is fixed to whoever is current at the moment control starts.
            _player = _gameField.CurrentPlayer;
            // These values are saved before the field is changed, so that ChooseTargetChecked can
            // put them back.
            _originalLastPlayedCard = _gameField.LastPlayedCard;
            _originalCardInEffect = _gameField.CardInEffect;
            _originalTurnPhase = _gameField.TurnPhase;
            _originalController = _gameField.SpecialGameFlowController;
            // The card leaves the hand while a target is chosen; if it is not found, the hand is
            // left as it is.
            var cardIndex = _player.CardsInHand.FindIndex(c => c == _cardThatChoosesTarget);
            if (cardIndex != -1)
                _player.CardsInHand.RemoveAt(cardIndex);
            // The field's controller is replaced before the card is shown as played, so the
            // standard flow stays suspended while the ChoosingTarget phase is active.
            _gameField.PutInControl(this);
            _gameField.LastPlayedCard = _cardThatChoosesTarget;
            _gameField.CardInEffect = _cardThatChoosesTarget;
            _gameField.TurnPhase = TurnPhase.ChoosingTarget;
        }

        IGameFlowController IGameFlowController.CreateControllerSnapshot(GameField gameField)
        {
            return new ChooseTargetOfCardGameFlowController()
            {
                _cardThatChoosesTarget = _cardThatChoosesTarget.CreateSnapshot(gameField),
                _player = _player.CreateSnapshot(gameField),
                _gameField = gameField
            };
        }

        RulesCheckResult IGameFlowController.ChooseTargetChecked(int position)
        {
            if (position < 0 || position >= _gameField.Players.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(position));
            }
            // A forbidden self-target returns an error without leaving control, so the player can
            // pick again.
            if (_cardThatChoosesTarget.Target == Card.TargetType.AnyChosenOpponent && position == _player.PositionInGameField)
            {
                return RulesCheckResult.CannotTargetSelf;
            }
            // The saved state is restored before the rules check, so the card is checked and
            // played against the field as it was before the choice began.
            _gameField.RemoveFromControl(this);
            _gameField.LastPlayedCard = _originalLastPlayedCard;
            _gameField.CardInEffect = _originalCardInEffect;
            _gameField.TurnPhase = _originalTurnPhase;
            var targets = new List<Player>() { _gameField.Players[position] };
            var result = _cardThatChoosesTarget.CheckRulesBeforePlayingFromHand(_player, targets);
            if (result != RulesCheckResult.Ok)
            {
                // On failure the card is added back at the end of the current player's hand, so
                // its earlier position in the hand is lost.
                _gameField.CurrentPlayer.CardsInHand.Add(_cardThatChoosesTarget);
                return result;
            }
            else
            {
                // Triggers the EmptyHand notification if removing this card left the hand empty,
                // before the card takes effect.
                _player.OnRemovedCardInHand();
                _cardThatChoosesTarget.PlayFromHand(_player, targets);
            }
            return result;
        }

        RulesCheckResult IGameFlowController.EndTurnChecked()
        {
            // Seats are tried from 0 upward, and the first one that passes the card's rules is
            // chosen.
            for (int i = 0; i < _gameField.Players.Count; i++)
            {
                var targets = new List<Player>() { _gameField.Players[i] };
                var result = _cardThatChoosesTarget.CheckRulesBeforePlayingFromHand(_player, targets);
                if (result != RulesCheckResult.Ok)
                {
                    continue;
                }
                else
                {
                    return ((IGameFlowController)this).ChooseTargetChecked(i);
                }
            }
            // If no seat passes, a random seat is submitted; the result is then the rules failure,
            // or CannotTargetSelf, which leaves this controller in control.
            return ((IGameFlowController)this).ChooseTargetChecked(_gameField.Random.Next(_gameField.Players.Count));
        }

        void IGameFlowController.SerializeSnapshotData(BinaryWriter writer)
        {
            _cardThatChoosesTarget.Serialize(writer);
            // The owner is written without its role or hand cards.
            _player.Serialize(writer, false, false);
        }
        void IGameFlowController.DeserializeSnapshotData(BinaryReader reader, GameField gameField)
        {
            _cardThatChoosesTarget = CardParser.Singleton.Parse(reader, gameField);
            _player = new Player();
            _player.Deserialize(reader, gameField);
            _gameField = gameField;
        }

        /// <summary>
        /// Runs the same checks as ChooseTargetChecked but answers false instead of throwing or
        /// returning an error code, and leaves the field unchanged.
        /// </summary>
        bool IGameFlowController.IsTargetValid(int position)
        {
            if (position < 0 || position >= _gameField.Players.Count)
            {
                return false;
            }
            if (_cardThatChoosesTarget.Target == Card.TargetType.AnyChosenOpponent && position == _player.PositionInGameField)
            {
                return false;
            }
            var targets = new List<Player>() { _gameField.Players[position] };
            var result = _cardThatChoosesTarget.CheckRulesBeforePlayingFromHand(_player, targets);
            return result == RulesCheckResult.Ok;
        }
    }
}
