/*
 * Client-to-server move discarding the hand card at CardIndex; serialization comes from
 * CardIndexNetworkMessage.
 */
using Bang.Networking.ServerSide;

namespace Bang.Networking.NetworkMessages
{
    public sealed class DiscardCardFromHandNetworkMessage : CardIndexNetworkMessage
    {
        public override NetworkMessageType MessageType => NetworkMessageType.DiscardFromHand;

        public override void GetProcessedBy(IServerMessageProcessor server)
        {
            server.Process(this);
        }
    }
}
