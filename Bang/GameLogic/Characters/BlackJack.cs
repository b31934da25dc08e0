/*
 * Lets this character draw one extra card when the last card drawn at the start of the turn is
 * red. On the start-of-turn draw notification it saves the turn context, takes control of the game
 * flow and exposes that card in the ShowingCardDrawnForEffect phase. The game stays there until
 * EndTurnChecked, which applies the bonus draw, restores the saved context and hands control back.
 */
using System.IO;
using System.Linq;
using Bang.GameLogic.Cards;
using Bang.GameLogic.GameFlowControllers;

namespace Bang.GameLogic.Characters
{
    public sealed class BlackJack : Character, IGameFlowController
    {
        private Card _card;

        public override CharacterType CharacterType => CharacterType.BlackJack;
        public GameFlowControllerType ControllerType => GameFlowControllerType.BlackJackCharacter;
        public override int MaxHealth => 4;

        public BlackJack() {}

        public BlackJack(GameField gameField) : base(gameField) {}

        BlackJack(BlackJack other, GameField gf) : this(gf) {}

        public override Character CreateSnapshot(Player owner, GameField gameField)
        {
            return new BlackJack(this, gameField);
        }

        public override void Notify(Notification notification, object notifiedBy, params object[] data)
        {
            if (notification != Notification.PlayerDrewCardsFromDrawingDeckAtStartOfTurn)
                return;
            // The context must be saved before the phase and effect fields below are overwritten,
            // because EndTurnChecked restores exactly this snapshot.
            SaveOriginalTurnContext();
            GameField.PutInControl(this);
            // The drawn cards are appended to the hand, so the last entry is the last card drawn.
            // _card must be set here before EndTurnChecked reads its suit.
            _card = Owner.CardsInHand.Last();

            GameField.TurnPhase = TurnPhase.ShowingCardDrawnForEffect;
            GameField.CardDrawnForEffect = _card;
            GameField.CharacterAbilityInEffect = this;
        }

        void IGameFlowController.SerializeSnapshotData(BinaryWriter writer)
        {
            SerializeOwner(writer);
        }

        void IGameFlowController.DeserializeSnapshotData(BinaryReader reader, GameField gameField)
        {
            GameField = gameField;
            DeserializeOwner(reader);
        }

        IGameFlowController IGameFlowController.CreateControllerSnapshot(GameField gameField)
        {
            return new BlackJack(this, gameField);
        }

        RulesCheckResult IGameFlowController.EndTurnChecked()
        {
            // Hearts or Diamonds adds one card from the draw pile; Clubs or Spades adds nothing.
            if (_card.Suit == CardSuit.Hearts || _card.Suit == CardSuit.Diamonds)
            {
                Card card = GameField.DrawCard();
                Owner.CardsInHand.Add(card);
            }
            // This returns the phase saved in Notify. When the draw came from
            // StandardGameFlowController, that phase is PlayingCardsFromHand, because it sets the
            // phase before notifying.
            RestoreOriginalTurnContext();
            GameField.RemoveFromControl(this);
            return RulesCheckResult.Ok;
        }
    }
}
