/*
 * Makes the executor pick a player by absolute seat position. For the ML feature, that seat is
 * restated relative to the current player, counting forward around the table and wrapping past the
 * last seat.
 */
using Bang.GameLogic;

namespace Bang.Commands
{
    public class ChooseTargetCommand : Command
    {
        private int _targetPosition;

        public override CommandFeatureType CommandType => CommandFeatureType.ChooseTarget;

        public ChooseTargetCommand(int targetPosition)
        {
            _targetPosition = targetPosition;
        }

        public override void Execute(ICommandExecutor executor)
        {
            executor.ChooseTarget(_targetPosition);
        }

        public override CommandMlFeature ToAiCommandMlFeature(GameField gf)
        {
            // An invalid seat gives a feature with no target, so RelativeTargetPosition stays at
            // the -1 sentinel.
            if (_targetPosition < 0 || gf.Players.Count - 1 < _targetPosition)
            {
                return new CommandMlFeature(
                    CommandType
                );
            }

            int cp = gf.CurrentPlayerPosition;
            // A seat at or after the current one is a plain difference: with current seat 1 and
            // target 3, the result is 2.
            if (cp <= _targetPosition)
            {
                return new CommandMlFeature(
                    CommandType,
                    _targetPosition - cp
                );
            }
            else
            {
                // A seat before the current one wraps around. With 5 players, current seat 3 and
                // target 1, the result is 4 - 3 + 1 + 1 = 3.
                int lastPos = gf.Players.Count - 1;
                return new CommandMlFeature(
                    CommandType,
                    lastPos - cp + _targetPosition + 1
                );
            }
        }
    }
}
