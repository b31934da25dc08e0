/*
 * Client-to-server move with no data beyond its type tag, passed to the server processor as a draw
 * request.
 */
using Bang.Networking.ServerSide;

namespace Bang.Networking.NetworkMessages
{
    public sealed class DrawFromDrawingDeckNetworkMessage : NetworkMessage
    {
        public override NetworkMessageType MessageType => NetworkMessageType.DrawFromDrawingDeck;

        public override void GetProcessedBy(IServerMessageProcessor server)
        {
            server.Process(this);
        }
    }
}
