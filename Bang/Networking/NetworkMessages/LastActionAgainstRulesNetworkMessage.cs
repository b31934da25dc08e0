/*
 * Server-to-client notice that the last move broke a rule. It carries the failing rules check
 * result as one byte and is handled only by the client processor.
 */
using Bang.GameLogic;
using Bang.Networking.ClientSide;
using System.IO;

namespace Bang.Networking.NetworkMessages
{
    public sealed class LastActionAgainstRulesNetworkMessage : NetworkMessage
    {
        public override NetworkMessageType MessageType => NetworkMessageType.ActionAgainstRules;
        public RulesCheckResult Reason { get; set; }

        protected override void SerializeData(BinaryWriter writer)
        {
            // The byte cast keeps only values 0 to 255 of RulesCheckResult intact.
            writer.Write((byte)Reason);
        }

        protected override void DeserializeData(BinaryReader reader)
        {
            Reason = (RulesCheckResult)reader.ReadByte();
        }

        public override void GetProcessedBy(IClientMessageProcessor client)
        {
            client.Process(this);
        }
    }
}
