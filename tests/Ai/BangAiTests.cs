/*
 * Tests the AI helpers on game states set up by hand with GameTestHelper: which cards and targets
 * a bot may choose, the rows of text and numbers written as ML features, and how roles are guessed
 * from tracked attacks. ViewOf rebuilds one player's view of the field by a serialize and
 * deserialize round trip, so some checks run both on the full field and on that view.
 * BangTargetedAttacksTracker is fed field states one after another, and the counts it keeps feed
 * both the feature rows and the role guesser.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bang.Ai;
using Bang.Commands;
using Bang.GameLogic;
using Bang.GameLogic.Cards;
using Bang.GameLogic.Roles;
using Bang.Tests.GameLogic;
using Xunit;

namespace Bang.Tests.Ai
{
    public class BangAiTests
    {
        /// <summary>
        /// Subclass only to call RandomBangAi's helper methods from the tests; it adds no behaviour
        /// of its own.
        /// </summary>
        private sealed class ProbeAi : RandomBangAi
        {
            public List<int> Targets(GameField gf) => GetAllValidTargetPositions(gf);
            public List<int> Playable(GameField gf) => GetAllCardsThatCanBePlayedFromHand(gf);
        }

        /// <summary>
        /// The field as the player at the position receives it over the network.
        /// </summary>
        private static GameField ViewOf(GameField field, int position)
        {
            // This sets the receiver on the field passed in, and the value stays set after the
            // call; it picks which player's view Serialize writes.
            field.ReceiverClientPlayerPosition = position;
            using var stream = new MemoryStream();
            field.Serialize(new BinaryWriter(stream));
            // Rewind so that the reader starts at the first byte written.
            stream.Position = 0;
            return new GameField(new BinaryReader(stream));
        }

        [Fact]
        public void BotsOfferOnlyCardsThatCanBePlayedAndTargetsWithinRange()
        {
            var game = GameTestHelper.StartGame(5, 7);
            var field = game.Field;
            var shooter = field.CurrentPlayer;
            foreach (var p in field.Players)
                p.DistanceOffsetFromPlayers = p.DistanceOffsetToPlayers = 0;
            game.DrawFromDrawingDeckChecked();
            // The draw happens before the hand is cleared, so the drawn cards are dropped and the
            // hand holds exactly the Bang at index 0 and the Missed at index 1.
            shooter.CardsInHand.Clear();
            shooter.CardsInHand.Add(new BangCard(CardSuit.Spades, CardValue.Ace, field));
            shooter.CardsInHand.Add(new MissedCard(CardSuit.Clubs, CardValue.Two, field));
            var ai = new ProbeAi();

            // Only index 0 is offered: the Missed is never offered here, and the Bang stops being
            // offered once CanPlayBang is false, as the next two lines check.
            Assert.Equal(new[] { 0 }, ai.Playable(field.CreateSnapshot()));
            shooter.TemporaryTurnState.CanPlayBang = false;
            Assert.Empty(ai.Playable(field.CreateSnapshot()));
            shooter.TemporaryTurnState.CanPlayBang = true;

            Assert.Equal(RulesCheckResult.Ok, game.PlayCardFromHandChecked(0));
            int seat = shooter.PositionInGameField;
            // On five seats the neighbours are seat+1 and seat-1, written seat+4 to stay
            // non-negative: a shooter at seat 3 gives targets 4 and 2, which the helper must
            // return sorted as 2, 4.
            Assert.Equal(new[] { (seat + 1) % 5, (seat + 4) % 5 }.OrderBy(i => i), ai.Targets(field.CreateSnapshot()));
            // The same two targets must come out of the shooter's deserialized view, not only out
            // of the full field.
            Assert.Equal(new[] { (seat + 1) % 5, (seat + 4) % 5 }.OrderBy(i => i), ai.Targets(ViewOf(field, seat)));
        }

        [Fact]
        public void FeatureRowsGiveColumnsTextAndNumbersOfTheSameLengthAndOrder()
        {
            var field = GameTestHelper.StartGame(7, 8).Field;
            // Seat 3 shoots seat 2 and plays on: the row of seat 2 counts the attack on it.
            var tracker = new BangTargetedAttacksTracker();
            foreach (var (seat, phase) in new[] { (3, TurnPhase.PlayingCardsFromHand), (2, TurnPhase.ReactingToCard), (3, TurnPhase.PlayingCardsFromHand) })
            {
                field.CurrentPlayerPosition = seat;
                field.TurnPhase = phase;
                tracker.OnNewGameFieldReceived(field);
            }
            // The row is built for seat 2, the player the tracker saw attacked.
            var feature = new GameFieldMlFeature(field, 2, tracker);
            var columns = GameFieldMlFeature.Columns().Split(',');
            var text = feature.ToString().Split(',');
            var numbers = feature.ToFloats();
            Assert.Equal(columns.Length, text.Length);
            Assert.Equal(columns.Length, numbers.Length);
            // Text and numbers must agree column by column: each text cell is the default ToString
            // of the float at the same index.
            Assert.Equal(text, numbers.Select(n => n.ToString()));
            Assert.Equal(field.Players[2].CurrentHealth, numbers[Array.IndexOf(columns, "CurrentHealth")]);
            // Opponent1 is seat 3, the seat after the player's own, as this check requires.
            Assert.Equal(field.Players[3].CardsInHand.Count, numbers[Array.IndexOf(columns, "Opponent1CardsInHandCount")]);
            // Seat 3 playing, then seat 2 reacting, counts as one attack by seat 3 on seat 2.
            Assert.Equal(1, numbers[Array.IndexOf(columns, "Opponent1AttacksOnPlayer")]);

            // A command row keeps the same rule: as many cells as CommandMlFeature has columns,
            // and its text is its floats joined by commas.
            var command = new PlayCardFromHandCommand(0).ToAiCommandMlFeature(field);
            Assert.Equal(CommandMlFeature.Columns().Split(',').Length, command.ToString().Split(',').Length);
            Assert.Equal(command.ToString(), string.Join(",", command.ToFloats()));
        }

        [Fact]
        public void TheRoleGuesserKeepsKnownRolesAndTakesAttackersOfThePlayerForOutlaws()
        {
            var game = GameTestHelper.StartGame(5, 9);
            var field = game.Field;
            var sheriff = field.CurrentPlayer;
            var tracker = new BangTargetedAttacksTracker();
            // The tracker is fed only the sheriff's view, as a bot on that seat would see the
            // game.
            tracker.OnNewGameFieldReceived(ViewOf(field, sheriff.PositionInGameField));

            // The sheriff's turn passes to another seat, which shoots the sheriff.
            game.DrawFromDrawingDeckChecked();
            game.EndTurnChecked();
            // Ending the turn with too many cards leaves it in the discard phase; card 0 is
            // discarded until the turn passes on.
            while (field.TurnPhase == TurnPhase.DiscardingCards)
                game.DiscardFromHandChecked(0);
            var attacker = field.CurrentPlayer;
            tracker.OnNewGameFieldReceived(ViewOf(field, sheriff.PositionInGameField));
            // Forcing the reacting phase with the sheriff as current player gives the tracker the
            // state a Bang at the sheriff would leave, without a card being played.
            field.TurnPhase = TurnPhase.ReactingToCard;
            field.CurrentPlayerPosition = sheriff.PositionInGameField;
            tracker.OnNewGameFieldReceived(ViewOf(field, sheriff.PositionInGameField));
            // The same state is fed twice, and the assertion below requires that it still counts
            // as one attack.
            tracker.OnNewGameFieldReceived(ViewOf(field, sheriff.PositionInGameField));
            Assert.Equal(1, tracker.GetTargetedOffenseSum(attacker, sheriff));

            var view = ViewOf(field, sheriff.PositionInGameField);
            var guessed = RoleGuesser.GuessPlayersRoles(view, sheriff.PositionInGameField, tracker);
            Assert.Equal(RoleType.Sheriff, guessed[sheriff.PositionInGameField]);
            Assert.Equal(RoleType.Outlaw, guessed[attacker.PositionInGameField]);
            // The guess must hand out exactly the roles in the game: sorting both sides compares
            // how many of each role there are, not which seat holds it.
            Assert.Equal(field.GetPlayersRolesInGame().OrderBy(r => r), guessed.OrderBy(r => r));

            // Run on the full field rather than on a view, elimination must give every seat its
            // true role.
            var eliminated = RoleGuesser.GetPlayersRolesByElimination(field, 0);
            Assert.Equal(field.Players.Select(p => p.Role), eliminated);
            Assert.NotNull(RandomCommandFactory.Create(field));
        }
    }
}
