using System.IO;

namespace Bang.Networking.NetworkMessages
{
    /// <summary>
    /// Base of the moves that name one card by its index: in hand, in front or to choose from.
    /// </summary>
    public abstract class CardIndexNetworkMessage : NetworkMessage
    {
        public int CardIndex { get; set; }

        protected override void SerializeData(BinaryWriter writer)
        {
            writer.Write(CardIndex);
        }

        protected override void DeserializeData(BinaryReader reader)
        {
            CardIndex = reader.ReadInt32();
        }
    }
}
