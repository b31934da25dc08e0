/*
 * Asks the executor to use the current character's ability. The command has no arguments, so its
 * feature row carries only its kind.
 */
using Bang.GameLogic;

namespace Bang.Commands
{
    public class UseCharacterAbilityCommand : Command
    {

        public override CommandFeatureType CommandType => CommandFeatureType.UseCharacterAbility;

        public override void Execute(ICommandExecutor executor)
        {
            executor.UseCharacterAbility();
        }

        public override CommandMlFeature ToAiCommandMlFeature(GameField gf)
        {
            return new CommandMlFeature(
                CommandType
            );
        }
    }
}
