/*
 * Used in both directions of joining the server: the client fills Nickname and Authenticator, and
 * the server answers with Success and FailReason. Every field is written and read in the same
 * order either way, so the layout never depends on direction.
 */
using Bang.Networking.ClientSide;
using Bang.Networking.ServerSide;
using System.IO;

namespace Bang.Networking.NetworkMessages
{
    /// <summary>
    /// The client's request holds its nickname and authenticator; the server answers with the same
    /// message, Success set and FailReason naming the first check that failed.
    /// </summary>
    public sealed class JoinServerNetworkMessage : NetworkMessage
    {
        /// <summary>
        /// Backed by a byte to match the single byte written for FailReason; 0 is None.
        /// </summary>
        public enum FailReasonType : byte
        {
            None = 0,
            ServerFull = 1,
            NicknameTaken = 2,
            NicknameTooLong = 3,
            NicknameEmpty = 4
        }

        public override NetworkMessageType MessageType => NetworkMessageType.JoinServer;
        /// <summary>
        /// Both strings default to empty because BinaryWriter throws on a null string.
        /// </summary>
        public string Nickname { get; set; } = "";
        public string Authenticator { get; set; } = "";
        public bool Success { get; set; }
        public FailReasonType FailReason { get; set; }

        protected override void SerializeData(BinaryWriter writer)
        {
            writer.Write(Nickname);
            writer.Write(Authenticator);
            // Success and FailReason are written by both sides, so the reader always finds them
            // here.
            writer.Write(Success);
            writer.Write((byte)FailReason);
        }

        protected override void DeserializeData(BinaryReader reader)
        {
            Nickname = reader.ReadString();
            Authenticator = reader.ReadString();
            Success = reader.ReadBoolean();
            FailReason = (FailReasonType)reader.ReadByte();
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
