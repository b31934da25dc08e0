/*
 * A character whose ability, usable only at the start of a standard turn, replaces the normal draw
 * with a choice of two actions from the shared choose-action base: drawing the first card from
 * another player, or drawing two cards from the draw pile.
 */
using System.Collections.Generic;
using Bang.GameLogic.GameFlowControllers;

namespace Bang.GameLogic.Characters
{
    public sealed class JesseJones : ChooseActionAbilityCharacter
    {
        private List<GameAction> _actions;
        private int _chosenAction;

        public override CharacterType CharacterType => CharacterType.JesseJones;
        public override int MaxHealth => 4;
        
        public override GameFlowControllerType ControllerType => GameFlowControllerType.JesseJonesCharacter;

        public JesseJones() {}

        public JesseJones(GameField gameField) : base(gameField) {}

        JesseJones(JesseJones other, GameField gf) : this(gf) {}

        public override Character CreateSnapshot(Player owner, GameField gameField)
        {
            return new JesseJones(this, gameField);
        }

        public override IGameFlowController CreateControllerSnapshot(GameField gameField)
        {
            return new JesseJones(this, gameField);
        }

        public override bool CanUseAbility()
        {
            // This matches the phase in which StandardGameFlowController allows the normal draw,
            // so the choice takes the draw's place.
            return GameField.TurnPhase == TurnPhase.Start && GameField.StandardGameFlowActive();
        }

        /// <summary>
        /// A new list of action objects is built on every read, each bound to the current game
        /// field. The choice at index 0, which also runs on end of turn, is the draw from another
        /// player.
        /// </summary>
        protected sealed override List<GameAction> Actions => new()
        {
            new DrawFirstCardFromAnotherPlayerGameAction(GameField),
            new DrawTwoCardsFromDrawingDeckGameAction(GameField)
        };
    }
}
