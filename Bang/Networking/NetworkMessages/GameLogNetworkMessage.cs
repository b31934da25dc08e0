/*
 * Server-to-client message carrying one game history entry, serialized by GameLog itself and
 * handled only by the client processor.
 */
using Bang.Networking.ClientSide;
using System.IO;

namespace Bang.Networking.NetworkMessages
{
    public sealed class GameLogNetworkMessage : NetworkMessage
    {
        public override NetworkMessageType MessageType => NetworkMessageType.GameLog;
        public GameLog GameLog { get; set; } = new GameLog();

        protected override void SerializeData(BinaryWriter writer)
        {
            GameLog.Serialize(writer);
        }

        protected override void DeserializeData(BinaryReader reader)
        {
            // Builds a new GameLog from the stream rather than filling the default one.
            GameLog = new GameLog(reader);
        }

        public override void GetProcessedBy(IClientMessageProcessor client)
        {
            client.Process(this);
        }
    }
}
