/*
 * Takes over the game when a player drops to zero health or below, so that player can play only
 * Beer cards to survive. Starting it records the previous controller, phase and current player,
 * puts itself in control and makes the damaged player current. Ending the turn puts those back,
 * then reports a death if health is still zero or below. If the player survived a Dynamite with
 * the turn back on them, it reports the start of their standard turn.
 */
using System.IO;

namespace Bang.GameLogic.GameFlowControllers
{
    public class RecoverFromLethalDamageGameFlowController : IGameFlowController
    {
        /// <summary>
        /// These are filled by SaveRelevantGameInfo during StartControlling and are used only by
        /// EndTurnChecked.
        /// </summary>
        private IGameFlowController _originalController;
        private TurnPhase _originalTurnPhase;
        private Player _originalPlayer;

        private Player _playerWhoTookLethalDamage;
        private object _whatCausedLethalDamage;
        private Game _game;

        public GameFlowControllerType ControllerType => GameFlowControllerType.RecoverFromLethalDamageGameFlowController;

        public RecoverFromLethalDamageGameFlowController() {}

        public void StartControlling(Game game, Player playerWhoTookLethalDamage, object whatCausedDamage)
        {
            _playerWhoTookLethalDamage = playerWhoTookLethalDamage;
            _game = game;
            _whatCausedLethalDamage = whatCausedDamage;
            // The state must be saved before taking control and changing the phase and current
            // player, or the values put back later would be this controller's own.
            SaveRelevantGameInfo();
            game.Field.PutInControl(this);

            game.Field.TurnPhase = TurnPhase.RecoveringFromLethalDamage;
            // The damaged player becomes current so that PlayCardFromHandChecked reads that
            // player's hand even when it is someone else's turn.
            game.Field.CurrentPlayerPosition = playerWhoTookLethalDamage.PositionInGameField;
        }

        void IGameFlowController.SerializeSnapshotData(BinaryWriter writer) { }

        void IGameFlowController.DeserializeSnapshotData(BinaryReader reader, GameField gameField) { }

        public IGameFlowController CreateControllerSnapshot(GameField gameField)
        {
            return new RecoverFromLethalDamageGameFlowController();
        }

        public RulesCheckResult PlayCardFromHandChecked(int cardIndex)
        {
            if (cardIndex < 0 || cardIndex >= _game.Field.CurrentPlayer.CardsInHand.Count)
                return RulesCheckResult.InvalidAction;

            // Any card other than Beer is refused; a Beer is played through the card's own rules
            // for the current player.
            if (!(_game.Field.CurrentPlayer.CardsInHand[cardIndex] is Cards.BeerCard beer))
                return RulesCheckResult.CanOnlyUseBeerForRecoveringLethalDamage;

            return beer.PlayFromHandChecked(_game.Field.CurrentPlayer);
        }

        public RulesCheckResult EndTurnChecked()
        {
            // The previous controller, phase and player are put back before the health check, so
            // the checks below see the turn as it was before the damage.
            RestoreRelevantGameInfo();

            if (_playerWhoTookLethalDamage.CurrentHealth <= 0)
            {
                // If the dead player holds the turn, the turn moves on before the death is
                // reported, so play does not stay with a dead player.
                if (_game.Field.CurrentPlayerPosition == _playerWhoTookLethalDamage.PositionInGameField)
                    _game.Field.SetNextPlayerTurn();
                _game.Notify(Notification.PlayerDied, this, _playerWhoTookLethalDamage, _whatCausedLethalDamage);
            }
            else if (_originalController is Cards.DynamiteCard &&
                     _game.Field.CurrentPlayerPosition == _playerWhoTookLethalDamage.PositionInGameField)
            {
                // This branch runs only when the previous controller was a Dynamite card and the
                // surviving player holds the turn; their standard turn is then restarted by
                // notification.
                _game.Notify(Notification.StartOfStandardTurn, this);
            }

            return RulesCheckResult.Ok;
        }

        private void SaveRelevantGameInfo()
        {
            _originalController = _game.Field.SpecialGameFlowController;
            _originalTurnPhase = _game.Field.TurnPhase;
            _originalPlayer = _game.Field.CurrentPlayer;
        }

        private void RestoreRelevantGameInfo()
        {
            _game.Field.RemoveFromControl(this);
            _game.Field.TurnPhase = _originalTurnPhase;
            // The current player is restored by seat, taking the position the original player
            // holds at this moment.
            _game.Field.CurrentPlayerPosition = _originalPlayer.PositionInGameField;
        }
    }
}
