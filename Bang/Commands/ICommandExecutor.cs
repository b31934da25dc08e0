/*
 * The receiver of commands: each Command subclass's Execute calls one or more of these methods
 * with the index or position it was built with.
 */
namespace Bang.Commands
{
    public interface ICommandExecutor
    {
        void ChooseAction(int actionIndex);

        void ChooseCard(int cardIndex);

        void ChooseTarget(int targetIndex);

        void DiscardFromHand(int cardIndex);

        void DrawFromDrawingDeck();

        void EndTurn();

        void PlayCardFromHand(int cardIndex);

        void UseCardInFront(int cardIndex);

        void UseCharacterAbility();

        void ConfirmGameOver();
    }
}
