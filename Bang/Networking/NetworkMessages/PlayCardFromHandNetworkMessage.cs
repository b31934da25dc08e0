/*
 * Client-to-server move playing the hand card at CardIndex. Its tag is PlayCardFromHandOnTarget,
 * and CardIndexNetworkMessage serializes the index.
 */
using Bang.Networking.ServerSide;

namespace Bang.Networking.NetworkMessages
{
    public sealed class PlayCardFromHandNetworkMessage : CardIndexNetworkMessage
    {
        public override NetworkMessageType MessageType => NetworkMessageType.PlayCardFromHandOnTarget;

        public override void GetProcessedBy(IServerMessageProcessor server)
        {
            server.Process(this);
        }
    }
}
