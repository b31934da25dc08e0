/*
 * Carries a collection of lobbies on the wire as an Int32 count followed by each lobby in turn,
 * and dispatches to whichever side's processor receives it.
 */
using Bang.Networking.ClientSide;
using Bang.Networking.Common;
using Bang.Networking.ServerSide;
using System.Collections.Generic;
using System.IO;

namespace Bang.Networking.NetworkMessages
{
    /// <summary>
    /// Sent empty by a client as a request; the server's reply lists its public lobbies without
    /// their players.
    /// </summary>
    public sealed class ViewLobbiesListNetworkMessage : NetworkMessage
    {
        public override NetworkMessageType MessageType => NetworkMessageType.LobbiesList;
        public ICollection<Lobby> Lobbies { get; set; } = new List<Lobby>();

        protected override void SerializeData(BinaryWriter writer)
        {
            // The count goes first so the reader knows how many lobbies follow; an empty
            // collection writes only a zero.
            writer.Write(Lobbies.Count);
            foreach (var lobby in Lobbies)
            {
                // Lobby.Serialize with false writes the shorter form, and the Lobby(reader)
                // constructor must read exactly that form back so the next lobby starts at the
                // right byte.
                lobby.Serialize(writer, false);
            }
        }

        protected override void DeserializeData(BinaryReader reader)
        {
            int count = reader.ReadInt32();
            var lobbies = new List<Lobby>();
            for (int i = 0; i < count; i++)
            {
                lobbies.Add(new Lobby(reader));
            }
            // The default list is replaced, not appended to, so a reused message object holds only
            // the lobbies just read.
            Lobbies = lobbies;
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
