using System;

using Bang.GameLogic.Cards;

namespace Bang.GameLogic.Characters {
	/// <summary>
	/// Suzy Lafayette.
	/// Character - Bang!: L'Età dell'Oro.
	/// This character draws a card from the top of the drawing deck,
	/// instantly, every time she is left with 0 cards in her hand.
	/// </summary>
	/// <see cref="Character" />
	public sealed class SuzyLafayette : Character {
		/// <summary>
		/// Gets the type of the character.
		/// </summary>
		/// <value>
		/// The type of the character.
		/// </value>
		/// <see cref="Character.CharacterType" />
		/// <see cref="CharacterType" />
		public override CharacterType CharacterType =>
			CharacterType.SuzyLafayette;

		/// <summary>Gets the maximum health.</summary>
		/// <value>
		/// The maximum health.
		/// </value>
		/// <see cref="Character.MaxHealth" />
		public override int MaxHealth => 4;

		/// <summary>
		/// Initializes a new instance of the <see cref="SuzyLafayette"/> class.
		/// </summary>
		/// <see cref="Character.Character()" />
		public SuzyLafayette() : base() {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SuzyLafayette"/> class.
		/// </summary>
		/// <param name="gameField">The game field.</param>
		/// <see cref="Character.Character(GameField)" />
		public SuzyLafayette(GameField gameField) : base(gameField) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SuzyLafayette"/> class.
		/// </summary>
		/// <param name="other">The other.</param>
		/// <param name="gf">The gf.</param>
		/// <see cref="SuzyLafayette(GameField)" />
		private SuzyLafayette(SuzyLafayette other, GameField gf) : this(gf) {
		}

		/// <summary>
		/// Creates a snapshot of this instance.
		/// </summary>
		/// <param name="owner">The owner.</param>
		/// <param name="gameField">The game field.</param>
		/// <returns>A snapshot of the current instance.</returns>
		/// <see cref="Character.CreateSnapshot(Player, GameField)" />
		/// <see cref="SuzyLafayette(SuzyLafayette, GameField)" />
		public override Character CreateSnapshot(Player owner, GameField gameField) =>
			new SuzyLafayette(this, gameField);

		/// <summary>
		/// Notifies the specified with the passed data.
		/// </summary>
		/// <param name="notification">The notification.</param>
		/// <param name="notifiedBy">The object which has notified the event.</param>
		/// <param name="data">The data.</param>
		/// <see cref="Notification" />
		/// <see cref="Card.Notify(Notification, Object, Object[])" />
		/// <see cref="Character.Notify(Notification, Object, Object[])" />
		/// <see cref="GameFieldEvents.AddNotification(Notification, Object, Object)" />
		/// <see cref="GameFieldEvents.AddNotification(Notification, Object, Object, Object)" />
		/// <see cref="GameFieldEvents.AddNotification(Notification, Object, Object, Object, Object)" />
		/// <see cref="GameFieldEvents.AddNotification(Notification, Object, Object, Object, Object, Object)" />
		/// <see cref="GameFieldEvents.AddNotification(Notification, Object, params Object[])" />
		public override void Notify(Notification notification, Object notifiedBy, params Object[] data) {
			// The hand is checked again here, because cards may have been added since the
			// EmptyHand notification was raised.
			if(notification == Notification.EmptyHand) {
				// A dead owner draws nothing. Each notification adds exactly one card.
				if(this.Owner.CurrentHealth > 0 && this.Owner.CardsInHand.Count == 0 &&
						!(this.GameField.SpecialGameFlowController is DuelCard)) {
					//In case of a Duel, the loser draws a card first
					Card c = this.GameField.DrawCard();
					this.Owner.CardsInHand.Add(c);
				}
			}
		}
	}
}
