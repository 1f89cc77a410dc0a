/// <summary>
/// Handles submarines diving and surfacing, identifies submarine-type units, and force-surfaces
/// submerged units that have run out of fuel. Diving is allowed when the unit's type has a submerge
/// switch type, steps and fuel remain, and the submerged type can enter the current hex. Surfacing
/// needs a submerged type and steps. The Potential methods return -1 when the action does not
/// apply, 0 when it is usable, and a positive code for the first failed check. SurfaceDepletedSubs
/// walks every unit of an alliance's factions and switches qualifying ones to their surface type,
/// resetting mp, ap and fuel and refreshing both kinds of visibility.
/// </summary>
public class AbilitySubmarine
{
    public static bool CanUnitSubmerge(Unit unit, GameState gameState)
    {
        // The terrain test uses the submerged type reached through the switch, not the unit's
        // current type, so a hex the surface type can enter may still refuse the dive.
        if (unit.IsDeployed(gameState) && AbilitySwitch.HasUnitTypeSwitchType(unit.State(gameState).unitType, AbilitySwitch.types.submerge) && unit.State(gameState).steps > 0 && unit.State(gameState).fuel > 0 &&
            unit.State(gameState).unitType.switchTypes[AbilitySwitch.types.submerge].unitType.CanEnterHex(unit.State(gameState).hex, gameState))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Checks run in the order steps, fuel, then terrain, so a unit lacking both steps and fuel
    /// reports 1.
    /// </summary>
    public static sbyte CanUnitSubmergePotential(Unit unit, GameState gameState)
    {
        if (!unit.IsDeployed(gameState)|| !AbilitySwitch.HasUnitTypeSwitchType(unit.State(gameState).unitType, AbilitySwitch.types.submerge)) return -1;
        if (unit.State(gameState).steps == 0) return 1;
        if (unit.State(gameState).fuel == 0) return 2;
        if (!unit.State(gameState).unitType.switchTypes[AbilitySwitch.types.submerge].unitType.CanEnterHex(unit.State(gameState).hex, gameState)) return 3;
        return 0;
    }
    public static bool CanUnitSurface(Unit unit, GameState gameState)
    {
        if (unit.IsDeployed(gameState) && unit.State(gameState).unitType.submerged && unit.State(gameState).steps > 0)
        {
            return true;
        }
        return false;
    }
    public static sbyte CanUnitSurfacePotential(Unit unit, GameState gameState)
    {
        if (!unit.IsDeployed(gameState)|| !unit.State(gameState).unitType.submerged) return -1;
        if (unit.State(gameState).steps == 0) return 1;
        return 0;
    }
    /// <summary>
    /// A unit counts when its current type is either submerged or able to submerge, so surfaced
    /// submarines are included.
    /// </summary>
    public static bool IsUnitDeployedSubmarine(Unit unit, GameState gameState)
    {
        if (unit.IsDeployed(gameState))
        {
            if (unit.State(gameState).unitType.submerged || unit.State(gameState).unitType.submergable)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Deployment is not checked here; only visibility to the viewer and the submarine flags decide
    /// the result.
    /// </summary>
    public static bool IsUnitHiddenSubmarine(Unit unit, Alliance viewer, GameState gameState)
    {
        if (!GameLOS.IsUnitVisible(unit, viewer, gameState))
        {
            if (unit.State(gameState).unitType.submerged || unit.State(gameState).unitType.submergable)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Only submerged, deployed units with fuel at exactly 0 that have a surface switch type are
    /// handled.
    /// </summary>
    public static void SurfaceDepletedSubs(Alliance alliance, GameState gameState)
    {
        for (int i = 0; i < alliance.factions.Count; i++)
        {
            Faction f = alliance.factions[i];
            for (int j = 0; j < f.State(gameState).units.Count; j++)
            {
                Unit unit = f.State(gameState).units[j];
                if (unit.IsDeployed(gameState) && unit.State(gameState).unitType.submerged && unit.State(gameState).fuel == 0 &&
                    AbilitySwitch.HasUnitTypeSwitchType(unit.State(gameState).unitType, AbilitySwitch.types.surface))
                {
                    UnitType t = unit.State(gameState).unitType.switchTypes[AbilitySwitch.types.surface].unitType;
                    // Called while the unit still has its submerged type, and given both the new
                    // and old types, before SwitchTo changes it.
                    GameLOS.FoWChange(unit.State(gameState).hex, unit.State(gameState).hex, unit, t, unit.State(gameState).unitType, unit.alliance, gameState);
                    unit.SwitchTo(t, gameState);
                    // Full mp is set after the switch, so GetUnitMaxMP reflects the surfaced type;
                    // ap is zeroed and fuel set to -1.
                    unit.SetState(gameState).mp = GameMovement.GetUnitMaxMP(unit, gameState);
                    unit.SetState(gameState).ap = 0;
                    unit.SetState(gameState).fuel = -1;
                    // Visibility is refreshed only after the type and stats change, so both
                    // line-of-sight and radar use the surfaced state.
                    GameLOS.UpdateUnitVisibility(unit, gameState);
                    GameRadarLOS.UpdateUnitVisibility(unit, gameState);
                }
            }
        }
    }
}
