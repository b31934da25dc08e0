/*
 * Bang card that targets one opponent and then becomes the game flow controller while that
 * opponent reacts. ExecuteEffect saves the turn context, makes the target the current player and
 * waits in the ReactingToCard phase. The target can play reaction cards from hand or use cards in
 * front, such as a barrel, which call MissedEffect through IRequireMissedEffectCard. Enough misses
 * release control with no damage; ending the turn instead restores the context and deals one
 * damage. A Bang can also be played as a reaction to any IRequirePlayingBangCard card, such as a
 * duel.
 */
using System.Collections.Generic;
using System.IO;
using Bang.GameLogic.Cards.InterfaceCards;
using Bang.GameLogic.GameFlowControllers;

namespace Bang.GameLogic.Cards
{
    public sealed class BangCard : BrownCard, IGameFlowController, IRequireMissedEffectCard
    {
        private const int DEFAULT_DAMAGE = 1;
        private const int DEFAULT_MISSES_NEEDED = 1;

        private Player _player;
        private Player _target;

        public override TargetType Target => TargetType.AnyChosenOpponent;

        public override CardType CardType => CardType.Bang;

        public GameFlowControllerType ControllerType => GameFlowControllerType.BangCard;

        /// <summary>
        /// Misses still needed to cancel the hit. ExecuteEffect resets it to one on each play, and
        /// MissedEffect counts it down.
        /// </summary>
        public int MissesNeeded { get; set; }

        public BangCard()
        {
        }

        public BangCard(CardSuit suit, CardValue value, GameField gameField)
            : base(suit, value, gameField)
        {
        }

        private BangCard(BangCard other, GameField gameField)
            : this(other.Suit, other.Value, gameField)
        {
        }

        public override Card CreateSnapshot(GameField gameField)
        {
            return new BangCard(this, gameField);
        }

        public override bool CanBePlayedAsReactionTo(Card other)
        {
            // A Bang can answer any card that implements IRequirePlayingBangCard; that card then
            // counts the Bang through PlayBangCard.
            return other is IRequirePlayingBangCard;
        }

        public override RulesCheckResult CheckRulesBeforePlayingFromHand(Player player, List<Player> targets)
        {
            // Only the first target is checked, so the caller must supply at least one.
            var targetPlayer = targets[0];
            if (player == targetPlayer)
                return RulesCheckResult.CannotTargetSelf;

            if (targetPlayer.CurrentHealth <= 0)
                return RulesCheckResult.CannotTargetDeadPlayer;

            // A target at distance 2 with WeaponRange 1 gives TargetOutOfRange, while a range-4
            // weapon allows it.
            if (GameField.Distance(player, targetPlayer) > player.WeaponRange)
                return RulesCheckResult.TargetOutOfRange;

            // This check comes last, so a self, dead or out-of-range target is reported before the
            // one-Bang-per-turn limit.
            if (!player.TemporaryTurnState.CanPlayBang)
                return RulesCheckResult.PlayedBangAlready;

            return RulesCheckResult.Ok;
        }

        public override void ExecuteEffect(Player player, List<Player> targets)
        {
            // The context is saved before any field changes, so RestoreOriginalPlayerTurnContext
            // can later hand the turn back to the shooter.
            SaveOriginalPlayerTurnContext();

            _target = targets[0];
            _player = player;
            // This blocks further Bangs by the shooter this turn; later checks then report
            // PlayedBangAlready.
            player.TemporaryTurnState.CanPlayBang = false;
            MissesNeeded = DEFAULT_MISSES_NEEDED;

            GameField.PutInControl(this);

            GameField.CardInEffect = this;
            // The target becomes the current player, so the next moves on the field are the
            // target's reactions.
            GameField.CurrentPlayerPosition = _target.PositionInGameField;
            GameField.TurnPhase = TurnPhase.ReactingToCard;

            player.Notify(Notification.PlayedBangCard, this);
            // BarrelCard.Notify handles TargetedByBangEffect by enabling its owner's CanUseBarrel.
            _target.Notify(Notification.TargetedByBangEffect, this);
        }

        protected override void PlayAsReactionTo(Card other)
        {
            ((IRequirePlayingBangCard)other).PlayBangCard();
        }

        void IGameFlowController.SerializeSnapshotData(BinaryWriter writer)
        {
            // bang! state does not need to be saved, so nothing needs to be serialized
        }

        void IGameFlowController.DeserializeSnapshotData(BinaryReader reader, GameField gameField)
        {
            // Only the field reference is rebound here; _player, _target and MissesNeeded are not
            // read from the stream.
            GameField = gameField;
            // bang! state does not need to be saved, so nothing needs to be deserialized
        }

        IGameFlowController IGameFlowController.CreateControllerSnapshot(GameField gameField)
        {
            return new BangCard(this, gameField);
        }

        RulesCheckResult IGameFlowController.PlayCardFromHandChecked(int cardIndex)
        {
            var player = GameField.CurrentPlayer;
            var missedCard = player.CardsInHand[cardIndex];

            // When this returns true, the hand card's reaction has already been applied. When it
            // returns false, nothing has changed and the card stays in hand.
            if (!missedCard.TryPlayAsReactionTo(this))
                return RulesCheckResult.CannotMissWithThisCard;

            // The reaction card leaves the hand and goes to the discard pile only after its
            // reaction has succeeded.
            player.RemoveCardInHandAndNotify(cardIndex);
            GameField.AddToDiscardDeck(missedCard);

            return RulesCheckResult.Ok;
        }

        RulesCheckResult IGameFlowController.UseCardInFrontChecked(int cardIndex)
        {
            var player = GameField.CurrentPlayer;
            var usedCard = player.CardsInFront[cardIndex];
            // A card in front, such as a barrel, runs its own rules check and effect, and its
            // result is returned unchanged.
            return usedCard.UseAsCardInFrontChecked(player);
        }

        RulesCheckResult IGameFlowController.EndTurnChecked()
        {
            // The turn goes back to the shooter and this controller is dropped before any damage
            // is dealt.
            RestoreOriginalPlayerTurnContext();
            GameField.RemoveFromControl(this);

            // Damage is dealt only while misses are still owed. With MissesNeeded at 1 and no miss
            // played, the target takes 1 damage, credited to the shooter.
            if (MissesNeeded != 0)
                _target.TakeDamage(_player, DEFAULT_DAMAGE);

            return RulesCheckResult.Ok;
        }

        public void MissedEffect()
        {
            // With the default of one needed miss, one call brings the count to zero. That
            // restores the shooter's turn and removes this controller, so EndTurnChecked is never
            // reached and no damage is dealt.
            MissesNeeded--;

            if (MissesNeeded == 0)
            {
                RestoreOriginalPlayerTurnContext();
                GameField.RemoveFromControl(this);
            }
        }
    }
}
