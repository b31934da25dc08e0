/*
 * Base for weapons that set the holder's WeaponRange while the weapon lies in front. Adding a
 * weapon first discards the first weapon already in front, then applies this card's Range;
 * removing one resets the range to 1.
 */
using Bang.GameLogic.Cards.InterfaceCards;
using Bang.GameLogic.GameFlowControllers;

namespace Bang.GameLogic.Cards
{
    public abstract class WeaponCard : BlueCard
    {
        public abstract int Range { get; }

        protected WeaponCard()
        {
        }

        protected WeaponCard(CardSuit suit, CardValue value, GameField gameField) 
            : base(suit, value, gameField)
        {
        }

        public override void BeforeRemovedFromInFront(Player player)
        {
            base.BeforeRemovedFromInFront(player);
            // With no weapon in front, the holder's range goes back to 1.
            player.WeaponRange = 1;
        }

        public override void BeforeAddedInFront(Player player)
        {
            base.BeforeAddedInFront(player);

            for (var i = 0; i < player.CardsInFront.Count; ++i)
            {
                if (player.CardsInFront[i] is WeaponCard)
                {
                    GameField.AddToDiscardDeck(player.CardsInFront[i]);
                    player.RemoveCardInFrontAndTriggerEvent(i);
                    // The loop stops after the first weapon found, so each addition replaces at
                    // most one earlier weapon.
                    break;
                }
            }

            // The range is applied after the old weapon is removed, so that removal's reset to 1
            // does not overwrite it.
            player.WeaponRange = Range;
        }
    }
}
