namespace Bang.GameLogic.Characters {
	/// <summary>
	/// No Character.
	/// </summary>
	/// <see cref="Character" />
	public class NoCharacter : Character {
		/// <summary>
		/// Gets the type of the character.
		/// </summary>
		/// <value>
		/// The type of the character.
		/// </value>
		/// <see cref="Character.CharacterType" />
		/// <see cref="CharacterType" />
		public override CharacterType CharacterType =>
			CharacterType.None;

		/// <summary>Gets the maximum health.</summary>
		/// <value>
		/// The maximum health.
		/// </value>
		/// <see cref="Character.MaxHealth" />
		public override int MaxHealth => 4;

		/// <summary>
		/// Initializes a new instance of the <see cref="NoCharacter"/> class.
		/// </summary>
		/// <see cref="Character.Character()" />
		public NoCharacter() : base() {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="NoCharacter"/> class.
		/// </summary>
		/// <param name="gameField">The game field.</param>
		/// <see cref="Character.Character(GameField)" />
		public NoCharacter(GameField gameField) : base(gameField) {
		}

		/// <summary>Initializes a new instance of the <see cref="NoCharacter"/> class.</summary>
		/// <param name="other">The other.</param>
		public NoCharacter(NoCharacter other) : this(other.GameField) {
		}

		/// <summary>
		/// Creates a snapshot of this instance.
		/// </summary>
		/// <param name="owner">The owner.</param>
		/// <param name="gameField">The game field.</param>
		/// <returns>A snapshot of the current instance.</returns>
		/// <see cref="Character.CreateSnapshot(Player, GameField)" />
		/// <see cref="NoCharacter(NoCharacter)" />
		public override Character CreateSnapshot(Player owner, GameField gameField) =>
			new NoCharacter(this);
	}
}
