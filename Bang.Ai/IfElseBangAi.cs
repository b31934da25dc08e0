/*
 * Turns each game field the engine hands over into one command, by branching on the turn phase and
 * then on plain if-else checks of the current player's hand, cards in front and character.
 * ReceiveCurrentGameField feeds every field into a shared attacks tracker, which subclasses read
 * when choosing targets, and Restart swaps in a fresh tracker. Choices that differ by role, such
 * as targets, discards and cards to keep or take, are left abstract, and offensive card rating
 * defaults to zero so that subclasses weight it. Card play follows a fixed priority: healing,
 * drawing, equipment, then the best-rated offensive card.
 */
using Bang.Commands;
using Bang.GameLogic;
using Bang.GameLogic.Cards;
using Bang.GameLogic.Cards.InterfaceCards;
using Bang.GameLogic.Characters;
using Bang.GameLogic.Roles;
using Bang.GameLogic.Rules;
using System;
using System.Collections.Generic;
using Random = System.Random;

namespace Bang.Ai
{
    public abstract class IfElseBangAi : BangAi
    {
        /// <summary>
        /// Shared by the subclasses' random choices; Restart does not replace it, so its sequence
        /// carries over from one game to the next.
        /// </summary>
        protected Random Random { get; private set; } = new System.Random();
        /// <summary>
        /// Fed every received game field; subclasses ask it how much one player has attacked
        /// another to rank targets.
        /// </summary>
        protected BangTargetedAttacksTracker TargetedAttacksTracker { get; private set; } = new BangTargetedAttacksTracker();

        /// <summary>
        /// Each chooser returns an index into the list the current phase offers: valid target
        /// positions, CardsToChoose, or the current hand.
        /// </summary>
        protected abstract int ChooseTargetPosition(GameField gameField);
        protected abstract int ChooseCardToKeepInHand(GameField gameField);
        protected abstract int ChooseCardToTakeFromTarget(GameField gameField);
        protected abstract int ChooseCardToDiscardFromHand(GameField gameField);

        /// <summary>
        /// Only records the field; the command itself comes from GetReactionToGameField.
        /// </summary>
        public override void ReceiveCurrentGameField(GameField gameField)
        {
            TargetedAttacksTracker.OnNewGameFieldReceived(gameField);
        }

        /// <summary>
        /// A rejected command leaves no trace here, so the next reaction is computed from the next
        /// field alone.
        /// </summary>
        public override void OnLastReactionAgainstRules(RulesCheckResult reason)
        {
        }

        public override void Restart()
        {
            // A new tracker drops the previous game's attack history, so target and role estimates
            // start with no past attacks.
            TargetedAttacksTracker = new BangTargetedAttacksTracker();
        }

        /// <summary>
        /// Every phase maps to exactly one handler, and the three victory phases share the
        /// game-over confirmation. Any other value throws, so a new TurnPhase member needs a case
        /// here.
        /// </summary>
        public override Command GetReactionToGameField(GameField gameField)
        {
            switch (gameField.TurnPhase)
            {
                case TurnPhase.Start:
                    return ReactToTurnPhaseStart(gameField);

                case TurnPhase.PlayingCardsFromHand:
                    return ReactToTurnPhasePlayingCardsFromHand(gameField);

                case TurnPhase.DiscardingCards:
                    return ReactToTurnPhaseDiscardingCards(gameField);

                case TurnPhase.ChoosingCard:
                    return ReactToTurnPhaseChooseCard(gameField);

                case TurnPhase.ReactingToCard:
                    return ReactToTurnPhaseReactingToCard(gameField);

                case TurnPhase.DrawingForEffect:
                    return ReactToTurnPhaseDrawingForEffect(gameField);

                case TurnPhase.ShowingCardDrawnForEffect:
                    return ReactToTurnPhaseShowingCardDrawnForEffect(gameField);

                case TurnPhase.ChoosingTarget:
                    return ReactToTurnPhaseChoosingTarget(gameField);

                case TurnPhase.ChoosingAction:
                    return ReactToTurnPhaseChoosingAction(gameField);

                case TurnPhase.RecoveringFromLethalDamage:
                    return ReactToTurnPhaseRecoveringFromLethalDamageAction(gameField);

                case TurnPhase.SheriffAndDeputiesVictory:
                case TurnPhase.OutlawsVictory:
                case TurnPhase.RenegadeVictory:
                    return ReactToGameOver(gameField);

                default:
                    throw new ApplicationException("Unexpected turn phase with value " + gameField.TurnPhase.ToString() + " occurred.");
            }
        }

        /// <summary>
        /// A base rating of zero gives every playable card the same weight, so the first playable
        /// card wins unless a subclass overrides this.
        /// </summary>
        protected virtual int RateAsOffensiveCard(Card card, GameField gf)
        {
            return 0;
        }

        /// <summary>
        /// Returns -1 only when nothing can be played. Starting at int.MinValue means some playable
        /// card is always picked, even at rating zero, and the strict &gt; keeps the earliest index
        /// on ties: ratings 70, 90, 90 at indices 1, 3, 4 select index 3.
        /// </summary>
        protected virtual int ChooseOffensiveCardFromHand(GameField gf)
        {
            List<int> cardsThatCanBePlayed = GetAllCardsThatCanBePlayedFromHand(gf);
            if(cardsThatCanBePlayed.Count == 0)
            {
                return -1;
            }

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

            return selectedCard;
        }

        protected virtual Command ReactToTurnPhaseStart(GameField gf)
        {
            if(gf.CurrentPlayer.Character.CanUseAbility() && !(gf.CurrentPlayer.Character is SidKetchum))
                // Reason: Sid will use his ability as part of his turn if he wants to,
                // and it is more favourable for him to do it after you return him health.
            {
                return new UseCharacterAbilityCommand();
            }

            return new DrawFromDrawingDeckCommand();
        }

        protected virtual Command ReactToTurnPhasePlayingCardsFromHand(GameField gf)
        {
            // An empty hand and a -1 from the chooser both end the turn, since the AI has nothing
            // more to play in this phase.
            if(gf.CurrentPlayer.CardsInHand.Count == 0)
            {
                return new EndTurnCommand();
            }

            int cardToUse = ChooseCardToPlayFromHand(gf);
            if(cardToUse < 0)
            {
                return new EndTurnCommand();
            }
            return new PlayCardFromHandCommand(cardToUse);
        }

        protected virtual Command ReactToTurnPhaseDiscardingCards(GameField gf)
        {
            return new DiscardFromHandCommand(ChooseCardToDiscardFromHand(gf));
        }

        /// <summary>
        /// Choices are resolved in order: a card taken from a target for Panic or Cat Balou, then a
        /// card to keep whenever Lucky Duke's ability is not the one in effect, and only then Lucky
        /// Duke's pick among his drawn cards.
        /// </summary>
        protected virtual Command ReactToTurnPhaseChooseCard(GameField gf)
        {
            Card card = gf.CardInEffect;

            if(card is PanicCard || card is CatBalouCard)
            {
                return new ChooseCardCommand(ChooseCardToTakeFromTarget(gf));
            }

            if(!(gf.CharacterAbilityInEffect is LuckyDuke))
            {
                return new ChooseCardCommand(ChooseCardToKeepInHand(gf));
            }

            card = gf.CardInEffect;
            // For Barrel and Jail the first Hearts card is taken, and for Dynamite the first card
            // that would not make it explode. If no card fits, or another card is in effect, the
            // pick is random.
            if(card is BarrelCard || card is JailCard)
            {
                for(int i = 0; i < gf.CardsToChoose.Count; i++)
                {
                    if(gf.CardsToChoose[i].Suit == CardSuit.Hearts)
                    {
                        return new ChooseCardCommand(i);
                    }
                }
            }
            else if(card is DynamiteCard dynamite)
            {
                for(int i = 0; i < gf.CardsToChoose.Count; i++)
                {
                    if(!dynamite.WillCardCauseThisToExplode(gf.CardsToChoose[i]))
                    {
                        return new ChooseCardCommand(i);
                    }
                }
            }

            return new ChooseCardCommand(this.Random.Next(gf.CardsToChoose.Count));
        }

        protected virtual Command ReactToTurnPhaseReactingToCard(GameField gf)
        {
            // Against a card that needs a Missed effect, a usable Barrel in front is tried first,
            // then Jourdonnais's ability, and only then a Missed card from hand. Against one that
            // needs a Bang, the first Bang in hand is played. With nothing suitable the answer is
            // EndTurnCommand.
            if(gf.CardInEffect is IRequireMissedEffectCard requireMissed)
            {
                Player currentPlayer = gf.CurrentPlayer;
                int barrelIndex = currentPlayer.CardsInFront.FindIndex(c => c is BarrelCard);
                // Once the turn state clears CanUseBarrel, the next call falls through to
                // Jourdonnais or a Missed card instead of repeating the Barrel.
                if(barrelIndex != -1 && currentPlayer.TemporaryTurnState.CanUseBarrel)
                {
                    return new UseCardInFrontCommand(barrelIndex);
                }
                else if((currentPlayer.Character is Jourdonnais) && currentPlayer.TemporaryTurnState.CanUseCharacterAbility)
                {
                    return new UseCharacterAbilityCommand();
                }

                int missedIndex = currentPlayer.CardsInHand.FindIndex(c => c is MissedCard);
                if(missedIndex != -1)
                {
                    return new PlayCardFromHandCommand(missedIndex);
                }
            }
            else if(gf.CardInEffect is IRequirePlayingBangCard requireBang)
            {
                int bangIndex = gf.CurrentPlayer.CardsInHand.FindIndex(c => c is BangCard);
                if(bangIndex != -1)
                {
                    return new PlayCardFromHandCommand(bangIndex);
                }
            }

            return new EndTurnCommand();
        }

        protected virtual Command ReactToTurnPhaseDrawingForEffect(GameField gf)
        {
            // Lucky Duke always uses his ability when drawing for an effect; everyone else draws
            // from the deck.
            if(gf.CurrentPlayer.Character is LuckyDuke)
            {
                return new UseCharacterAbilityCommand();
            }

            return new DrawFromDrawingDeckCommand();
        }

        protected virtual Command ReactToTurnPhaseShowingCardDrawnForEffect(GameField gf)
        {
            // A card shown for an effect needs no choice here, so the answer is EndTurnCommand.
            return new EndTurnCommand();
        }

        protected virtual Command ReactToTurnPhaseChoosingTarget(GameField gf)
        {
            return new ChooseTargetCommand(ChooseTargetPosition(gf));
        }

        protected virtual Command ReactToTurnPhaseChoosingAction(GameField gf)
        {
            return new ChooseGameActionCommand(ChooseGameAction(gf));
        }

        protected virtual Command ReactToTurnPhaseRecoveringFromLethalDamageAction(GameField gf)
        {
            // After lethal damage, a Beer in hand is played first. Sid Ketchum's ability is the
            // fallback only when no Beer is held, and otherwise the answer is EndTurnCommand.
            int index = gf.CurrentPlayer.CardsInHand.FindIndex(c => c is BeerCard);
            if(index != -1)
            {
                return new PlayCardFromHandCommand(index);
            }

            if((gf.CurrentPlayer.Character is SidKetchum) && gf.CurrentPlayer.Character.CanUseAbility())
            {
                return new UseCharacterAbilityCommand();
            }

            return new EndTurnCommand();
        }

        protected virtual Command ReactToGameOver(GameField gf)
        {
            return new ConfirmGameOverCommand();
        }

        protected virtual int ChooseGameAction(GameField gameField)
        {
            // Uniform random pick among GameActionsToChoose.
            return this.Random.Next(gameField.GameActionsToChoose.Count);
        }

        protected virtual int ChooseCardToPlayFromHand(GameField gameField)
        {
            // A priority chain in which the first non-negative index wins: a Beer when hurt, then
            // a card-drawing card, then a better weapon or a Barile, and finally the best-rated
            // offensive card. Example: at 3 of 4 health, with Stagecoach at index 0 and Beer at
            // index 2, the Beer (2) is played.
            int index = ChooseCardFromHandToRestoreHealth(gameField);
            if(index != -1)
            {
                return index;
            }

            index = ChooseCardFromHandToDrawCards(gameField);
            if(index != -1)
            {
                return index;
            }

            index = ChooseBlueCardToPlayFromHand(gameField);
            if(index != -1)
            {
                return index;
            }

            return ChooseOffensiveCardFromHand(gameField);
        }

        /// <summary>
        /// Only weapon cards are returned, and only when no card of the same type already lies in
        /// front. A Barile qualifies on that alone, and any other weapon only when its range
        /// exceeds the current WeaponRange, for example range 3 over range 1. Other blue cards
        /// never come from here and are left to the offensive rating.
        /// </summary>
        protected virtual int ChooseBlueCardToPlayFromHand(GameField gf)
        {
            Player player = gf.CurrentPlayer;
            for(int i = 0; i < player.CardsInHand.Count; i++)
            {
                Card card = player.CardsInHand[i];
                if(card is BlueCard blueCard)
                {
                    int index = player.CardsInFront.FindIndex(c => c.CardType == blueCard.CardType);
                    if(index == -1)
                    {
                        if(blueCard is WeaponCard weaponCard)
                        {
                            if(weaponCard.CardType == CardType.Barile)
                            {
                                return i;
                            }
                            else if(weaponCard.Range > player.WeaponRange)
                            {
                                return i;
                            }
                        }
                    }
                }
            }

            return -1;
        }

        protected virtual int ChooseCardFromHandToRestoreHealth(GameField gf)
        {
            Player player = gf.CurrentPlayer;
            // Only below MaxHealth. At full health the Beer stays in hand, where the lethal-damage
            // phase can still use it.
            if(player.CurrentHealth < player.MaxHealth)
            {
                return player.CardsInHand.FindIndex(c => c is BeerCard);
            }

            return -1;
        }

        protected virtual int ChooseCardFromHandToDrawCards(GameField gf)
        {
            // First Wells Fargo, Stagecoach or General Store in hand, whatever the player's
            // health; -1 if there is none.
            return gf.CurrentPlayer.CardsInHand.FindIndex(c => c is WellsFargoCard || c is StagecoachCard || c is GeneralStoreCard);
        }
    }
}
