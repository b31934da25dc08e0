/*
 * Client-to-server request with no data, sent after a game is over and handled only by the server
 * processor.
 */
using Bang.Networking.ServerSide;

namespace Bang.Networking.NetworkMessages
{
    public sealed class GoBackToLobbyAfterGameOverNetworkMessage : NetworkMessage
    {
        public override NetworkMessageType MessageType => NetworkMessageType.GoBackToLobbyAfterGameOver;

        public override void GetProcessedBy(IServerMessageProcessor server)
        {
            server.Process(this);
        }
    }
}
