/*
 * Wraps using one card that lies in front of the current player, by index. Execute forwards the
 * index to UseCardInFront, and the ML feature records that card's type.
 */
using Bang.GameLogic;
using Bang.GameLogic.Cards;

namespace Bang.Commands
{
    public class UseCardInFrontCommand : Command
    {
        private int _cardIndex;

        public override CommandFeatureType CommandType => CommandFeatureType.UseCardInFront;

        public UseCardInFrontCommand(int cardIndex)
        {
            _cardIndex = cardIndex;
        }

        public override void Execute(ICommandExecutor executor)
        {
            executor.UseCardInFront(_cardIndex);
        }

        public override CommandMlFeature ToAiCommandMlFeature(GameField gf)
        {
            CardType cardType = CardType.None;
            // The index is checked against CardsInFront, not the hand; when it is out of range,
            // the card type is None.
            if (_cardIndex < 0 || gf.CurrentPlayer.CardsInFront.Count - 1 < _cardIndex)
            {
                cardType = CardType.None;
            }
            else
            {
                cardType = gf.CurrentPlayer.CardsInFront[_cardIndex].CardType;
            }

            return new CommandMlFeature(
                CommandType,
                cardType
            );
        }
    }
}
