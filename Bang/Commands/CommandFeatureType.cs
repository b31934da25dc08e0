/*
 * Numbers each command kind for the ML feature row. CommandMlFeature writes out these integer
 * values, and ConfirmGameOverCommand reports NotSupported.
 */
namespace Bang.Commands
{
    public enum CommandFeatureType : int
    {
        NotSupported = 0,
        ChooseCard = 1,
        ChooseGameAction = 2,
        ChooseTarget = 3,
        DiscardFromHand = 4,
        DrawFromDrawingDeck = 5,
        EndTurn = 6,
        PlayCardFromHand = 7,
        PlayCardFromHandWithTarget = 8,
        UseCardInFront = 9,
        UseCharacterAbility = 10
    }
}
