using System.Collections.Generic;
using Bang.GameLogic;

namespace Bang.Ai
{
    /// <summary>
    /// Counts, from the fields it is given in order, the attacks each player aimed at another: an
    /// attack is seen when a player other than the one whose turn it is starts reacting to a card.
    /// </summary>
    public class BangTargetedAttacksTracker
    {
        private readonly Dictionary<(int attacker, int target), int> _attacks = new Dictionary<(int attacker, int target), int>();
        private int _turnPlayerPosition = -1;
        private int _reactingPlayerPosition = -1;

        public BangTargetedAttacksTracker()
        {
        }

        /// <summary>
        /// Knows only the attack the field itself shows.
        /// </summary>
        public BangTargetedAttacksTracker(GameField gameField)
        {
            OnNewGameFieldReceived(gameField);
        }

        public void OnNewGameFieldReceived(GameField gameField)
        {
            int current = gameField.CurrentPlayerPosition;
            switch (gameField.TurnPhase)
            {
                case TurnPhase.Start:
                case TurnPhase.PlayingCardsFromHand:
                case TurnPhase.ChoosingTarget:
                    _turnPlayerPosition = current;
                    _reactingPlayerPosition = -1;
                    break;

                case TurnPhase.ReactingToCard:
                    // One reaction is one attack, however many fields it lasts.
                    if (current != _reactingPlayerPosition && current != _turnPlayerPosition && _turnPlayerPosition != -1)
                    {
                        _attacks.TryGetValue((_turnPlayerPosition, current), out int count);
                        _attacks[(_turnPlayerPosition, current)] = count + 1;
                    }
                    _reactingPlayerPosition = current;
                    break;
            }
        }

        public int GetTargetedOffenseSum(Player attacker, Player target)
        {
            return _attacks.TryGetValue((attacker.PositionInGameField, target.PositionInGameField), out int count) ? count : 0;
        }
    }
}
