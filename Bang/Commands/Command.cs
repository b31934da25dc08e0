/*
 * Base for commands: each reports a feature type, runs through an executor and can build a
 * CommandMlFeature from a game field.
 */
using Bang.GameLogic;

namespace Bang.Commands
{
    public abstract class Command
    {
        public abstract CommandFeatureType CommandType { get; }

        public abstract void Execute(ICommandExecutor executor);

        public abstract CommandMlFeature ToAiCommandMlFeature(GameField gf);
    }
}
