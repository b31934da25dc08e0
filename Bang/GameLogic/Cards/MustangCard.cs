/*
 * A blue card that raises its holder's DistanceOffsetFromPlayers by one while it lies in front of
 * them. The offset is added when the card enters and taken back when it leaves.
 */
namespace Bang.GameLogic.Cards
{
    public sealed class MustangCard : BlueCard
    {
        #region ICard properties

        public override TargetType Target => TargetType.Player;

        public override CardType CardType => CardType.Mustang;

        #endregion ICard properties

        #region Constructors

        public MustangCard()
        { }

        public MustangCard(CardSuit suit, CardValue value, GameField gameField)
            : base(suit, value, gameField)
        { }

        private MustangCard(MustangCard other, GameField gameField)
            : this(other.Suit, other.Value, gameField)
        { }

        #endregion Constructors

        public override Card CreateSnapshot(GameField gameField)
        {
            return new MustangCard(this, gameField);
        }

        /// <summary>
        /// The two hooks are paired, so a player's offset goes 0, then 1 on entry, then back to 0
        /// on removal; changing one without the other leaves the offset drifting.
        /// </summary>
        public override void BeforeRemovedFromInFront(Player player)
        {
            base.BeforeRemovedFromInFront(player);

            player.DistanceOffsetFromPlayers -= 1;
        }

        public override void BeforeAddedInFront(Player player)
        {
            player.DistanceOffsetFromPlayers += 1;
        }
    }
}
