/*
 * Identifies each card kind as a byte. CommandMlFeature casts it to byte for its feature vector,
 * and None marks an absent or out-of-range card.
 */
namespace Bang.GameLogic.Cards
{
    public enum CardType : byte
    {
        None = 0,
        Backside = 1,
        Appaloosa = 2,
        Bang = 3,
        Barile = 4,
        Birra = 5,
        Carabine = 6,
        CatBalou = 7,
        Duello = 8,
        Dinamite = 9,
        Gatling = 10,
        Emporio = 11,
        Indiani = 12,
        Prigione = 13,
        Mancato = 14,
        Mustang = 15,
        Panico = 16,
        Remington = 17,
        Saloon = 18,
        Schofield = 19,
        Diligenza = 20,
        Volcanic = 21,
        WellsFargo = 22,
        Winchester = 23
    }
}
