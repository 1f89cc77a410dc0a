/*
 * Decides whether a unit may lay mines, and lists the hexes a minelayer may move to afterwards.
 * CanUnitLayMines gives a yes/no answer. CanUnitLayMinesPotential runs the same kind of checks but
 * returns a code: -1 when the ability does not apply at all, 0 when it can be used, and a positive
 * number naming the first check that blocked it. GetEscapeHexes is the shared source for the hexes
 * offered after laying. IsValidEscape checks a chosen hex against that list, and
 * DisplayEscapeHexes draws the list from the live game state. The cost is a fixed constant, so the
 * affordability checks in both predicates always agree.
 */
using System.Collections.Generic;
public class AbilityMineLaying
{
    const int COST = 20;
    /// <summary>
    /// Public so other code can set the unit's minesCooldown; this file only reads it and treats
    /// any value of 0 or less as ready.
    /// </summary>
    public const int COOLDOWN = 3;

    /// <summary>
    /// Checks run cheapest-first and the first failure returns false. For example, an air unit over
    /// ice is rejected by the ice test before the water test is reached.
    /// </summary>
    public static bool CanUnitLayMines(Unit unit, GameState gameState)
    {
        if (App.game.scenario.State(gameState).deployPhase) return false;
        if (unit.State(gameState).hex.GetTerrainType().IsIce(gameState)) return false;

        if ((unit.State(gameState).unitType.category.id == (int)App.categories.air && !unit.State(gameState).hex.GetTerrainType().IsUnfrozenWater(gameState))) return false;
        // Slot 0 of the unit's own hex is checked, and the unit itself may be the occupant.
        // Another unit there blocks only if the unit's alliance can see it, so an unseen enemy
        // does not stop the laying.
        Unit onHex = unit.State(gameState).hex.State(gameState).units[0];
        if (onHex != null && onHex.id != unit.id && GameLOS.IsUnitVisible(onHex, unit.faction.alliance, gameState)) return false; // enemy unit here, no nuking them!
        if (unit.State(gameState).hex.exitPoint != null) return false; // can't put landmines on exit point (causes bugs)

        if ((unit.State(gameState).steps > 0 && unit.IsDeployed(gameState) && unit.State(gameState).unitType.minelayer && unit.faction.CanAfford(GetMineLayingCost(), gameState) && unit.State(gameState).minesCooldown <= 0))
        {
            // Any hostile neighbour in slot 0 blocks the laying unless its class has the mines
            // flag; a single such neighbour is enough to return false.
            Hex[] neighbours = unit.State(gameState).hex.GetNeighboursArray();
            for (int i = 0; i < neighbours.Length; i++)
            {
                if (neighbours[i].State(gameState).units[0] != null && neighbours[i].State(gameState).units[0].alliance.IsHostileToAlliance(unit.faction.alliance) &&
                    !neighbours[i].State(gameState).units[0].State(gameState).unitType.uClass.mines) return false; // next to enemy that we don't want to blow up (i.e. non-sublayer)
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// The order of the tests differs from CanUnitLayMines, so when several conditions fail the
    /// code reports the earliest one here. For example, a unit on cooldown that also cannot afford
    /// the cost returns 8 or 9, decided by its supply, not 4. Deploy phase returns 1 before steps
    /// are examined.
    /// </summary>
    public static sbyte CanUnitLayMinesPotential(Unit unit, GameState gameState)
    {
        if (!unit.State(gameState).unitType.minelayer || !unit.IsDeployed(gameState)) return -1;
        if (App.game.scenario.State(gameState).deployPhase) return 1;
        if (unit.State(gameState).steps == 0) return 2;
        if (unit.State(gameState).minesCooldown > 0)
        {
            if(unit.State(gameState).supply > 0) return 8;
            return 9;
        }
        if (!unit.faction.CanAfford(GetMineLayingCost(), gameState)) return 4;
        if (unit.State(gameState).hex.GetTerrainType().IsIce(gameState)) return 8;
        if ((unit.State(gameState).unitType.category.id == (int)App.categories.air && !unit.State(gameState).hex.GetTerrainType().IsUnfrozenWater(gameState))) return 5;
        Unit onHex = unit.State(gameState).hex.State(gameState).units[0];
        if (onHex != null && onHex.id != unit.id && GameLOS.IsUnitVisible(onHex, unit.faction.alliance, gameState)) return 6;
        if (unit.State(gameState).hex.exitPoint != null) return 7; // can't put landmines on exit point (causes bugs)
        Hex[] neighbours = unit.State(gameState).hex.GetNeighboursArray();
        for (int i = 0; i < neighbours.Length; i++)
        {
            if (neighbours[i].State(gameState).units[0] != null && neighbours[i].State(gameState).units[0].alliance.IsHostileToAlliance(unit.faction.alliance) &&
                !neighbours[i].State(gameState).units[0].State(gameState).unitType.uClass.mines) return 3;
        }

        return 0;
    }
    /// <summary>
    /// A neighbour qualifies when nothing the alliance can see sits in the unit's own field slot
    /// there, its terrain move cost fits the unit's remaining mp, and the unit type can enter it
    /// from the current hex. For example, with 2 mp left, a neighbour costing 3 is skipped.
    /// </summary>
    public static List<Hex> GetEscapeHexes(Unit unit, GameState gameState)
    {
        List<Hex> hexes = unit.State(gameState).hex.GetNeighbours();
        List<Hex> result = new List<Hex>();
        for (int i = 0; i < hexes.Count; i++)
		{
			Unit onHex = hexes[i].State(gameState).units[unit.State(gameState).unitType.field];
            if (onHex != null && GameLOS.CanUnitBeSeen(onHex, unit.faction.alliance, gameState)) continue;
            if (unit.State(gameState).unitType.chassis.GetHexMoveCostCurrent(hexes[i].GetTerrainType(), gameState) > unit.State(gameState).mp) continue;
            if (!unit.State(gameState).unitType.CanEnterHex(hexes[i], unit.State(gameState).hex, gameState)) continue;
            result.Add(hexes[i]);
        }
        return result;
    }
    /// <summary>
    /// Rebuilds the escape list on every call and compares by hex id, so the answer always reflects
    /// the current state passed in.
    /// </summary>
    public static bool IsValidEscape(Unit unit, Hex hex, GameState gameState)
    {
        List<Hex> hexes = GetEscapeHexes(unit, gameState);
        for (int i = 0; i < hexes.Count; i++)
        {
            if (hexes[i].id == hex.id) return true;
        }
        return false;
    }
    /// <summary>
    /// Works on the live game state. Existing markers are cleared first, then markers are added
    /// only on escape hexes visible to the scenario's current alliance.
    /// </summary>
    public static void DisplayEscapeHexes(Unit unit)
    {
        GeneralUI.gameUI.ClearMarkers();
        List<Hex> hexes = GetEscapeHexes(unit, App.game.actualGameState);
        for (int i = 0; i < hexes.Count; i++)
        {
            if (hexes[i].state.IsVisible(App.game.scenario.State(App.game.actualGameState).currentAlliance))
            {
                GeneralUI.gameUI.AddMarker(GeneralUI.gameUI.escapeMarker, HexActionMarker.Types.mines, hexes[i]);
            }
        }
    }

    public static int GetMineLayingCost()
    {
        return COST;
    }
}
