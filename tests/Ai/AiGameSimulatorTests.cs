/*
 * Runs whole games played by AIs through AiGameSimulator with fixed seeds and checks that each one
 * reaches game over. Play drives the simulator and returns the final game with the simulator's log
 * text, which the tests search.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bang.Ai;
using Bang.Ai.GameSimulation;
using Bang.GameLogic;
using Xunit;

namespace Bang.Tests.Ai
{
    public class AiGameSimulatorTests
    {
        /// <summary>
        /// Plays to game over; the simulator throws on any move against the rules.
        /// </summary>
        private static (Game game, string log) Play(List<BangAi> ais, int seed)
        {
            using var stream = new MemoryStream();
            using var writer = new StreamWriter(stream);
            var simulator = new AiGameSimulator(writer, ais);
            simulator.StartGame(seed);
            // The cap of 100000 iterations keeps a game that never ends from hanging the test; the
            // caller's IsGameOver assertion then fails instead.
            for (int i = 0; i < 100000 && !simulator.Game.IsGameOver(); i++)
                simulator.Iterate(out _);
            // The writer buffers text and is disposed only when the method returns, so without
            // this flush the log read on the next line could be cut short or empty.
            writer.Flush();
            return (simulator.Game, System.Text.Encoding.UTF8.GetString(stream.ToArray()));
        }

        [Fact]
        public void RoleBotsPlayASeededGameToAWinWithoutBreakingTheRules()
        {
            // Seven seats, each a RoleBasedBangAi built from the three if-else role AIs and a
            // RandomBangAi seeded with its seat index, 0 to 6.
            var ais = Enumerable.Range(0, 7)
                .Select(i => (BangAi)new RoleBasedBangAi(new IfElseSheriffAi(), new IfElseViceAi(), new IfElseOutlawAi(), new RandomBangAi(i)))
                .ToList();
            var (game, log) = Play(ais, 11);
            Assert.True(game.IsGameOver());
            Assert.Contains("AI #1: RoleBasedBangAi,", log);
            Assert.DoesNotContain("Action against rules", log);
        }

        [Fact]
        public void RandomBotsOnlyMakeMovesTheRulesAccept()
        {
            for (int seed = 0; seed < 100; seed++)
            {
                // Player counts cycle from 4 to 7 with the seed, and each AI gets its own seed:
                // for seed 5 that is five players seeded 50 to 54.
                var ais = Enumerable.Range(0, 4 + seed % 4).Select(i => (BangAi)new RandomBangAi(seed * 10 + i)).ToList();
                var (game, _) = Play(ais, seed);
                Assert.True(game.IsGameOver(), $"seed {seed}");
            }
        }
    }
}
