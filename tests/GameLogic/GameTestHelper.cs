using System.Linq;
using Bang.GameLogic;

namespace Bang.Tests.GameLogic
{
    /// <summary>
    /// Starts games the way the server does: character choice, then each player's choice.
    /// </summary>
    public static class GameTestHelper
    {
        public static Game StartGame(int playersCount, int seed)
        {
            var game = new Game(seed);
            var nicknames = Enumerable.Range(0, playersCount).Select(i => "player" + i).ToList();
            game.TryStartCharacterChoice(nicknames, "lobby");
            foreach (var nickname in nicknames)
                game.HandleCharacterChoice(nickname, 0);
            return game;
        }

        /// <summary>
        /// Deals lethal damage and lets the dying player end the recovery without a beer.
        /// </summary>
        public static void Kill(Game game, Player victim, Player killer)
        {
            victim.TakeDamage(killer, victim.CurrentHealth);
            game.EndTurnChecked();
        }
    }
}
