/*
 * Gates and targets the special operations ability. CanUnitUseSpecOps and
 * CanUnitUseSpecOpsPotential test the unit type flag, the deploy phase, deployment, ap and
 * affordability at a fixed cost. GetTargetHexes lists adjacent hexes holding a hostile unit of
 * category id 0 that the unit can enter. IsValidTarget and DisplayTargetHexes both rebuild that
 * list.
 */
using System.Collections.Generic;

public class AbilitySpecOps
{
    public static bool CanUnitUseSpecOps(Unit unit, GameState gameState)
    {
        if (App.game.scenario.State(gameState).deployPhase) return false;
        if (unit.IsDeployed(gameState) && unit.State(gameState).unitType.specOps && unit.State(gameState).ap > 0 && unit.faction.CanAfford(GetSpecOpsCost(), gameState) && unit.IsDeployed(gameState))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Deploy phase is tested before deployment, so an undeployed spec-ops unit during deployment
    /// returns 1, not 2.
    /// </summary>
    public static sbyte CanUnitUseSpecOpsPotential(Unit unit, GameState gameState)
    {
        if (!unit.State(gameState).unitType.specOps) return -1;
        if (App.game.scenario.State(gameState).deployPhase) return 1;
        if (!unit.IsDeployed(gameState)) return 2;
        if (unit.State(gameState).ap == 0) return 3;
        if (!unit.faction.CanAfford(GetSpecOpsCost(), gameState)) return 4;
        return 0;
    }
    /// <summary>
    /// Only slot 0 of each neighbour is examined. The enterability test uses the target's hex,
    /// which is the neighbour itself, entered from the unit's current hex.
    /// </summary>
    public static List<Hex> GetTargetHexes(Unit unit, GameState gameState)
    {
        List<Hex> neighbours = unit.State(gameState).hex.GetNeighbours();
        List<Hex> result = new List<Hex>();
        foreach (Hex hex in neighbours)
        {
            Unit hexUnit = hex.State(gameState).units[0];
            if (hexUnit != null && hexUnit.State(gameState).unitType.category.id == 0 && hexUnit.faction.alliance.IsHostileToAlliance(unit.faction.alliance))
            {
                if (!unit.State(gameState).unitType.CanEnterHex(hexUnit.State(gameState).hex, unit.State(gameState).hex, gameState)) continue;
                result.Add(hex);
            }
        }
        return result;
    }
    /// <summary>
    /// Recomputes the target list on every call and matches by hex id.
    /// </summary>
    public static bool IsValidTarget(Unit unit, Hex hex, GameState gameState)
    {
        List<Hex> hexes = GetTargetHexes(unit, gameState);
        for (int i = 0; i < hexes.Count; i++)
        {
            if (hexes[i].id == hex.id) return true;
        }
        return false;
    }
    /// <summary>
    /// Works on the live game state and marks only targets whose hex the current alliance can see.
    /// </summary>
    public static void DisplayTargetHexes(Unit unit)
    {
        GeneralUI.gameUI.ClearMarkers();
        List<Hex> hexes = GetTargetHexes(unit, App.game.actualGameState);
        for (int i = 0; i < hexes.Count; i++)
        {
            if (hexes[i].state.IsVisible(App.game.scenario.State(App.game.actualGameState).currentAlliance))
            {
                GeneralUI.gameUI.AddMarker(GeneralUI.gameUI.torpedoMarker, HexActionMarker.Types.specOps, hexes[i]);
            }
        }
    }

    public static int GetSpecOpsCost()
    {
        return 10;
    }
}
