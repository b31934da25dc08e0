/*
 * Client-to-server move with no data beyond its type tag, passed only to the server processor.
 */
using Bang.Networking.ServerSide;

namespace Bang.Networking.NetworkMessages
{
    public sealed class EndTurnNetworkMessage : NetworkMessage
    {
        public override NetworkMessageType MessageType => NetworkMessageType.EndTurn;

        public override void GetProcessedBy(IServerMessageProcessor server)
        {
            server.Process(this);
        }
    }
}
