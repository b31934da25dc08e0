using System.Collections.Generic;

namespace Bang.GameLogic.Cards {
	/// <summary>
	/// Abstract class for Brown cards.
	/// </summary>
	/// <seealso cref="Card" />
	public abstract class BrownCard : Card {
		/// <summary>
		/// Executes the effect of this card, if played from the hand.
		/// </summary>
		/// <param name="player">The player.</param>
		/// <param name="targets">The targets.</param>
		public abstract void ExecuteEffect(Player player, List<Player> targets);

		/// <summary>
		/// Initializes a new instance of the <see cref="BrownCard"/> class.
		/// </summary>
		/// <see cref="Card.Card()" />
		protected BrownCard() : base() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="BrownCard"/> class.
		/// </summary>
		/// <param name="suit">The suit.</param>
		/// <param name="value">The value.</param>
		/// <param name="gameField">The game field.</param>
		/// <see cref="Card.Card(CardSuit, CardValue, GameField)" />
		/// <see cref="GameField"/>
		protected BrownCard(CardSuit suit, CardValue value, GameField gameField) : base(suit, value, gameField) { }

		/// <summary>
		/// Determines whether this instance can be used as a card in front of the specified player.
		/// </summary>
		/// <param name="player">The player.</param>
		/// <returns>
		///   <c>true</c> if this instance can be used as a card in front of the specified player; otherwise, <c>false</c>.
		/// </returns>
		/// <see cref="Card.CanBeUsedAsCardInFront(Player)" />
		/// <see cref="RulesCheckResult" />
		public sealed override RulesCheckResult CanBeUsedAsCardInFront(Player player) =>
			RulesCheckResult.CannotUseAsCardInFront;

		#region Card member overrides

		/// <summary>
		/// Plays this card from the hand of the player.
		/// The card is put into the discard deck first, then the effect of the card is executed.
		/// </summary>
		/// <param name="player">The player.</param>
		/// <param name="targets">The targets.</param>
		/// <see cref="ExecuteEffect(Player, List{Player})" />
		public sealed override void PlayFromHand(Player player, List<Player> targets) {
			// The card is discarded before its effect runs, so ExecuteEffect already finds it in
			// the discard deck. Swapping these two lines changes what the effect sees.
			this.GameField.AddToDiscardDeck(this);
			this.ExecuteEffect(player, targets);
		}

		/// <summary>
		/// Uses this instance's effect just as a card in front for its owner.
		/// </summary>
		/// <param name="player">The player.</param>
		protected sealed override void UseAsCardInFront(Player player) {
		}
		#endregion
	}
}
