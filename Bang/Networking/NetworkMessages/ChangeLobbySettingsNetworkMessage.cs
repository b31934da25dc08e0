/*
 * Client-to-server message that writes the lobby settings without the player list, rebuilds them
 * through the Lobby reading constructor, and hands itself only to the server processor.
 */
using Bang.Networking.Common;
using Bang.Networking.ServerSide;
using System.IO;

namespace Bang.Networking.NetworkMessages
{
    /// <summary>
    /// Carries the new name, capacity and visibility; the players are not sent.
    /// </summary>
    public sealed class ChangeLobbySettingsNetworkMessage : NetworkMessage
    {
        public override NetworkMessageType MessageType => NetworkMessageType.ChangeLobbySettings;
        public Lobby Lobby { get; set; } = new Lobby();

        protected override void SerializeData(BinaryWriter writer)
        {
            // The Lobby reading constructor must expect this same players-less layout.
            Lobby.Serialize(writer, false);
        }

        protected override void DeserializeData(BinaryReader reader)
        {
            // Replaces the default Lobby instead of filling it.
            Lobby = new Lobby(reader);
        }

        public override void GetProcessedBy(IServerMessageProcessor server)
        {
            server.Process(this);
        }
    }
}
