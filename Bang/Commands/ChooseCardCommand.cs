/*
 * Wraps the choice of one card, given as an index into the game field's CardsToChoose list.
 * Execute forwards the index to the executor's ChooseCard, and ToAiCommandMlFeature turns it into
 * a feature row that holds the type of the chosen card.
 */
using Bang.GameLogic;
using Bang.GameLogic.Cards;

namespace Bang.Commands
{
    public class ChooseCardCommand : Command
    {
        private int _cardIndex;

        public override CommandFeatureType CommandType => CommandFeatureType.ChooseCard;

        public ChooseCardCommand(int cardIndex)
        {
            _cardIndex = cardIndex;
        }

        public override void Execute(ICommandExecutor executor)
        {
            executor.ChooseCard(_cardIndex);
        }

        public override CommandMlFeature ToAiCommandMlFeature(GameField gf)
        {
            CardType cardType = CardType.None;
            // An index outside 0..Count-1 gives CardType.None instead of throwing; with three
            // cards to choose, index 3 gives None.
            if (_cardIndex < 0 || gf.CardsToChoose.Count - 1 < _cardIndex)
            {
                cardType = CardType.None;
            }
            else
            {
                cardType = gf.CardsToChoose[_cardIndex].CardType;
            }

            return new CommandMlFeature(
                CommandType,
                cardType
            );
        }
    }
}
