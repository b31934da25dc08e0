/*
 * Builds the starting material of a game: character types, character objects bound to a game
 * field, role lists sized to the player count, the drawing deck, and placeholder backside cards.
 * Each Create* method returns a new list and never reuses one from an earlier call. The Shuffled
 * variants wrap the fixed-order builders and reorder the result with the one shared random
 * generator. Because every shuffle draws from that generator, a seeded factory gives the same
 * sequence of shuffles only if the same methods are called in the same order with the same inputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bang.GameLogic.Cards;
using Bang.GameLogic.Characters;
using Bang.GameLogic.Roles;

namespace Bang.GameLogic
{
    public class CardFactory
    {
        /// <summary>
        /// Shared by every shuffle on this instance, so each call advances its state and changes
        /// what later shuffles produce.
        /// </summary>
        private Random _rng;

        /// <summary>
        /// A fixed seed makes shuffles repeatable, given the same sequence of calls.
        /// </summary>
        public CardFactory(int seed)
        {
            _rng = new Random(seed);
        }

        /// <summary>
        /// Unseeded, so shuffle results differ between factories and runs.
        /// </summary>
        public CardFactory()
        {
            _rng = new Random();
        }

        /// <summary>
        /// Lists every declared CharacterType value in ascending order of its underlying value, so
        /// adding an enum member adds it here.
        /// </summary>
        public static List<CharacterType> CreateAllCharacterTypes() =>
            Enum.GetValues(typeof(CharacterType)).Cast<CharacterType>().ToList();

        /// <summary>
        /// Each element gets one random key from the generator and the list is sorted by those
        /// keys. LINQ's sort is stable, so on a tie the elements keep their enum order.
        /// </summary>
        public List<CharacterType> CreateShuffledCharacterTypes() =>
            CreateAllCharacterTypes().OrderBy(_ => _rng.Next()).ToList();

        /// <summary>
        /// Builds 16 character objects, one of each class listed, all bound to the given game
        /// field. The list is in a fixed order and is not random.
        /// </summary>
        public static List<Character> CreateAllBasicCharacters(GameField gameField) => new List<Character>()
        {
            new BartCassidy(gameField),
            new BlackJack(gameField),
            new CalamityJanet(gameField),
            new ElGringo(gameField),
            new JesseJones(gameField),
            new Jourdonnais(gameField),
            new KitCarlson(gameField),
            new LuckyDuke(gameField),
            new PaulRegret(gameField),
            new PedroRamirez(gameField),
            new RoseDoolan(gameField),
            new SidKetchum(gameField),
            new SlabTheKiller(gameField),
            new SuzyLafayette(gameField),
            new VultureSam(gameField),
            new WillyTheKid(gameField)
        };

        /// <summary>
        /// Builds a fresh set of 16 characters and shuffles them with the shared generator.
        /// </summary>
        public List<Character> CreateShuffledBasicCharacter(GameField gameField) =>
            CreateAllBasicCharacters(gameField).OrderBy(_ => _rng.Next()).ToList();

        /// <summary>
        /// Returns exactly playersCount roles, always one Sheriff and one Renegade. For 4 players
        /// the rest are 2 Outlaws. Each added player adds an Outlaw or a Deputy: 5 players add 1
        /// Deputy, 6 players have 3 Outlaws and 1 Deputy, and 7 players have 3 Outlaws and 2
        /// Deputies.
        /// </summary>
        public static List<RoleType> CreateAllRoles(int playersCount)
        {
            switch (playersCount)
            {
                case 4:
                    return new List<RoleType>()
                    {
                        RoleType.Sheriff,
                        RoleType.Renegade,
                        RoleType.Outlaw,
                        RoleType.Outlaw
                    };
                case 5:
                    return new List<RoleType>()
                    {
                        RoleType.Sheriff,
                        RoleType.Renegade,
                        RoleType.Outlaw,
                        RoleType.Outlaw,
                        RoleType.Deputy
                    };
                case 6:
                    return new List<RoleType>()
                    {
                        RoleType.Sheriff,
                        RoleType.Renegade,
                        RoleType.Outlaw,
                        RoleType.Outlaw,
                        RoleType.Outlaw,
                        RoleType.Deputy
                    };
                case 7:
                    return new List<RoleType>()
                    {
                        RoleType.Sheriff,
                        RoleType.Renegade,
                        RoleType.Outlaw,
                        RoleType.Outlaw,
                        RoleType.Outlaw,
                        RoleType.Deputy,
                        RoleType.Deputy
                    };
                default:
                    // Fewer than 4 or more than 7 players has no role set and throws.
                    throw new ArgumentException($"Given players count isn't supported: ${playersCount}");
            }
        }

        /// <summary>
        /// Same key-sort shuffle as the other lists, so the Sheriff can land at any index.
        /// </summary>
        public List<RoleType> CreateShuffledRoles(int playersCount) =>
            CreateAllRoles(playersCount).OrderBy(c => _rng.Next()).ToList();

        /// <summary>
        /// Builds 80 new card instances on every call, each with a suit and a value and bound to
        /// the given game field. The grouping into regions is only for reading and does not affect
        /// list order. The method does not use the random generator.
        /// </summary>
        public List<Card> CreateBasicDrawingDeck(GameField gameField) => new List<Card>()
        {
            #region Barrels

            new BarrelCard(CardSuit.Spades, CardValue.Queen, gameField),
            new BarrelCard(CardSuit.Spades, CardValue.King, gameField),

            #endregion

            #region Dynamites

            new DynamiteCard(CardSuit.Hearts, CardValue.Two, gameField),

            #endregion

            #region Jails

            new JailCard(CardSuit.Spades, CardValue.Jack, gameField),
            new JailCard(CardSuit.Hearts, CardValue.Four, gameField),
            new JailCard(CardSuit.Spades, CardValue.Ten, gameField),

            #endregion

            #region HorsesAndWeapons

            new MustangCard(CardSuit.Hearts, CardValue.Eight, gameField),
            new MustangCard(CardSuit.Hearts, CardValue.Nine, gameField),
            new RemingtonCard(CardSuit.Clubs, CardValue.King, gameField),
            new CarabineCard(CardSuit.Clubs, CardValue.Ace, gameField),
            new SchofieldCard(CardSuit.Clubs, CardValue.Jack, gameField),
            new SchofieldCard(CardSuit.Clubs, CardValue.Queen, gameField),
            new SchofieldCard(CardSuit.Spades, CardValue.King, gameField),
            new AppaloosaCard(CardSuit.Spades, CardValue.Ace, gameField),
            new VolcanicCard(CardSuit.Spades, CardValue.Ten, gameField),
            new VolcanicCard(CardSuit.Clubs, CardValue.Ten, gameField),
            new WinchesterCard(CardSuit.Spades, CardValue.Eight, gameField),

            #endregion

            #region Bangs

            new BangCard(CardSuit.Spades, CardValue.Ace, gameField),
            new BangCard(CardSuit.Diamonds, CardValue.Two, gameField),
            new BangCard(CardSuit.Diamonds, CardValue.Three, gameField),
            new BangCard(CardSuit.Diamonds, CardValue.Four, gameField),
            new BangCard(CardSuit.Diamonds, CardValue.Five, gameField),
            new BangCard(CardSuit.Diamonds, CardValue.Six, gameField),
            new BangCard(CardSuit.Diamonds, CardValue.Seven, gameField),
            new BangCard(CardSuit.Diamonds, CardValue.Eight, gameField),
            new BangCard(CardSuit.Diamonds, CardValue.Nine, gameField),
            new BangCard(CardSuit.Diamonds, CardValue.Ten, gameField),
            new BangCard(CardSuit.Diamonds, CardValue.Jack, gameField),
            new BangCard(CardSuit.Diamonds, CardValue.Queen, gameField),
            new BangCard(CardSuit.Diamonds, CardValue.King, gameField),
            new BangCard(CardSuit.Diamonds, CardValue.Ace, gameField),
            new BangCard(CardSuit.Clubs, CardValue.Two, gameField),
            new BangCard(CardSuit.Clubs, CardValue.Three, gameField),
            new BangCard(CardSuit.Clubs, CardValue.Four, gameField),
            new BangCard(CardSuit.Clubs, CardValue.Five, gameField),
            new BangCard(CardSuit.Clubs, CardValue.Six, gameField),
            new BangCard(CardSuit.Clubs, CardValue.Seven, gameField),
            new BangCard(CardSuit.Clubs, CardValue.Eight, gameField),
            new BangCard(CardSuit.Clubs, CardValue.Nine, gameField),
            new BangCard(CardSuit.Hearts, CardValue.Queen, gameField),
            new BangCard(CardSuit.Hearts, CardValue.King, gameField),
            new BangCard(CardSuit.Hearts, CardValue.Ace, gameField),

            #endregion

            #region Beers

            new BeerCard(CardSuit.Hearts, CardValue.Six, gameField),
            new BeerCard(CardSuit.Hearts, CardValue.Seven, gameField),
            new BeerCard(CardSuit.Hearts, CardValue.Eight, gameField),
            new BeerCard(CardSuit.Hearts, CardValue.Nine, gameField),
            new BeerCard(CardSuit.Hearts, CardValue.Ten, gameField),
            new BeerCard(CardSuit.Hearts, CardValue.Jack, gameField),

            #endregion

            #region BasicBrowns

            new CatBalouCard(CardSuit.Hearts, CardValue.King, gameField),
            new CatBalouCard(CardSuit.Diamonds, CardValue.Nine, gameField),
            new CatBalouCard(CardSuit.Diamonds, CardValue.Ten, gameField),
            new CatBalouCard(CardSuit.Diamonds, CardValue.Jack, gameField),
            new DuelCard(CardSuit.Diamonds, CardValue.Queen, gameField),
            new DuelCard(CardSuit.Spades, CardValue.Jack, gameField),
            new DuelCard(CardSuit.Clubs, CardValue.Eight, gameField),
            new GatlingCard(CardSuit.Hearts, CardValue.Ten, gameField),
            new GeneralStoreCard(CardSuit.Clubs, CardValue.Nine, gameField),
            new GeneralStoreCard(CardSuit.Spades, CardValue.Queen, gameField),
            new IndiansCard(CardSuit.Diamonds, CardValue.King, gameField),
            new IndiansCard(CardSuit.Diamonds, CardValue.Ace, gameField),

            #endregion

            #region Misseds

            new MissedCard(CardSuit.Clubs, CardValue.Ten, gameField),
            new MissedCard(CardSuit.Clubs, CardValue.Jack, gameField),
            new MissedCard(CardSuit.Clubs, CardValue.Queen, gameField),
            new MissedCard(CardSuit.Clubs, CardValue.King, gameField),
            new MissedCard(CardSuit.Clubs, CardValue.Ace, gameField),
            new MissedCard(CardSuit.Spades, CardValue.Two, gameField),
            new MissedCard(CardSuit.Spades, CardValue.Three, gameField),
            new MissedCard(CardSuit.Spades, CardValue.Four, gameField),
            new MissedCard(CardSuit.Spades, CardValue.Five, gameField),
            new MissedCard(CardSuit.Spades, CardValue.Six, gameField),
            new MissedCard(CardSuit.Spades, CardValue.Seven, gameField),
            new MissedCard(CardSuit.Spades, CardValue.Eight, gameField),

            #endregion

            #region OtherBrowns

            new PanicCard(CardSuit.Hearts, CardValue.Jack, gameField),
            new PanicCard(CardSuit.Hearts, CardValue.Queen, gameField),
            new PanicCard(CardSuit.Hearts, CardValue.Ace, gameField),
            new PanicCard(CardSuit.Diamonds, CardValue.Eight, gameField),
            new SaloonCard(CardSuit.Hearts, CardValue.Five, gameField),
            new StagecoachCard(CardSuit.Spades, CardValue.Nine, gameField),
            new StagecoachCard(CardSuit.Spades, CardValue.Nine, gameField),
            new WellsFargoCard(CardSuit.Hearts, CardValue.Three, gameField),

            #endregion
        };

        /// <summary>
        /// Builds a fresh 80-card deck and orders it by one random key per card. The result depends
        /// on how many earlier calls have already drawn from the shared generator.
        /// </summary>
        public List<Card> CreateShuffledBasicDrawingDeck(GameField gameField) =>
            CreateBasicDrawingDeck(gameField).OrderBy(c => _rng.Next()).ToList();

        /// <summary>
        /// Creates count face-down placeholder cards. A count of zero or less gives an empty list,
        /// because the loop body never runs.
        /// </summary>
        public static List<Card> CreateBacksideCardList(int count)
        {
            var backsideCards = new List<Card>();
            for (var i = 0; i < count; i++)
            {
                backsideCards.Add(new BacksideCard());
            }

            return backsideCards;
        }
    }
}
