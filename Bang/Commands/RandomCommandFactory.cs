/*
 * Builds a random command for a game field. Create picks one of ten creation lambdas with equal
 * chance. That lambda then draws any index it needs from the current sizes of the field's lists,
 * without checking whether the command is legal now.
 */
using Bang.GameLogic;
using System;
using System.Collections.Generic;

namespace Bang.Commands
{
    public static class RandomCommandFactory
    {
        /// <summary>
        /// One generator serves both the choice of lambda and the indexes drawn inside it.
        /// </summary>
        private static Random s_random = new Random();
        /// <summary>
        /// Random.Next(n) returns 0..n-1, so indexes fall inside each list. With an empty list,
        /// Next(0) returns 0, which the commands' feature code treats as out of range.
        /// </summary>
        private static List<Func<GameField, Command>> _commandCreationMethods = new List<Func<GameField, Command>>()
        {
            gf => new ChooseGameActionCommand(s_random.Next(gf.GameActionsToChoose.Count)),
            gf => new ChooseCardCommand(s_random.Next(gf.CardsToChoose.Count)),
            gf => new ChooseTargetCommand(s_random.Next(gf.Players.Count)),
            gf => new ConfirmGameOverCommand(),
            gf => new DiscardFromHandCommand(s_random.Next(gf.CurrentPlayer.CardsInHand.Count)),
            gf => new DrawFromDrawingDeckCommand(),
            gf => new EndTurnCommand(),
            gf => new PlayCardFromHandCommand(s_random.Next(gf.CurrentPlayer.CardsInHand.Count)),
            gf => new UseCardInFrontCommand(s_random.Next(gf.CurrentPlayer.CardsInFront.Count)),
            gf => new UseCharacterAbilityCommand(),
        };

        public static Command Create(GameField gf)
        {
            // Each of the ten entries is equally likely, whatever the game state.
            int index = s_random.Next(_commandCreationMethods.Count);
            return _commandCreationMethods[index](gf);
        }
    }
}
