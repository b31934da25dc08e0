/*
 * Asks the executor to end the turn. The feature row holds only the command kind, with no card,
 * target or action.
 */
using Bang.GameLogic;

namespace Bang.Commands
{
    public class EndTurnCommand : Command
    {

        public override CommandFeatureType CommandType => CommandFeatureType.EndTurn;

        public override void Execute(ICommandExecutor executor)
        {
            executor.EndTurn();
        }

        public override CommandMlFeature ToAiCommandMlFeature(GameField gf)
        {
            return new CommandMlFeature(
                CommandType
            );
        }
    }
}
