/*
 * Covers paratroopers riding in air units: finding drop hexes, and air-lifting from airfields.
 * UnitIsParaInPlane identifies a deployed air unit whose original type is airborne. CanUnitAirdrop
 * adds that steps remain and the deploy phase is over. Drop hexes are the unit's own hex and its
 * neighbours, filtered by IsValidAirdrop; GetOneUnitParadrop instead returns the first match found
 * by a move-cost test. The Potential methods return -1 when the ability does not apply, 0 when it
 * is usable, and a positive blocking code otherwise.
 */
using System.Collections.Generic;

public class AbilityParatrooper
{
    /// <summary>
    /// The current hex is always tested first, so when it is valid it becomes the list's first
    /// entry, ahead of the neighbours.
    /// </summary>
    public static List<Hex> GetUnitParadrops(Unit unit, GameState gameState)
    {
        List<Hex> result = new List<Hex>();
        if (IsValidAirdrop(unit, unit.State(gameState).hex, gameState))
        {
            result.Add(unit.State(gameState).hex);
        }
        Hex[] hexes = unit.State(gameState).hex.GetNeighboursArray();
        for (int i = 0; i < hexes.Length; i++)
        {
            if (IsValidAirdrop(unit, hexes[i], gameState))
            {
                result.Add(hexes[i]);
            }
        }
        return result;
    }
    /// <summary>
    /// Uses a different rule from IsValidAirdrop: a hex passes when its terrain move cost for the
    /// original type is within that type's full mp stat. The current hex is preferred over the
    /// neighbours, and null is returned when nothing passes.
    /// </summary>
    public static Hex GetOneUnitParadrop(Unit unit, GameState gameState)
    {
        if (unit.State(gameState).hex.State(gameState).units[0] == null || !GameLOS.IsUnitVisible(unit.State(gameState).hex.State(gameState).units[0], unit.faction.alliance, gameState))
        {
            if (unit.State(gameState).originalType.chassis.GetHexMoveCostCurrent(unit.State(gameState).hex.GetTerrainType(), gameState) <= unit.State(gameState).originalType.stats.mp)
            {
                return unit.State(gameState).hex;
            }
        }
        Hex[] hexes = unit.State(gameState).hex.GetNeighboursArray();
        for (int i = 0; i < hexes.Length; i++)
        {
            if (hexes[i].State(gameState).units[0] == null || !GameLOS.IsUnitVisible(hexes[i].State(gameState).units[0], unit.faction.alliance, gameState))
            {
                if (unit.State(gameState).originalType.chassis.GetHexMoveCostCurrent(hexes[i].GetTerrainType(), gameState) <= unit.State(gameState).originalType.stats.mp)
                {
                    return hexes[i];
                }
            }
        }
        return null;
    }
    /// <summary>
    /// A hex counts as free when slot 0 is empty or its occupant is not visible to the unit's
    /// alliance. The original type, not the current air type, must be able to enter the hex.
    /// </summary>
    public static bool IsValidAirdrop(Unit unit, Hex hex, GameState gameState)
    {
        if (hex.State(gameState).units[0] == null || !GameLOS.IsUnitVisible(hex.State(gameState).units[0], unit.faction.alliance, gameState))
        {
            if (unit.State(gameState).originalType.CanEnterHex(hex, gameState))
            {
                return true;
            }
        }
        return false;
    }
    public static bool CanUnitAirdrop(Unit unit, GameState gameState)
    {
        if (unit.State(gameState).steps > 0 && UnitIsParaInPlane(unit, gameState) && !App.game.scenario.State(gameState).deployPhase)
        {
            return true;
        }
        return false;
    }
    public static sbyte CanUnitAirdropPotential(Unit unit, GameState gameState)
    {
        if (!unit.IsDeployed(gameState) || !unit.State(gameState).unitType.category.IsCategory(App.categories.air) || !unit.State(gameState).originalType.airborne) return -1;
        if (App.game.scenario.State(gameState).deployPhase) return -1;
        if (unit.State(gameState).steps == 0) return 1;
        return 0;
    }
    public static bool UnitIsParaInPlane(Unit unit, GameState gameState)
    {
        if (unit.IsDeployed(gameState))
        {
            if (unit.State(gameState).unitType.category.IsCategory(App.categories.air) && unit.State(gameState).originalType.airborne)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Needs an airborne unit with ap left and an airfield hex whose slot 1 is empty, with the lift
    /// cost affordable. A predeployed unit may not lift during the deploy phase.
    /// </summary>
    public static bool CanUnitAirLift(Unit unit, Hex hex, GameState gameState)
    {
        if (unit.IsDeployed(gameState) && unit.State(gameState).ap > 0 && unit.State(gameState).unitType.airborne && hex.GetTerrainTypeStats(gameState).airfield &&
            hex.State(gameState).units[1] == null && unit.faction.CanAfford(GetAirLiftCost(), gameState))
        {
            if (!unit.predeployed || !App.game.scenario.State(gameState).deployPhase)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Unlike CanUnitAirLift, the hex checked is the unit's own. An occupied slot 1 is reported as
    /// 4 before the airfield test. Off an airfield the code is 2; on one, no ap gives 1 and an
    /// unaffordable cost gives 3.
    /// </summary>
    public static sbyte CanUnitAirLiftPotential(Unit unit, GameState gameState)
    {
        if (!unit.State(gameState).unitType.airborne || !unit.IsDeployed(gameState)) return -1;
        if (unit.predeployed && App.game.scenario.State(gameState).deployPhase) return -1;
        if (unit.State(gameState).hex.State(gameState).units[1] != null) return 4; // spot occupied
        if (unit.State(gameState).hex.GetTerrainTypeStats(gameState).airfield) // are we on an airfield?
        {
            if (unit.State(gameState).ap == 0) return 1;
            if (!unit.faction.CanAfford(GetAirLiftCost(), gameState)) return 3;
        }
        else return 2;
        return 0;
    }
    /// <summary>
    /// Unlike the other Display methods, markers here are not filtered by hex visibility.
    /// </summary>
    public static void DisplayDropHexes(Unit unit)
    {
        GeneralUI.gameUI.ClearMarkers();
        List<Hex> hexes = GetUnitParadrops(unit, App.game.actualGameState);
        for (int i = 0; i < hexes.Count; i++)
        {
            GeneralUI.gameUI.AddMarker(GeneralUI.gameUI.escapeMarker, HexActionMarker.Types.airdrop, hexes[i]);
        }
    }

    public static int GetAirLiftCost()
    {
        return 20;
    }
}
