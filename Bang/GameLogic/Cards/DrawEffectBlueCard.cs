/*
 * Base for blue cards whose effect depends on a card drawn from the deck. StartDrawEffect saves
 * the turn context, takes control and enters DrawingForEffect. The first draw stores the card,
 * shows it and discards it at once. Ending the turn then draws if nothing was drawn yet, or passes
 * the drawn card to UseForDrawEffect, which is left to restore the context and release control, as
 * BarrelCard does.
 */
using System.IO;
using Bang.GameLogic.Cards.InterfaceCards;
using Bang.GameLogic.GameFlowControllers;

namespace Bang.GameLogic.Cards
{
    public abstract class DrawEffectBlueCard : BlueCard, IGameFlowController, IDrawEffectCard
    {
        private Card _drawnCard;

        protected DrawEffectBlueCard()
        {
        }

        protected DrawEffectBlueCard(CardSuit suit, CardValue value, GameField gameField)
            : base(suit, value, gameField)
        {
        }

        protected void StartDrawEffect()
        {
            SaveOriginalPlayerTurnContext();

            GameField.PutInControl(this);

            GameField.TurnPhase = TurnPhase.DrawingForEffect;
            GameField.CardInEffect = this;
            // Cleared so that a card drawn by a previous use does not count as already drawn.
            _drawnCard = null;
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

        RulesCheckResult IGameFlowController.DrawFromDrawingDeckChecked()
        {
            // Only one draw is allowed per effect; a second draw returns CardDrawnAlready.
            if (_drawnCard != null)
                return RulesCheckResult.CardDrawnAlready;

            _drawnCard = GameField.DrawCard();

            GameField.CardDrawnForEffect = _drawnCard;
            GameField.AddToDiscardDeck(_drawnCard);

            GameField.TurnPhase = TurnPhase.ShowingCardDrawnForEffect;

            return RulesCheckResult.Ok;
        }

        RulesCheckResult IGameFlowController.EndTurnChecked()
        {
            // The first end-turn call performs the draw and the second applies it, so two calls
            // finish the effect when nothing was drawn.
            if (_drawnCard == null)
                return ((IGameFlowController)this).DrawFromDrawingDeckChecked();

            UseForDrawEffect(_drawnCard);

            return RulesCheckResult.Ok;
        }

        public abstract GameFlowControllerType ControllerType { get; }

        public abstract IGameFlowController CreateControllerSnapshot(GameField gameField);

        public abstract void UseForDrawEffect(Card card);
    }
}
