/*
 * Base class for every card. It holds suit, value and the game field, and defines the checked
 * entry points that derived cards fill in. PlayFromHandChecked runs the rules check, removes the
 * card from the hand and plays it. When targets must be chosen, it instead hands control to a
 * ChooseTargetOfCardGameFlowController if any player is a legal target. Cards that take over the
 * game flow save the field's current player, phase and effect cards, then put them back, so each
 * save must come before its restore on the same instance.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bang.GameLogic.GameFlowControllers;

namespace Bang.GameLogic.Cards
{
    public abstract class Card : INotifiable
    {
        public enum TargetType
        {
            Player,
            AnyChosenOpponent,
            AnyChosenPlayer,
            AllOpponentsStartingWithTheNextInTurn,
            AllStartingByPlayer,
            Nobody
        }

        /// <summary>
        /// This holds the turn context captured by SaveOriginalPlayerTurnContext. There is one slot
        /// per card instance, so a second save before the restore overwrites the first.
        /// </summary>
        private int _originalPlayerPosition;
        private TurnPhase _originalTurnPhase;
        private Card _originalCardInEffect;
        private Card _originalCardDrawnForEffect;
        private Player _player;
        private Card _lastPlayedCard;

        public abstract TargetType Target { get; }

        public abstract CardType CardType { get; }

        public CardSuit Suit { get; private set; }
        public CardValue Value { get; private set; }

        /// <summary>
        /// This is set by the constructors, Deserialize or a snapshot. A card built with the
        /// parameterless constructor has no field until then.
        /// </summary>
        protected GameField GameField { get; set; }

        protected Card()
        {
        }

        protected Card(CardSuit suit, CardValue value, GameField gameField)
        {
            Suit = suit;
            Value = value;
            GameField = gameField;
        }

        public abstract Card CreateSnapshot(GameField gameField);

        /// <summary>
        /// Each card is stored as three bytes: type, suit and value.
        /// </summary>
        public void Serialize(BinaryWriter writer)
        {
            // Save card type
            writer.Write((byte)CardType);

            // Save suit and value
            writer.Write((byte)Suit);
            writer.Write((byte)Value);
        }

        public void Deserialize(BinaryReader reader, GameField gameField)
        {
            // This reads suit and value only. The type byte written first must already have been
            // read, for example with DeserializeCardType, to choose the concrete class.
            Suit = (CardSuit)reader.ReadByte();
            Value = (CardValue)reader.ReadByte();
            GameField = gameField;
        }

        public static CardType DeserializeCardType(BinaryReader reader)
        {
            // Reads the leading type byte written by Serialize; call this before Deserialize on
            // the same stream.
            return (CardType)reader.ReadByte();
        }

        public RulesCheckResult UseAsCardInFrontChecked(Player player)
        {
            // The effect runs only when the check returns Ok; any other result is passed back with
            // nothing changed.
            var rulesCheckResult = CanBeUsedAsCardInFront(player);

            if (rulesCheckResult == RulesCheckResult.Ok)
            {
                UseAsCardInFront(player);
            }

            return rulesCheckResult;
        }

        public RulesCheckResult PlayFromHandChecked(Player player, List<Player> targets)
        {
            var rulesCheckResult = CheckRulesBeforePlayingFromHand(player, targets);

            if (rulesCheckResult == RulesCheckResult.Ok)
            {
                // The card is found by reference and removed from the hand before its effect runs.
                var indexOfCard = player.CardsInHand.FindIndex(c => c == this);

                // Card could not be found in the player's hand, but this happened when playing the first Bang card while
                // being targeted by a Duel card...
                if (indexOfCard != -1)
                {
                    player.RemoveCardInHandAndNotify(indexOfCard);
                }

                PlayFromHand(player, targets);
            }

            return rulesCheckResult;
        }

        public RulesCheckResult PlayFromHandChecked(Player player)
        {
            // Cards whose targets follow from the rules are played at once with the computed list.
            if (CanAutoDeduceTargets)
            {
                var deducedTargets = AutoDeduceTargets(player);
                return PlayFromHandChecked(player, deducedTargets);
            }

            // look for the first target that can be chosen:
            for (var i = 0; i < GameField.Players.Count; i++)
            {
                // Each player is tried in seat order. The first legal one is enough to start the
                // interactive choice; the actual target is picked later through the controller.
                if (CheckRulesBeforePlayingFromHand(player, new List<Player> { GameField.Players[i] }) == RulesCheckResult.Ok)
                {
                    var chooseTargetGameFlowController = new ChooseTargetOfCardGameFlowController(this);
                    chooseTargetGameFlowController.StartControlling(GameField);
                    return RulesCheckResult.Ok;
                }
            }

            // This is reached when no player passes the check, for example a Bang with every
            // opponent out of range.
            return RulesCheckResult.ThereIsNoLegalTarget;
        }

        /// <summary>
        /// Only AnyChosenOpponent and AnyChosenPlayer need a choice; every other target type is
        /// computed by AutoDeduceTargets.
        /// </summary>
        public bool CanAutoDeduceTargets => Target != TargetType.AnyChosenOpponent && Target != TargetType.AnyChosenPlayer;

        public List<Player> AutoDeduceTargets(Player player)
        {
            var players = GameField.Players;

            var playerPosition = player.PositionInGameField;

            switch (Target)
            {
                case TargetType.AllStartingByPlayer:
                    // Rotates the seat list to start at the player: with 4 players and position 2,
                    // this gives seats 2, 3, 0, 1.
                    return players
                        .Skip(playerPosition)
                        .Concat(players.Take(playerPosition))
                        .ToList();
                case TargetType.AllOpponentsStartingWithTheNextInTurn:
                    // Same rotation, but without the player: position 2 of 4 gives seats 3, 0, 1.
                    return players
                        .Skip(playerPosition + 1)
                        .Concat(players.Take(playerPosition))
                        .ToList();
                case TargetType.Player:
                    return new List<Player> { player };
                default:
                    // Nobody, and the two chosen target types, get an empty list.
                    return new List<Player>();
            }
        }

        public abstract RulesCheckResult CheckRulesBeforePlayingFromHand(Player player, List<Player> targets);

        public RulesCheckResult CheckRulesBeforePlayingFromHand(Player player, Player target)
        {
            return CheckRulesBeforePlayingFromHand(player, new List<Player> { target });
        }

        public abstract void PlayFromHand(Player player, List<Player> targets);

        public virtual bool CanBePlayedAsReactionTo(Card other)
        {
            return false;
        }

        /// <summary>
        /// Returns false with no side effects when the card cannot answer; on true, the reaction
        /// has already been applied.
        /// </summary>
        public bool TryPlayAsReactionTo(Card other)
        {
            if (CanBePlayedAsReactionTo(other))
            {
                PlayAsReactionTo(other);
                return true;
            }

            return false;
        }

        public abstract RulesCheckResult CanBeUsedAsCardInFront(Player player);

        public virtual void BeforeAddedInFront(Player player)
        {
        }

        public virtual void BeforeRemovedFromInFront(Player player)
        {
        }

        protected virtual void PlayAsReactionTo(Card other)
        {
        }

        protected abstract void UseAsCardInFront(Player player);

        public virtual void Notify(Notification notification, object notifiedBy, params object[] data)
        {
        }

        protected void SaveOriginalPlayerTurnContext()
        {
            // Only these four field values are captured, and each one is written back by
            // RestoreOriginalPlayerTurnContext.
            _originalPlayerPosition = GameField.CurrentPlayerPosition;
            _originalTurnPhase = GameField.TurnPhase;
            _originalCardInEffect = GameField.CardInEffect;
            _originalCardDrawnForEffect = GameField.CardDrawnForEffect;
        }

        protected void RestoreOriginalPlayerTurnContext()
        {
            GameField.CurrentPlayerPosition = _originalPlayerPosition;
            GameField.TurnPhase = _originalTurnPhase;
            GameField.CardInEffect = _originalCardInEffect;
            GameField.CardDrawnForEffect = _originalCardDrawnForEffect;
        }
    }
}
