/*
 * Contract for a card whose effect needs a Bang card to be played.
 */
namespace Bang.GameLogic.Cards.InterfaceCards
{
    public interface IRequirePlayingBangCard
    {
        void PlayBangCard();
    }
}
