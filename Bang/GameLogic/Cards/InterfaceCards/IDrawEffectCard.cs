/*
 * Contract for a card that acts on another card drawn for an effect.
 */
namespace Bang.GameLogic.Cards.InterfaceCards
{
    public interface IDrawEffectCard
    {
        void UseForDrawEffect(Card card);
    }
}
