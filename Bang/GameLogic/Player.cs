/*
 * Models one seat at the table: health, role, hand, cards in front, character, distance modifiers
 * and per-turn permissions. Notify passes game events on to the cards in front and to the
 * character; at the start of a turn a dynamite or jail card, if present, takes the event alone.
 * Serialize takes flags that let the caller hide the role and the hand cards. Deserialize reads
 * the same fields in the same order and fills hidden parts with an Unknown role and face-down
 * cards. TemporaryTurnState holds the per-turn permissions, which are replaced with fresh ones at
 * each turn start.
 */
using Bang.GameLogic.Cards;
using Bang.GameLogic.Characters;
using Bang.GameLogic.Roles;
using System;
using System.Collections.Generic;
using System.IO;

namespace Bang.GameLogic
{
    public class Player : INotifiable
    {
        /// <summary>
        /// Set only by the Player(Game) constructor. Players built as snapshots or read from a
        /// stream leave it null, so TakeDamage raises no lethal-damage notification for them.
        /// </summary>
        private readonly Game _game;

        public Player() { }

        public Player(Player other, GameField gameField)
        {
            Role = other.Role;
            CardsInHand = new List<Card>();
            for (int i = 0; i < other.CardsInHand.Count; i++)
            {
                CardsInHand.Add(other.CardsInHand[i].CreateSnapshot(gameField));
            }
            // The character snapshot is bound to this new player.
            Character = other.Character.CreateSnapshot(this, gameField);
            Nickname = other.Nickname;
            CardsInFront = new List<Card>();
            for (int i = 0; i < other.CardsInFront.Count; i++)
            {
                CardsInFront.Add(other.CardsInFront[i].CreateSnapshot(gameField));
            }
            CurrentHealth = other.CurrentHealth;
            MaxHealth = other.MaxHealth;
            PositionInGameField = other.PositionInGameField;
            WeaponRange = other.WeaponRange;
            // IsAfk and the game reference are not copied by this constructor.
            TemporaryTurnState = other.TemporaryTurnState.CreateSnapshot();
            DistanceOffsetFromPlayers = other.DistanceOffsetFromPlayers;
            DistanceOffsetToPlayers = other.DistanceOffsetToPlayers;
        }

        public Player(Game game)
        {
            _game = game;
        }

        public Player CreateSnapshot(GameField gameField)
        {
            return new Player(this, gameField);
        }

        public int CurrentHealth { get; set; }
        public int MaxHealth { get; set; }
        public RoleType Role;
        public List<Card> CardsInHand { get; set; } = new List<Card>();
        public Character Character { get; set; } = new NoCharacter();
        public string Nickname { get; set; } = "";
        public int PositionInGameField { get; set; } = 0;
        public List<Card> CardsInFront { get; set; } = new List<Card>();
        public int WeaponRange { get; set; } = 1;
        public int DistanceOffsetFromPlayers { get; set; }
        public int DistanceOffsetToPlayers { get; set; }
        public bool IsAfk { get; set; }
        public TemporaryTurnState TemporaryTurnState { get; set; } = new TemporaryTurnState();

        public void Notify(Notification notification, object notifiedBy, params object[] data)
        {
            // At the start of a turn the permissions are replaced with all-true defaults before
            // anything else runs.
            if (notification == Notification.StartOfStandardTurn)
            {
                TemporaryTurnState = new TemporaryTurnState();
                // If a dynamite card is in front, only the first such card gets the start-of-turn
                // event, and the method returns; other cards in front and the character are not
                // notified.
                var dynamiteIndex = CardsInFront.FindIndex(c => c is DynamiteCard);
                if (dynamiteIndex != -1)
                {
                    CardsInFront[dynamiteIndex].Notify(notification, notifiedBy, data);
                    return;
                }
                // Otherwise a jail card, if present, gets the event alone in the same way.
                var jailIndex = CardsInFront.FindIndex(c => c is JailCard);
                if (jailIndex != -1)
                {
                    CardsInFront[jailIndex].Notify(notification, notifiedBy, data);
                    return;
                }
            }
            // All other events, and a turn start with neither dynamite nor jail, go to every card
            // in front first and then to the character.
            for (int i = 0; i < CardsInFront.Count; i++)
            {
                CardsInFront[i].Notify(notification, notifiedBy, data);
            }
            Character.Notify(notification, notifiedBy, data);
        }

        public void RestoreHealth(int restoredHealthCount)
        {
            // Health is capped at MaxHealth but has no lower bound. Example: with 3 of 4 health,
            // restoring 2 gives 4.
            CurrentHealth += restoredHealthCount;
            if (CurrentHealth > MaxHealth)
                CurrentHealth = MaxHealth;
        }

        public void TakeDamage(object takenBy, int damage)
        {
            // Health can go below zero. The character is told about the damage before the lethal
            // check, and the source of the damage is passed on to the game.
            CurrentHealth -= damage;
            Character.Notify(Notification.PlayerTookDamage, takenBy, damage);
            if (CurrentHealth <= 0)
            {
                _game?.Notify(Notification.PlayerTookLethalDamage, this, new object[] { takenBy });
            }
        }

        public void AddCardInFrontAndTriggerEvent(Card card)
        {
            // The card's hook runs before the card is in the list.
            card.BeforeAddedInFront(this);
            CardsInFront.Add(card);
        }

        public void RemoveCardInFrontAndTriggerEvent(int i)
        {
            // The hook runs while the card is still in the list at index i.
            CardsInFront[i].BeforeRemovedFromInFront(this);
            CardsInFront.RemoveAt(i);
        }

        public void RemoveCardInHandAndNotify(int i)
        {
            CardsInHand.RemoveAt(i);
            OnRemovedCardInHand();
        }

        public void OnRemovedCardInHand()
        {
            // Fires only when the hand has just become empty.
            if (CardsInHand.Count == 0)
            {
                Notify(Notification.EmptyHand, this);
            }
        }

        public void Serialize(BinaryWriter writer, bool serializeRole, bool serializeCardsInHand)
        {
            // A flag comes first so the reader knows whether a role follows.
            writer.Write(serializeRole);
            if (serializeRole)
            {
                SerializeRole(writer);
            }
            SerializeCardsInHand(writer, serializeCardsInHand);
            SerializeCharacter(writer);
            SerializeNickname(writer);
            SerializeCardsInFront(writer);
            SerializeCurrentHealth(writer);
            SerializeMaxHealth(writer);
            SerializePositionInGameField(writer);
            SerializeWeaponRange(writer);
            SerializeTemporaryTurnState(writer);
            // DistanceOffsetToPlayers is written before DistanceOffsetFromPlayers, and Deserialize
            // reads them in that same order.
            SerializeDistanceOffsetToPlayers(writer);
            SerializeDistanceOffsetFromPlayers(writer);
        }

        public void Deserialize(BinaryReader reader, GameField gameField)
        {
            bool areRolesSerialized = reader.ReadBoolean();
            if (areRolesSerialized)
            {
                DeserializeRole(reader);
            }
            else
            {
                // A role that was not sent is read back as Unknown.
                Role = RoleType.Unknown;
            }
            DeserializeCardsInHand(reader, gameField);
            DeserializeCharacter(reader, gameField);
            DeserializeNickname(reader);
            DeserializeCardsInFront(reader, gameField);
            DeserializeCurrentHealth(reader);
            DeserializeMaxHealth(reader);
            DeserializePositionInGameField(reader);
            DeserializeWeaponRange(reader);
            DeserializeTemporaryTurnState(reader);
            DeserializeDistanceOffsetToPlayers(reader);
            DeserializeDistanceOffsetFromPlayers(reader);
        }

        private void SerializeRole(BinaryWriter writer)
        {
            writer.Write((byte)Role);
        }

        private void DeserializeRole(BinaryReader reader)
        {
            Role = (RoleType)reader.ReadByte();
        }

        private void SerializeCardsInHand(BinaryWriter writer, bool serializeCards)
        {
            // The count is written even when the cards are hidden, so other clients still see the
            // hand size.
            writer.Write(CardsInHand.Count);
            writer.Write(serializeCards);
            if (serializeCards)
            {
                for (int i = 0; i < CardsInHand.Count; i++)
                {
                    CardsInHand[i].Serialize(writer);
                }
            }
        }

        private void DeserializeCardsInHand(BinaryReader reader, GameField gameField)
        {
            int cardInHandCount = reader.ReadInt32();
            bool cardsSerialized = reader.ReadBoolean();
            CardsInHand = new List<Card>(cardInHandCount);
            if (cardsSerialized)
            {
                for (int i = 0; i < cardInHandCount; i++)
                {
                    CardsInHand.Add(CardParser.Singleton.Parse(reader, gameField));
                }
            }
            else
            {
                // Hidden hands are filled with face-down cards, one per card held.
                for (int i = 0; i < cardInHandCount; i++)
                {
                    CardsInHand.Add(new BacksideCard());
                }
            }
        }

        private void SerializeCharacter(BinaryWriter writer)
        {
            Character.Serialize(writer);
        }

        private void DeserializeCharacter(BinaryReader reader, GameField gameField)
        {
            Character = CharacterParser.Singleton.Parse(reader, gameField);
        }

        private void SerializeNickname(BinaryWriter writer)
        {
            // BinaryWriter writes the string with a length prefix, which ReadString expects when
            // reading it back.
            writer.Write(Nickname);
        }

        private void DeserializeNickname(BinaryReader reader)
        {
            Nickname = reader.ReadString();
        }

        private void SerializeCardsInFront(BinaryWriter writer)
        {
            writer.Write(CardsInFront.Count);
            for (int i = 0; i < CardsInFront.Count; i++)
            {
                CardsInFront[i].Serialize(writer);
            }
        }

        private void DeserializeCardsInFront(BinaryReader reader, GameField gameField)
        {
            int cardsInFrontCount = reader.ReadInt32();
            CardsInFront = new List<Card>(cardsInFrontCount);
            for (int i = 0; i < cardsInFrontCount; i++)
            {
                CardsInFront.Add(CardParser.Singleton.Parse(reader, gameField));
            }
        }

        private void SerializeCurrentHealth(BinaryWriter writer)
        {
            writer.Write(CurrentHealth);
        }

        private void DeserializeCurrentHealth(BinaryReader reader)
        {
            CurrentHealth = reader.ReadInt32();
        }

        private void SerializePositionInGameField(BinaryWriter writer)
        {
            writer.Write(PositionInGameField);
        }

        private void DeserializePositionInGameField(BinaryReader reader)
        {
            PositionInGameField = reader.ReadInt32();
        }

        private void SerializeTemporaryTurnState(BinaryWriter writer)
        {
            TemporaryTurnState.Serialize(writer);
        }

        private void DeserializeTemporaryTurnState(BinaryReader reader)
        {
            TemporaryTurnState = new TemporaryTurnState();
            TemporaryTurnState.Deserialize(reader);
        }

        private void SerializeDistanceOffsetFromPlayers(BinaryWriter writer)
        {
            writer.Write(DistanceOffsetFromPlayers);
        }

        private void DeserializeDistanceOffsetFromPlayers(BinaryReader reader)
        {
            DistanceOffsetFromPlayers = reader.ReadInt32();
        }

        private void SerializeDistanceOffsetToPlayers(BinaryWriter writer)
        {
            writer.Write(DistanceOffsetToPlayers);
        }

        private void DeserializeDistanceOffsetToPlayers(BinaryReader reader)
        {
            DistanceOffsetToPlayers = reader.ReadInt32();
        }

        private void SerializeMaxHealth(BinaryWriter writer)
        {
            writer.Write(MaxHealth);
        }

        private void DeserializeMaxHealth(BinaryReader reader)
        {
            MaxHealth = reader.ReadInt32();
        }

        private void SerializeWeaponRange(BinaryWriter writer)
        {
            writer.Write(WeaponRange);
        }

        private void DeserializeWeaponRange(BinaryReader reader)
        {
            WeaponRange = reader.ReadInt32();
        }
    }

    /// <summary>
    /// These permissions last one turn; Player.Notify replaces the object with all flags set to
    /// true at the start of each turn.
    /// </summary>
    public class TemporaryTurnState
    {
        public bool CanPlayBang { get; set; } = true;
        public bool CanUseBarrel { get; set; } = true;
        public bool CanUseCharacterAbility { get; set; } = true;

        public TemporaryTurnState CreateSnapshot()
        {
            return new TemporaryTurnState()
            {
                CanPlayBang = CanPlayBang,
                CanUseBarrel = CanUseBarrel,
                CanUseCharacterAbility = CanUseCharacterAbility
            };
        }

        public void Serialize(BinaryWriter writer)
        {
            // The three flags are written in a fixed order that Deserialize must match.
            writer.Write(CanPlayBang);
            writer.Write(CanUseBarrel);
            writer.Write(CanUseCharacterAbility);
        }

        public void Deserialize(BinaryReader reader)
        {
            CanPlayBang = reader.ReadBoolean();
            CanUseBarrel = reader.ReadBoolean();
            CanUseCharacterAbility = reader.ReadBoolean();
        }
    }
}
