/*
 * Asks the executor to draw from the drawing deck. The command has no arguments, so its feature
 * row carries only its kind.
 */
using Bang.GameLogic;

namespace Bang.Commands
{
    public class DrawFromDrawingDeckCommand : Command
    {

        public override CommandFeatureType CommandType => CommandFeatureType.DrawFromDrawingDeck;

        public override void Execute(ICommandExecutor executor)
        {
            executor.DrawFromDrawingDeck();
        }

        public override CommandMlFeature ToAiCommandMlFeature(GameField gf)
        {
            return new CommandMlFeature(
                CommandType
            );
        }
    }
}
