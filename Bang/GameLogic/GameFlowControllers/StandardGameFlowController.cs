/*
 * Runs the normal turn cycle: draw two cards at the start, play cards, and end the turn. If the
 * hand is larger than the current health, ending the turn first requires discarding down to that
 * health. Each action checks the game phase and turn phase, and then either changes the field or
 * delegates to the chosen card's own rules. It keeps no state apart from the game, so its snapshot
 * writes no data.
 */
using System.IO;
using Bang.GameLogic.Cards;

namespace Bang.GameLogic.GameFlowControllers
{
    public class StandardGameFlowController : IGameFlowController
    {
        /// <summary>
        /// This is the number of cards drawn at the start of every standard turn.
        /// </summary>
        private const int CARDS_TO_DRAW = 2;
        private readonly Game _game;

        public GameFlowControllerType ControllerType => GameFlowControllerType.StandardGameFlowController;

        public StandardGameFlowController() {}
        
        public StandardGameFlowController(Game game)
        {
            _game = game;
        }
        
        public RulesCheckResult DrawFromDrawingDeckChecked()
        {
            // Outside the Playing game phase, drawing is an invalid action; within it, drawing is
            // allowed only in the Start turn phase.
            if (_game.GamePhase != GamePhase.Playing)
                return RulesCheckResult.InvalidAction;
            if (_game.Field.TurnPhase != TurnPhase.Start)
                return RulesCheckResult.CannotDrawNow;
            
            for (int i = 0; i < CARDS_TO_DRAW; i++)
                _game.Field.CurrentPlayer.CardsInHand.Add(_game.Field.DrawCard());
            
            // The phase changes before the notification, so a listener reacting to the draw sees
            // PlayingCardsFromHand as the current phase.
            _game.Field.TurnPhase = TurnPhase.PlayingCardsFromHand;
            _game.Field.CurrentPlayer.Notify(Notification.PlayerDrewCardsFromDrawingDeckAtStartOfTurn, this);
            
            return RulesCheckResult.Ok;
        }

        
        public RulesCheckResult PlayCardFromHandChecked(int cardIndex)
        {
            if (_game.GamePhase != GamePhase.Playing || _game.Field.TurnPhase != TurnPhase.PlayingCardsFromHand)
                return RulesCheckResult.CannotPlayCardsFromHandNow;

            Player player = _game.Field.CurrentPlayer;
            if (cardIndex < 0 || cardIndex >= player.CardsInHand.Count)
                return RulesCheckResult.InvalidAction;
            // Beyond the phase and index checks, legality and effect are decided by the card's own
            // rules.
            return player.CardsInHand[cardIndex].PlayFromHandChecked(player);
        }

        public RulesCheckResult EndTurnChecked()
        {
            // A turn can end only while playing cards or while discarding; ending again during
            // discarding repeats the hand-size check.
            if (_game.Field.TurnPhase != TurnPhase.PlayingCardsFromHand &&
                _game.Field.TurnPhase != TurnPhase.DiscardingCards)
                return RulesCheckResult.CannotEndTurnNow;
            
            Player player = _game.Field.CurrentPlayer;
            
            // For example, a hand of 5 at 3 health moves to DiscardingCards, while a hand of 3 at
            // 3 health passes the turn at once.
            if (player.CardsInHand.Count > player.CurrentHealth)
                _game.Field.TurnPhase = TurnPhase.DiscardingCards;
            else
                _game.Field.SetNextPlayerTurn();
            
            return RulesCheckResult.Ok;
        }

        public RulesCheckResult DiscardFromHandChecked(int cardIndex)
        {
            if (_game.Field.TurnPhase != TurnPhase.DiscardingCards)
                return RulesCheckResult.CannotDiscardFromHandNow;
            
            Player player = _game.Field.CurrentPlayer;
            if (cardIndex < 0 || cardIndex >= player.CardsInHand.Count)
                return RulesCheckResult.InvalidAction;

            Card cardToDiscard = player.CardsInHand[cardIndex];
            // The card goes to the discard pile before it leaves the hand, and its removal from
            // the hand goes through the player's notifying method.
            _game.Field.AddToDiscardDeck(cardToDiscard);
            player.RemoveCardInHandAndNotify(cardIndex);

            // Each discard checks the hand size again. With 5 cards at 3 health, the second
            // discard brings the hand to 3 and passes the turn.
            if (player.CardsInHand.Count <= player.CurrentHealth)
                _game.Field.SetNextPlayerTurn();

            return RulesCheckResult.Ok;
        }

        public RulesCheckResult UseCardInFrontChecked(int cardIndex)
        {
            Player player = _game.Field.CurrentPlayer;
            // Only the index range is checked here, with no turn-phase check, before the card's
            // own rules are applied.
            if (cardIndex < 0 || cardIndex >= player.CardsInFront.Count)
                return RulesCheckResult.InvalidAction;
            return player.CardsInFront[cardIndex].UseAsCardInFrontChecked(player);
        }

        void IGameFlowController.SerializeSnapshotData(BinaryWriter writer) { }

        void IGameFlowController.DeserializeSnapshotData(BinaryReader reader, GameField gameField) { }

        public IGameFlowController CreateControllerSnapshot(GameField gameField)
        {
            // The copy is made without a game, so its methods that read the game cannot be used
            // until it has one.
            return new StandardGameFlowController();
        }
    }
}
