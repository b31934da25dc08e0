/*
 * Holds one lobby member's nickname, host flag and ready flag, and writes and reads them in a
 * fixed order that Lobby relies on when sending its player list.
 */
using System.IO;

namespace Bang.Networking.Common
{
    public class PlayerInLobbyInfo
    {
        public string Nickname { get; set; } = "";
        public bool IsHost { get; set; }
        public bool IsReady { get; set; }

        public PlayerInLobbyInfo() { }

        public PlayerInLobbyInfo(BinaryReader reader)
        {
            Deserialize(reader);
        }

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(Nickname);
            writer.Write(IsHost);
            writer.Write(IsReady);
        }

        /// <summary>
        /// Must read the same three fields in the same order Serialize writes them.
        /// </summary>
        public void Deserialize(BinaryReader reader) 
        { 
            Nickname = reader.ReadString(); 
            IsHost = reader.ReadBoolean();
            IsReady = reader.ReadBoolean();
        }
    }
}
