using Bang.GameLogic;
using Bang.Networking.ClientSide;
using System.IO;

namespace Bang.Networking.NetworkMessages
{
    /// <summary>
    /// The field as its receiver may see it: GameField.Serialize hides what the receiver's seat
    /// must not know.
    /// </summary>
    public sealed class CurrentGameFieldNetworkMessage : NetworkMessage
    {
        public override NetworkMessageType MessageType => NetworkMessageType.CurrentGameField;
        public GameField GameField { get; set; }

        protected override void SerializeData(BinaryWriter writer)
        {
            GameField.Serialize(writer);
        }

        protected override void DeserializeData(BinaryReader reader)
        {
            GameField = new GameField(reader);
        }

        public override void GetProcessedBy(IClientMessageProcessor client)
        {
            client.Process(this);
        }
    }
}
