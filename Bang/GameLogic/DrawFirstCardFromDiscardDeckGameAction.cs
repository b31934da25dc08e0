/*
 * Draw step that gives the current player the top card of the discard pile, then one card from the
 * drawing deck, and moves the turn on to playing cards.
 */
using Bang.GameLogic.Cards;
using System.Collections.Generic;

namespace Bang.GameLogic
{
    public class DrawFirstCardFromDiscardDeckGameAction : GameAction
    {
        public override GameActionType ActionType => GameActionType.DrawFirstCardFromDiscardDeck;
        private GameField _gameField;

        public DrawFirstCardFromDiscardDeckGameAction() { }
        public DrawFirstCardFromDiscardDeckGameAction(GameField gameField)
        {
            _gameField = gameField;
        }
        /// <summary>
        /// Nothing is copied from the other action, so a snapshot has no field reference.
        /// </summary>
        public DrawFirstCardFromDiscardDeckGameAction(DrawFirstCardFromDiscardDeckGameAction other)
        { }
        public override GameAction CreateSnapshot()
        {
            return new DrawFirstCardFromDiscardDeckGameAction(this);
        }
        public override void Execute()
        {
            List<Card> discardedCards = _gameField.DiscardDeck;
            // With an empty discard pile only the drawing-deck card is given.
            if (discardedCards.Count > 0)
            {
                // The last list element is treated as the top of the pile; e.g. with 4 discarded
                // cards, index 3 is taken and removed.
                int lastCardIndex = discardedCards.Count - 1;
                Card card = discardedCards[lastCardIndex];
                discardedCards.RemoveAt(lastCardIndex);

                _gameField.CurrentPlayer.CardsInHand.Add(card);
            }
            Card drawnCard = _gameField.DrawCard();
            _gameField.CurrentPlayer.CardsInHand.Add(drawnCard);
            _gameField.TurnPhase = TurnPhase.PlayingCardsFromHand;
        }
    }
}
