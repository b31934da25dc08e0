/*
 * Client-to-server move that picks one of the offered game actions by its index, sent as one
 * four-byte integer and handled only by the server processor.
 */
using Bang.Networking.ServerSide;
using System.IO;

namespace Bang.Networking.NetworkMessages
{
    public sealed class ChooseActionNetworkMessage : NetworkMessage
    {
        public override NetworkMessageType MessageType => NetworkMessageType.ChooseAction;
        public int ActionIndex { get; set; }

        protected override void SerializeData(BinaryWriter writer)
        {
            // Nothing here checks that the index is in range.
            writer.Write(ActionIndex);
        }

        protected override void DeserializeData(BinaryReader reader)
        {
            ActionIndex = reader.ReadInt32();
        }

        public override void GetProcessedBy(IServerMessageProcessor server)
        {
            server.Process(this);
        }
    }
}
