/*
 * Stages of a game session, numbered in the order lobby, character choice, play, with Invalid as
 * zero.
 */
namespace Bang.GameLogic
{
    public enum GamePhase : int
    {
        Invalid = 0,
        WaitingInLobby = 1,
        CharacterChoice = 2,
        Playing = 3
    }
}
