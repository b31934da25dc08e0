/*
 * Has no data and no handler, so both processors ignore it.
 */
namespace Bang.Networking.NetworkMessages
{
    public sealed class InvalidNetworkMessage : NetworkMessage
    {
        public override NetworkMessageType MessageType => NetworkMessageType.Unknown;
    }
}
