/*
 * An immutable value that describes one command as four features: command kind, card type, target
 * seat relative to the current player, and game action type. Command classes build it through the
 * constructor overloads, which fill the fields they don't use with None or -1. It is written out
 * as a CSV row by ToString, matching the header from Columns, or as a float vector by ToFloats.
 */
using Bang.GameLogic.Cards;
using Bang.GameLogic;

namespace Bang.Commands
{
    /// <summary>
    /// A default-constructed instance has RelativeTargetPosition 0, not NO_TARGET, so only the
    /// constructors give the -1 sentinel.
    /// </summary>
    public struct CommandMlFeature
    {
        /// <summary>
        /// Marks a missing target. Relative positions built by the target commands are never
        /// negative, so -1 cannot clash with a real seat.
        /// </summary>
        private const int NO_TARGET = -1;

        public CommandFeatureType FeatureType { get; private set; }
        public CardType CardType { get; private set; }
        public int RelativeTargetPosition { get; private set; }
        public GameActionType GameActionType { get; private set; }

        /// <summary>
        /// Header names in the same order as the four values from ToString and ToFloats; adding a
        /// field means changing all three together.
        /// </summary>
        public static string Columns()
        {
            return $"CommandType,CardType,{nameof(RelativeTargetPosition)},{nameof(GameActionType)}";
        }

        public CommandMlFeature(CommandFeatureType featureType, CardType cardType, int relativeTargetPosition, GameActionType gameActionType)
        {
            FeatureType = featureType;
            CardType = cardType;
            RelativeTargetPosition = relativeTargetPosition;
            GameActionType = gameActionType;
        }
        public CommandMlFeature(CommandFeatureType featureType, CardType cardType, int relativeTargetPosition)
            : this(featureType, cardType, relativeTargetPosition, GameActionType.None) { }
        public CommandMlFeature(CommandFeatureType featureType, CardType cardType)
            : this(featureType, cardType, NO_TARGET, GameActionType.None) { }
        public CommandMlFeature(CommandFeatureType featureType, int relativeTargetPosition)
            : this(featureType, CardType.None, relativeTargetPosition, GameActionType.None) { }
        public CommandMlFeature(CommandFeatureType featureType, GameActionType gameActionType)
            : this(featureType, CardType.None, NO_TARGET, gameActionType) { }
        public CommandMlFeature(CommandFeatureType featureType)
            : this(featureType, CardType.None, NO_TARGET, GameActionType.None) { }

        public override string ToString()
        {
            return $"{(int)FeatureType},{(int)CardType},{RelativeTargetPosition},{(int)GameActionType}";
        }

        /// <summary>
        /// The same four values as ToString, in the same order, with the enums reduced to their
        /// underlying numbers.
        /// </summary>
        public float[] ToFloats()
        {
            return new float[]
            {
                (int)FeatureType,
                (byte)CardType,
                RelativeTargetPosition,
                (byte)GameActionType
            };
        }
    }
}
