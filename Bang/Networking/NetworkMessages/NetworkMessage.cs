using Bang.Networking.ClientSide;
using Bang.Networking.ServerSide;
using System;
using System.IO;

namespace Bang.Networking.NetworkMessages
{
    /// <summary>
    /// On the wire a message is its type tag as one byte, then its own data. A message that one
    /// side does not handle is ignored there.
    /// </summary>
    public abstract class NetworkMessage
    {
        public abstract NetworkMessageType MessageType { get; }

        /// <summary>
        /// Set by the server's parser from the connection; never sent.
        /// </summary>
        public Guid SenderGuid { get; set; }

        public void Serialize(BinaryWriter writer)
        {
            writer.Write((byte)MessageType);
            SerializeData(writer);
        }

        /// <summary>
        /// Reads the data only: the type tag is consumed by DeserializeNetworkMessageType.
        /// </summary>
        public void Deserialize(BinaryReader reader)
        {
            DeserializeData(reader);
        }

        public static NetworkMessageType DeserializeNetworkMessageType(BinaryReader reader)
        {
            return (NetworkMessageType)reader.ReadByte();
        }

        protected virtual void SerializeData(BinaryWriter writer) { }

        protected virtual void DeserializeData(BinaryReader reader) { }

        public virtual void GetProcessedBy(IClientMessageProcessor client) { }

        public virtual void GetProcessedBy(IServerMessageProcessor server) { }
    }
}
