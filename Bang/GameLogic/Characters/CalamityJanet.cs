/*
 * Lets this character use a Missed card as a Bang or a Bang card as a Missed. Using the ability
 * saves the turn context, records whichever controller was in control, and takes control. The next
 * card played is routed by that recorded controller: a plain Bang during a normal turn is handed
 * back to the card's own rules. A card demanded by a reacting controller is discarded and its
 * effect is reported to that controller. A Missed played during a normal turn switches to target
 * choice, which fires a Bang effect at the chosen player or puts the card back in hand.
 */
using System.Collections.Generic;
using System.IO;
using Bang.GameLogic.Cards;
using Bang.GameLogic.Cards.InterfaceCards;
using Bang.GameLogic.GameFlowControllers;

namespace Bang.GameLogic.Characters
{
    public sealed class CalamityJanet : Character, IGameFlowController
    {
        public override CharacterType CharacterType => CharacterType.CalamityJanet;
        public override int MaxHealth => 4;
        public GameFlowControllerType ControllerType => GameFlowControllerType.CalamityJanetCharacter;

        /// <summary>
        /// The controller that was in control when the ability was used. It is null when the
        /// ability started during the standard flow, and that null is what selects the plain-Bang
        /// and Missed-as-Bang paths below.
        /// </summary>
        private IGameFlowController _originalController;
        
        private Card _card;
        /// <summary>
        /// True only between playing a Missed as a Bang and choosing its target. While it is set,
        /// card plays are refused and end of turn picks a random target.
        /// </summary>
        private bool _choosingTarget;
        
        /// <summary>
        /// These are kept apart from the base class turn context so that an invalid target can undo
        /// just the last-played card and phase.
        /// </summary>
        private Card _lastPlayedCardBeforePlayingMissedAsBang;
        private TurnPhase _turnPhaseBeforePlayingMissedAsBang;

        public CalamityJanet() { }

        public CalamityJanet(GameField gameField) : base(gameField) { }

        private CalamityJanet(Player owner, GameField gameField) : this(gameField)
        {
            SetOwner(owner);
        }

        public override Character CreateSnapshot(Player owner, GameField gameField)
        {
            return new CalamityJanet(owner, gameField);
        }
        
        public override bool CanUseAbility()
        {
            // This checks every seat with the same rules a Bang would use, so the ability is
            // offered in a normal turn only if some player can actually be shot.
            bool atLeastOneValidMove = false;
            for (int i = 0; i < GameField.Players.Count; i++)
            {
                if (((IGameFlowController)this).IsTargetValid(GameField.Players[i].PositionInGameField))
                    atLeastOneValidMove = true;
            }
            // The ability is usable in two cases, and in both the hand must hold a Bang or a
            // Missed. The first is during the standard flow's card-playing phase, when a Bang may
            // still be played and a valid target exists. The second is while reacting to a
            // controller that asks for a Bang or a Missed effect.
            return OwnerHasBangOrMissedCard() &&
                   ((GameField.StandardGameFlowActive() && GameField.TurnPhase == TurnPhase.PlayingCardsFromHand &&
                    GameField.CurrentPlayer.TemporaryTurnState.CanPlayBang && atLeastOneValidMove) ||
                    (GameField.TurnPhase == TurnPhase.ReactingToCard && GameField.SpecialGameFlowController is IRequirePlayingBangCard or IRequireMissedEffectCard));
        }
       
        protected override void UseAbility()
        {
            SaveOriginalTurnContext();
            _originalController = GameField.SpecialGameFlowController;
            // This is reset on every use so that a target choice left over from an earlier use
            // cannot block the new card play.
            _choosingTarget = false;
            
            GameField.PutInControl(this);
            GameField.CharacterAbilityInEffect = this;
        }

        // This method does not perform any actual changes to game state.
        private bool OwnerHasBangOrMissedCard()
        {
            return Owner.CardsInHand.FindIndex(c => c is BangCard || c is MissedCard) != -1;
        }
        

        // region IGameFlowController
        IGameFlowController IGameFlowController.CreateControllerSnapshot(GameField gameField)
        {
            // The owner is not stored in the controller copy, so it is found again as the first
            // player whose character is CalamityJanet; if there is none, the owner is null.
            return new CalamityJanet(gameField.Players.Find(p => p.Character is CalamityJanet),
                                     gameField);
        }

        RulesCheckResult IGameFlowController.PlayCardFromHandChecked(int cardIndex)
        {
            if (_choosingTarget)
                return RulesCheckResult.HaveToChooseTarget;
            if (cardIndex < 0 || cardIndex >= Owner.CardsInHand.Count)
                return RulesCheckResult.InvalidAction;
            _card = Owner.CardsInHand[cardIndex];

            // Any other card is refused, and control stays with this character.
            if (_card is not (BangCard or MissedCard))
                return RulesCheckResult.HaveToPlayBangOrMissed;

            // A real Bang during a normal turn leaves this character's control and is played
            // through the card's own rules. The card stays in hand here, so removing it is left to
            // that play.
            if (_card is BangCard && _originalController == null)
            {
                RestoreOriginalTurnContext();
                GameField.RemoveFromControl(this);
                return _card.PlayFromHandChecked(Owner);
            }

            // From here on the card leaves the hand at once. It goes to the discard pile or, after
            // a failed target choice, back to the hand.
            Owner.CardsInHand.RemoveAt(cardIndex);

            // The Missed-effect check comes before the Bang check, so a controller asking for both
            // treats the card as a Missed. In this branch, either card type counts as a Missed.
            if (_originalController is IRequireMissedEffectCard requireMissedController)
            {
                RestoreOriginalTurnContext();
                GameField.RemoveFromControl(this);
                GameField.AddToDiscardDeck(_card);
                requireMissedController.MissedEffect();
                return RulesCheckResult.Ok;
            }

            if (_originalController is IRequirePlayingBangCard requireBangController)
            {
                RestoreOriginalTurnContext();
                GameField.RemoveFromControl(this);
                GameField.AddToDiscardDeck(_card);
                requireBangController.PlayBangCard();
                return RulesCheckResult.Ok;
            }

            // Only a Missed played with no original controller reaches this point. It then waits
            // for ChooseTargetChecked.
            StartPlayingMissedCardAsBang();
            return RulesCheckResult.Ok;
        }
        
        RulesCheckResult IGameFlowController.ChooseTargetChecked(int position)
        {
            if (!_choosingTarget)
                return RulesCheckResult.HaveToPlayBangOrMissed;

            if (position < 0 || position >= GameField.Players.Count)
                return RulesCheckResult.InvalidAction;

            // A temporary Bang with no real value stands in for the Missed card, so the normal
            // Bang rules decide whether the target is valid. Only the real card in _card goes to
            // the discard pile.
            var card = new BangCard(CardSuit.Clubs, CardValue.None, GameField);
            List<Player> targets = new List<Player>() {GameField.Players[position]};

            RulesCheckResult result = card.CheckRulesBeforePlayingFromHand(Owner, targets);
            if (result != RulesCheckResult.Ok)
            {
                // On a failed check the card goes back to the hand, the saved last-played card and
                // phase are put back, and the rules error is passed to the caller.
                DisruptPlayingMissedCardAsBang();
                RestoreOriginalTurnContext();
                GameField.RemoveFromControl(this);
                return result;
            }
            
            RestoreOriginalTurnContext();
            GameField.RemoveFromControl(this);
            GameField.AddToDiscardDeck(_card);
            card.ExecuteEffect(Owner, targets);
                
            return RulesCheckResult.Ok;
        }

        bool IGameFlowController.IsTargetValid(int position)
        {
            // Out-of-range seats are rejected before indexing, which keeps CanUseAbility's loop
            // over all players safe.
            if (position < 0 || position >= GameField.Players.Count)
                return false;

            var card = new BangCard(CardSuit.Clubs, CardValue.None, GameField);
            List<Player> targets = new List<Player>() {GameField.Players[position]};

            return card.CheckRulesBeforePlayingFromHand(Owner, targets) == RulesCheckResult.Ok;

        }

        RulesCheckResult IGameFlowController.EndTurnChecked()
        {
            if (_choosingTarget)
                return ((IGameFlowController)this).ChooseTargetChecked(GameField.Random.Next(GameField.Players.Count));
            
            
            RestoreOriginalTurnContext();
            GameField.RemoveFromControl(this);
            // The original controller's own end-of-turn handling also runs, but its result is
            // ignored and Ok is always returned.
            _originalController?.EndTurnChecked();
            return RulesCheckResult.Ok;
        }

        void IGameFlowController.SerializeSnapshotData(BinaryWriter writer)
        {
            // Only the owner's seat is written, and the matching read ignores any seat outside the
            // player list.
            writer.Write(Owner.PositionInGameField);
        }

        void IGameFlowController.DeserializeSnapshotData(BinaryReader reader, GameField gameField)
        {
            GameField = gameField;

            int playerPosition = reader.ReadInt32();
            if (0 <= playerPosition && playerPosition <= gameField.Players.Count - 1)
            {
                SetOwner(gameField.Players[playerPosition]);
            }
        }
        //endregion

        private void StartPlayingMissedCardAsBang()
        {
            _choosingTarget = true;

            // These must be captured before being overwritten, because
            // DisruptPlayingMissedCardAsBang puts them back when the target turns out to be
            // invalid.
            _lastPlayedCardBeforePlayingMissedAsBang = GameField.LastPlayedCard;
            _turnPhaseBeforePlayingMissedAsBang = GameField.TurnPhase;

            GameField.LastPlayedCard = _card;
            GameField.TurnPhase = TurnPhase.ChoosingTarget;
        }

        private void DisruptPlayingMissedCardAsBang()
        {
            _choosingTarget = false;

            GameField.LastPlayedCard = _lastPlayedCardBeforePlayingMissedAsBang;
            GameField.TurnPhase = _turnPhaseBeforePlayingMissedAsBang;
            
            Owner.CardsInHand.Add(_card);
        }
    }
}
