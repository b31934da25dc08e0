/*
 * Scene names passed to SceneManager.LoadScene; each string must match a scene included in the
 * build, or loading it fails.
 */
namespace Bang.Client.Utils
{
    internal static class ScenesNames
    {
        public static string MainMenu => "MainMenu";
        public static string Server => "Server";
        public static string ConnectingToServer => "ConnectingToServer";
        public static string LobbiesList => "LobbiesList";
        public static string Lobby => "Lobby";
        public static string Settings => "Settings";
        public static string ServerList => "ServerList";
        public static string GameField => "GameField";
        public static string CharacterChoice => "CharacterChoice";
    }
}
