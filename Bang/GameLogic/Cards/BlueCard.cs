using System.Collections.Generic;

namespace Bang.GameLogic.Cards {
	/// <summary>
	/// Abstract class containing common methods and fields for
	/// the "Blue" cards in the game.
	/// Blue cards are cards that a player can have in front of him.
	/// </summary>
	/// <seealso cref="Card" />
	public abstract class BlueCard : Card {
		/// <summary>
		/// Gets the target.
		/// </summary>
		/// <value>
		/// The target.
		/// </value>
		/// <see cref="Card.Target" />
		/// <see cref="Card.TargetType" />
		public override TargetType Target => TargetType.Player;

		/// <summary>Gets the owner.</summary>
		/// <value>
		/// The owner.
		/// </value>
		protected Player Owner { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="BlueCard"/> class.
		/// </summary>
		/// <see cref="Card.Card()" />
		protected BlueCard() : base() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="BlueCard"/> class.
		/// </summary>
		/// <param name="suit">The suit.</param>
		/// <param name="value">The value.</param>
		/// <param name="gameField">The game field.</param>
		/// <see cref="Card.Card(CardSuit, CardValue, GameField)" />
		/// <see cref="GameField"/>
		protected BlueCard(CardSuit suit, CardValue value, GameField gameField) : base(suit, value, gameField) { }

		/// <summary>
		/// Determines whether this instance can be used as a card in front of the specified player.
		/// </summary>
		/// <param name="player">The player.</param>
		/// <returns>
		///   <c>true</c> if this instance can be used as a card in front of the specified player; otherwise, <c>false</c>.
		/// </returns>
		/// <see cref="Card.CanBeUsedAsCardInFront(Player)" />
		/// <see cref="RulesCheckResult" />
		public override RulesCheckResult CanBeUsedAsCardInFront(Player player) =>
			RulesCheckResult.CannotUseAsCardInFront;

		/// <summary>
		/// Determines whether the card can be played.
		/// This method is raised when the player wants to use the card as a card from his hand.
		/// </summary>
		/// <param name="player">The player.</param>
		/// <param name="targets">The targets.</param>
		/// <returns>
		/// <c>true</c> if this instance can be played by the specified player; otherwise, <c>false</c>.
		/// </returns>
		/// <see cref="Card.CheckRulesBeforePlayingFromHand(Player, List{Player})" />
		/// <see cref="RulesCheckResult" />
		public override RulesCheckResult CheckRulesBeforePlayingFromHand(Player player, List<Player> targets) {
			// Only targets[0] is checked, so an empty list throws. Cards of the same CardType
			// cannot both be in front of one player.
			foreach(Card c in targets[0].CardsInFront) {
				if(c.CardType == this.CardType) {
					return RulesCheckResult.CannotHaveSameCardInFrontTwice;
				}
			}
			return RulesCheckResult.Ok;
		}

		#region Card member overrides

		/// <summary>
		/// Plays this card from the hand of the player.
		/// Adds this card in front of the target.
		/// </summary>
		/// <param name="player">The player.</param>
		/// <param name="targets">The targets.</param>
		/// <see cref="Card.PlayFromHand(Player, List{Player})" />
		public sealed override void PlayFromHand(Player player, List<Player> targets) {
			// Added through the event method, so BeforeAddedInFront sets Owner.
			targets[0].AddCardInFrontAndTriggerEvent(this);
		}

		/// <summary>
		/// Called before this card is added in front of the specified player.
		/// </summary>
		/// <param name="player">The player.</param>
		/// <see cref="Card.BeforeAddedInFront(Player)" />
		public override void BeforeAddedInFront(Player player) {
			// Owner is set only while the card is in front of a player, and is null otherwise.
			this.Owner = player;
		}

		/// <summary>
		/// Called before this card is removed from in front of the specified player.
		/// </summary>
		/// <param name="player">The player.</param>
		/// <see cref="Card.BeforeRemovedFromInFront(Player)" />
		public override void BeforeRemovedFromInFront(Player player) {
			// Cleared on removal, so a discarded card no longer points at its former owner.
			this.Owner = null;
		}

		/// <summary>
		/// Uses this instance's effect just as a card in front for its owner.
		/// This method does nothing by default.
		/// </summary>
		/// <param name="player">The player.</param>
		/// <see cref="Card.UseAsCardInFront(Player)" />
		protected override void UseAsCardInFront(Player player) {
		}
		#endregion
	}
}
