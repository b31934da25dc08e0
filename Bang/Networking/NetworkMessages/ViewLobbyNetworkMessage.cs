using Bang.Networking.ClientSide;
using Bang.Networking.Common;
using Bang.Networking.ServerSide;
using System.IO;

namespace Bang.Networking.NetworkMessages
{
    /// <summary>
    /// Sent without a lobby by a client as a request; the server's reply holds the lobby with its
    /// players.
    /// </summary>
    public sealed class ViewLobbyNetworkMessage : NetworkMessage
    {
        public override NetworkMessageType MessageType => NetworkMessageType.ViewLobby;
        public Lobby Lobby { get; set; }

        protected override void SerializeData(BinaryWriter writer)
        {
            writer.Write(Lobby != null);
            Lobby?.Serialize(writer, true);
        }

        protected override void DeserializeData(BinaryReader reader)
        {
            Lobby = reader.ReadBoolean() ? new Lobby(reader) : null;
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
