/*
 * Finds the hexes a unit can hit with a strategic attack. The range scan collects every hex within
 * the unit's range stat that has production, belongs to a faction whose alliance is hostile to the
 * unit's alliance, and has positive strength. The validity check reruns that scan from the unit's
 * current hex and looks for the given hex.
 */
using System.Collections.Generic;

public class GameStrategicAttack
{
    public static bool IsValidStrategicTarget(Unit unit, Hex hex, GameState gameState)
    {
        // A unit with zero action points, or whose class lacks strategic attack, cannot target
        // anything.
        if (unit.State(gameState).ap == 0 || !unit.State(gameState).unitType.uClass.strategicAttack)
        {
            return false;
        }
        List<Hex> validUnitTargets = GetUnitStrategicTargets(unit, gameState);
        for (int i = 0; i < validUnitTargets.Count; i++)
        {
            // Hexes are compared by id, not by reference.
            if (validUnitTargets[i].id == hex.id)
            {
                return true;
            }
        }
        return false;
    }

    public static List<Hex> GetUnitStrategicTargets(Unit unit, GameState gameState)
    {
        return GetUnitStrategicTargets(unit, gameState, unit.State(gameState).hex, false, false);
    }

    public static List<Hex> GetUnitStrategicTargets(Unit unit, GameState gameState, Hex unitLocation, bool ignoreVisibility, bool findOneOnly)
    {
        if (!unit.State(gameState).unitType.uClass.strategicAttack)
        {
            return new List<Hex>();
        }
        int rangeTile = unit.State(gameState).unitType.stats.range;
        List<Hex> hexesInRange = Map.GetHexesInRange(unitLocation, rangeTile);
        List<Hex> targets = new List<Hex>();
        for (int i = 0; i < hexesInRange.Count; i++)
        {
            if (hexesInRange[i].production > 0 && hexesInRange[i].State(gameState).faction.alliance.IsHostileToAlliance(unit.alliance) && hexesInRange[i].State(gameState).strength > 0)
            {
                targets.Add(hexesInRange[i]);
                // With findOneOnly, the list holds at most one hex: the first match in
                // GetHexesInRange order.
                if (findOneOnly)
                {
                    return targets;
                }
            }
        }
        return targets;
    }
}
