/*
 * Server-to-client notice with no data, handled only by the client processor, that removes the
 * client from its lobby.
 */
using Bang.Networking.ClientSide;

namespace Bang.Networking.NetworkMessages
{
    public sealed class KickedFromLobbyNetworkMessage : NetworkMessage
    {
        public override NetworkMessageType MessageType => NetworkMessageType.KickedFromLobby;

        public override void GetProcessedBy(IClientMessageProcessor client)
        {
            client.Process(this);
        }
    }
}
