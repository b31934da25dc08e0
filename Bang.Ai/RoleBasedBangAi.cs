/*
 * Passes every decision to whichever AI _mainAi holds. Until ChooseCharacter runs, that is a
 * RandomBangAi made in the constructor. ChooseCharacter then swaps in the AI for the given role,
 * so it has to come before the role AI can see game fields, requests for reactions or rule
 * feedback. Restart is the only call that goes to every held AI.
 */
using System.Collections.Generic;
using Bang.Commands;
using Bang.GameLogic;
using Bang.GameLogic.Characters;
using Bang.GameLogic.Roles;

namespace Bang.Ai
{
    /// <summary>
    /// Uses an Ai depending on player's role. The Ai for the role is picked when
    /// the character is chosen.
    /// </summary>
    public class RoleBasedBangAi : BangAi
    {
        public RoleBasedBangAi(BangAi sheriffAi,
            BangAi viceAi,
            BangAi outlawAi,
            BangAi renegadeAi)
        {
            _sheriffAi = sheriffAi;
            _viceAi = viceAi;
            _outlawAi = outlawAi;
            _renegadeAi = renegadeAi;
            _mainAi = new RandomBangAi();
        }

        /// <summary>
        /// Only the current AI hears this. Role AIs that were not picked never receive it.
        /// </summary>
        public override void ReceiveCurrentGameField(GameField gameField)
        {
            _mainAi.ReceiveCurrentGameField(gameField);
        }

        public override void OnLastReactionAgainstRules(RulesCheckResult reason)
        {
            _mainAi.OnLastReactionAgainstRules(reason);
        }

        public override void Restart()
        {
            // Every role AI is restarted. When _mainAi is one of them, it gets Restart twice.
            _sheriffAi.Restart();
            _viceAi.Restart();
            _outlawAi.Restart();
            _renegadeAi.Restart();
            _mainAi.Restart();
        }

        public override Command GetReactionToGameField(GameField gameField)
        {
            return _mainAi.GetReactionToGameField(gameField);
        }

        public override int ChooseCharacter(List<CharacterType> characters, RoleType role)
        {
            // Any other role, Unknown included, gets a fresh RandomBangAi, and the previous
            // _mainAi is dropped.
            _mainAi = role switch
            {
                RoleType.Sheriff => _sheriffAi,
                RoleType.Deputy => _viceAi,
                RoleType.Outlaw => _outlawAi,
                RoleType.Renegade => _renegadeAi,
                _ => new RandomBangAi()
            };
            return _mainAi.ChooseCharacter(characters, role);
        }

        private BangAi _sheriffAi;
        private BangAi _viceAi;
        private BangAi _outlawAi;
        private BangAi _renegadeAi;
        private BangAi _mainAi;
    }
}
