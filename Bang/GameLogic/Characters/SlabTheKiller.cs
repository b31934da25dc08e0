using System;

using Bang.GameLogic.Cards;

namespace Bang.GameLogic.Characters {
	/// <summary>
	/// Slab The Killer.
	/// Character - Bang!: L'Età dell'Oro.
	/// This character forces the targeted player to summon 2 MISSED!
	/// instead of one, if he uses a Bang card to attack.
	/// </summary>
	/// <see cref="Character" />
	public sealed class SlabTheKiller : Character {
		/// <summary>
		/// The number of MISSED! cards the target must answer with.
		/// </summary>
		private const Int32 MISSED_NEEDED = 2;

		/// <summary>
		/// Gets the type of the character.
		/// </summary>
		/// <value>
		/// The type of the character.
		/// </value>
		/// <see cref="Character.CharacterType" />
		/// <see cref="CharacterType" />
		public override CharacterType CharacterType =>
			CharacterType.SlabTheKiller;

		/// <summary>Gets the maximum health.</summary>
		/// <value>
		/// The maximum health.
		/// </value>
		/// <see cref="Character.MaxHealth" />
		public override int MaxHealth => 4;

		/// <summary>
		/// Initializes a new instance of the <see cref="SlabTheKiller"/> class.
		/// </summary>
		/// <see cref="Character.Character()" />
		public SlabTheKiller() : base() {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SlabTheKiller"/> class.
		/// </summary>
		/// <param name="gameField">The game field.</param>
		/// <see cref="Character.Character(GameField)" />
		public SlabTheKiller(GameField gameField) : base(gameField) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SlabTheKiller"/> class.
		/// </summary>
		/// <param name="other">The other.</param>
		/// <param name="gf">The gf.</param>
		/// <see cref="SlabTheKiller(GameField)" />
		private SlabTheKiller(SlabTheKiller other, GameField gf) : this(gf) {
		}

		/// <summary>
		/// Creates a snapshot of this instance.
		/// </summary>
		/// <param name="owner">The owner.</param>
		/// <param name="gameField">The game field.</param>
		/// <returns>A snapshot of the current instance.</returns>
		/// <see cref="Character.CreateSnapshot(Player, GameField)" />
		/// <see cref="SlabTheKiller(SlabTheKiller, GameField)" />
		public override Character CreateSnapshot(Player owner, GameField gameField) =>
			new SlabTheKiller(this, gameField);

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
			// Only BANG! cards are changed; other played cards are ignored. The value is assigned
			// rather than added, so the requirement is exactly 2 whatever it was before.
			if(notification == Notification.PlayedBangCard) {
				if(notifiedBy is BangCard c) {
					c.MissesNeeded = MISSED_NEEDED;
				}
			}
		}
	}
}
