/*
 * Turns one player's view of a GameField into a fixed-width feature record for machine learning,
 * as a comma-separated row or as a float vector. The constructor reads the observing player's
 * hand, the cards in front of them, their stats and the field's turn state. It then builds one
 * OpponentFeature for each other seat, going round the table from the seat after the observer, and
 * pairs each with a role from RoleGuesser.GetPlayersRolesByElimination. Columns, ToString and
 * ToFloats emit the same fields in the same order, so a header row lines up with data rows and
 * vectors. A field added to one of the three must be added to the other two at the same place.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Bang.GameLogic;
using Bang.GameLogic.Cards;
using Bang.GameLogic.Characters;
using Bang.GameLogic.Roles;

namespace Bang.Ai
{
    public struct GameFieldMlFeature
    {
        /// <summary>
        /// position picks the observing player, but the opponent order is built from that player's
        /// PositionInGameField. The tracker is handed to every OpponentFeature for its attack
        /// counts.
        /// </summary>
        public GameFieldMlFeature(GameField gf, int position, BangTargetedAttacksTracker attacksTracker)
        {
            var myPlayer = gf.Players[position];

            // Each count is its own pass over the hand, filtered on one card type. Cards of types
            // not listed here only show up in CardsInHandCount.
            AppaloosaInHandCount = myPlayer.CardsInHand.Count(c => c.CardType == CardType.Appaloosa);
            BangInHandCount = myPlayer.CardsInHand.Count(c => c.CardType == CardType.Bang);
            BarrelInHandCount = myPlayer.CardsInHand.Count(c => c.CardType == CardType.Barile);
            BeerInHandCount = myPlayer.CardsInHand.Count(c => c.CardType == CardType.Birra);
            CarabineInHandCount = myPlayer.CardsInHand.Count(c => c.CardType == CardType.Carabine);
            CatBalouInHandCount = myPlayer.CardsInHand.Count(c => c.CardType == CardType.CatBalou);
            DuelInHandCount = myPlayer.CardsInHand.Count(c => c.CardType == CardType.Duello);
            DynamiteInHandCount = myPlayer.CardsInHand.Count(c => c.CardType == CardType.Dinamite);
            GatlingInHandCount = myPlayer.CardsInHand.Count(c => c.CardType == CardType.Gatling);
            GeneralStoreInHandCount = myPlayer.CardsInHand.Count(c => c.CardType == CardType.Emporio);
            IndiansInHandCount = myPlayer.CardsInHand.Count(c => c.CardType == CardType.Indiani);
            JailInHandCount = myPlayer.CardsInHand.Count(c => c.CardType == CardType.Prigione);
            MissedInHandCount = myPlayer.CardsInHand.Count(c => c.CardType == CardType.Mancato);
            MustangInHandCount = myPlayer.CardsInHand.Count(c => c.CardType == CardType.Mustang);
            PanicInHandCount = myPlayer.CardsInHand.Count(c => c.CardType == CardType.Panico);
            RemingtonInHandCount = myPlayer.CardsInHand.Count(c => c.CardType == CardType.Remington);
            SaloonInHandCount = myPlayer.CardsInHand.Count(c => c.CardType == CardType.Saloon);
            SchofieldInHandCount = myPlayer.CardsInHand.Count(c => c.CardType == CardType.Schofield);
            StagecoachInHandCount = myPlayer.CardsInHand.Count(c => c.CardType == CardType.Diligenza);
            VolcanicInHandCount = myPlayer.CardsInHand.Count(c => c.CardType == CardType.Volcanic);
            WellsFargoInHandCount = myPlayer.CardsInHand.Count(c => c.CardType == CardType.WellsFargo);
            WinchesterInHandCount = myPlayer.CardsInHand.Count(c => c.CardType == CardType.Winchester);

            // Find returns null when nothing matches, so each flag is true when at least one card
            // of that type lies in front of the player.
            HasBarrelInFront = myPlayer.CardsInFront.Find(c => c.CardType == CardType.Barile) != null;
            HasVolcanicInFront = myPlayer.CardsInFront.Find(c => c.CardType == CardType.Volcanic) != null;
            HasDynamiteInFront = myPlayer.CardsInFront.Find(c => c.CardType == CardType.Dinamite) != null;
            HasJailInFront = myPlayer.CardsInFront.Find(c => c.CardType == CardType.Prigione) != null;

            Role = myPlayer.Role;
            Character = myPlayer.Character.CharacterType;
            CurrentHealth = myPlayer.CurrentHealth;
            WeaponRange = myPlayer.WeaponRange;
            DistanceOffsetFromPlayers = myPlayer.DistanceOffsetFromPlayers;
            DistanceOffsetToPlayers = myPlayer.DistanceOffsetToPlayers;
            CardsInHandCount = myPlayer.CardsInHand.Count;

            // Unlike the two fields below, this one is read with no null check, so the field must
            // already hold a last played card.
            LastPlayedCard = gf.LastPlayedCard.CardType;
            TurnPhase = gf.TurnPhase;
            // None marks "nothing pending", so this field always holds a real enum value.
            // IsCardEffectResolving relies on that.
            CardInEffect = gf.CardInEffect == null ? CardType.None : gf.CardInEffect.CardType;
            // None plays the same role here for abilities. IsCharacterAbilityResolving relies on
            // it.
            CharacterAbilityInEffect = gf.CharacterAbilityInEffect == null
                ? CharacterType.None
                : gf.CharacterAbilityInEffect.CharacterType;


            // Rotates the seats so the list starts just after the observer, wraps round and leaves
            // the observer out. Example: with the observer at seat 2 of 5, Skip(3) gives seats 3
            // and 4 and Take(2) gives seats 0 and 1, so the order is 3, 4, 0, 1.
            List<Player> orderedPlayers = gf.Players.Skip(myPlayer.PositionInGameField + 1)
                .Concat(gf.Players.Take(myPlayer.PositionInGameField)).ToList();
            // The guessed list has one entry per seat in seat order, so rotating it the same way
            // keeps inferredRoles[i] on the same seat as orderedPlayers[i].
            var inferredRoles = RoleGuesser.GetPlayersRolesByElimination(gf, position);
            inferredRoles = inferredRoles.Skip(myPlayer.PositionInGameField + 1)
                .Concat(inferredRoles.Take(myPlayer.PositionInGameField)).ToList();

            // Six slots are allocated whatever the player count. Slots with no opponent keep the
            // default struct, whose fields are all zero, so rows and vectors keep one width.
            Opponents = new OpponentFeature[6];
            for (int i = 0; i < orderedPlayers.Count; i++)
            {
                Player player = orderedPlayers[i];
                var role = inferredRoles[i];

                // Slot i is the seat i + 1 places after the observer, so Opponents[0] is always
                // the next seat round the table.
                Opponents[i] = new OpponentFeature(player, gf, attacksTracker, role, myPlayer);
            }
        }

        /// <summary>
        /// The constructor fills the hand counts, one per card type. Their order here matches the
        /// first 22 names in Columns and the first 22 values in ToString and ToFloats.
        /// </summary>
        public int AppaloosaInHandCount;
        public int BangInHandCount;
        public int BarrelInHandCount;
        public int BeerInHandCount;
        public int CarabineInHandCount;
        public int CatBalouInHandCount;
        public int DuelInHandCount;
        public int DynamiteInHandCount;
        public int GatlingInHandCount;
        public int GeneralStoreInHandCount;
        public int IndiansInHandCount;
        public int JailInHandCount;
        public int MissedInHandCount;
        public int MustangInHandCount;
        public int PanicInHandCount;
        public int RemingtonInHandCount;
        public int SaloonInHandCount;
        public int SchofieldInHandCount;
        public int StagecoachInHandCount;
        public int VolcanicInHandCount;
        public int WellsFargoInHandCount;
        public int WinchesterInHandCount;

        /// <summary>
        /// Each flag is emitted as 1 or 0 by ToString and ToFloats.
        /// </summary>
        public bool HasBarrelInFront;
        public bool HasVolcanicInFront;
        public bool HasDynamiteInFront;
        public bool HasJailInFront;

        /// <summary>
        /// The enum fields are emitted as their integer values, so reordering an enum changes the
        /// meaning of stored rows.
        /// </summary>
        public RoleType Role;
        public CharacterType Character;
        public int CurrentHealth;
        public int WeaponRange;
        public int DistanceOffsetFromPlayers;
        public int DistanceOffsetToPlayers;
        public int CardsInHandCount;

        public CardType LastPlayedCard;
        public TurnPhase TurnPhase;
        /// <summary>
        /// The constructor stores CardType.None here when nothing is pending.
        /// </summary>
        public CardType CardInEffect;
        public CharacterType CharacterAbilityInEffect;

        /// <summary>
        /// Always six entries. Columns labels them Opponent1 to Opponent6 in index order.
        /// </summary>
        public OpponentFeature[] Opponents;

        /// <summary>
        /// The header row names each emitted value. The opponent blocks use the OpponentFeature
        /// column names with prefixes Opponent1 to Opponent6, which match Opponents[0] to
        /// Opponents[5].
        /// </summary>
        public static string Columns()
        {
            return "AppaloosaInHandCount,BangInHandCount,BarrelInHandCount,BeerInHandCount,CarabineInHandCount,CatBalouInHandCount,"
                   + "DuelInHandCount,DynamiteInHandCount,GatlingInHandCount,GeneralStoreInHandCount,IndiansInHandCount,"
                   + "JailInHandCount,MissedInHandCount,MustangInHandCount,PanicInHandCount,RemingtonInHandCount,"
                   + "SaloonInHandCount,SchofieldInHandCount,StagecoachInHandCount,VolcanicInHandCount,"
                   + "WellsFargoInHandCount,WinchesterInHandCount,HasBarrelInFront,HasVolcanicInFront,HasDynamiteInFront,"
                   + "HasJailInFront,Role,Character,CurrentHealth,WeaponRange,DistanceOffsetFromPlayers,"
                   + "DistanceOffsetToPlayers,CardsInHandCount,LastPlayedCard,TurnPhase,CardInEffect,"
                   + 
                   "CharacterAbilityInEffect," + OpponentFeature.Columns("Opponent1") + "," 
                   + OpponentFeature.Columns("Opponent2") + "," + OpponentFeature.Columns("Opponent3") + ","
                   + OpponentFeature.Columns("Opponent4") + "," + OpponentFeature.Columns("Opponent5") + ","
                   + OpponentFeature.Columns("Opponent6");
        }

        /// <summary>
        /// True while an ability is still being resolved. Relies on the None value set in the
        /// constructor.
        /// </summary>
        public bool IsCharacterAbilityResolving()
        {
            return CharacterAbilityInEffect != CharacterType.None;
        }

        /// <summary>
        /// True while a card effect is still pending. Relies on the None value set in the
        /// constructor.
        /// </summary>
        public bool IsCardEffectResolving()
        {
            return CardInEffect != CardType.None;
        }

        /// <summary>
        /// Joins the five groups with commas into one row of 115 values: 37 for the observer and 13
        /// for each of six opponents, in the order Columns gives.
        /// </summary>
        public override string ToString()
        {
            return CardsInHandToString() + "," +
                   CardsInFrontToString() + "," +
                   OtherPlayerInfoToString() + "," +
                   GameFieldStateToString() + "," +
                   OpponentsToString();
        }

        /// <summary>
        /// Adds the observer's 37 values in Columns order, with booleans as 1 or 0 and enums as
        /// their integer values. It then appends 13 values from each opponent slot, 115 floats in
        /// all.
        /// </summary>
        public float[] ToFloats()
        {
            List<float> result = new List<float>();
            result.Add(AppaloosaInHandCount);
            result.Add(BangInHandCount);
            result.Add(BarrelInHandCount);
            result.Add(BeerInHandCount);
            result.Add(CarabineInHandCount);
            result.Add(CatBalouInHandCount);
            result.Add(DuelInHandCount);
            result.Add(DynamiteInHandCount);
            result.Add(GatlingInHandCount);
            result.Add(GeneralStoreInHandCount);
            result.Add(IndiansInHandCount);
            result.Add(JailInHandCount);
            result.Add(MissedInHandCount);
            result.Add(MustangInHandCount);
            result.Add(PanicInHandCount);
            result.Add(RemingtonInHandCount);
            result.Add(SaloonInHandCount);
            result.Add(SchofieldInHandCount);
            result.Add(StagecoachInHandCount);
            result.Add(VolcanicInHandCount);
            result.Add(WellsFargoInHandCount);
            result.Add(WinchesterInHandCount);
            result.Add(HasBarrelInFront ? 1 : 0);
            result.Add(HasVolcanicInFront ? 1 : 0);
            result.Add(HasDynamiteInFront ? 1 : 0);
            result.Add(HasJailInFront ? 1 : 0);
            result.Add((int) Role);
            result.Add((int) Character);
            result.Add(CurrentHealth);
            result.Add(WeaponRange);
            result.Add(DistanceOffsetFromPlayers);
            result.Add(DistanceOffsetToPlayers);
            result.Add(CardsInHandCount);
            result.Add((int) LastPlayedCard);
            result.Add((int) TurnPhase);
            result.Add((int) CardInEffect);
            result.Add((int) CharacterAbilityInEffect);

            // All six slots are read, including the default slots of absent seats, so the vector
            // length does not depend on how many players are seated.
            return result.Concat(Opponents[0].ToFloats()).Concat(Opponents[1].ToFloats()).Concat(Opponents[2].ToFloats())
                .Concat(Opponents[3].ToFloats()).Concat(Opponents[4].ToFloats()).Concat(Opponents[5].ToFloats()).ToArray();
        }

        /// <summary>
        /// This is the first block of ToString. It must list the same counts in the same order as
        /// ToFloats.
        /// </summary>
        private string CardsInHandToString()
        {
            return $"{AppaloosaInHandCount}," +
                   $"{BangInHandCount}," +
                   $"{BarrelInHandCount}," +
                   $"{BeerInHandCount}," +
                   $"{CarabineInHandCount}," +
                   $"{CatBalouInHandCount}," +
                   $"{DuelInHandCount}," +
                   $"{DynamiteInHandCount}," +
                   $"{GatlingInHandCount}," +
                   $"{GeneralStoreInHandCount}," +
                   $"{IndiansInHandCount}," +
                   $"{JailInHandCount}," +
                   $"{MissedInHandCount}," +
                   $"{MustangInHandCount}," +
                   $"{PanicInHandCount}," +
                   $"{RemingtonInHandCount}," +
                   $"{SaloonInHandCount}," +
                   $"{SchofieldInHandCount}," +
                   $"{StagecoachInHandCount}," +
                   $"{VolcanicInHandCount}," +
                   $"{WellsFargoInHandCount}," +
                   $"{WinchesterInHandCount}";
        }

        private string CardsInFrontToString()
        {
            return $"{(HasBarrelInFront ? 1 : 0)}," +
                $"{(HasVolcanicInFront ? 1 : 0)}," +
                $"{(HasDynamiteInFront ? 1 : 0)}," +
                $"{(HasJailInFront ? 1 : 0)}";
        }

        /// <summary>
        /// Besides the observer's stats, this block holds the observer's real role and character.
        /// </summary>
        private string OtherPlayerInfoToString()
        {
            return $"{(int) Role}," +
                   $"{(int) Character}," +
                   $"{CurrentHealth}," +
                   $"{WeaponRange}," +
                   $"{DistanceOffsetFromPlayers}," +
                   $"{DistanceOffsetToPlayers}," +
                   $"{CardsInHandCount}";
        }

        /// <summary>
        /// The last value is an int added straight to the string, which gives the same text as the
        /// interpolated ones.
        /// </summary>
        private string GameFieldStateToString()
        {
            return $"{(int) LastPlayedCard}," +
                $"{(int) TurnPhase}," +
                $"{(int) CardInEffect}," +
                (int) CharacterAbilityInEffect;
        }

        /// <summary>
        /// Uses each opponent's ToString, with commas between blocks and none at the end. Default
        /// slots come out as thirteen zeros.
        /// </summary>
        private string OpponentsToString()
        {
            var sb = new StringBuilder();
            for (var i = 0; i < Opponents.Length; i++)
            {
                sb.Append(Opponents[i]);
                if (i < Opponents.Length - 1)
                {
                    sb.Append(",");
                }
            }

            return sb.ToString();
        }
    }


    /// <summary>
    /// One opponent's 13 values, measured against one observing player. The caller supplies the
    /// role, and the rest is read from the opponent and the attack tracker.
    /// </summary>
    public struct OpponentFeature
    {
        public OpponentFeature(Player opponent, GameField gf, BangTargetedAttacksTracker attacksTracker, RoleType role, Player observer)
        {
            // Role is the guess passed in by the caller, not opponent.Role.
            Role = role;
            // The attacker comes first and the target second. This counts the opponent's attacks on
            // the observing player, whose turn it need not be.
            AttacksOnPlayer = attacksTracker.GetTargetedOffenseSum(opponent, observer);
            // Find gives null when no seat holds the Sheriff role, and that null is what the
            // tracker then receives as the target.
            Player sheriff = gf.Players.Find(p => p.Role == RoleType.Sheriff);
            // When this opponent is the sheriff, the count is the sheriff's own offense against
            // itself.
            AttacksOnSheriff = attacksTracker.GetTargetedOffenseSum(opponent, sheriff);
            
            // Unlike Role, these values come straight from the opponent, so they are the real ones
            // rather than guesses.
            CharacterType = opponent.Character.CharacterType;
            HasBarrelInFront = opponent.CardsInFront.Find(c => c.CardType == CardType.Barile) != null;
            HasVolcanicInFront = opponent.CardsInFront.Find(c => c.CardType == CardType.Volcanic) != null;
            HasDynamiteInFront = opponent.CardsInFront.Find(c => c.CardType == CardType.Dinamite) != null;
            HasJailInFront = opponent.CardsInFront.Find(c => c.CardType == CardType.Prigione) != null;
            CurrentHealth = opponent.CurrentHealth;
            CardsInHandCount = opponent.CardsInHand.Count;
            WeaponRange = opponent.WeaponRange;
            DistanceOffsetFromPlayers = opponent.DistanceOffsetFromPlayers;
            DistanceOffsetToPlayers = opponent.DistanceOffsetToPlayers;
        }

        public RoleType Role;
        public int AttacksOnPlayer;
        public int AttacksOnSheriff;
        public CharacterType CharacterType;

        public bool HasBarrelInFront;
        public bool HasVolcanicInFront;
        public bool HasDynamiteInFront;
        public bool HasJailInFront;

        public int CurrentHealth;

        public int CardsInHandCount;
        public int WeaponRange;
        public int DistanceOffsetFromPlayers;
        public int DistanceOffsetToPlayers;

        /// <summary>
        /// The prefix defaults to empty, and GameFieldMlFeature passes Opponent1 to Opponent6. The
        /// order must match ToString and ToFloats.
        /// </summary>
        public static string Columns(string prefix = "") =>
            $"{prefix}Role,"
            + $"{prefix}AttacksOnPlayer," + $"{prefix}AttacksOnSheriff,"
            + $"{prefix}CharacterType," + $"{prefix}HasBarrelInFront,"
            + $"{prefix}HasVolcanicInFront,"
            + $"{prefix}HasDynamiteInFront," + $"{prefix}HasJailInFront," + $"{prefix}CurrentHealth,"
            + $"{prefix}CardsInHandCount," + $"{prefix}WeaponRange,"
            + $"{prefix}DistanceOffsetFromPlayers," + $"{prefix}DistanceOffsetToPlayers";

        public override string ToString()
        {
            return $"{(int) Role}," +
                   $"{AttacksOnPlayer}," +
                   $"{AttacksOnSheriff}," +
                   $"{(int) CharacterType}," +
                   $"{(HasBarrelInFront ? 1 : 0)}," +
                   $"{(HasVolcanicInFront ? 1 : 0)}," +
                   $"{(HasDynamiteInFront ? 1 : 0)}," +
                   $"{(HasJailInFront ? 1 : 0)}," +
                   $"{CurrentHealth}," +
                   $"{CardsInHandCount}," +
                   $"{WeaponRange}," +
                   $"{DistanceOffsetFromPlayers}," +
                   $"{DistanceOffsetToPlayers}";
        }

        /// <summary>
        /// Gives the same 13 values in the same order as ToString, with booleans as 1 or 0 and
        /// enums as their integer values.
        /// </summary>
        public float[] ToFloats()
        {
            return new float[]
            {
                (int) Role,
                AttacksOnPlayer,
                AttacksOnSheriff,
                (int) CharacterType,
                HasBarrelInFront ? 1 : 0,
                HasVolcanicInFront ? 1 : 0,
                HasDynamiteInFront ? 1 : 0,
                HasJailInFront ? 1 : 0,
                CurrentHealth,
                CardsInHandCount,
                WeaponRange,
                DistanceOffsetFromPlayers,
                DistanceOffsetToPlayers,
            };
        }
    }
}
