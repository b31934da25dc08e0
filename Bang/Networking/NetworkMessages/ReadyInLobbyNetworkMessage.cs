/*
 * Client-to-server message that sets the sender's ready state in its lobby. The state is sent as
 * one boolean byte and handled only by the server processor.
 */
using Bang.Networking.ServerSide;
using System.IO;

namespace Bang.Networking.NetworkMessages
{
    public sealed class ReadyInLobbyNetworkMessage : NetworkMessage
    {
        public override NetworkMessageType MessageType => NetworkMessageType.ReadyInLobby;
        public bool IsReady { get; set; }

        protected override void SerializeData(BinaryWriter writer)
        {
            // BinaryWriter writes a bool as one byte, which ReadBoolean reads back.
            writer.Write(IsReady);
        }

        protected override void DeserializeData(BinaryReader reader)
        {
            IsReady = reader.ReadBoolean();
        }

        public override void GetProcessedBy(IServerMessageProcessor server)
        {
            server.Process(this);
        }
    }
}
