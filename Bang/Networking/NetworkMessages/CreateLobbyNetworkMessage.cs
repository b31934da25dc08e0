/*
 * Client-to-server request for a new lobby, carrying its name, capacity and visibility in that
 * order and handled only by the server processor.
 */
using Bang.Networking.ServerSide;
using System.IO;

namespace Bang.Networking.NetworkMessages
{
    public sealed class CreateLobbyNetworkMessage : NetworkMessage
    {
        public override NetworkMessageType MessageType => NetworkMessageType.CreateLobby;
        /// <summary>
        /// Defaults to empty because BinaryWriter throws on a null string.
        /// </summary>
        public string LobbyName { get; set; } = "";
        public int LobbyCapacity { get; set; }
        public bool LobbyIsPublic { get; set; }

        protected override void SerializeData(BinaryWriter writer)
        {
            // The string is written length-prefixed for ReadString; the three fields must keep
            // this order on both sides.
            writer.Write(LobbyName);
            writer.Write(LobbyCapacity);
            writer.Write(LobbyIsPublic);
        }

        protected override void DeserializeData(BinaryReader reader)
        {
            LobbyName = reader.ReadString();
            LobbyCapacity = reader.ReadInt32();
            LobbyIsPublic = reader.ReadBoolean();
        }

        public override void GetProcessedBy(IServerMessageProcessor server)
        {
            server.Process(this);
        }
    }
}
