using System;
using System.Collections.Generic;
using System.IO;

using Bang.GameLogic.Cards;
using Bang.GameLogic.GameFlowControllers;

namespace Bang.GameLogic.Characters {
	/// <summary>
	/// Kit Carlson.
	/// Character - Bang!: L'Età dell'Oro.
	/// This character allows himself to look at the top three cards
	/// of the drawing deck at the beginning of his turn. He then chooses one
	/// of them and puts it in his hand, while the other ones go back on top
	/// of the drawing deck.
	/// </summary>
	/// <see cref="Character" />
	/// <seealso cref="GameLogic.GameFlowControllers.IGameFlowController" />
	public sealed class KitCarlson : Character, IGameFlowController {
		/// <summary>
		/// The cards on offer. One is removed per pick, and the same list is shown again until the
		/// pick count is reached.
		/// </summary>
		private List<Card> _cards;
		/// <summary>
		/// Three cards are shown and one goes back, so the player picks twice. For example, 3
		/// shown, one picked, 2 left, so another pick is needed; after that 1 is left and it is
		/// returned to the drawing deck.
		/// </summary>
		private const Int32 CARDS_TO_SHOW = 3;
		private const Int32 CARDS_TO_PUT_BACK_IN_DRAWING_DECK = 1;

		/// <summary>
		/// Gets the type of the character.
		/// </summary>
		/// <value>
		/// The type of the character.
		/// </value>
		/// <see cref="Character.CharacterType" />
		/// <see cref="CharacterType" />
		public override CharacterType CharacterType =>
			CharacterType.KitCarlson;

		/// <summary>
		/// Gets the type of the controller.
		/// </summary>
		/// <value>
		/// The type of the controller.
		/// </value>
		/// <see cref="GameFlowControllerType" />
		public GameFlowControllerType ControllerType =>
			GameFlowControllerType.KitCarlsonCharacter;

		/// <summary>Gets the maximum health.</summary>
		/// <value>
		/// The maximum health.
		/// </value>
		/// <see cref="Character.MaxHealth" />
		public override int MaxHealth => 4;

		/// <summary>
		/// Initializes a new instance of the <see cref="KitCarlson"/> class.
		/// </summary>
		/// <see cref="Character.Character()" />
		public KitCarlson() : base() {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="KitCarlson"/> class.
		/// </summary>
		/// <param name="gameField">The game field.</param>
		/// <see cref="Character.Character(GameField)" />
		public KitCarlson(GameField gameField) : base(gameField) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="KitCarlson"/> class.
		/// </summary>
		/// <param name="other">The other.</param>
		/// <param name="gf">The gf.</param>
		/// <see cref="KitCarlson(GameField)" />
		private KitCarlson(KitCarlson other, GameField gf) : this(gf) {
		}

		/// <summary>
		/// Creates a snapshot of this instance.
		/// </summary>
		/// <param name="owner">The owning player.</param>
		/// <param name="gameField">The game field.</param>
		/// <returns>A snapshot of the current instance.</returns>
		/// <see cref="Character.CreateSnapshot(Player, GameField)" />
		/// <see cref="KitCarlson(KitCarlson, GameField)" />
		public override Character CreateSnapshot(Player owner, GameField gameField) =>
			new KitCarlson(this, gameField);

		/// <summary>
		/// Determines whether this instance can use its ability.
		/// </summary>
		/// <returns>
		///   <c>true</c> if this instance can use its ability; otherwise, <c>false</c>.
		/// </returns>
		/// <see cref="Character.UseAbility()" />
		public override Boolean CanUseAbility() =>
			this.GameField.TurnPhase == TurnPhase.Start && this.GameField.StandardGameFlowActive();

		/// <summary>
		/// Uses this instance's ability.
		/// </summary>
		/// <see cref="Character.UseAbility()" />
		protected override void UseAbility() {
			// Saved so that the final pick can restore the interrupted flow before moving on.
			this.SaveOriginalTurnContext();
			this._cards = new List<Card>();
			for(var i = 0; i < CARDS_TO_SHOW; i++) {
				this._cards.Add(this.GameField.DrawCard());
			}

			this.GameField.PutInControl(this);
			this.GameField.TurnPhase = TurnPhase.ChoosingCard;
			this.GameField.CardsToChoose = this._cards;
			// Only the owner sees these cards. Lucky Duke's draw, by contrast, is shown to
			// everyone.
			this.GameField.CardsToChooseArePrivate = true;
			this.GameField.CharacterAbilityInEffect = this;
		}

		#region IGameFlowController implementation

		void IGameFlowController.SerializeSnapshotData(BinaryWriter writer) =>
			this.SerializeOwner(writer);

		void IGameFlowController.DeserializeSnapshotData(BinaryReader reader, GameField gameField) {
			this.GameField = gameField;
			this.DeserializeOwner(reader);
		}

		IGameFlowController IGameFlowController.CreateControllerSnapshot(GameField gameField) =>
			new KitCarlson(this, gameField);

		/// <summary>
		/// Chooses a card, checking the game rules.
		/// </summary>
		/// <param name="cardIndex">Index of the card.</param>
		/// <returns>
		/// A RulesCheckResult immediately without changing the state
		/// of the game, if the game rules conditions are not satisfied.
		/// Otherwise, returns RulesCheckResult.Ok.
		/// </returns>
		/// <see cref="IGameFlowController.ChooseCardChecked(Int32)" />
		/// <see cref="RulesCheckResult" />
		RulesCheckResult IGameFlowController.ChooseCardChecked(Int32 cardIndex) {
			// cardIndex is not range-checked here. An index outside the remaining cards throws
			// from the List indexer.
			Card chosenCard = this._cards[cardIndex];
			this.Owner.CardsInHand.Add(chosenCard);
			this._cards.RemoveAt(cardIndex);
			// Reassigned after the removal so the choice offered next holds only the cards still
			// left.
			if(this._cards.Count > CARDS_TO_PUT_BACK_IN_DRAWING_DECK) {
				this.GameField.CardsToChoose = this._cards;
			} else {
				// Control is released only after the last pick. Until then every call stays in
				// this controller.
				this.RestoreOriginalTurnContext();
				this.GameField.RemoveFromControl(this);
				// The leftover cards go back to the drawing deck in the order they were drawn.
				for(var i = 0; i < this._cards.Count; i++) {
					this.GameField.DrawingDeck.Add(this._cards[i]);
				}
				// Set after the restore and overriding it, because the picks replace the normal
				// draw and the turn moves straight to playing cards.
				this.GameField.TurnPhase = TurnPhase.PlayingCardsFromHand;
			}
			return RulesCheckResult.Ok;
		}

		/// <summary>
		/// Ends the turn, checking the game rules.
		/// Does the same thing as chooseCardChecked(0), since this character has a
		/// mandatory ability.
		/// </summary>
		/// <returns>
		/// A RulesCheckResult immediately without changing the state
		/// of the game, if the game rules conditions are not satisfied.
		/// Otherwise, returns RulesCheckResult.Ok.
		/// </returns>
		/// <see cref="IGameFlowController.EndTurnChecked()" />
		/// <see cref="RulesCheckResult" />
		RulesCheckResult IGameFlowController.EndTurnChecked() =>
			((IGameFlowController)this).ChooseCardChecked(0);
		#endregion
	}
}
