using System;
using Bang.GameLogic.Cards;

namespace Bang.GameLogic.Characters {
	/// <summary>
	/// Willy The Kid.
	/// Character - Bang!: L'Età dell'Oro.
	/// This character allows himself to play an unlimited number of BANG! cards.
	/// </summary>
	/// <see cref="Character" />
	public sealed class WillyTheKid : Character {
		/// <summary>
		/// Gets the type of the character.
		/// </summary>
		/// <value>
		/// The type of the character.
		/// </value>
		/// <see cref="Character.CharacterType" />
		/// <see cref="CharacterType" />
		public override CharacterType CharacterType =>
			CharacterType.WillyTheKid;

		/// <summary>Gets the maximum health.</summary>
		/// <value>
		/// The maximum health.
		/// </value>
		/// <see cref="Character.MaxHealth" />
		public override int MaxHealth => 4;

		/// <summary>
		/// Initializes a new instance of the <see cref="WillyTheKid"/> class.
		/// </summary>
		/// <see cref="Character.Character()" />
		public WillyTheKid() : base() {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="WillyTheKid"/> class.
		/// </summary>
		/// <param name="gameField">The game field.</param>
		/// <see cref="Character.Character(GameField)" />
		public WillyTheKid(GameField gameField) : base(gameField) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="WillyTheKid"/> class.
		/// </summary>
		/// <param name="other">The other.</param>
		/// <param name="gf">The gf.</param>
		/// <see cref="WillyTheKid(GameField)" />
		private WillyTheKid(WillyTheKid other, GameField gf) : this(gf) {
		}

		/// <summary>
		/// Creates a snapshot of this instance.
		/// </summary>
		/// <param name="owner">The owner.</param>
		/// <param name="gameField">The game field.</param>
		/// <returns>A snapshot of the current instance.</returns>
		/// <see cref="Character.CreateSnapshot(Player, GameField)" />
		/// <see cref="WillyTheKid(WillyTheKid, GameField)" />
		public override Character CreateSnapshot(Player owner, GameField gameField) =>
			new WillyTheKid(this, gameField);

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
			if(notification == Notification.PlayedBangCard) {
				// The permission is restored after each BANG! played, so the allowance never runs out.
				this.Owner.TemporaryTurnState.CanPlayBang = true;
			}
		}
	}
}
