namespace Bang.GameLogic.Characters {
	/// <summary>
	/// Paul Regret
	/// Character - Bang!: L'Età dell'Oro.
	/// This character is passively further by 1 move from every other player.
	/// </summary>
	/// <see cref="Character" />
	public sealed class PaulRegret : Character {
		/// <summary>
		/// Gets the type of the character.
		/// </summary>
		/// <value>
		/// The type of the character.
		/// </value>
		/// <see cref="Character.CharacterType" />
		/// <see cref="CharacterType" />
		public override CharacterType CharacterType =>
			CharacterType.PaulRegret;

		/// <summary>Gets the maximum health.</summary>
		/// <value>
		/// The maximum health.
		/// </value>
		/// <see cref="Character.MaxHealth" />
		public override int MaxHealth => 3;

		/// <summary>
		/// Initializes a new instance of the <see cref="PaulRegret"/> class.
		/// </summary>
		/// <see cref="Character.Character()" />
		public PaulRegret() : base() {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PaulRegret"/> class.
		/// </summary>
		/// <param name="gameField">The game field.</param>
		/// <see cref="Character.Character(GameField)" />
		public PaulRegret(GameField gameField) : base(gameField) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PaulRegret"/> class.
		/// </summary>
		/// <param name="other">The other.</param>
		/// <param name="gf">The gf.</param>
		/// <see cref="PaulRegret(GameField)" />
		private PaulRegret(PaulRegret other, GameField gf) : this(gf) {
		}

		/// <summary>
		/// Creates a snapshot of this instance.
		/// </summary>
		/// <param name="owner">The owner.</param>
		/// <param name="gameField">The game field.</param>
		/// <returns>A snapshot of the current instance.</returns>
		/// <see cref="Character.CreateSnapshot(Player, GameField)" />
		/// <see cref="PaulRegret(PaulRegret, GameField)" />
		public override Character CreateSnapshot(Player owner, GameField gameField) =>
			new PaulRegret(this, gameField);

		/// <summary>
		/// Called when the Owner property gets set.
		/// </summary>
		/// <see cref="Character.Owner" />
		/// <see cref="Character.SetOwner(Player)" />
		protected override void OnOwnerSet() {
			// This raises the distance that other players measure to this owner. For example, a
			// neighbour at distance 1 counts him at 2. It runs on every owner assignment, so
			// assigning twice adds 2.
			this.Owner.DistanceOffsetFromPlayers += 1;
		}
	}
}
