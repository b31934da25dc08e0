/*
 * Wraps the choice of one game action, given as an index into the field's GameActionsToChoose
 * list. Execute forwards the index to the executor's ChooseAction, and the ML feature records the
 * type of the chosen action.
 */
using Bang.GameLogic;
using Bang.GameLogic.Cards;

namespace Bang.Commands
{
    public class ChooseGameActionCommand : Command
    {
        private int _actionIndex;

        public override CommandFeatureType CommandType => CommandFeatureType.ChooseGameAction;

        public ChooseGameActionCommand(int actionIndex)
        {
            _actionIndex = actionIndex;
        }

        public override void Execute(ICommandExecutor executor)
        {
            executor.ChooseAction(_actionIndex);
        }

        public override CommandMlFeature ToAiCommandMlFeature(GameField gf)
        {
            GameActionType gameActionType;
            // A negative index, or one at or past Count, is encoded as GameActionType.None, so
            // building the feature never throws on an index that is out of range.
            if (_actionIndex < 0 || gf.GameActionsToChoose.Count - 1 < _actionIndex)
            {
                gameActionType = GameActionType.None;
            }
            else 
            {
                gameActionType = gf.GameActionsToChoose[_actionIndex].ActionType;
            }

            return new CommandMlFeature(
                CommandType,
                gameActionType
            );
        }
    }
}
