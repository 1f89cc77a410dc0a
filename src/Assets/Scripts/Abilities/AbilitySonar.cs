/*
 * Decides whether a unit can use sonar, and which enemy submarines a sonar sweep would expose.
 * CanUnitSonar and CanUnitSonarPotential gate the action. The two scan methods look at slot 0 of
 * every hex within sonarRange of the unit and apply UnitCanBeAttackedAfterSonar to each occupant.
 * WillUnitRevealSubs counts only targets not yet visible, while SonarSubsWhichWillBeRevealed
 * collects every qualifying target.
 */
using System.Collections.Generic;

public class AbilitySonar
{
    public const int sonarRange = 2;
    public static bool CanUnitSonar(Unit unit, GameState gameState)
    {
        if (unit.IsDeployed(gameState) && unit.State(gameState).steps > 0 && unit.State(gameState).ap > 0 && unit.State(gameState).unitType.sonar && !App.game.scenario.State(gameState).deployPhase)
        {
            return true;
        }
        return false;
    }
    public static sbyte CanUnitSonarPotential(Unit unit, GameState gameState)
    {
        if (!unit.IsDeployed(gameState) || !unit.State(gameState).unitType.sonar) return -1;
        // Deploy phase is reported as 2 before steps and ap, so a unit with neither during
        // deployment still gets 2.
        if (App.game.scenario.State(gameState).deployPhase) return 2;
        if (unit.State(gameState).steps == 0 || unit.State(gameState).ap == 0) return 1;
        return 0;
    }
    /// <summary>
    /// Returns on the first qualifying unit that the unit's alliance cannot currently see; already
    /// visible submarines do not make this true.
    /// </summary>
    public static bool WillUnitRevealSubs(Unit unit, GameState gameState)
    {
        List<Hex> hexesInRange = Map.GetHexesInRange(unit.State(gameState).hex, sonarRange);
        for (int i = 0; i < hexesInRange.Count; i++)
        {
            Unit hexUnit = hexesInRange[i].State(gameState).units[0];
            if (hexUnit == null) continue;
            if (UnitCanBeAttackedAfterSonar(hexUnit, unit, gameState))
            {
                if (!GameLOS.IsUnitVisible(hexUnit, unit.faction.alliance, gameState))
                {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Returns null, not an empty list, when no unit qualifies, so callers must check for null.
    /// Units that are already visible are included.
    /// </summary>
    public static List<Unit> SonarSubsWhichWillBeRevealed(Unit unit, GameState gameState)
    {
        List<Unit> result = null;
        List<Hex> hexesInRange = Map.GetHexesInRange(unit.State(gameState).hex, sonarRange);
        for (int i = 0; i < hexesInRange.Count; i++)
        {
            Unit hexUnit = hexesInRange[i].State(gameState).units[0];
            if (hexUnit == null) continue;
            if (UnitCanBeAttackedAfterSonar(hexUnit, unit, gameState))
            {
                if (result == null) result = new List<Unit>();
                result.Add(hexUnit);
            }
        }
        return result;
    }

    /// <summary>
    /// Requires a hostile, deployed submarine-type unit. It qualifies if any of these hold: it did
    /// not stay idle, it is already visible to the sonar user's alliance, or its current type is
    /// not submerged.
    /// </summary>
    public static bool UnitCanBeAttackedAfterSonar(Unit sub, Unit unit, GameState gameState)
    {
        return sub.faction.alliance.IsHostileToAlliance(unit.faction.alliance) && AbilitySubmarine.IsUnitDeployedSubmarine(sub, gameState) &&
            (!sub.WasIdle(gameState) || GameLOS.IsUnitVisible(sub, unit.faction.alliance, gameState) || !sub.State(gameState).unitType.submerged);
    }
}
