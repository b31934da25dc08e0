using System;
using System.Collections.Generic;
using System.IO;

using Bang.GameLogic.Cards;
using Bang.GameLogic.Cards.InterfaceCards;
using Bang.GameLogic.GameFlowControllers;

namespace Bang.GameLogic.Characters {
	/// <summary>
	/// Lucky Duke.
	/// Character - Bang!: L'Età dell'Oro.
	/// This character allows himself to draw two cards instead of one when
	/// he chooses to use A Draw card effect.
	/// </summary>
	/// <see cref="Character" />
	/// <seealso cref="GameLogic.GameFlowControllers.IGameFlowController" />
	public sealed class LuckyDuke : Character, IGameFlowController {
		/// <summary>
		/// The draw-effect card that interrupted play. It receives the chosen card once the pick is
		/// made.
		/// </summary>
		private IDrawEffectCard _drawEffectCard;
		private List<Card> _cards;
		/// <summary>
		/// Two cards are drawn instead of one. The player keeps the one that decides the effect.
		/// </summary>
		private const Int32 CARDS_TO_CHOOSE_COUNT = 2;

		/// <summary>
		/// Gets the type of the character.
		/// </summary>
		/// <value>
		/// The type of the character.
		/// </value>
		/// <see cref="Character.CharacterType" />
		/// <see cref="CharacterType" />
		public override CharacterType CharacterType =>
			CharacterType.LuckyDuke;

		/// <summary>
		/// Gets the type of the controller.
		/// </summary>
		/// <value>
		/// The type of the controller.
		/// </value>
		/// <see cref="GameFlowControllerType" />
		public GameFlowControllerType ControllerType =>
			GameFlowControllerType.LuckyDukeCharacter;

		/// <summary>Gets the maximum health.</summary>
		/// <value>
		/// The maximum health.
		/// </value>
		/// <see cref="Character.MaxHealth" />
		public override int MaxHealth => 4;

		/// <summary>
		/// Initializes a new instance of the <see cref="LuckyDuke"/> class.
		/// </summary>
		/// <see cref="Character.Character()" />
		public LuckyDuke() : base() {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LuckyDuke"/> class.
		/// </summary>
		/// <param name="gameField">The game field.</param>
		/// <see cref="Character.Character(GameField)" />
		public LuckyDuke(GameField gameField) : base(gameField) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LuckyDuke"/> class.
		/// </summary>
		/// <param name="other">The other.</param>
		/// <param name="gf">The gf.</param>
		/// <see cref="LuckyDuke(GameField)" />
		private LuckyDuke(LuckyDuke other, GameField gf) : this(gf) {
		}

		/// <summary>
		/// Creates a snapshot of this instance.
		/// </summary>
		/// <param name="owner">The owning player.</param>
		/// <param name="gameField">The game field.</param>
		/// <returns>A snapshot of the current instance.</returns>
		/// <see cref="Character.CreateSnapshot(Player, GameField)" />
		/// <see cref="LuckyDuke(LuckyDuke, GameField)" />
		public override Character CreateSnapshot(Player owner, GameField gameField) =>
			new LuckyDuke(this, gameField);

		/// <summary>
		/// Determines whether this instance can use its ability.
		/// </summary>
		/// <returns>
		///   <c>true</c> if this instance can use its ability; otherwise, <c>false</c>.
		/// </returns>
		/// <see cref="Character.UseAbility()" />
		public override Boolean CanUseAbility() =>
			this.GameField.SpecialGameFlowController is IDrawEffectCard;

		/// <summary>
		/// Uses this instance's ability.
		/// </summary>
		/// <see cref="Character.UseAbility()" />
		protected override void UseAbility() {
			this.SaveOriginalTurnContext();
			// CanUseAbility requires this type. It is read before PutInControl replaces the
			// controller in charge.
			this._drawEffectCard = (IDrawEffectCard)this.GameField.SpecialGameFlowController;
			this._cards = new List<Card>();
			for(var i = 0; i < CARDS_TO_CHOOSE_COUNT; i++) {
				this._cards.Add(this.GameField.DrawCard());
			}
			this.GameField.PutInControl(this);
			this.GameField.CardsToChoose = this._cards;
			// Public choice, so every player sees both drawn cards.
			this.GameField.CardsToChooseArePrivate = false;
			this.GameField.TurnPhase = TurnPhase.ChoosingCard;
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
			new LuckyDuke(this, gameField);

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
			// Control returns to the interrupted flow before UseForDrawEffect runs, so the effect
			// resolves with the original controller in charge.
			this.RestoreOriginalTurnContext();
			this.GameField.RemoveFromControl(this);
			Card c = this._cards[cardIndex];
			// The cards not picked are discarded first and the chosen one last, so the chosen card
			// is the most recent entry in the discard deck.
			for(var i = 0; i < this._cards.Count; i++) {
				if(i != cardIndex) {
					this.GameField.AddToDiscardDeck(this._cards[i]);
				}
			}
			this.GameField.AddToDiscardDeck(c);
			// Cleared so that no stale choice remains offered after the pick.
			this.GameField.CardsToChoose = new List<Card>();
			// The draw effect is judged only by the chosen card.
			this._drawEffectCard.UseForDrawEffect(c);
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
