/*
 * Abstract renegade AI that adds nothing to the shared behaviour.
 */
using Bang.GameLogic;
using Bang.GameLogic.Cards;

namespace Bang.Ai
{
    public abstract class IfElseRenegadeAi : IfElseBangAi
    {
    }
}
