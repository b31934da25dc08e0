/*
 * Deputy strategy that protects the sheriff: it targets whichever valid player the attacks tracker
 * shows attacking the sheriff most, and makes its discard, keep and take choices at random. Its
 * ratings never favour Duello or Indiani, and the base chooser still plays the first playable card
 * when every rating is zero.
 */
using Bang.GameLogic;
using Bang.GameLogic.Cards;
using Bang.GameLogic.Roles;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bang.Ai
{
    public class IfElseViceAi : IfElseBangAi
    {
        protected override int ChooseTargetPosition(GameField gameField)
        {
            Player sheriff = gameField.Players.Find(p => p.Role == RoleType.Sheriff);
            List<int> positions = GetAllValidTargetPositions(gameField);
            int selectedTargetPosition = 0;
            // Threat is measured against the sheriff, not this player. Starting at -1 lets a zero
            // sum win, and ties keep the earlier position.
            int highestOffensiveThreatLevel = -1;
            foreach (int pos in positions)
            {
                Player player = gameField.Players[pos];
                int offensiveThreatLevel = this.TargetedAttacksTracker.GetTargetedOffenseSum(player, sheriff);
                if (offensiveThreatLevel > highestOffensiveThreatLevel)
                {
                    highestOffensiveThreatLevel = offensiveThreatLevel;
                    selectedTargetPosition = pos;
                }
            }

            return selectedTargetPosition;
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
            // WellsFargo and Panico 75, CatBalou 70. Duello, Indiani and every unlisted type, Bang
            // included, score 0.
            switch (card.CardType)
            {
                case CardType.WellsFargo:
                    return 75;

                case CardType.Duello:
                    return RateAreaAttackCard();

                case CardType.Indiani:
                    return RateAreaAttackCard();

                case CardType.Panico:
                    return 75;

                case CardType.CatBalou:
                    return 70;

                default:
                    return 0;

            }
        }

        private int RateAreaAttackCard()
        {
            // Always 0, so these cards only lose to higher-rated ones; the base chooser can still
            // play one when nothing better is playable.
            return 0;
            // Do not play a Duel or Indians. That is always suicide.
        }
    }
}
