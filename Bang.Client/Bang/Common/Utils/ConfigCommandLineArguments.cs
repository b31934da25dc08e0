using System;

namespace Bang.Common.Utils
{
    /// <summary>
    /// What the program was started with: --server starts the game server, on --port (7777 when
    /// left out) for at most --capacity players (20 when left out); --bot makes the client play by
    /// itself.
    /// </summary>
    public class ConfigCommandLineArguments
    {
        private const int DEFAULT_SERVER_PORT = 7777;
        private const int DEFAULT_SERVER_CAPACITY = 20;

        private static ConfigCommandLineArguments s_singleton;

        public static ConfigCommandLineArguments Singleton => s_singleton ??= new ConfigCommandLineArguments(Environment.GetCommandLineArgs());

        public bool StartServer { get; }
        public int ServerPort { get; } = DEFAULT_SERVER_PORT;
        public int ServerCapacity { get; } = DEFAULT_SERVER_CAPACITY;
        public bool IsBot { get; }

        public ConfigCommandLineArguments(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--server":
                        StartServer = true;
                        break;
                    case "--bot":
                        IsBot = true;
                        break;
                    case "--port" when i + 1 < args.Length:
                        ServerPort = int.Parse(args[++i]);
                        break;
                    case "--capacity" when i + 1 < args.Length:
                        ServerCapacity = int.Parse(args[++i]);
                        break;
                }
            }
        }
    }
}
