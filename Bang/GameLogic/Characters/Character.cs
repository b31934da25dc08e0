/*
 * Base for every playable character. It holds the owning player, the game field and a one-slot
 * copy of the turn context, so an ability can take control and later hand the field back
 * unchanged. Serialization writes a type byte, the owner's seat and subclass extras, and the type
 * byte is read separately to choose the subclass before Deserialize. TryUseAbility runs UseAbility
 * only when CanUseAbility allows it; the base class allows neither.
 */
using System.IO;
using Bang.GameLogic.Cards;
using Bang.GameLogic.GameFlowControllers;
using Bang.GameLogic.GameFlowControllers.Parser;

namespace Bang.GameLogic.Characters
{
    public abstract class Character : INotifiable
    {
        public abstract CharacterType CharacterType { get; }
        public abstract int MaxHealth { get; }

        /// <summary>
        /// There is a single saved slot, so a second SaveOriginalTurnContext before the matching
        /// restore overwrites the first.
        /// </summary>
        TurnPhase _originalTurnPhase;
        Character _originalCharacterAbilityInEffect;
        Card _originalCardInEffect;
        Card _originalCardDrawnForEffect;

        protected Player Owner { get; private set; }
        
        protected GameField GameField { get; set; }

        protected Character() {}

        protected Character(GameField gameField)
        {
            GameField = gameField;
        }

        public void Serialize(BinaryWriter writer)
        {
            // The layout is one type byte, a 32-bit owner seat, then any subclass extras.
            // Deserialize reads the same layout without the type byte.
            writer.Write((byte) CharacterType);
            SerializeOwner(writer);
            SerializeExtra(writer);
        }

        public void Deserialize(BinaryReader reader, GameField gameField)
        {
            // The field must be set before DeserializeOwner, because the owner is looked up by
            // seat in this field's player list.
            GameField = gameField;
            DeserializeOwner(reader);
            DeserializeExtra(reader, gameField);
        }

        /// <summary>
        /// This reads the leading type byte written by Serialize, so the caller can build the
        /// matching subclass before calling Deserialize.
        /// </summary>
        public static CharacterType DeserializeCharacterType(BinaryReader reader)
        {
            return (CharacterType) reader.ReadByte();
        }

        public abstract Character CreateSnapshot(Player owner, GameField gameField);

        public void SetOwner(Player player)
        {
            Owner = player;
            // OnOwnerSet runs on every assignment, including ones made during deserialization.
            OnOwnerSet();
        }

        public virtual void Notify(Notification notification, object notifiedBy, params object[] data) {}

        public bool TryUseAbility()
        {
            if (CanUseAbility())
            {
                UseAbility();
                return true;
            }

            return false;
        }

        public virtual bool CanUseAbility() => false;

        protected virtual void UseAbility() {}

        protected virtual void OnOwnerSet() {}

        /// <summary>
        /// Save and restore cover only the turn phase, the ability in effect, the card in effect
        /// and the card drawn for effect. Anything else an ability changes must be undone by that
        /// ability.
        /// </summary>
        protected void SaveOriginalTurnContext()
        {
            _originalTurnPhase = GameField.TurnPhase;
            _originalCharacterAbilityInEffect = GameField.CharacterAbilityInEffect;
            _originalCardInEffect = GameField.CardInEffect;
            _originalCardDrawnForEffect = GameField.CardDrawnForEffect;
        }

        protected void RestoreOriginalTurnContext()
        {
            GameField.TurnPhase = _originalTurnPhase;
            GameField.CharacterAbilityInEffect = _originalCharacterAbilityInEffect;
            GameField.CardInEffect = _originalCardInEffect;
            GameField.CardDrawnForEffect = _originalCardDrawnForEffect;
        }
        
        protected virtual void SerializeExtra(BinaryWriter writer) { }

        protected virtual void DeserializeExtra(BinaryReader reader, GameField gameField) { }

        protected void SerializeOwner(BinaryWriter writer)
        {
            writer.Write(Owner.PositionInGameField);
        }

        protected void DeserializeOwner(BinaryReader reader)
        {
            int playerPosition = reader.ReadInt32();
            // A seat outside 0 to Count-1 is ignored and leaves Owner unchanged. For example, seat
            // 5 with 4 players sets no owner.
            if (0 <= playerPosition && playerPosition <= GameField.Players.Count - 1)
            {
                Player player = GameField.Players[playerPosition];
                SetOwner(player);
            }
        }
    }
}
