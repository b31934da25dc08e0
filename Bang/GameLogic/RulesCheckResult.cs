/*
 * The result of checking an action against the rules, stored as a byte. Ok is zero, and every
 * other value names one reason an action was refused, such as a target out of range, a Bang card
 * already played, a dead or self target, or an action not allowed in the current phase.
 */
namespace Bang.GameLogic
{
    public enum RulesCheckResult : byte
    {
        Ok = 0,
        IllegalArguments = 1,
        InvalidAction = 2,
        TargetOutOfRange = 3,
        PlayedBangAlready = 4,
        CannotPlayJailOnSheriff = 5,
        CannotPlayMissedFromHand = 6,
        CannotTargetDeadPlayer = 7,
        CannotMissWithThisCard = 8,
        CannotDrawNow = 9,
        CannotEndTurnNow = 10,
        CannotDiscardFromHandNow = 11,
        CannotUseBarrelNow = 12,
        CannotHaveSameCardInFrontTwice = 13,
        CannotTargetSelf = 14,
        CannotUseCharacterAbility = 15,
        CannotUseAsCardInFront = 16,
        ThereIsNoLegalTarget = 17,
        CardDrawnAlready = 18,
        CanOnlyRespondWithBang = 19,
        HaveToChooseTarget = 20,
        HaveToPlayBangOrMissed = 21,
        CanOnlyUseBeerForRecoveringLethalDamage = 22,
        CannotPlayCardsFromHandNow = 23,
        CannotChooseCardNow = 24,
        CannotChooseTargetNow = 25,
        CannotChooseActionNow = 26,
        CannotUseCardsInFrontNow = 27
    }
}
