/*
 * Two static ways to assign one role to each seat from one player's view. Both return one role per
 * seat in seat order, which GameFieldMlFeature relies on. GuessPlayersRoles ranks the unknown
 * seats by their attacks on that player and hands out the missing roles, the most hostile first.
 * GetPlayersRolesByElimination walks the seats from a starting index on a copied field. It tries a
 * role at each unknown seat and reverts it when GameRulesManager reports the rules broken.
 */
using System.Collections.Generic;
using System.Linq;
using Bang.GameLogic;
using Bang.GameLogic.Roles;
using Bang.GameLogic.Rules;

namespace Bang.Ai
{
    public class RoleGuesser
    {
        public RoleGuesser()
        {
        }

        /// <summary>
        /// Guesses one role per seat as seen from the player at position. Known roles are kept;
        /// the roles still unaccounted for go to the other seats, the outlaws' to those that
        /// attacked that player most, then the renegade's, then the deputies'.
        /// </summary>
        public static List<RoleType> GuessPlayersRoles(GameField gameField, int position, BangTargetedAttacksTracker attacksTracker)
        {
            // Starts from each seat's visible role. Remove deletes one occurrence per entry, so
            // two known Outlaws take away two Outlaw entries, and a value not in the list leaves
            // it unchanged.
            List<RoleType> result = gameField.Players.Select(p => p.Role).ToList();
            List<RoleType> unassignedRoles = gameField.GetPlayersRolesInGame();
            foreach (RoleType knownRole in result)
            {
                unassignedRoles.Remove(knownRole);
            }

            Player me = gameField.Players[position];
            // OrderByDescending is stable, so unknown seats with equal attack counts keep their
            // seat order.
            var unknownSeats = gameField.Players
                .Where(p => p.Role == RoleType.Unknown)
                .OrderByDescending(p => attacksTracker.GetTargetedOffenseSum(p, me))
                .Select(p => p.PositionInGameField);
            var rolesByHostility = unassignedRoles
                .OrderBy(r => r == RoleType.Outlaw ? 0 : r == RoleType.Renegade ? 1 : 2);
            // Zip stops at the shorter sequence. Extra unknown seats stay Unknown and extra roles
            // are dropped. Example: seat 4 with 3 attacks and seat 1 with 1 attack, against roles
            // Deputy and Outlaw, give seat 4 Outlaw and seat 1 Deputy.
            foreach (var (seat, role) in unknownSeats.Zip(rolesByHostility))
            {
                result[seat] = role;
            }
            return result;
        }

        public static List<RoleType> GetPlayersRolesByElimination(GameField gameField, int startingPlayer)
        {
            Player sheriff = gameField.Players.Find(p => p.Role == RoleType.Sheriff);
            var attacksTracker = new BangTargetedAttacksTracker(gameField);

            // Ranks seats by their offense against the sheriff. Reversing a stable ascending sort
            // puts ties in reverse seat order: offenses 0, 2, 2 at seats 0, 1, 2 rank seats 2, 1,
            // 0.
            List<RoleType> targetsOrderedByDecreasingAttacks = gameField.Players
                .Select(p => attacksTracker.GetTargetedOffenseSum(p, sheriff)).Zip(gameField.Players)
                .OrderBy(e => e.First).Reverse() // decreasing order of offense
                .Select(e => e.Second.Role).ToList();

            List<RoleType> allUnassignedRoles = gameField.GetPlayersRolesInGame();
            // Roles are tried on this field, and it is the field checked by the rules and read for
            // the result.
            GameField gfWithAssignedRoles = new GameField(gameField);
            
            GameRulesManager rulesManager = new GameRulesManager();

            // The index runs Count steps from startingPlayer and is wrapped by modulo, so each
            // seat is visited once. With 4 seats and startingPlayer 2 the order is 2, 3, 0, 1.
            for (int index = startingPlayer; index < targetsOrderedByDecreasingAttacks.Count + startingPlayer; index++)
            {
                // role is read from the offense ranking at this index, while player is the seat at
                // the same index.
                RoleType role = targetsOrderedByDecreasingAttacks[index % targetsOrderedByDecreasingAttacks.Count];
                Player player = gfWithAssignedRoles.Players[index % targetsOrderedByDecreasingAttacks.Count];

                if (player.Role != RoleType.Unknown)
                {
                    continue;
                }
                
                if (role != player.Role)
                {
                    allUnassignedRoles.Remove(role);
                    player.Role = allUnassignedRoles[0];
                    allUnassignedRoles.RemoveAt(0);

                    // The rules are checked on the whole field after this one assignment.
                    if (rulesManager.AreCurrentRulesBroken(gfWithAssignedRoles))
                    {
                        // Returned role can't be an option, because it's directly broken.
                        player.Role = role;
                        allUnassignedRoles.Add(RoleType.Unknown);
                        // Ordering by a bool puts false first and the sort is stable, so every
                        // entry equal to the first moves to the end. Example: Outlaw, Renegade,
                        // Unknown becomes Renegade, Unknown, Outlaw.
                        allUnassignedRoles = allUnassignedRoles
                            .OrderBy(r => r == allUnassignedRoles[0])
                            .ToList();
                    }
                    else
                    {
                        allUnassignedRoles.Add(role);
                    }
                    
                }
                else
                {
                    allUnassignedRoles.Remove(player.Role);
                }
            }

            // Returns one role per seat, in seat order.
            return gfWithAssignedRoles.Players.Select(p => p.Role).ToList();
        }
    }
}
