/*
 * Identifies characters as a byte, with None as zero. The sixteen named values that follow are in
 * alphabetical order.
 */
namespace Bang.GameLogic.Characters
{
    public enum CharacterType : byte
    {
        None = 0,
        BartCassidy = 1,
        BlackJack = 2,
        CalamityJanet = 3,
        ElGringo = 4,
        JesseJones = 5,
        Jourdonnais = 6,
        KitCarlson = 7,
        LuckyDuke = 8,
        PaulRegret = 9,
        PedroRamirez = 10,
        RoseDoolan = 11,
        SidKetchum = 12,
        SlabTheKiller = 13,
        SuzyLafayette = 14,
        VultureSam = 15,
        WillyTheKid = 16
    }
}
