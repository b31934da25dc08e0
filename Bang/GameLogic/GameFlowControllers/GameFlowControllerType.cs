/*
 * Kinds of game flow controller, stored as a byte. Values 0 to 9 are tied to cards and 10 to 17 to
 * characters. The last four cover choosing a card's target, recovering from lethal damage, the
 * standard turn and drawing a first card from another player.
 */
namespace Bang.GameLogic.GameFlowControllers
{
    public enum GameFlowControllerType : byte
    {
        BangCard = 0,
        BarrelCard = 1,
        CatBalouCard = 2,
        DuelCard = 3,
        DynamiteCard = 4,
        GatlingCard = 5,
        GeneralStoreCard = 6,
        IndiansCard = 7,
        JailCard = 8,
        PanicCard = 9,
        BlackJackCharacter = 10,
        CalamityJanetCharacter = 11,
        JesseJonesCharacter = 12,
        JourdonnaisCharacter = 13,
        KitCarlsonCharacter = 14,
        LuckyDukeCharacter = 15,
        PedroRamirezCharacter = 16,
        SidKetchumCharacter = 17,
        ChooseTargetOfCardGameFlowController = 18,
        RecoverFromLethalDamageGameFlowController = 19,
        StandardGameFlowController = 20,
        DrawFirstCardFromAnotherPlayerGameAction = 21
    }
}
