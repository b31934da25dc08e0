/*
 * Carries a client's nickname and authenticator and moves them through a binary stream as two
 * length-prefixed strings.
 */
using System.IO;

namespace Bang.Networking.ClientSide
{
    internal sealed class ClientInfo
    {
        public string Nickname { get; set; }
        public string Authenticator { get; set; }

        public ClientInfo()
        {
        }

        public ClientInfo(BinaryReader reader)
        {
            Deserialize(reader);
        }

        public void Serialize(BinaryWriter writer)
        {
            // Field order here must match Deserialize, and the reading constructor relies on that
            // same order.
            writer.Write(this.Nickname);
            writer.Write(this.Authenticator);
        }

        public void Deserialize(BinaryReader reader)
        {
            this.Nickname = reader.ReadString();
            this.Authenticator = reader.ReadString();
        }
    }
}
