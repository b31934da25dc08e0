/*
 * Sends one network message from the client to the server.
 */
using Bang.Networking.NetworkMessages;

namespace Bang.Networking.ClientSide
{
    public interface IClientNetworkMessageSender
    {
        void SendToServer(NetworkMessage message);
    }
}
