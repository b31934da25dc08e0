/*
 * Base for turn actions that can be executed, copied as snapshots and written as a one-byte type
 * tag followed by subclass data.
 */
using System.IO;
using System;

namespace Bang.GameLogic
{
    public abstract class GameAction
    {
        public abstract GameActionType ActionType { get; }
        public abstract void Execute();
        public abstract GameAction CreateSnapshot();

        public void Serialize(BinaryWriter writer)
        {
            SerializeActionType(writer);
            SerializeExtra(writer);
        }
        /// <summary>
        /// The type byte is not read here; GameActionParser consumes it through
        /// DeserializeActionType before choosing the class.
        /// </summary>
        public void Deserialize(BinaryReader reader)
        {
            DeserializeExtra(reader);
        }
        public static GameActionType DeserializeActionType(BinaryReader reader)
        {
            return (GameActionType)reader.ReadByte();
        }

        /// <summary>
        /// Overrides must read in DeserializeExtra exactly what they write here, in the same order.
        /// </summary>
        protected virtual void SerializeExtra(BinaryWriter writer) { }
        protected virtual void DeserializeExtra(BinaryReader reader) { }

        private void SerializeActionType(BinaryWriter writer)
        {
            // The enum is written as one byte, so each action type value must fit in 0 to 255.
            writer.Write((Byte)ActionType);
        }
    }
}
