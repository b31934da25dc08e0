/*
 * Contract for a card whose effect needs a missed effect to be applied.
 */
namespace Bang.GameLogic.Cards.InterfaceCards
{
    public interface IRequireMissedEffectCard
    {
        void MissedEffect();
    }
}
