/*
 * Client-to-server move naming a target by its seat position in the field. The position is sent as
 * one four-byte integer and handled only by the server processor.
 */
using Bang.Networking.ServerSide;
using System.IO;

namespace Bang.Networking.NetworkMessages
{
    public sealed class ChooseTargetNetworkMessage : NetworkMessage
    {
        public override NetworkMessageType MessageType => NetworkMessageType.ChooseTarget;
        public int TargetPosition { get; set; }

        protected override void SerializeData(BinaryWriter writer)
        {
            writer.Write(TargetPosition);
        }

        protected override void DeserializeData(BinaryReader reader)
        {
            TargetPosition = reader.ReadInt32();
        }

        public override void GetProcessedBy(IServerMessageProcessor server)
        {
            server.Process(this);
        }
    }
}
