/*
 * Client-to-server request with no data, tagged StartGame on the wire and handled only by the
 * server processor.
 */
using Bang.Networking.ServerSide;

namespace Bang.Networking.NetworkMessages
{
    public sealed class StartCharacterChoiceNetworkMessage : NetworkMessage
    {
        public override NetworkMessageType MessageType => NetworkMessageType.StartGame;

        public override void GetProcessedBy(IServerMessageProcessor server)
        {
            server.Process(this);
        }
    }
}
