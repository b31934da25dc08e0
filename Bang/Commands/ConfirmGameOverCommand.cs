/*
 * Passes a game-over confirmation to the executor. Its feature row is tagged NotSupported and has
 * no card, target or action.
 */
using Bang.GameLogic;

namespace Bang.Commands
{
    public class ConfirmGameOverCommand : Command
    {

        public override CommandFeatureType CommandType => CommandFeatureType.NotSupported;

        public override void Execute(ICommandExecutor executor)
        {
            executor.ConfirmGameOver();
        }

        public override CommandMlFeature ToAiCommandMlFeature(GameField gf)
        {
            return new CommandMlFeature(
                CommandType
            );
        }
    }
}
