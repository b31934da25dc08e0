using System;
using System.Collections.Generic;

using Bang.GameLogic.Cards;
using Bang.GameLogic.GameFlowControllers;

namespace Bang.GameLogic.Characters {
	/// <summary>
	/// Pedro Ramirez.
	/// Character - Bang!: L'Età dell'Oro.
	/// This character can choose to either draw a card from the discard deck
	/// at the beginning of his turn instead of drawing two from the drawing deck,
	/// or skip drawing his two cards from the drawing deck and instead draw the
	/// first card from the discard deck, and then the second one from the drawing
	/// deck.
	/// </summary>
	/// <see cref="ChooseActionAbilityCharacter" />
	public sealed class PedroRamirez : ChooseActionAbilityCharacter {
		/// <summary>
		/// Gets the type of the character.
		/// </summary>
		/// <value>
		/// The type of the character.
		/// </value>
		/// <see cref="Character.CharacterType" />
		/// <see cref="CharacterType" />
		public override CharacterType CharacterType =>
			CharacterType.PedroRamirez;

		/// <summary>
		/// Gets the type of the controller.
		/// </summary>
		/// <value>
		/// The type of the controller.
		/// </value>
		/// <see cref="GameFlowControllerType" />
		public override GameFlowControllerType ControllerType =>
			GameFlowControllerType.PedroRamirezCharacter;

		/// <summary>Gets the maximum health.</summary>
		/// <value>
		/// The maximum health.
		/// </value>
		/// <see cref="Character.MaxHealth" />
		public override int MaxHealth => 4;

		/// <summary>
		/// Gets the actions.
		/// </summary>
		/// <value>
		/// The actions.
		/// </value>
		/// <see cref="ChooseActionAbilityCharacter.Actions" />
		protected override List<GameAction> Actions =>
			new List<GameAction> {
				new DrawFirstCardFromDiscardDeckGameAction(this.GameField),
				new DrawTwoCardsFromDrawingDeckGameAction(this.GameField)
			};

		/// <summary>
		/// Initializes a new instance of the <see cref="PedroRamirez"/> class.
		/// </summary>
		/// <see cref="Character.Character()" />
		public PedroRamirez() : base() {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PedroRamirez"/> class.
		/// </summary>
		/// <param name="gameField">The game field.</param>
		/// <see cref="Character.Character(GameField)" />
		public PedroRamirez(GameField gameField) : base(gameField) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PedroRamirez"/> class.
		/// </summary>
		/// <param name="other">The other.</param>
		/// <param name="gf">The gf.</param>
		/// <see cref="PedroRamirez(GameField)" />
		private PedroRamirez(PedroRamirez other, GameField gf) : this(gf) {
		}

		/// <summary>
		/// Creates a snapshot of this instance.
		/// </summary>
		/// <param name="owner">The owner.</param>
		/// <param name="gameField">The game field.</param>
		/// <returns>A snapshot of the current instance.</returns>
		/// <see cref="Character.CreateSnapshot(Player, GameField)" />
		/// <see cref="PedroRamirez(PedroRamirez, GameField)" />
		public override Character CreateSnapshot(Player owner, GameField gameField) =>
			new PedroRamirez(this, gameField);

		/// <summary>
		/// Creates a snapshot of the current game flow controller.
		/// </summary>
		/// <param name="gameField">The game field.</param>
		/// <returns>A snapshot of the current instance.</returns>
		/// <see cref="ChooseActionAbilityCharacter.CreateControllerSnapshot(GameField)" />
		/// <see cref="PedroRamirez(PedroRamirez, GameField)" />
		public override IGameFlowController CreateControllerSnapshot(GameField gameField) =>
			new PedroRamirez(this, gameField);

		/// <summary>
		/// Determines whether this instance can use its ability.
		/// </summary>
		/// <returns>
		///   <c>true</c> if this instance can use its ability; otherwise, <c>false</c>.
		/// </returns>
		/// <see cref="Character.UseAbility()" />
		public override Boolean CanUseAbility() =>
			this.GameField.TurnPhase == TurnPhase.Start && this.GameField.StandardGameFlowActive();
	}
}
