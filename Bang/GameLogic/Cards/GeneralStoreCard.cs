/*
 * A brown card that draws one card per living target into a shared pool, then lets each target, in
 * order, take one card from it. ExecuteEffect fills the pool, exposes it through
 * GameField.CardsToChoose, and moves the current position to the first target in the ChoosingCard
 * phase before taking control. ChooseCardChecked moves the picked card into the chooser's hand and
 * advances to the next target. Once every target has picked, CardsToChoose is cleared, the saved
 * turn is restored and control is released.
 */
using System.Collections.Generic;
using System.IO;
using Bang.GameLogic.GameFlowControllers;

namespace Bang.GameLogic.Cards
{
    public sealed class GeneralStoreCard : BrownCard, IGameFlowController
    {
        #region Private fields

        private List<Player> _targets;

        private int _currTargetIndex;

        /// <summary>
        /// The shared pool. It loses one card per pick, so with n targets it starts with n cards.
        /// </summary>
        private List<Card> _cards;

        #endregion Private fields

        #region ICard properties
        public override TargetType Target => TargetType.AllStartingByPlayer;

        public override CardType CardType => CardType.Emporio;
        #endregion

        #region IGameFlowController properties
        public GameFlowControllerType ControllerType => GameFlowControllerType.GeneralStoreCard;
        #endregion

        #region Constructors
        public GeneralStoreCard() { }

        public GeneralStoreCard(CardSuit suit, CardValue value, GameField gameField) : base(suit, value, gameField) { }

        private GeneralStoreCard(GeneralStoreCard other, GameField gameField) : this(other.Suit, other.Value, gameField) { }
        #endregion

        public override Card CreateSnapshot(GameField gameField)
        {
            return new GeneralStoreCard(this, gameField);
        }

        public override RulesCheckResult CheckRulesBeforePlayingFromHand(Player player, List<Player> targets)
        {
            return RulesCheckResult.Ok;
        }

        public override void ExecuteEffect(Player player, List<Player> targets)
        {
            SaveOriginalPlayerTurnContext();

            // We must not allow to play GeneralStore on dead players
            _targets = new List<Player>();
            // Only targets with health above zero take part; dead players neither add a card to
            // the pool nor pick one.
            for (int i = 0; i < targets.Count; i++)
            {
                if (targets[i].CurrentHealth > 0)
                {
                    _targets.Add(targets[i]);
                }
            }

            _cards = new List<Card>();
            // One card is drawn per living target: with four living players the pool starts at
            // four cards.
            for (int i = 0; i < _targets.Count; i++)
            {
                _cards.Add(GameField.DrawCard());
            }

            _currTargetIndex = 0;
            SetCurrentTargetTurn();
            GameField.PutInControl(this);
            GameField.CardsToChoose = _cards;
            GameField.CardInEffect = this;
        }

        private void SetCurrentTargetTurn()
        {
            int target = _targets[_currTargetIndex].PositionInGameField;
            GameField.CurrentPlayerPosition = target;
            GameField.TurnPhase = TurnPhase.ChoosingCard;
        }

        private void SetNextPlayerTurn()
        {
            _currTargetIndex++;
            if (_currTargetIndex < _targets.Count)
            {
                // CardsToChoose is assigned _cards again before each following target picks.
                GameField.CardsToChoose = _cards;
                SetCurrentTargetTurn();
            }
            else
            {
                // Runs only after the last target has picked.
                GameField.CardsToChoose.Clear();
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
            return new GeneralStoreCard(this, gameField);
        }

        RulesCheckResult IGameFlowController.ChooseCardChecked(int cardIndex)
        {
            // Indices outside 0 to Count - 1 are rejected. With three cards left, index 3 returns
            // IllegalArguments and nothing changes.
            if (cardIndex < 0 || _cards.Count - 1 < cardIndex)
            {
                return RulesCheckResult.IllegalArguments;
            }
            Card card = _cards[cardIndex];
            // The card goes to the current player, who is the target whose pick it is.
            GameField.CurrentPlayer.CardsInHand.Add(card);
            _cards.RemoveAt(cardIndex);

            SetNextPlayerTurn();

            return RulesCheckResult.Ok;
        }

        RulesCheckResult IGameFlowController.EndTurnChecked()
        {
            // Ending the turn takes the first card in the pool, so a target cannot skip the pick.
            // With an empty pool the bounds check returns IllegalArguments.
            return ((IGameFlowController) this).ChooseCardChecked(0);
        }
    }
}
