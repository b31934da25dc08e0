/*
 * Holds the shared state of a game: the seated players, whose turn it is and in which phase, the
 * draw and discard piles, the cards and actions waiting for a choice, and a stack of special flow
 * controllers that temporarily replace the standard turn flow. The copy constructor builds a deep
 * snapshot in which cards, players, the active character ability and the active controller are
 * recreated and bound to the new field, while the Random instance is shared with the source.
 * Serialize and Deserialize write and read the same fields in one fixed order, and the draw and
 * discard piles are in neither. Serialization is tailored to the client at
 * ReceiverClientPlayerPosition: other players' hands are hidden, roles are revealed only for dead
 * players and the sheriff, and private choice cards are sent face down unless it is the receiver's
 * turn.
 */
using Bang.GameLogic.Cards;
using Bang.GameLogic.Characters;
using Bang.GameLogic.GameFlowControllers;
using Bang.GameLogic.Roles;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Bang.GameLogic
{
    public class GameField
    {
        /// <summary>
        /// NoneCard is the "nothing here" value for the card slots of this class;
        /// IsThereCardInEffect treats a NoneCard as absent.
        /// </summary>
        public Card CardDrawnForEffect { get; set; } = new NoneCard();
        [JsonIgnore]
        public int ReceiverClientPlayerPosition { get; set; }
        public int CurrentPlayerPosition { get; set; } = 0;
        [JsonIgnore]
        public Player CurrentPlayer => Players[CurrentPlayerPosition];
        public TurnPhase TurnPhase { get; set; }
        [JsonIgnore]
        public bool CardsToChooseArePrivate { get; set; } = false;
        public Card LastPlayedCard { get; set; } = new NoneCard();
        public Character CharacterAbilityInEffect { get; set; }
        public List<Player> Players { get; set; } = new List<Player>();
        [JsonIgnore]
        public List<Card> DrawingDeck { get; set; } = new List<Card>();
        [JsonIgnore]
        public List<Card> DiscardDeck { get; set; } = new List<Card>();
        public List<Card> CardsToChoose { get; set; } = new List<Card>();
        public Card CardInEffect { get; set; } = new NoneCard();
        public List<GameAction> GameActionsToChoose { get; set; } = new List<GameAction>();
        /// <summary>
        /// Null means the standard turn flow is running, which is what StandardGameFlowActive
        /// checks.
        /// </summary>
        public IGameFlowController SpecialGameFlowController { get; private set; }
        /// <summary>
        /// Holds the controllers displaced by PutInControl, including null for the standard flow,
        /// so that RemoveFromControl can restore them in reverse order.
        /// </summary>
        private Stack<IGameFlowController> _prevControllers = new Stack<IGameFlowController>();
        /// <summary>
        /// Used both to reshuffle the discard pile in DrawCard and by controllers that need a
        /// random pick.
        /// </summary>
        public Random Random { get; private set; }
        
        public GameField()
        {
            Random = new Random();
        }

        public GameField(Random random)
        {
            Random = random;
        }

        public GameField(GameField other)
        {
            // Each card snapshot is created against this new field rather than the source field.
            LastPlayedCard = other.LastPlayedCard.CreateSnapshot(this);
            Players = new List<Player>();
            for (int i = 0; i < other.Players.Count; i++)
            {
                Players.Add(other.Players[i].CreateSnapshot(this));
            }
            ReceiverClientPlayerPosition = other.ReceiverClientPlayerPosition;
            CurrentPlayerPosition = other.CurrentPlayerPosition;
            TurnPhase = other.TurnPhase;
            CardsToChooseArePrivate = other.CardsToChooseArePrivate;
            CardsToChoose = new List<Card>();
            for (int i = 0; i < other.CardsToChoose.Count; i++)
            {
                CardsToChoose.Add(other.CardsToChoose[i].CreateSnapshot(this));
            }
            // This line must run after Players and CurrentPlayerPosition are set, because
            // CurrentPlayer indexes the new Players list to give the snapshot its owner.
            CharacterAbilityInEffect = other.CharacterAbilityInEffect?.CreateSnapshot(CurrentPlayer, this);
            GameActionsToChoose = new List<GameAction>();
            for (int i = 0; i < other.GameActionsToChoose.Count; i++)
            {
                GameActionsToChoose.Add(other.GameActionsToChoose[i].CreateSnapshot());
            }
            CardInEffect = other.CardInEffect.CreateSnapshot(this);
            CardDrawnForEffect = other.CardDrawnForEffect.CreateSnapshot(this);
            // The controller is rebuilt against this field; the stack of earlier controllers is
            // not copied, and the draw and discard piles keep their empty defaults.
            SpecialGameFlowController = other.SpecialGameFlowController?.CreateControllerSnapshot(this);
            // The snapshot shares this Random object with the source, so drawing from one advances
            // the sequence seen by the other.
            Random = other.Random;
        }

        public GameField(BinaryReader reader)
        {
            Deserialize(reader);
        }

        public GameField CreateSnapshot()
        {
            return new GameField(this);
        }

        /// <summary>
        /// The roles that a game of this many players deals, one entry a seat.
        /// </summary>
        public List<RoleType> GetPlayersRolesInGame()
        {
            return CardFactory.CreateAllRoles(Players.Count);
        }

        public bool IsReceiverClientTurn()
        {
            return ReceiverClientPlayerPosition == CurrentPlayerPosition;
        }

        public bool StandardGameFlowActive()
        {
            return SpecialGameFlowController == null;
        }

        public bool IsThereCardInEffect()
        {
            // Both null and a NoneCard count as "no card in effect".
            return CardInEffect != null && (CardInEffect is NoneCard) == false;
        }

        public bool IsThereCharacterAbilityInEffect()
        {
            // Both null and a NoCharacter count as "no ability in effect".
            return CharacterAbilityInEffect != null && (CharacterAbilityInEffect is NoCharacter) == false;
        }

        public Card DrawCard()
        {
            // When the draw pile runs out, the two lists swap places: the discard pile becomes the
            // draw pile, and the emptied list becomes the new discard pile. The new draw pile is
            // then shuffled by sorting it on random keys.
            if (DrawingDeck.Count == 0)
            {
                var oldDrawingDeck = DrawingDeck;
                DrawingDeck = DiscardDeck;
                DiscardDeck = oldDrawingDeck;
                DrawingDeck = DrawingDeck.OrderBy(c => Random.Next()).ToList();
            }
            // Cards are taken from the end of the list. If the discard pile was also empty, the
            // index is -1 and the list indexer throws.
            Card drawnCard = DrawingDeck[DrawingDeck.Count - 1];
            DrawingDeck.RemoveAt(DrawingDeck.Count - 1);
            return drawnCard;
        }

        public void AddToDiscardDeck(Card card)
        {
            DiscardDeck.Add(card);
            // Every card sent to the discard pile also becomes the last played card.
            LastPlayedCard = card;
        }

        public void SetNextPlayerTurn()
        {
            // The position is moved and the phase reset before the notification, so handlers
            // already see the new CurrentPlayer in the Start phase.
            CurrentPlayerPosition = GetNextPlayerPosition();
            TurnPhase = TurnPhase.Start;
            CurrentPlayer.Notify(Notification.StartOfStandardTurn, this);
        }

        public int GetNextPlayerPosition()
        {
            // Steps clockwise and wraps around, skipping seats whose health is at or below zero;
            // at least one living player is needed for the loop to stop. Example with four seats:
            // if the current seat is 3 and seat 0 is dead, the result is 1.
            int nextPlayerPosition = CurrentPlayerPosition;
            do
            {
                nextPlayerPosition = (nextPlayerPosition + 1) % Players.Count;
            } while (Players[nextPlayerPosition].CurrentHealth <= 0);
            return nextPlayerPosition;
        }

        public void PutInControl(IGameFlowController controller)
        {
            // The current controller, possibly null, is pushed first so it can be restored later.
            _prevControllers.Push(SpecialGameFlowController);
            SpecialGameFlowController = controller;
        }

        public void RemoveFromControl(IGameFlowController controller)
        {
            // The argument is not consulted; whatever sits on top of the stack is restored, so
            // PutInControl and RemoveFromControl calls must pair up. Popping an empty stack throws
            // InvalidOperationException.
            SpecialGameFlowController = _prevControllers.Pop();
        }

        public int Distance(Player from, Player to)
        {
            // Walks clockwise from the source's seat and counts each living seat stepped onto,
            // including the target itself; dead seats in between add nothing. PositionInGameField
            // is used as an index into Players.
            int distanceInOnePath = 0;
            int currentPlayerPosition = from.PositionInGameField;
            while (to.PositionInGameField != Players[currentPlayerPosition].PositionInGameField)
            {
                currentPlayerPosition = (currentPlayerPosition + 1) % Players.Count;
                if (Players[currentPlayerPosition].CurrentHealth > 0)
                {
                    distanceInOnePath++;
                }
            }

            // Does the same count counter-clockwise and keeps the shorter of the two paths.
            // Example with five living seats, going from 0 to 3: clockwise gives 3 and
            // counter-clockwise gives 2 (seats 4 and 3). If seat 4 is dead, the counter-clockwise
            // count drops to 1.
            int distanceInSecondPath = 0;
            currentPlayerPosition = from.PositionInGameField;
            while (to.PositionInGameField != Players[currentPlayerPosition].PositionInGameField)
            {
                currentPlayerPosition--;
                if (currentPlayerPosition < 0)
                {
                    currentPlayerPosition = Players.Count - 1;
                }
                if (Players[currentPlayerPosition].CurrentHealth > 0)
                {
                    distanceInSecondPath++;
                }
            }
            // The target's offset, which makes it harder to reach, and the source's offset, which
            // comes from its own cards, are added to the shortest path. When from and to are the
            // same player, only the offsets remain.
            return Math.Min(distanceInOnePath, distanceInSecondPath)
                + to.DistanceOffsetFromPlayers
                + from.DistanceOffsetToPlayers;
        }

        public void Serialize(BinaryWriter writer)
        {
            // This order is the wire format; Deserialize reads the same fields in the same order,
            // so any change has to be made in both methods.
            SerializeLastPlayedCard(writer);
            SerializeAllPlayers(writer);
            SerializeReceivingClientPlayerPosition(writer);
            SerializeCurrentPlayerPosition(writer);
            SerializeTurnPhase(writer);
            SerializeCardsToChoose(writer);
            SerializeCharacterAbilityInEffect(writer);
            SerializeGameActionsToChoose(writer);
            SerializeCardInEffect(writer);
            SerializeCardDrawnForEffect(writer);
            SerializeSpecialGameFlowControllerAsSnapshot(writer);
        }

        private void Deserialize(BinaryReader reader)
        {
            DeserializeLastPlayedCard(reader);
            DeserializeAllPlayers(reader);
            DeserializeReceivingPlayerPosition(reader);
            DeserializeCurrentPlayerPosition(reader);
            DeserializeTurnPhase(reader);
            DeserializeCardsToChoose(reader);
            DeserializeCharacterAbilityInEffect(reader);
            DeserializeGameActionsToChoose(reader);
            DeserializeCardInEffect(reader);
            DeserializeCardDrawnForEffect(reader);
            DeserializeSpecialGameFlowControllerAsSnapshot(reader);
        }

        private void SerializeAllPlayers(BinaryWriter writer)
        {
            writer.Write(Players.Count);
            for (int i = 0; i < Players.Count; i++)
            {
                // The receiving client gets its own role and full hand.
                if (i == ReceiverClientPlayerPosition)
                {
                    Players[i].Serialize(writer, true, true);
                    continue;
                }
                // Other players never have their hand cards sent, and their role is revealed only
                // if they are dead or are the sheriff.
                bool serializeRoles = Players[i].CurrentHealth <= 0 || Players[i].Role == RoleType.Sheriff;
                Players[i].Serialize(writer, serializeRoles, false);
            }
        }

        private void DeserializeAllPlayers(BinaryReader reader)
        {
            int playersCount = reader.ReadInt32();
            // All Player objects are created and added before any of them is read, so the list
            // already has its full length while each player is parsed against this field.
            Players = new List<Player>(playersCount);
            for (int i = 0; i < playersCount; i++)
            {
                Player newPlayer = new Player();
                Players.Add(newPlayer);
            }
            foreach (var player in Players)
            {
                player.Deserialize(reader, this);
            }
        }

        private void SerializeLastPlayedCard(BinaryWriter writer)
        {
            LastPlayedCard.Serialize(writer);
        }

        private void DeserializeLastPlayedCard(BinaryReader reader)
        {
            LastPlayedCard = CardParser.Singleton.Parse(reader, this);
        }

        private void SerializeReceivingClientPlayerPosition(BinaryWriter writer)
        {
            writer.Write(ReceiverClientPlayerPosition);
        }

        private void DeserializeReceivingPlayerPosition(BinaryReader reader)
        {
            ReceiverClientPlayerPosition = reader.ReadInt32();
        }

        private void SerializeCurrentPlayerPosition(BinaryWriter writer)
        {
            writer.Write(CurrentPlayerPosition);
        }

        private void DeserializeCurrentPlayerPosition(BinaryReader reader)
        {
            CurrentPlayerPosition = reader.ReadInt32();
        }

        private void SerializeTurnPhase(BinaryWriter writer)
        {
            writer.Write((byte)TurnPhase);
        }

        private void DeserializeTurnPhase(BinaryReader reader)
        {
            TurnPhase = (TurnPhase)reader.ReadByte();
        }

        private void SerializeCardsToChoose(BinaryWriter writer)
        {
            writer.Write(CardsToChooseArePrivate);
            // The count is always written, so other clients learn how many choices exist even when
            // the cards themselves are hidden.
            writer.Write(CardsToChoose.Count);
            // Private choices are replaced by face-down cards for every client except the one
            // whose turn it is.
            if (CardsToChooseArePrivate && !IsReceiverClientTurn())
            {
                var backsideCard = new BacksideCard();
                for (int i = 0; i < CardsToChoose.Count; i++)
                {
                    backsideCard.Serialize(writer);
                }
            }
            else
            {
                for (int i = 0; i < CardsToChoose.Count; i++)
                {
                    CardsToChoose[i].Serialize(writer);
                }
            }
        }

        private void DeserializeCardsToChoose(BinaryReader reader)
        {
            CardsToChooseArePrivate = reader.ReadBoolean();
            CardsToChoose = new List<Card>();
            int cardsToChooseCount = reader.ReadInt32();
            for (int i = 0; i < cardsToChooseCount; i++)
            {
                Card card = CardParser.Singleton.Parse(reader, this);
                CardsToChoose.Add(card);
            }
        }

        private void SerializeCharacterAbilityInEffect(BinaryWriter writer)
        {
            // A presence flag comes before the data because this ability may be null.
            bool isCharAbilityNotNull = CharacterAbilityInEffect != null;
            writer.Write(isCharAbilityNotNull);
            if (isCharAbilityNotNull)
            {
                CharacterAbilityInEffect.Serialize(writer);
            }
        }

        private void DeserializeCharacterAbilityInEffect(BinaryReader reader)
        {
            bool isCharAbilityNotNull = reader.ReadBoolean();
            // When the flag is false the field is left untouched, which on a newly read field
            // means null.
            if (isCharAbilityNotNull)
            {
                CharacterAbilityInEffect = CharacterParser.Singleton.Parse(reader, this);
            }
        }

        private void SerializeGameActionsToChoose(BinaryWriter writer)
        {
            writer.Write(GameActionsToChoose.Count);
            for (int i = 0; i < GameActionsToChoose.Count; i++)
            {
                GameActionsToChoose[i].Serialize(writer);
            }
        }

        private void DeserializeGameActionsToChoose(BinaryReader reader)
        {
            int gameActionsToChooseCount = reader.ReadInt32();
            GameActionsToChoose = new List<GameAction>(gameActionsToChooseCount);
            for (int i = 0; i < gameActionsToChooseCount; i++)
            {
                GameAction gameAction = GameActionParser.Singleton.Parse(reader);
                GameActionsToChoose.Add(gameAction);
            }
        }

        private void SerializeCardInEffect(BinaryWriter writer)
        {
            CardInEffect.Serialize(writer);
        }

        private void DeserializeCardInEffect(BinaryReader reader)
        {
            CardInEffect = CardParser.Singleton.Parse(reader, this);
        }

        private void SerializeCardDrawnForEffect(BinaryWriter writer)
        {
            CardDrawnForEffect.Serialize(writer);
        }

        private void DeserializeCardDrawnForEffect(BinaryReader reader)
        {
            CardDrawnForEffect = CardParser.Singleton.Parse(reader, this);
        }

        private void SerializeSpecialGameFlowControllerAsSnapshot(BinaryWriter writer)
        {
            // The controller is written through its snapshot form, behind a presence flag, and is
            // read back through GameFlowControllerParser.
            bool notNull = SpecialGameFlowController != null;
            writer.Write(notNull);
            if (notNull)
                SpecialGameFlowController.SerializeAsSnapshot(writer);
        }

        private void DeserializeSpecialGameFlowControllerAsSnapshot(BinaryReader reader)
        {
            bool notNull = reader.ReadBoolean();
            if (notNull)
            {
                SpecialGameFlowController = GameFlowControllers.Parser.GameFlowControllerParser.Singleton.Parse(reader, this);
            }
        }
    }
}
