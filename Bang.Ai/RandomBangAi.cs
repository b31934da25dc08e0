/*
 * A baseline AI that picks uniformly at random among the commands from GetAllValidCommands and
 * among the offered characters. It keeps no game state, so restarts, rule-violation feedback and
 * field updates do nothing.
 */
using System;
using System.Collections.Generic;
using Bang.Commands;
using Bang.GameLogic;
using Bang.GameLogic.Characters;
using Bang.GameLogic.Roles;
using Random = System.Random;

namespace Bang.Ai
{
    /// <summary>
    /// Picks a random command among all valid ones and a random character.
    /// </summary>
    public class RandomBangAi : BangAi
    {
        public RandomBangAi()
        {
            _random = new Random();
        }
        
        /// <summary>
        /// A fixed seed gives the same sequence of choices for the same inputs, which makes games
        /// repeatable.
        /// </summary>
        public RandomBangAi(int seed)
        {
            _random = new Random(seed);
        }

        public override void OnLastReactionAgainstRules(RulesCheckResult reason)
        {
        }

        public override void Restart()
        {
        }

        public override Command GetReactionToGameField(GameField gameField)
        {
            List<Command> allValidCommands = GetAllValidCommands(gameField);
            // Next(n) returns a value from 0 to n - 1. With no valid commands it returns 0, and
            // the indexing below then throws.
            int i = _random.Next(allValidCommands.Count);

            return allValidCommands[i];
        }

        public override int ChooseCharacter(List<CharacterType> characters, RoleType role)
        {
            // Returns an index into the list, not a character.
            return _random.Next(characters.Count);
        }

        public override void ReceiveCurrentGameField(GameField gameField)
        {
        }

        private Random _random;
    }
}
