/*
 * Client-to-server move using the card in front at CardIndex. It is tagged UseActiveBlueCard, and
 * CardIndexNetworkMessage serializes the index.
 */
using Bang.Networking.ServerSide;

namespace Bang.Networking.NetworkMessages
{
    public sealed class UseCardInFrontNetworkMessage : CardIndexNetworkMessage
    {
        public override NetworkMessageType MessageType => NetworkMessageType.UseActiveBlueCard;

        public override void GetProcessedBy(IServerMessageProcessor server)
        {
            server.Process(this);
        }
    }
}
