/*
 * Server-bound message that adds no fields of its own; processing dispatches to the server
 * processor's overload for this type.
 */
using Bang.Networking.ServerSide;

namespace Bang.Networking.NetworkMessages
{
    public sealed class UseCharacterAbilityNetworkMessage : NetworkMessage
    {
        public override NetworkMessageType MessageType => NetworkMessageType.UseCharacterAbility;

        public override void GetProcessedBy(IServerMessageProcessor server)
        {
            server.Process(this);
        }
    }
}
