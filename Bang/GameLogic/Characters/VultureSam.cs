using System;

using Bang.GameLogic.Cards;

namespace Bang.GameLogic.Characters {
	/// <summary>
	/// Vulture Sam.
	/// Character - Bang!: L'Età dell'Oro.
	/// This character retrieves the hand and the cards in front
	/// of every player that gets killed by another character (rather
	/// than eliminated as a consequence of rules).
	/// </summary>
	/// <see cref="Character" />
	public sealed class VultureSam : Character {
		/// <summary>
		/// Gets the type of the character.
		/// </summary>
		/// <value>
		/// The type of the character.
		/// </value>
		/// <see cref="Character.CharacterType" />
		/// <see cref="CharacterType" />
		public override CharacterType CharacterType =>
			CharacterType.VultureSam;

		/// <summary>Gets the maximum health.</summary>
		/// <value>
		/// The maximum health.
		/// </value>
		/// <see cref="Character.MaxHealth" />
		public override int MaxHealth => 4;

		/// <summary>
		/// Initializes a new instance of the <see cref="VultureSam"/> class.
		/// </summary>
		/// <see cref="Character.Character()" />
		public VultureSam() : base() {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="VultureSam"/> class.
		/// </summary>
		/// <param name="gameField">The game field.</param>
		/// <see cref="Character.Character(GameField)" />
		public VultureSam(GameField gameField) : base(gameField) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="VultureSam"/> class.
		/// </summary>
		/// <param name="other">The other.</param>
		/// <param name="gf">The gf.</param>
		/// <see cref="VultureSam(GameField)" />
		private VultureSam(VultureSam other, GameField gf) : this(gf) {
		}

		/// <summary>
		/// Creates a snapshot of this instance.
		/// </summary>
		/// <param name="owner">The owner.</param>
		/// <param name="gameField">The game field.</param>
		/// <returns>A snapshot of the current instance.</returns>
		/// <see cref="Character.CreateSnapshot(Player, GameField)" />
		/// <see cref="VultureSam(VultureSam, GameField)" />
		public override Character CreateSnapshot(Player owner, GameField gameField) =>
			new VultureSam(this, gameField);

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
			// The dead player is expected in data[0]. A notification with no data is ignored.
			if(notification == Notification.PlayerDied && data.Length > 0) {
				Player p = data[0] as Player;
				// The owner's own death takes nothing. Players are matched by their position in
				// the game field.
				if(p != null && this.Owner.PositionInGameField != p.PositionInGameField) {
					// Always index 0, because each removal shifts the list. Cards in front are
					// removed through the event method, so their removal hooks run.
					while(p.CardsInFront.Count > 0) {
						// Each card is added to the owner's hand before it is removed from the
						// dead player.
						this.Owner.CardsInHand.Add(p.CardsInFront[0]);
						p.RemoveCardInFrontAndTriggerEvent(0);
					}
					// Hand cards are moved directly, with no removal event.
					while(p.CardsInHand.Count > 0) {
						this.Owner.CardsInHand.Add(p.CardsInHand[0]);
						p.CardsInHand.RemoveAt(0);
					}
				}
			}
		}
	}
}
