/*
 * Plays games directly through the Game API, whose Checked methods return a RulesCheckResult
 * instead of acting on a refused move. Most tests build the game with GameTestHelper.StartGame and
 * a fixed seed, then find players by role and drive turns, distances and kills through Game, its
 * Field and the players. GameTestHelper.Kill deals damage equal to current health and ends the
 * turn, so each kill is settled before the next one.
 */
using System.Collections.Generic;
using System.Linq;
using Bang.GameLogic;
using Bang.GameLogic.Cards;
using Bang.GameLogic.Roles;
using Xunit;
using static Bang.Tests.GameLogic.GameTestHelper;

namespace Bang.Tests.GameLogic
{
    public class GameTests
    {
        [Fact]
        public void CharacterChoiceStartsTheGameAndTheSheriffDrawsShootsAndEndsTurn()
        {
            // Five players are started by hand here, so that the character offer can be checked
            // before every player picks the second of its two characters.
            var game = new Game(1);
            var nicknames = new List<string> { "a", "b", "c", "d", "e" };
            Assert.True(game.TryStartCharacterChoice(nicknames, "lobby"));
            Assert.Equal(2, game.GetPlayersCharacterTypesToChoose("a").Count);
            foreach (var nickname in nicknames)
                game.HandleCharacterChoice(nickname, 1);

            var field = game.Field;
            var sheriff = field.CurrentPlayer;
            Assert.Equal(GamePhase.Playing, game.GamePhase);
            Assert.Equal(RoleType.Sheriff, sheriff.Role);
            Assert.Equal(TurnPhase.Start, field.TurnPhase);
            // Right after the start, each hand holds as many cards as its owner has health.
            Assert.All(field.Players, p => Assert.Equal(p.CurrentHealth, p.CardsInHand.Count));

            // Drawing in the Start phase adds two cards and moves the turn on to playing from
            // hand.
            Assert.Equal(RulesCheckResult.Ok, game.DrawFromDrawingDeckChecked());
            Assert.Equal(sheriff.CurrentHealth + 2, sheriff.CardsInHand.Count);
            Assert.Equal(TurnPhase.PlayingCardsFromHand, field.TurnPhase);

            // A Bang is put at index 0, so that playing index 0 plays it whatever was dealt.
            sheriff.CardsInHand.Insert(0, new BangCard(CardSuit.Spades, CardValue.Ace, field));
            var target = field.Players.First(p => p != sheriff && field.Distance(sheriff, p) <= sheriff.WeaponRange);
            var targetHealth = target.CurrentHealth;
            Assert.Equal(RulesCheckResult.Ok, game.PlayCardFromHandChecked(0));
            // Choosing the target hands the move to the target, which must react to the card.
            Assert.Equal(TurnPhase.ChoosingTarget, field.TurnPhase);
            Assert.Equal(RulesCheckResult.Ok, game.ChooseTargetChecked(target.PositionInGameField));
            Assert.Equal(TurnPhase.ReactingToCard, field.TurnPhase);
            Assert.Same(target, field.CurrentPlayer);

            // The target ends its reaction without a defence, so it loses one health and the move
            // returns to the sheriff.
            Assert.Equal(RulesCheckResult.Ok, game.EndTurnChecked());
            Assert.Equal(targetHealth - 1, target.CurrentHealth);
            Assert.Same(sheriff, field.CurrentPlayer);

            // The next position is read before ending the turn. The loop then discards from index
            // 0 until the hand is no larger than health.
            var next = field.GetNextPlayerPosition();
            Assert.Equal(RulesCheckResult.Ok, game.EndTurnChecked());
            while (field.TurnPhase == TurnPhase.DiscardingCards)
                Assert.Equal(RulesCheckResult.Ok, game.DiscardFromHandChecked(0));
            Assert.Equal(sheriff.CurrentHealth, sheriff.CardsInHand.Count);
            Assert.Equal(next, field.CurrentPlayerPosition);
            Assert.Equal(TurnPhase.Start, field.TurnPhase);
        }

        [Fact]
        public void MovesInTheWrongPhaseOrWithABadIndexAreRefusedWithTheirReason()
        {
            var lobby = new Game(1);
            // Three and eight players are refused and four are accepted. After that the game is in
            // character choice, so drawing is an invalid action and the game cannot start yet.
            Assert.False(lobby.TryStartCharacterChoice(new List<string> { "a", "b", "c" }, "lobby"));
            Assert.False(lobby.TryStartCharacterChoice(Enumerable.Range(0, 8).Select(i => "p" + i).ToList(), "lobby"));
            Assert.True(lobby.TryStartCharacterChoice(new List<string> { "a", "b", "c", "d" }, "lobby"));
            Assert.Equal(RulesCheckResult.InvalidAction, lobby.DrawFromDrawingDeckChecked());
            Assert.False(lobby.TryStartGame());

            // Right after the start, the first player is in the Start phase, so each move other
            // than drawing is refused with a reason for that phase.
            var game = StartGame(4, 2);
            Assert.Equal(RulesCheckResult.CannotPlayCardsFromHandNow, game.PlayCardFromHandChecked(0));
            Assert.Equal(RulesCheckResult.CannotEndTurnNow, game.EndTurnChecked());
            Assert.Equal(RulesCheckResult.CannotDiscardFromHandNow, game.DiscardFromHandChecked(0));
            // Position 4 does not exist among 4 players, and it is refused as an illegal argument
            // while position 1 gets the phase reason. The argument is therefore checked before the
            // phase.
            Assert.Equal(RulesCheckResult.IllegalArguments, game.ChooseTargetChecked(4));
            Assert.Equal(RulesCheckResult.CannotChooseTargetNow, game.ChooseTargetChecked(1));
            Assert.Equal(RulesCheckResult.Ok, game.DrawFromDrawingDeckChecked());
            Assert.Equal(RulesCheckResult.CannotDrawNow, game.DrawFromDrawingDeckChecked());
            Assert.Equal(RulesCheckResult.IllegalArguments, game.PlayCardFromHandChecked(-1));
            // A valid hand index runs from 0 to Count - 1, so both -1 and Count are refused.
            Assert.Equal(RulesCheckResult.IllegalArguments, game.PlayCardFromHandChecked(game.Field.CurrentPlayer.CardsInHand.Count));
            Assert.Equal(RulesCheckResult.IllegalArguments, game.UseCardInFrontChecked(0));
        }

        [Fact]
        public void BangReachesOnlyTargetsWithinWeaponRangeCountingLivingPlayersAndDistanceCards()
        {
            var game = StartGame(5, 3);
            var field = game.Field;
            // Offsets are zeroed so that distances come from the seating alone.
            foreach (var p in field.Players)
                p.DistanceOffsetFromPlayers = p.DistanceOffsetToPlayers = 0;
            var shooter = field.Players[0];
            var bang = new BangCard(CardSuit.Hearts, CardValue.Ace, field);

            // Seats are counted around the circle the shorter way. Out of five, seat 0 is 1 from
            // seat 4 and 2 from seats 2 and 3, so with the default reach of 1 seat 2 is out of
            // range.
            Assert.Equal(1, field.Distance(shooter, field.Players[4]));
            Assert.Equal(2, field.Distance(shooter, field.Players[2]));
            Assert.Equal(2, field.Distance(shooter, field.Players[3]));
            Assert.Equal(RulesCheckResult.CannotTargetSelf, bang.CheckRulesBeforePlayingFromHand(shooter, shooter));
            Assert.Equal(RulesCheckResult.TargetOutOfRange, bang.CheckRulesBeforePlayingFromHand(shooter, field.Players[2]));

            // The Schofield reaches distance 2, so seat 2 is in range. A Mustang on the target
            // adds 1, which puts it out again, and an Appaloosa on the shooter takes 1 off, which
            // brings it back.
            shooter.AddCardInFrontAndTriggerEvent(new SchofieldCard(CardSuit.Clubs, CardValue.King, field));
            Assert.Equal(RulesCheckResult.Ok, bang.CheckRulesBeforePlayingFromHand(shooter, field.Players[2]));
            field.Players[2].AddCardInFrontAndTriggerEvent(new MustangCard(CardSuit.Hearts, CardValue.Eight, field));
            Assert.Equal(RulesCheckResult.TargetOutOfRange, bang.CheckRulesBeforePlayingFromHand(shooter, field.Players[2]));
            shooter.AddCardInFrontAndTriggerEvent(new AppaloosaCard(CardSuit.Spades, CardValue.Ace, field));
            Assert.Equal(RulesCheckResult.Ok, bang.CheckRulesBeforePlayingFromHand(shooter, field.Players[2]));

            // A dead seat 1 is no longer counted, so seat 2 moves to distance 1, while the dead
            // player cannot be targeted at all.
            field.Players[1].CurrentHealth = 0;
            Assert.Equal(1, field.Distance(shooter, field.Players[2]));
            Assert.Equal(RulesCheckResult.CannotTargetDeadPlayer, bang.CheckRulesBeforePlayingFromHand(shooter, field.Players[1]));
            // Once the turn's Bang is spent, even a target at distance 1 is refused with
            // PlayedBangAlready.
            shooter.TemporaryTurnState.CanPlayBang = false;
            Assert.Equal(RulesCheckResult.PlayedBangAlready, bang.CheckRulesBeforePlayingFromHand(shooter, field.Players[4]));
        }

        [Fact]
        public void KillingAnOutlawIsRewardedAndASheriffWhoKillsADeputyLosesHisCards()
        {
            var game = StartGame(5, 4);
            var field = game.Field;
            var sheriff = field.Players.Single(p => p.Role == RoleType.Sheriff);
            var deputy = field.Players.Single(p => p.Role == RoleType.Deputy);
            var outlaw = field.Players.First(p => p.Role == RoleType.Outlaw);
            var renegade = field.Players.Single(p => p.Role == RoleType.Renegade);

            var renegadeCards = renegade.CardsInHand.Count;
            // The dead outlaw's hand is emptied and its killer draws three cards.
            Kill(game, outlaw, renegade);
            Assert.True(outlaw.CurrentHealth <= 0);
            Assert.Empty(outlaw.CardsInHand);
            Assert.Equal(renegadeCards + 3, renegade.CardsInHand.Count);

            // A Barrel in front of the sheriff shows that killing the deputy costs the sheriff
            // both the hand and the cards in front, while the game goes on.
            sheriff.AddCardInFrontAndTriggerEvent(new BarrelCard(CardSuit.Spades, CardValue.Queen, field));
            Kill(game, deputy, sheriff);
            Assert.Empty(sheriff.CardsInHand);
            Assert.Empty(sheriff.CardsInFront);
            Assert.False(game.IsGameOver());
        }

        [Theory]
        [InlineData(RoleType.Sheriff, TurnPhase.OutlawsVictory)]
        [InlineData(RoleType.Outlaw, TurnPhase.SheriffAndDeputiesVictory)]
        [InlineData(RoleType.Renegade, TurnPhase.RenegadeVictory)]
        public void TheGameIsWonByTheSideThatOutlivesTheOther(RoleType lastStanding, TurnPhase victory)
        {
            // Four players give one sheriff, one renegade and two outlaws, which the branches
            // below depend on.
            var game = StartGame(4, 5);
            var field = game.Field;
            var sheriff = field.Players.Single(p => p.Role == RoleType.Sheriff);
            var renegade = field.Players.Single(p => p.Role == RoleType.Renegade);
            var outlaws = field.Players.Where(p => p.Role == RoleType.Outlaw).ToList();

            if (lastStanding == RoleType.Sheriff)
            {
                // The sheriff falls while the outlaws and the renegade still live.
                Kill(game, sheriff, outlaws[0]);
            }
            else if (lastStanding == RoleType.Outlaw)
            {
                // The sheriff outlives both outlaws and the renegade.
                Kill(game, outlaws[0], sheriff);
                Kill(game, outlaws[1], sheriff);
                // The game is not over after both outlaws die, because the renegade still lives.
                Assert.False(game.IsGameOver());
                Kill(game, renegade, sheriff);
            }
            else
            {
                // The renegade removes the outlaws first and the sheriff last, so it is the only
                // one standing.
                Kill(game, outlaws[0], renegade);
                Kill(game, outlaws[1], renegade);
                Kill(game, sheriff, renegade);
            }

            // The winner is reported through the turn phase, and the game goes back to waiting in
            // the lobby.
            Assert.True(game.IsGameOver());
            Assert.Equal(victory, field.TurnPhase);
            Assert.Equal(GamePhase.WaitingInLobby, game.GamePhase);
        }
    }
}
