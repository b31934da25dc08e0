/*
 * Fixed size bounds for authenticators, nicknames, lobby ids and lobby names.
 */
namespace Bang.Networking.Common
{
    public static class Limits
    {
        public static int MaxAuthenticatorLength => 16;
        public static int MaxNicknameLength => 16;
        public static int LobbyIdLength => 8;
        public static int MaxLobbyNameLength => 32;
    }
}
