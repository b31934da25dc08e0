/*
 * Client-to-server move choosing one of the offered cards; CardIndexNetworkMessage carries the
 * index, so only the type tag is its own.
 */
using Bang.Networking.ServerSide;

namespace Bang.Networking.NetworkMessages
{
    public sealed class ChooseCardNetworkMessage : CardIndexNetworkMessage
    {
        public override NetworkMessageType MessageType => NetworkMessageType.ChooseCard;

        public override void GetProcessedBy(IServerMessageProcessor server)
        {
            server.Process(this);
        }
    }
}
