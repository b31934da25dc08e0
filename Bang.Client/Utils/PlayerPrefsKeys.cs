/*
 * Names the PlayerPrefs keys the client reads and writes, so that saving and loading code uses the
 * same strings. The Volume string also names the audio mixer parameter in the settings form.
 */
namespace Bang.Client.Utils
{
    internal class PlayerPrefsKeys
    {
        public static readonly string Volume = "volume";
        public static readonly string DbVolume = "dbVolume";
        public static readonly string ResolutionIndex = "resolutionIndex";
        public static readonly string FullScreenOn = "fullscreenOn";
        public static readonly string Nickname = "nickname";
        public static readonly string Authenticator = "authenticator";
        public static readonly string ServerListJson = "serverListJson";
        public static readonly string Locale = "locale";
    }
}
