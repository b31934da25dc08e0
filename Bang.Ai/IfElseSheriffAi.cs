/*
 * Sheriff strategy: shoots at whoever the attacks tracker says has attacked him most, and guesses
 * every player's role before rating offensive cards, so it can hold back plays that could kill a
 * deputy. Unlike the base chooser, it declines to attack when the best rating is zero, which ends
 * the turn. Discards, keeps and takes are random.
 */
using Bang.GameLogic;
using Bang.GameLogic.Cards;
using Bang.GameLogic.Roles;
using System.Collections.Generic;

namespace Bang.Ai
{

    public class IfElseSheriffAi : IfElseBangAi
    {
        /// <summary>
        /// Guessed role for each game-field position, refilled by ChooseOffensiveCardFromHand
        /// before any rating; IsViceAlive indexes it by PositionInGameField, so the rating helpers
        /// rely on that call having run first.
        /// </summary>
        private List<RoleType> _guessedRoles;

        protected override int ChooseTargetPosition(GameField gameField)
        {
            Player me = gameField.CurrentPlayer;
            List<int> positions = GetAllValidTargetPositions(gameField);
            int selectedTargetPosition = 0;
            // Starting at -1 lets a target with a sum of zero win. Ties keep the earlier position,
            // and with no valid targets position 0 is returned.
            int highestOffensiveThreatLevel = -1;
            foreach(int pos in positions)
            {
                Player player = gameField.Players[pos];
                int offensiveThreatLevel = this.TargetedAttacksTracker.GetTargetedOffenseSum(player, me);
                if(offensiveThreatLevel > highestOffensiveThreatLevel)
                {
                    highestOffensiveThreatLevel = offensiveThreatLevel;
                    selectedTargetPosition = pos;
                }
            }

            return selectedTargetPosition;
        }

        protected override int ChooseOffensiveCardFromHand(GameField gf)
        {
            Player me = gf.CurrentPlayer;
            List<int> cardsThatCanBePlayed = GetAllCardsThatCanBePlayedFromHand(gf);
            if(cardsThatCanBePlayed.Count == 0)
            {
                return -1;
            }

            // Roles are guessed once per decision, before the ratings below read them through
            // IsViceAlive.
            _guessedRoles = RoleGuesser.GuessPlayersRoles(gf, me.PositionInGameField, TargetedAttacksTracker);
            int selectedCard = 0;
            int highestOffensiveRating = int.MinValue;
            foreach(int cardIndex in cardsThatCanBePlayed)
            {
                Card card = gf.CurrentPlayer.CardsInHand[cardIndex];
                int offensiveRating = RateAsOffensiveCard(card, gf);
                if(offensiveRating > highestOffensiveRating)
                {
                    selectedCard = cardIndex;
                    highestOffensiveRating = offensiveRating;
                }
            }

            // if card is below a threshold, then don't even bother attacking at this time.
            if(highestOffensiveRating <= 0)
            {
                return -1;
            }

            return selectedCard;
        }

        protected override int ChooseCardToKeepInHand(GameField gameField)
        {
            return Random.Next(gameField.CardsToChoose.Count);
        }

        protected override int ChooseCardToTakeFromTarget(GameField gameField)
        {
            return Random.Next(gameField.CardsToChoose.Count);
        }

        protected override int ChooseCardToDiscardFromHand(GameField gameField)
        {
            return Random.Next(gameField.CurrentPlayer.CardsInHand.Count);
        }

        protected override int RateAsOffensiveCard(Card card, GameField gf)
        {
            // Bang and Duel are rated by player health, Gatling and Indians as area attacks, Panic
            // and Cat Balou a flat 75, and everything else 0.
            switch(card)
            {
                case BangCard bang:
                    return RateBangCard(bang, gf);

                case DuelCard duel:
                    return RateDuelCard(gf);

                case PanicCard panic:
                    return 75;

                case GatlingCard gatling:
                case IndiansCard indians:
                    return RateAreaAttackCard(gf);

                case CatBalouCard catBalou:
                    return 75;

                default:
                    return 0;
            }
        }

        private int RateAreaAttackCard(GameField gf)
        {
            Player me = gf.CurrentPlayer;
            // Scores 0 when any other player exists and a deputy is guessed alive, otherwise 100.
            if((gf.Players.FindIndex(p => p.PositionInGameField != me.PositionInGameField) != -1) && IsViceAlive(gf))
            {
                return 0; // Vice will needlessly die.
            }

            return 100;
        }

        private int RateBangCard(BangCard bang, GameField gf)
        {
            Player me = gf.CurrentPlayer;
            // Scores 70 at the first player this Bang may legally hit who has more than 1 health,
            // or who has 1 or less while no deputy is guessed alive, and 0 if no player qualifies.
            // Example: a single reachable target at 1 health while a guessed deputy lives gives 0.
            for(int i = 0; i < gf.Players.Count; i++)
            {
                Player target = gf.Players[i];
                if(bang.CheckRulesBeforePlayingFromHand(me, target) == RulesCheckResult.Ok)
                {
                    if(target.CurrentHealth > 1)
                    {
                        return 70;
                    }
                    else
                    {
                        if(!IsViceAlive(gf))
                        {
                            return 70;
                        }
                    }
                }
            }

            return 0;
        }

        private int RateDuelCard(GameField gf)
        {
            // Any player above 1 health gives 60. When every player is at 1 or less, a guessed
            // living deputy drops it to 0.
            if(gf.Players.Find(p => p.CurrentHealth > 1) != null)
            {
                return 60;
            }
            else
            {
                if(IsViceAlive(gf))
                {
                    return 0;
                }
                else
                {
                    return 60;
                }
            }
        }

        private bool IsViceAlive(GameField gf)
        {
            // A player counts only if its guessed role is Deputy and its current health is above
            // 0.
            return gf.Players.FindIndex(p => _guessedRoles[p.PositionInGameField] == RoleType.Deputy && p.CurrentHealth > 0) != -1;
        }
    }
}
