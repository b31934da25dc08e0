using System;
using System.Collections.Generic;
using System.Linq;
using Bang.Commands;
using Bang.GameLogic;
using Bang.GameLogic.Cards;
using Bang.GameLogic.Characters;
using Bang.GameLogic.Roles;

namespace Bang.Ai
{
    /// <summary>
    /// Base of every bot. A bot sees each game field, answers its own turns with a command, and
    /// chooses its character. The valid moves below follow the game's own rules checks, so a
    /// command built from them is accepted in the field's phase.
    /// </summary>
    public abstract class BangAi
    {
        public abstract void ReceiveCurrentGameField(GameField gameField);

        public abstract void OnLastReactionAgainstRules(RulesCheckResult reason);

        /// <summary>
        /// Forgets what was learned in the previous game.
        /// </summary>
        public abstract void Restart();

        public abstract Command GetReactionToGameField(GameField gameField);

        /// <summary>
        /// Returns an index into characters; this bot has no preference, so any offered character
        /// may come.
        /// </summary>
        public virtual int ChooseCharacter(List<CharacterType> characters, RoleType role)
        {
            return Random.Shared.Next(characters.Count);
        }

        /// <summary>
        /// Every command that the game accepts from the current player in the field's phase.
        /// </summary>
        protected List<Command> GetAllValidCommands(GameField gf)
        {
            Player player = gf.CurrentPlayer;
            var commands = new List<Command>();
            switch (gf.TurnPhase)
            {
                case TurnPhase.Start:
                case TurnPhase.DrawingForEffect:
                    commands.Add(new DrawFromDrawingDeckCommand());
                    break;

                case TurnPhase.PlayingCardsFromHand:
                    commands.AddRange(GetAllCardsThatCanBePlayedFromHand(gf).Select(i => new PlayCardFromHandCommand(i)));
                    commands.Add(new EndTurnCommand());
                    break;

                case TurnPhase.DiscardingCards:
                    commands.AddRange(player.CardsInHand.Select((c, i) => new DiscardFromHandCommand(i)));
                    break;

                case TurnPhase.ChoosingCard:
                    commands.AddRange(gf.CardsToChoose.Select((c, i) => new ChooseCardCommand(i)));
                    break;

                case TurnPhase.ReactingToCard:
                    commands.AddRange(IndexesOf(player.CardsInHand, c => c.CanBePlayedAsReactionTo(gf.CardInEffect)).Select(i => new PlayCardFromHandCommand(i)));
                    commands.Add(new EndTurnCommand());
                    break;

                case TurnPhase.ShowingCardDrawnForEffect:
                    commands.Add(new EndTurnCommand());
                    break;

                case TurnPhase.ChoosingTarget:
                    commands.AddRange(GetAllValidTargetPositions(gf).Select(i => new ChooseTargetCommand(i)));
                    break;

                case TurnPhase.ChoosingAction:
                    commands.AddRange(gf.GameActionsToChoose.Select((a, i) => new ChooseGameActionCommand(i)));
                    break;

                case TurnPhase.RecoveringFromLethalDamage:
                    commands.AddRange(IndexesOf(player.CardsInHand, c => c is BeerCard).Select(i => new PlayCardFromHandCommand(i)));
                    commands.Add(new EndTurnCommand());
                    break;

                case TurnPhase.RenegadeVictory:
                case TurnPhase.OutlawsVictory:
                case TurnPhase.SheriffAndDeputiesVictory:
                    commands.Add(new ConfirmGameOverCommand());
                    return commands;
            }

            // Cards in front are used through the standard flow or the controller being reacted to.
            if (gf.StandardGameFlowActive() || gf.TurnPhase == TurnPhase.ReactingToCard)
            {
                commands.AddRange(IndexesOf(player.CardsInFront, c => c.CanBeUsedAsCardInFront(player) == RulesCheckResult.Ok).Select(i => new UseCardInFrontCommand(i)));
            }
            if (player.TemporaryTurnState.CanUseCharacterAbility && player.Character.CanUseAbility())
            {
                commands.Add(new UseCharacterAbilityCommand());
            }
            return commands;
        }

        /// <summary>
        /// Seats that the controller choosing a target accepts.
        /// </summary>
        protected List<int> GetAllValidTargetPositions(GameField gf)
        {
            return Enumerable.Range(0, gf.Players.Count)
                .Where(i => gf.SpecialGameFlowController != null && gf.SpecialGameFlowController.IsTargetValid(i))
                .ToList();
        }

        /// <summary>
        /// Hand indexes of the cards the current player may play now: with the targets the card
        /// deduces itself, or with at least one target that passes its rules.
        /// </summary>
        protected List<int> GetAllCardsThatCanBePlayedFromHand(GameField gf)
        {
            Player player = gf.CurrentPlayer;
            if (gf.TurnPhase != TurnPhase.PlayingCardsFromHand)
            {
                return new List<int>();
            }
            if (!gf.StandardGameFlowActive())
            {
                // A controller that takes over the playing phase wants a BANG! or a Missed.
                return IndexesOf(player.CardsInHand, c => c is BangCard || c is MissedCard);
            }
            return IndexesOf(player.CardsInHand, card => card.CanAutoDeduceTargets
                ? card.CheckRulesBeforePlayingFromHand(player, card.AutoDeduceTargets(player)) == RulesCheckResult.Ok
                : gf.Players.Any(target => card.CheckRulesBeforePlayingFromHand(player, target) == RulesCheckResult.Ok));
        }

        private static List<int> IndexesOf(List<Card> cards, Func<Card, bool> predicate)
        {
            return Enumerable.Range(0, cards.Count).Where(i => predicate(cards[i])).ToList();
        }
    }
}
