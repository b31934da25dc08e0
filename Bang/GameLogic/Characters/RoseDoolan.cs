namespace Bang.GameLogic.Characters {
	/// <summary>
	/// Rose Doolan.
	/// Character - Bang!: L'Età dell'Oro.
	/// This character is passively closer by 1 move to every other player.
	/// </summary>
	/// <see cref="Character" />
	public sealed class RoseDoolan : Character {
		/// <summary>
		/// Gets the type of the character.
		/// </summary>
		/// <value>
		/// The type of the character.
		/// </value>
		/// <see cref="Character.CharacterType" />
		/// <see cref="CharacterType" />
		public override CharacterType CharacterType =>
			CharacterType.RoseDoolan;

		/// <summary>Gets the maximum health.</summary>
		/// <value>
		/// The maximum health.
		/// </value>
		/// <see cref="Character.MaxHealth" />
		public override int MaxHealth => 4;

		/// <summary>
		/// Initializes a new instance of the <see cref="RoseDoolan"/> class.
		/// </summary>
		/// <see cref="Character.Character()" />
		public RoseDoolan() : base() {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RoseDoolan"/> class.
		/// </summary>
		/// <param name="gameField">The game field.</param>
		/// <see cref="Character.Character(GameField)" />
		public RoseDoolan(GameField gameField) : base(gameField) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RoseDoolan"/> class.
		/// </summary>
		/// <param name="other">The other.</param>
		/// <param name="gf">The gf.</param>
		/// <see cref="RoseDoolan(GameField)" />
		private RoseDoolan(RoseDoolan other, GameField gf) : this(gf) {
		}

		/// <summary>
		/// Creates a snapshot of this instance.
		/// </summary>
		/// <param name="owner">The owner.</param>
		/// <param name="gameField">The game field.</param>
		/// <returns>A snapshot of the current instance.</returns>
		/// <see cref="Character.CreateSnapshot(Player, GameField)" />
		/// <see cref="RoseDoolan(RoseDoolan, GameField)" />
		public override Character CreateSnapshot(Player owner, GameField gameField) =>
			new RoseDoolan(this, gameField);

		/// <summary>
		/// Called when the Owner property gets set.
		/// </summary>
		/// <see cref="Character.Owner" />
		/// <see cref="Character.SetOwner(Player)" />
		protected override void OnOwnerSet() {
			// This lowers the distance this owner measures to other players. For example, a player
			// at distance 2 counts as 1. It runs on every owner assignment, so assigning twice
			// subtracts 2.
			this.Owner.DistanceOffsetToPlayers -= 1;
		}
	}
}
