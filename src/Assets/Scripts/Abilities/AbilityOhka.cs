/*
 * Handles an attachable unit type spawned from a carrier unit. The detach predicates test whether
 * the unit's spawn type carries a fixed id. The attach predicates require the ohka switch type and
 * room in cargo. The Potential variants return -1 when the ability does not apply and a positive
 * code for a blocked but relevant case. GetDetachHexes picks free neighbours that
 * DisplayDetachHexes marks, and GetOhkaCost reads the price from the unit type looked up by name.
 */
using System.Collections.Generic;

public class AbilityOhka
{
    public static bool CanUnitDetachOhka(Unit unit, GameState gameState)
    {
        if (!unit.IsDeployed(gameState)) return false;
        if (unit.State(gameState).unitType.spawn == null) return false;
        if (unit.State(gameState).unitType.spawn.id != 96) return false;
        return true;
    }
    /// <summary>
    /// Unlike the other Potential methods, every failure here returns -1, so this yields only -1 or
    /// 0.
    /// </summary>
    public static sbyte CanUnitDetachOhkaPotential(Unit unit, GameState gameState)
    {
        if (!unit.IsDeployed(gameState)) return -1;
        if (unit.State(gameState).unitType.spawn == null) return -1;
        if (unit.State(gameState).unitType.spawn.id != 96) return -1;
        return 0;
    }
    public static bool CanUnitAttachOhka(Unit unit, GameState gameState)
    {
        if (!AbilitySwitch.HasUnitSwitchType(unit, AbilitySwitch.types.ohka, gameState)) return false;
        // A cargo count equal to cargoLimit counts as full; a count above the limit would not be
        // caught by this equality test.
        if (unit.State(gameState).cargo.Count == unit.State(gameState).unitType.cargoLimit) return false;
        if (!unit.IsDeployed(gameState)) return false;
        return true;
    }
    /// <summary>
    /// The full-cargo test comes before the switch-type test, and only the resource test compares
    /// against GetOhkaCost.
    /// </summary>
    public static sbyte CanUnitAttachOhkaPotential(Unit unit, GameState gameState)
    {
        if (unit.State(gameState).cargo.Count == unit.State(gameState).unitType.cargoLimit) return -1;
        if (!AbilitySwitch.HasUnitSwitchType(unit, AbilitySwitch.types.ohka, gameState)) return -1;
        if(!unit.IsDeployed(gameState)) return 1;        
        if (GetOhkaCost() > unit.faction.State(gameState).resources) return 2;
        return 0;
    }
    /// <summary>
    /// A neighbour qualifies only when its slot 1 is empty; terrain and visibility are not checked.
    /// </summary>
    public static List<Hex> GetDetachHexes(Unit unit, GameState gameState)
    {
        List<Hex> hexes = unit.State(gameState).hex.GetNeighbours();
        List<Hex> result = new List<Hex>();
        for (int i = 0; i < hexes.Count; i++)
        {
            if (hexes[i].State(gameState).units[1] == null) result.Add(hexes[i]);
        }
        return result;
    }
    public static void DisplayDetachHexes(Unit unit, GameState gameState)
    {
        GeneralUI.gameUI.ClearMarkers();
        List<Hex> hexes = GetDetachHexes(unit, gameState);
        for (int i = 0; i < hexes.Count; i++)
        {
            if (hexes[i].State(gameState).IsVisible(App.game.scenario.State(gameState).currentAlliance))
            {
                GeneralUI.gameUI.AddMarker(GeneralUI.gameUI.deployMarker, HexActionMarker.Types.ohka, hexes[i]);
            }
        }
    }

    /// <summary>
    /// Cached on first use and shared by all game states, so GetOhkaCost does the name lookup only
    /// once; the price is the first entry of that type's costs.
    /// </summary>
    static UnitType ohka;
    public static int GetOhkaCost()
    {
        if (ohka == null) ohka = App.GetUnitTypeByName("ohka");
        return ohka.stats.costs[0];
    }
}
