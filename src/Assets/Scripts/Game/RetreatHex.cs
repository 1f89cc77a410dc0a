/*
 * Finds where a unit pushed back by an attack can go, the path it takes there, and whether its
 * losses make it retreat at all. FindInRange and GetRetreatPath both search breadth first, but
 * only in the direction pointing away from the attacking hex and the two directions beside it.
 * They step only onto hexes owned by the unit's allies or, for units needing no supply, by any
 * non-neutral owner. Occupied hexes whose unit cannot be seen block the search, and FindInRange
 * also reveals them.
 */
using System.Collections.Generic;
using UnityEngine;

using static RetreatHex;

public class RetreatHex
{
    /// <summary>
    /// Share of current strength that losses must exceed before a retreat; quick-retreat units use
    /// the lower share.
    /// </summary>
    private const float retreatPercentage = 0.5f;
    private const float quickRetreatPercentage = 0.3f;
    private const int minRetreatStrength = 10;

    /// <summary>
    /// Returns the nearest reachable empty hex with no hostile unit beside it; failing that, the
    /// first empty hex found next to an enemy; otherwise null. efficiencyLoss is the hex's distance
    /// times averageDamage, e.g. 60 at distance 2, and stays 0 when null is returned.
    /// </summary>
    public static Hex FindInRange(Unit unit, Hex attackHex, int range, out int efficiencyLoss, GameState gameState)
    {
        efficiencyLoss = 0;

        Hex from = unit.State(gameState).hex;
        int direction = attackHex.GetHexDirection(from);

        // Queue and parent arrays hold (range + 1)^2 entries, e.g. 9 for range 2. minHex is the
        // queue head and maxHex its tail.
        Hex[] visited = new Hex[range * (range + 1) + range + 1];

        Dictionary<Hex, int> distance = new Dictionary<Hex, int>();

        Hex[] fromHex = new Hex[range * (range + 1) + range + 1];

        visited[0] = unit.State(gameState).hex;
        distance.Add(visited[0], 0);
        int possibleRetreatIndex = -1;
        int minHex = 0;
        int maxHex = 0;

        while (minHex <= maxHex)
        {
            Hex current = visited[minHex];

            // The start hex is always expanded; every later hex must be enterable from the hex it
            // was reached from.
            if (minHex == 0 || (unit.State(gameState).unitType.CanEnterHex(current, fromHex[minHex], gameState)))
            {
                // Only an empty slot 0 can end the retreat. enemyAround stays true only when no
                // neighbour holds a hostile unit, and then this hex is returned at once.
                if (minHex > 0 && current.State(gameState).units[0] == null)
                {
                    bool enemyAround = true;
                    Hex[] hexes = current.GetNeighboursArray();
                    for (int i = 0; i < hexes.Length; i++)
                    {
                        if (hexes[i].State(gameState).units[0] != null && hexes[i].State(gameState).units[0].faction.alliance.IsHostileToAlliance(unit.faction.alliance))
                        {
                            if (possibleRetreatIndex == -1)
                            {
                                possibleRetreatIndex = minHex;
                            }
                            enemyAround = false;
                            break;
                        }
                    }

                    if (enemyAround)
                    {
                        efficiencyLoss = distance[current] * Combat.averageDamage;
                        return current;
                    }
                }
                else if(!GameLOS.IsUnitVisible(current.State(gameState).units[0], unit.faction.alliance, gameState))
                {
                    GameLOS.RevealHex(current, unit.faction.alliance, gameState);
                    GameLOS.RevealUnit(current.State(gameState).units[0], unit.faction.alliance, gameState);
                    minHex++;
                    continue;
                }

            }
            else
            {
                minHex++;
                continue;
            }

            // Search possible hexes
            if (distance[current] < range)
            {
                for (int i = 0; i < 3; i++)
                {
                    int directionCheck = direction;
                    if (i == 1)
                        directionCheck = (direction + 5) % 6;
                    else if (i == 2)
                        directionCheck = (direction + 1) % 6;

                    Hex hex = current.links[directionCheck];
                    if (hex != null && unit.State(gameState).unitType.CanEnterHex(hex, current, gameState)
                        && Map.IsHexInBoundaries(hex) && !distance.ContainsKey(hex))
                    {
                        // The search passes through hexes that are empty or held by allies, never
                        // through hostile occupants.
                        if (current.State(gameState).units[0] == null || current.State(gameState).units[0].faction.alliance.IsAlliedToAlliance(unit.faction.alliance))
                        {
                            if (hex.State(gameState).faction.alliance.IsAlliedToAlliance(unit.faction.alliance) || (unit.State(gameState).unitType.noSupply && !hex.State(gameState).faction.alliance.neutral))
                            {

                                maxHex++;
                                visited[maxHex] = hex;
                                fromHex[maxHex] = current;
                                distance.Add(hex, distance[current] + 1);
                            }
                        }
                    }
                }
            }
            minHex++;
        }
        
        // No enemy-free hex was reached, so the first empty hex found next to an enemy is used.
        if(possibleRetreatIndex != -1)
        {
            efficiencyLoss = distance[visited[possibleRetreatIndex]] * Combat.averageDamage;
            return visited[possibleRetreatIndex];
        }

        return null;
    }

    /// <summary>
    /// Returns true when a neighbour, in the unit's own field, holds a unit other than the opponent
    /// that is not hostile to the unit's alliance.
    /// </summary>
    static bool IsHexNextToEnemy(Hex hex, Unit unit, Unit opponent, GameState gameState)
    {
        Hex[] hexes = hex.GetNeighboursArray();
        int field = unit.State(gameState).unitType.field;

        for (int i = 0; i < hexes.Length; i++)
        {
            if (hexes[i] != null)
            {
                Unit otherUnit = hexes[i].State(gameState).units[field];
                if (otherUnit != null && otherUnit.id != opponent.id && !otherUnit.alliance.IsHostileToAlliance(unit.faction.alliance))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Rebuilds the hex-by-hex path from start to dest using the same forward cone as FindInRange.
    /// The loop ends only on reaching dest, so dest must be reachable by this search. The returned
    /// list begins with start and ends with dest.
    /// </summary>
    public static List<Hex> GetRetreatPath(Unit unit, Hex opponentBlockedHex, Hex start, Hex dest, GameState gameState)
    {
        List<Hex> path = new List<Hex>();

        int distance = Map.GetHexDistance(start, dest);
        int direction = opponentBlockedHex.GetHexDirection(start);

        // Queue size depends on the distance: 9, 17 or 28 entries for distances 2, 3 and 4,
        // otherwise 4.
        Hex[] visited = new Hex[4];
        if (distance == 2)
            visited = new Hex[9];
        else if (distance == 3)
            visited = new Hex[17];
        else if (distance == 4)
            visited = new Hex[28];

        Dictionary<Hex, Hex> from = new Dictionary<Hex, Hex>();

        visited[0] = start;
        // start maps to itself, so the walk back below stops there.
        from.Add(visited[0], visited[0]);

        int i = 0;
        int count = 0;
        while (true)
        {
            Hex current = visited[i];

            if (current.id == dest.id)
            {
                break;
            }

            // Hexes holding a unit the retreating side cannot see are skipped, not expanded.
            if (current.State(gameState).units[0] != null && !GameLOS.IsUnitVisible(current.State(gameState).units[0], unit.faction.alliance, gameState))
            {
                i++;
                continue;
            }

            if (i > 0 && !unit.State(gameState).unitType.CanEnterHex(current, from[current], gameState))
            {
                i++;
                continue;
            }

            if (count + 1 < visited.Length)
            {
                for (int j = 0; j < 3; j++)
                {
                    int directionCheck = direction;
                    if (j == 1)
                        directionCheck = (direction + 5) % 6;
                    else if (j == 2)
                        directionCheck = (direction + 1) % 6;

                    if (count + 1 < visited.Length && current.links[directionCheck] != null && !from.ContainsKey(current.links[directionCheck]) )
                    {
                        if (current.links[directionCheck].State(gameState).faction.alliance.IsAlliedToAlliance(unit.faction.alliance) || (unit.State(gameState).unitType.noSupply && !current.links[directionCheck].State(gameState).faction.alliance.neutral))
                        {

                            count++;
                            visited[count] = current.links[directionCheck];
                            from.Add(current.links[directionCheck], current);
                        }
                    }
                }
            }
            ++i;
        }

        Hex hex = dest;
        path.Add(hex);
        while (hex.id != start.id)
        {
            hex = from[hex];
            path.Add(hex);
        }
        path.Reverse();

        return path;
    }

    /// <summary>
    /// Returns the retreat share, or 0 for no retreat. It is always 0 on ambush, for units with no
    /// movement points, and under a no-retreat commander. Strength 60 and losses 31 give 0.5 since
    /// 31 &gt; 30; with quick retreat, 31 &gt; 18 gives 0.3. Units at strength 10 or below never
    /// retreat.
    /// </summary>
    public static float GetRetreatPercentage(Unit defender, int losses, bool ambush, GameState gameState)
    {
        if(ambush || defender.State(gameState).unitType.stats.mp == 0)
        {
            return 0;
        }
        if(defender.State(gameState).commander != null && defender.State(gameState).commander.type.noRetreat)
        {
            return 0;
        }
        float percentage = retreatPercentage;
        if (defender.State(gameState).unitType.quickRetreat)
            percentage = quickRetreatPercentage;
        if (losses > defender.State(gameState).strength * percentage && defender.State(gameState).strength > minRetreatStrength)
            return percentage;

        return 0f;
    }
}
