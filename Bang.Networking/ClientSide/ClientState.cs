/*
 * Names the states of a client connection; zero, the enum's default value, is Invalid.
 */
namespace Bang.Networking.ClientSide
{
    public enum ClientState
    {
        Invalid = 0,
        Connected,
        Joined,
        InLobbiesList,
        InLobby,
        ChoosingCharacter,
        InGame
    }
}
