/*
 * Handles units boarding adjacent carriers, and keeps container units in step with their cargo. A
 * unit may store when it has ap and mp, is deployed, is not an air unit, and its type lists
 * carrier classes or types. A carrier is a neighbour in the same field slot as the unit, with
 * cargo below its cargoLimit and a type accepted by CanUnitTypeStoreInCarrierType. The Potential
 * variant returns -1 when storing does not apply, 1 when ap or mp is exhausted, 2 when no carrier
 * is adjacent, and 0 otherwise. UpdateContainer removes or rescales container units after their
 * cargo changes.
 */
using System;
using System.Collections.Generic;

public class AbilityStorage
{
    public static bool CanUnitStoreInCarrier(Unit unit, GameState gameState)
    {
        // Returns true on the first adjacent carrier found; a carrier with cargo count equal to
        // its limit is skipped.
        if (unit.State(gameState).ap > 0 && unit.State(gameState).mp > 0 && unit.IsDeployed(gameState) && (unit.State(gameState).unitType.carrierClasses != null || unit.State(gameState).unitType.carrierTypes != null) && unit.State(gameState).unitType.category.id != (int)App.categories.air)
        {
            Hex[] neighbours = unit.State(gameState).hex.GetNeighboursArray();
            int searchField = unit.State(gameState).unitType.field;
            for (int i = 0; i < neighbours.Length; i++)
            {
                if (neighbours[i].State(gameState).units[searchField] != null && neighbours[i].State(gameState).units[searchField].State(gameState).cargo.Count < neighbours[i].State(gameState).units[searchField].State(gameState).unitType.cargoLimit &&
                    CanUnitTypeStoreInCarrierType(unit.State(gameState).unitType, neighbours[i].State(gameState).units[searchField].State(gameState).unitType)) return true;
            }
        }
        return false;
    }
    public static sbyte CanUnitStoreInCarrierPotential(Unit unit, GameState gameState)
    {
        if(!unit.IsDeployed(gameState) || unit.State(gameState).unitType.category.id == (int)App.categories.air) return -1;
        if (unit.State(gameState).unitType.carrierClasses == null && unit.State(gameState).unitType.carrierTypes == null) return -1;
        if (unit.State(gameState).ap == 0 || unit.State(gameState).mp == 0) return 1;
        List<Hex> neighbours = unit.State(gameState).hex.GetNeighbours();
        int searchField = unit.State(gameState).unitType.field;
        foreach (Hex neighb in neighbours)
        {
            if (neighb.State(gameState).units[searchField] != null && neighb.State(gameState).units[searchField].State(gameState).cargo.Count < neighb.State(gameState).units[searchField].State(gameState).unitType.cargoLimit &&
                    CanUnitTypeStoreInCarrierType(unit.State(gameState).unitType, neighb.State(gameState).units[searchField].State(gameState).unitType)) return 0;
        }
        return 2;
    }
    /// <summary>
    /// Air unit types may use any carrier with a hangar, whatever their own carrier lists say; all
    /// other pairs are decided by CanStoreInType.
    /// </summary>
    public static bool CanUnitTypeStoreInCarrierType(UnitType unitType, UnitType carrierType)
    {
        if (unitType.category.id == (int)App.categories.air && carrierType.hangar) // air units can be stored in any hangar
        {
            return true;
        }
        else if (unitType.CanStoreInType(carrierType)) // normal unit/carrier check for specific unit types
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Carriers are matched with CanStoreInType alone, in the unit's field slot, and only those
    /// with free cargo space are kept.
    /// </summary>
    public static List<Unit> GetStorageUnits(Unit unit, GameState gameState)
    {
        List<Unit> result = new List<Unit>();
        Hex[] neighbours = unit.State(gameState).hex.GetNeighboursArray();
        int searchField = unit.State(gameState).unitType.field;
        for (int i = 0; i < neighbours.Length; i++)
        {
            Unit hexUnit = neighbours[i].State(gameState).units[searchField];
            if (hexUnit != null && hexUnit.State(gameState).cargo.Count < hexUnit.State(gameState).unitType.cargoLimit &&
                unit.State(gameState).unitType.CanStoreInType(hexUnit.State(gameState).unitType))
            {
                result.Add(hexUnit);
            }
        }
        return result;
    }
    /// <summary>
    /// Each marker is placed on the carrier's hex, read from that carrier's live state.
    /// </summary>
    public static void DisplayStorageTargets(Unit unit)
    {
        GeneralUI.gameUI.ClearMarkers();
        List<Unit> units = GetStorageUnits(unit, App.game.actualGameState);
        foreach (Unit loopUnit in units)
        {
            GeneralUI.gameUI.AddMarker(GeneralUI.gameUI.deployMarker, HexActionMarker.Types.store, loopUnit.state.hex);
        }
    }

    /// <summary>
    /// Only units whose type is a container are touched. An empty container is removed, which also
    /// keeps the averaging below from dividing by zero.
    /// </summary>
    public static void UpdateContainer(Unit container, GameState gameState)
    {
        if (container.State(gameState).unitType.container)
        {
            if (container.SetState(gameState).cargo.Count == 0)
            {
                container.Remove(gameState);
            }
            else
            {
                // Strength becomes the cargo's average visual strength times 10, with integer
                // division. For example, cargo with visual strengths 3 and 4 gives (30 + 40) / 2 =
                // 35.
                int strength = 0;
                for (int i = 0; i < container.State(gameState).cargo.Count; i++)
                {
                    strength += container.State(gameState).cargo[i].GetVisualStrength(gameState) * 10;
                }
                strength = strength / container.State(gameState).cargo.Count;
                container.SetState(gameState).strength = strength;
            }
        }
    }
}
