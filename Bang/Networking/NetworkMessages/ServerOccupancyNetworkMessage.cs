using Bang.Networking.ClientSide;
using Bang.Networking.ServerSide;
using System.IO;

namespace Bang.Networking.NetworkMessages
{
    /// <summary>
    /// Carries a player count and capacity, written and read as two Int32 values in that order.
    /// Clients do nothing with it and only the server side processes it.
    /// </summary>
    public sealed class ServerOccupancyNetworkMessage : NetworkMessage
    {
        public override NetworkMessageType MessageType => NetworkMessageType.ServerOccupancy;
        /// <summary>
        /// Both values stay at -1 until they're set or deserialized.
        /// </summary>
        public int PlayersCount { get; set; } = -1;
        public int Capacity { get; set; } = -1;

        public ServerOccupancyNetworkMessage() { }

        protected override void SerializeData(BinaryWriter writer)
        {
            writer.Write(PlayersCount);
            writer.Write(Capacity);
        }

        protected override void DeserializeData(BinaryReader reader)
        {
            PlayersCount = reader.ReadInt32();
            Capacity = reader.ReadInt32();
        }

        /// <summary>
        /// Left empty, so a client receiving this message does nothing with it.
        /// </summary>
        public override void GetProcessedBy(IClientMessageProcessor client) { }

        public override void GetProcessedBy(IServerMessageProcessor server)
        {
            server.Process(this);
        }
    }
}
