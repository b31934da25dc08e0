using System.Linq;
using Bang.GameLogic.Roles;

namespace Bang.GameLogic.Rules
{
    /// <summary>
    /// Checks a field against the rules that hold whatever is played: no role stands at more
    /// seats than a game of that many players deals.
    /// </summary>
    public class GameRulesManager
    {
        public bool AreCurrentRulesBroken(GameField gameField)
        {
            var rolesInGame = gameField.GetPlayersRolesInGame();
            return gameField.Players
                .Where(p => p.Role != RoleType.Unknown)
                .GroupBy(p => p.Role)
                .Any(g => g.Count() > rolesInGame.Count(r => r == g.Key));
        }
    }
}
