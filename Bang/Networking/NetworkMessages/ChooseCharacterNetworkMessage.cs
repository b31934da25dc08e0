/*
 * Used in both directions of the character choice: the server fills Role and CharactersToChoose,
 * the client returns ChosenCharacterIndex, and each side writes and reads every field. The wire
 * layout is the role as a byte, the list count as a four-byte integer, one byte per character, and
 * then the chosen index as four bytes.
 */
using Bang.GameLogic.Characters;
using Bang.GameLogic.Roles;
using Bang.Networking.ClientSide;
using Bang.Networking.ServerSide;
using System.Collections.Generic;
using System.IO;

namespace Bang.Networking.NetworkMessages
{
    /// <summary>
    /// The server offers a role and characters; the client answers with the index of its choice.
    /// </summary>
    public sealed class ChooseCharacterNetworkMessage : NetworkMessage
    {
        public override NetworkMessageType MessageType => NetworkMessageType.ChooseCharacter;
        public RoleType Role { get; set; }
        public List<CharacterType> CharactersToChoose { get; set; } = new List<CharacterType>();
        public int ChosenCharacterIndex { get; set; }

        protected override void SerializeData(BinaryWriter writer)
        {
            // Enums are cast to one byte, so only values 0 to 255 arrive unchanged.
            writer.Write((byte)Role);
            writer.Write(CharactersToChoose.Count);
            foreach (var character in CharactersToChoose)
            {
                writer.Write((byte)character);
            }
            writer.Write(ChosenCharacterIndex);
        }

        protected override void DeserializeData(BinaryReader reader)
        {
            Role = (RoleType)reader.ReadByte();
            // A zero or negative count reads no characters.
            int count = reader.ReadInt32();
            // A fresh list, so a reused message keeps no characters from an earlier read.
            CharactersToChoose = new List<CharacterType>();
            for (int i = 0; i < count; i++)
            {
                CharactersToChoose.Add((CharacterType)reader.ReadByte());
            }
            ChosenCharacterIndex = reader.ReadInt32();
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
