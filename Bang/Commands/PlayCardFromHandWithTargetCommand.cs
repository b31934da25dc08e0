/*
 * Combines playing a hand card with choosing its target. Execute calls PlayCardFromHand and then
 * ChooseTarget on the executor. The ML feature carries both the card type and the target seat
 * relative to the current player, built as in the single-purpose card and target commands.
 */
using Bang.GameLogic;
using Bang.GameLogic.Cards;

namespace Bang.Commands
{
    public class PlayCardFromHandWithTargetCommand : Command
    {
        private int _cardIndex;
        private int _targetPosition;

        public override CommandFeatureType CommandType => CommandFeatureType.PlayCardFromHandWithTarget;

        public PlayCardFromHandWithTargetCommand(int cardIndex, int targetPosition)
        {
            _cardIndex = cardIndex;
            _targetPosition = targetPosition;
        }

        public override void Execute(ICommandExecutor executor)
        {
            // These are two separate calls, in this order, so the executor sees a card play
            // followed by a target choice, just as if two commands had been sent.
            executor.PlayCardFromHand(_cardIndex);
            executor.ChooseTarget(_targetPosition);
        }

        public override CommandMlFeature ToAiCommandMlFeature(GameField gf)
        {
            CardType cardType = CardType.None;
            // An invalid card index only blanks the card type to None; the target is still checked
            // and encoded.
            if (_cardIndex < 0 || gf.CurrentPlayer.CardsInHand.Count - 1 < _cardIndex)
            {
                cardType = CardType.None;
            }
            else
            {
                cardType = gf.CurrentPlayer.CardsInHand[_cardIndex].CardType;
            }

            // An invalid seat keeps the card type but leaves the target at the -1 sentinel.
            if (_targetPosition < 0 || gf.Players.Count - 1 < _targetPosition)
            {
                return new CommandMlFeature(
                    CommandType,
                    cardType
                );
            }

            int cp = gf.CurrentPlayerPosition;
            if (cp <= _targetPosition)
            {
                return new CommandMlFeature(
                    CommandType, 
                    cardType,
                    _targetPosition - cp
                );
            }
            else
            {
                // Wraps around the table: with 4 players, current seat 2 and target 0, the result
                // is 3 - 2 + 0 + 1 = 2.
                int lastPos = gf.Players.Count - 1;
                return new CommandMlFeature(
                    CommandType,
                    cardType,
                    lastPos - cp + _targetPosition + 1
                );
            }
        }
    }
}
