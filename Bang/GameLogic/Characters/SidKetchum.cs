using System;
using System.Collections.Generic;
using System.IO;

using Bang.GameLogic.Cards;
using Bang.GameLogic.GameFlowControllers;

namespace Bang.GameLogic.Characters {
	/// <summary>
	/// Sid Ketchum.
	/// Character - Bang!: L'Età dell'Oro.
	/// This character can discard two cards from his hand in order
	/// to heal one health point. Can be used during his turn or
	/// as a response to a card, before playing it.
	/// </summary>
	/// <seealso cref="Character" />
	/// <seealso cref="GameLogic.GameFlowControllers.IGameFlowController" />
	public sealed class SidKetchum : Character, IGameFlowController {
		/// <summary>
		/// Holds the cards taken from the hand but not yet discarded. They are discarded together
		/// once a pair is complete.
		/// </summary>
		private Queue<Card> _cardsToDiscard;
		private const Int32 RESTORED_HEALTH = 1;
		/// <summary>
		/// Two cards buy one health point. For example, discarding 2 cards restores 1 health.
		/// </summary>
		private const Int32 CARDS_NEEDED_TO_RESTORE_HEALTH = 2;

		/// <summary>
		/// Gets the type of the character.
		/// </summary>
		/// <value>
		/// The type of the character.
		/// </value>
		/// <see cref="Character.CharacterType" />
		/// <see cref="CharacterType" />
		public override CharacterType CharacterType =>
			CharacterType.SidKetchum;

		/// <summary>Gets the maximum health.</summary>
		/// <value>
		/// The maximum health.
		/// </value>
		/// <see cref="Character.MaxHealth" />
		public override int MaxHealth => 4;

		/// <summary>
		/// Gets the type of the controller.
		/// </summary>
		/// <value>
		/// The type of the controller.
		/// </value>
		/// <see cref="GameFlowControllerType" />
		public GameFlowControllerType ControllerType =>
			GameFlowControllerType.SidKetchumCharacter;

		/// <summary>
		/// Initializes a new instance of the <see cref="SidKetchum"/> class.
		/// </summary>
		/// <see cref="Character.Character()" />
		public SidKetchum() : base() {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SidKetchum"/> class.
		/// </summary>
		/// <param name="gameField">The game field.</param>
		/// <see cref="Character.Character(GameField)" />
		public SidKetchum(GameField gameField) : base(gameField) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SidKetchum"/> class.
		/// </summary>
		/// <param name="owner">The owner.</param>
		/// <param name="gf">The gf.</param>
		/// <see cref="SidKetchum(GameField)" />
		private SidKetchum(Player owner, GameField gf) : this(gf) {
			// Unlike the other characters, this snapshot sets its owner directly, because the
			// ability works on the owner's hand and health.
			this.SetOwner(owner);
		}

		/// <summary>
		/// Creates a snapshot of this instance.
		/// </summary>
		/// <param name="owner">The owning player.</param>
		/// <param name="gameField">The game field.</param>
		/// <returns>A snapshot of the current instance.</returns>
		/// <see cref="Character.CreateSnapshot(Player, GameField)" />
		/// <see cref="SidKetchum(Player, GameField)" />
		public override Character CreateSnapshot(Player owner, GameField gameField) =>
			new SidKetchum(owner, gameField);

		/// <summary>
		/// Determines whether this instance can use its ability.
		/// </summary>
		/// <returns>
		///   <c>true</c> if this instance can use its ability; otherwise, <c>false</c>.
		/// </returns>
		/// <see cref="Character.UseAbility()" />
		public override Boolean CanUseAbility() {
			// Not allowed while the ability is already in control, or while a card is in effect
			// (null and NoneCard both mean none). It also needs at least two cards in hand and the
			// phase must not already be DiscardingCards.
			if(!(this.GameField.SpecialGameFlowController is SidKetchum)) {
				Card c = this.GameField.CardInEffect;
				if(c == null || c is NoneCard) {
					return this.Owner.CardsInHand.Count >= CARDS_NEEDED_TO_RESTORE_HEALTH &&
						this.GameField.TurnPhase != TurnPhase.DiscardingCards;
				}
			}
			return false;
		}

		/// <summary>
		/// Uses this instance's ability.
		/// </summary>
		/// <see cref="Character.UseAbility()" />
		protected override void UseAbility() {
			this.SaveOriginalTurnContext();
			// A fresh queue for each use, so no cards carry over from an earlier use.
			this._cardsToDiscard = new Queue<Card>();

			this.GameField.PutInControl(this);
			this.GameField.TurnPhase = TurnPhase.DiscardingCards;
			this.GameField.CharacterAbilityInEffect = this;
		}

		#region IGameFlowController implementation

		void IGameFlowController.SerializeSnapshotData(BinaryWriter writer) =>
			this.SerializeOwner(writer);

		void IGameFlowController.DeserializeSnapshotData(BinaryReader reader, GameField gameField) {
			this.GameField = gameField;
			this.DeserializeOwner(reader);
		}

		/// <summary>
		/// The owner is found by searching the players for the first one whose character is a
		/// SidKetchum.
		/// </summary>
		IGameFlowController IGameFlowController.CreateControllerSnapshot(GameField gameField) =>
			new SidKetchum(gameField.Players.Find(p => p.Character is SidKetchum), gameField);

		/// <summary>
		/// Discards from hand, checking the game rules.
		/// </summary>
		/// <param name="cardIndex">Index of the card.</param>
		/// <returns>
		/// A RulesCheckResult immediately without changing the state
		/// of the game, if the game rules conditions are not satisfied.
		/// Otherwise, returns RulesCheckResult.Ok.
		/// </returns>
		/// <see cref="IGameFlowController.DiscardFromHandChecked(Int32)" />
		/// <see cref="RulesCheckResult" />
		RulesCheckResult IGameFlowController.DiscardFromHandChecked(Int32 cardIndex) {
			// cardIndex is not range-checked. The card leaves the hand at once but reaches the
			// discard deck only when its pair is complete.
			Card c = this.Owner.CardsInHand[cardIndex];
			// Tracks each card as it leaves the hand. OnEffectEnded later replaces this with the
			// top of the discard deck.
			this.GameField.LastPlayedCard = c;
			this.Owner.CardsInHand.RemoveAt(cardIndex);
			this._cardsToDiscard.Enqueue(c);
			// The second card of a pair triggers the heal and ends the ability. Because the queue
			// is then emptied, one use restores at most 1 health.
			if(this._cardsToDiscard.Count % CARDS_NEEDED_TO_RESTORE_HEALTH == 0) {
				this.DiscardCardsAndRestoreHealth();
				this.OnEffectEnded();
			}
			return RulesCheckResult.Ok;
		}

		/// <summary>
		/// Ends the turn, checking the game rules.
		/// This actually ends the ability effect.
		/// </summary>
		/// <returns>
		/// A RulesCheckResult immediately without changing the state
		/// of the game, if the game rules conditions are not satisfied.
		/// Otherwise, returns RulesCheckResult.Ok.
		/// </returns>
		/// <see cref="IGameFlowController.EndTurnChecked()" />
		/// <see cref="RulesCheckResult" />
		RulesCheckResult IGameFlowController.EndTurnChecked() {
			if(this._cardsToDiscard.Count >= CARDS_NEEDED_TO_RESTORE_HEALTH) {
				this.OnEffectEnded();
				return RulesCheckResult.Ok;
			} else {
				// With fewer than two cards queued, the first card in hand is discarded instead.
				// One queued card completes the pair; with none queued, another call is needed.
				return ((IGameFlowController)this).DiscardFromHandChecked(0);
			}
		}
		#endregion

		/// <summary>
		/// Called when the effect ended.
		/// </summary>
		private void OnEffectEnded() {
			// LastPlayedCard goes back to the top of the discard deck, or to a NoneCard when the
			// deck is empty, so that the cards discarded for healing do not stay as the played
			// card.
			Card c = this.GameField.DiscardDeck.Count > 0 ?
				this.GameField.DiscardDeck[this.GameField.DiscardDeck.Count - 1] : new NoneCard();
			this.GameField.LastPlayedCard = c;
			this.RestoreOriginalTurnContext();
			this.GameField.RemoveFromControl(this);
		}

		/// <summary>
		/// Discards the cards and restore health.
		/// </summary>
		private void DiscardCardsAndRestoreHealth() {
			// Discarded in the order they were taken from the hand, and always before the health
			// is restored.
			while(this._cardsToDiscard.Count > 0) {
				Card c = this._cardsToDiscard.Dequeue();
				this.GameField.AddToDiscardDeck(c);
			}
			this.Owner.RestoreHealth(RESTORED_HEALTH);
		}
	}
}
