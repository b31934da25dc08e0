/*
 * Outlaw strategy: targets the sheriff whenever he is among the valid targets, otherwise the first
 * valid position, and makes every discard, keep and take choice at random. Offensive cards get
 * fixed weights that the base chooser compares.
 */
using Bang.GameLogic;
using Bang.GameLogic.Cards;
using Bang.GameLogic.Roles;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bang.Ai
{
    public class IfElseOutlawAi : IfElseBangAi
    {
        protected override int ChooseTargetPosition(GameField gf)
        {
            // Walks the valid positions in order; if the sheriff is not in reach, the first one is
            // taken.
            List<int> positions = GetAllValidTargetPositions(gf);

            // If the sheriff is among them, return him.
            foreach(int pos in positions)
            {
                if(gf.Players[pos].Role == RoleType.Sheriff)
                {
                    return pos;
                }
            }

            // Otherwise any.
            return positions[0];
        }

        protected override int ChooseCardToDiscardFromHand(GameField gameField)
        {
            return Random.Next(gameField.CurrentPlayer.CardsInHand.Count);
        }

        protected override int ChooseCardToKeepInHand(GameField gameField)
        {
            return Random.Next(gameField.CardsToChoose.Count);
        }

        protected override int ChooseCardToTakeFromTarget(GameField gameField)
        {
            return Random.Next(gameField.CardsToChoose.Count);
        }

        protected override int RateAsOffensiveCard(Card card, GameField gf)
        {
            // Fixed weights: Bang 100, Duello and Indiani 90, WellsFargo and Panico 75, CatBalou
            // 70, anything else 0. With a Duello and a Bang both playable, the Bang (100) is
            // chosen.
            switch(card.CardType)
            {
                case CardType.Bang:
                    return 100;

                case CardType.WellsFargo:
                    return 75;

                case CardType.Duello:
                    return 90;

                case CardType.Indiani:
                    return 90;

                case CardType.Panico:
                    return 75;

                case CardType.CatBalou:
                    return 70;

                default:
                    return 0;

            }
        }
    }
}
