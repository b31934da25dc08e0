/*
 * Wraps discarding one card, given as an index into the current player's hand. Execute forwards
 * the index to DiscardFromHand, and the ML feature records the type of the discarded card.
 */
using Bang.GameLogic;
using Bang.GameLogic.Cards;

namespace Bang.Commands
{
    public class DiscardFromHandCommand : Command
    {
        private int _cardIndex;

        public override CommandFeatureType CommandType => CommandFeatureType.DiscardFromHand;

        public DiscardFromHandCommand(int cardIndex)
        {
            _cardIndex = cardIndex;
        }

        public override void Execute(ICommandExecutor executor)
        {
            executor.DiscardFromHand(_cardIndex);
        }

        public override CommandMlFeature ToAiCommandMlFeature(GameField gf)
        {
            CardType cardType = CardType.None;
            // An index outside the current player's hand gives CardType.None; with an empty hand,
            // every index does.
            if (_cardIndex < 0 || gf.CurrentPlayer.CardsInHand.Count - 1 < _cardIndex)
            {
                cardType = CardType.None;
            }
            else
            {
                cardType = gf.CurrentPlayer.CardsInHand[_cardIndex].CardType;
            }

            return new CommandMlFeature(
                CommandType,
                cardType
            );
        }
    }
}
