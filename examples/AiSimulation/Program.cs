using System;
using System.Collections.Generic;
using System.IO;
using Bang.Ai;
using Bang.Ai.GameSimulation;

namespace Bang.Examples.AiSimulation
{
    /// <summary>
    /// Plays one seeded game among bots to its end and prints every move.
    /// Usage: AiSimulation SEED [PLAYERS]; PLAYERS is 4 to 7, 4 when left out.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out int seed))
            {
                Console.Error.WriteLine("usage: AiSimulation SEED [PLAYERS]");
                return 2;
            }
            int players = args.Length > 1 ? int.Parse(args[1]) : 4;

            var ais = new List<BangAi>();
            for (int i = 0; i < players; i++)
            {
                // The renegade bot class is abstract, so the random bot plays that role.
                ais.Add(new RoleBasedBangAi(new IfElseSheriffAi(), new IfElseViceAi(), new IfElseOutlawAi(), new RandomBangAi(seed + i)));
            }

            using var output = new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true };
            var simulator = new AiGameSimulator(output, ais);
            simulator.StartGame(seed);
            while (!simulator.Game.IsGameOver())
            {
                simulator.Iterate(out _);
            }
            output.WriteLine($"Game over: {simulator.Game.Field.TurnPhase}");
            return 0;
        }
    }
}
