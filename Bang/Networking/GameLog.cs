using Bang.GameLogic;
using Bang.GameLogic.Cards;
using System.IO;

namespace Bang.Networking
{
    /// <summary>
    /// One entry of the game history: who did what, and to whom, with which card or action where
    /// the log type has one.
    /// </summary>
    public class GameLog
    {
        public GameLogType LogType { get; set; }
        public int PlayerPosition { get; set; }
        public int TargetPosition { get; set; }
        public CardType CardType { get; set; }
        public GameActionType GameActionType { get; set; }

        public GameLog() { }

        public GameLog(BinaryReader reader)
        {
            Deserialize(reader);
        }

        /// <summary>
        /// Order LogType, PlayerPosition, TargetPosition, CardType, GameActionType must match
        /// Deserialize.
        /// </summary>
        public void Serialize(BinaryWriter writer)
        {
            writer.Write((byte)LogType);
            writer.Write(PlayerPosition);
            writer.Write(TargetPosition);
            writer.Write((byte)CardType);
            writer.Write((byte)GameActionType);
        }

        public void Deserialize(BinaryReader reader)
        {
            LogType = (GameLogType)reader.ReadByte();
            PlayerPosition = reader.ReadInt32();
            TargetPosition = reader.ReadInt32();
            CardType = (CardType)reader.ReadByte();
            GameActionType = (GameActionType)reader.ReadByte();
        }
    }
}
