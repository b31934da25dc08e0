using Bang.Networking.ClientSide;
using Bang.Networking.ServerSide;
using System.IO;

namespace Bang.Networking.NetworkMessages
{
    /// <summary>
    /// The client's request holds the lobby id. The server answers with this message only when
    /// the join fails, its Status naming why; a successful join is answered with the lobby.
    /// </summary>
    public sealed class JoinLobbyNetworkMessage : NetworkMessage
    {
        public enum StatusType : byte
        {
            None = 0,
            LobbyDoesNotExist = 1,
            LobbyFull = 2,
            GameAlreadyStarted = 3
        }

        public override NetworkMessageType MessageType => NetworkMessageType.JoinLobby;
        public string LobbyId { get; set; } = "";
        public StatusType Status { get; set; }

        protected override void SerializeData(BinaryWriter writer)
        {
            writer.Write(LobbyId);
            writer.Write((byte)Status);
        }

        protected override void DeserializeData(BinaryReader reader)
        {
            LobbyId = reader.ReadString();
            Status = (StatusType)reader.ReadByte();
        }

        public override void GetProcessedBy(IClientMessageProcessor client)
        {
            client.Process(this);
        }

        public override void GetProcessedBy(IServerMessageProcessor server)
        {
            server.Process(this);
        }
    }
}
