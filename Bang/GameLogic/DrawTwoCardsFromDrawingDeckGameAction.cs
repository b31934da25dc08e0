/*
 * Draw step that gives the current player two cards from the drawing deck and then moves the turn
 * on to playing cards.
 */
namespace Bang.GameLogic
{
    public class DrawTwoCardsFromDrawingDeckGameAction : GameAction
    {
        public override GameActionType ActionType => GameActionType.DrawFirstCardFromDrawingDeck;
        private GameField _gameField;

        public DrawTwoCardsFromDrawingDeckGameAction() { }
        public DrawTwoCardsFromDrawingDeckGameAction(GameField gameField)
        {
            _gameField = gameField;
        }

        /// <summary>
        /// Nothing is copied from the other action, so a snapshot has no field reference.
        /// </summary>
        public DrawTwoCardsFromDrawingDeckGameAction(DrawTwoCardsFromDrawingDeckGameAction other)
        { }

        public override GameAction CreateSnapshot()
        {
            return new DrawTwoCardsFromDrawingDeckGameAction(this);
        }

        public override void Execute()
        {
            // Each card goes through GameField.DrawCard one at a time, before the phase changes.
            for(int i = 0; i < 2; i++)
            {
                _gameField.CurrentPlayer.CardsInHand.Add(_gameField.DrawCard());
            }
            _gameField.TurnPhase = TurnPhase.PlayingCardsFromHand;
        }
    }
}
