/*
 * Base for brown cards whose effect takes one card from a target's hand or table. ExecuteEffect
 * saves the turn context, takes control and offers the player a list of face-down BacksideCards,
 * one per hand card, followed by the real in-front cards. ChooseCardChecked maps the chosen index
 * back, calls the derived handler, then drops control and restores the context. Ending the turn
 * during the choice picks index 0.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bang.GameLogic.GameFlowControllers;

namespace Bang.GameLogic.Cards
{
    public abstract class ChooseCardOfTargetBrownCard : BrownCard, IGameFlowController
    {
        protected Player originalPlayer;
        protected Player target;
        protected List<Card> cardsToChooseFrom;

        protected ChooseCardOfTargetBrownCard()
        {
        }

        protected ChooseCardOfTargetBrownCard(CardSuit suit, CardValue value, GameField gameField)
            : base(suit, value, gameField)
        {
        }

        void IGameFlowController.SerializeSnapshotData(BinaryWriter writer)
        {
            // Nothing to save here
        }

        void IGameFlowController.DeserializeSnapshotData(BinaryReader reader, GameField gameField)
        {
            GameField = gameField;
            // Nothing more to restore here
        }

        public override void ExecuteEffect(Player player, List<Player> targets)
        {
            // If the target has no cards, the effect does nothing: no control is taken and no
            // choice is offered.
            if (targets[0].CardsInHand.Count == 0 && targets[0].CardsInFront.Count == 0)
                return;

            SaveOriginalPlayerTurnContext();

            originalPlayer = player;
            target = targets[0];

            cardsToChooseFrom = target.CardsInHand.Concat(target.CardsInFront).ToList();

            GameField.PutInControl(this);

            GameField.TurnPhase = TurnPhase.ChoosingCard;
            GameField.CardInEffect = this;

            var backsideCardsInHand = CardFactory.CreateBacksideCardList(target.CardsInHand.Count);

            // Hand cards are shown as backsides so the chooser cannot see them. For example, 2
            // hand cards and 1 front card give [back, back, front].
            GameField.CardsToChoose = backsideCardsInHand.Concat(target.CardsInFront).ToList();
        }

        RulesCheckResult IGameFlowController.ChooseCardChecked(int cardIndex)
        {
            // Any hidden slot picks a random hand card, so which backside was chosen does not
            // matter; index 1 of 2 hand cards may take either one.
            if (cardIndex < target.CardsInHand.Count)
            {
                var randomIndex = GameField.Random.Next(target.CardsInHand.Count);
                OnCardInHandChosen(randomIndex);
            }
            else
            {
                // This shifts the index past the hidden slots: with 2 hand cards, index 2 becomes
                // front card 0.
                cardIndex -= target.CardsInHand.Count;
                OnCardInFrontChosen(cardIndex);
            }

            GameField.RemoveFromControl(this);
            RestoreOriginalPlayerTurnContext();

            // The offered list is emptied once the choice is made.
            GameField.CardsToChoose.Clear();

            return RulesCheckResult.Ok;
        }

        RulesCheckResult IGameFlowController.EndTurnChecked()
        {
            // Ending the turn forces index 0. That takes a random hand card if the hand is not
            // empty, otherwise the first front card.
            return ((IGameFlowController)this).ChooseCardChecked(0);
        }

        public abstract GameFlowControllerType ControllerType { get; }

        public abstract IGameFlowController CreateControllerSnapshot(GameField gameField);

        protected abstract void OnCardInFrontChosen(int cardIndex);

        protected abstract void OnCardInHandChosen(int cardIndex);
    }
}
