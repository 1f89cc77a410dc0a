/*
 * Keeps fog of war per alliance: each hex holds a visibility counter per alliance and each unit a
 * visible flag per alliance. Init and PhaseStart rebuild both. Movement goes through FoWChange or
 * LoSAlongPath, which remove sight at the old hex and add it along the new hexes via GameTrueLOS
 * and GameRadarLOS. CanUnitBeSeenOnHex decides whether an enemy on a visible hex is actually
 * spotted. Within this class, unit flags change only in RevealUnit and HideUnit, which also record
 * the turn and tell the UI outside simulation.
 */
using System.Collections.Generic;

using UnityEngine;

public class GameLOS
{
    /// <summary>
    /// The order matters: fog is reset, deployment hexes are revealed and every deployed unit adds
    /// its sight first. Only then are enemy units flagged, because CanUnitBeSeen reads the hex
    /// visibility that was just built.
    /// </summary>
    public static void Init()
    {
        var gameState = App.game.actualGameState;

        foreach (Alliance alliance in App.game.scenario.alliances)
        {
            ResetUnspottedHexes(alliance, gameState);
        }

        // remove fow on deployment hexes
        RevealDeploymentHexes(gameState);

        foreach (var unit in App.game.scenario.State(gameState).units)
        {
            if (unit.IsDeployed(gameState))
            {
                VisibilityIncreaseArea(unit.State(gameState).hex, unit, unit.faction.alliance, gameState);
            }
        }

        foreach (Alliance alliance in App.game.scenario.alliances)
        {
            foreach (var unit in App.game.scenario.State(gameState).units)
            {
                if (unit.faction.alliance.id != alliance.id && unit.IsDeployed(gameState))
                {
                    if (!CanUnitBeSeen(unit, alliance, gameState))
                    {
                        HideUnit(unit, alliance, gameState);

                        // Units hidden from any side allied to the player are also made fully
                        // transparent in their visuals.
                        if (alliance.IsAlliedToAlliance(App.game.scenario.playerAlliance))
                        {
                            unit.visuals.SetAlpha(0f);
                        }
                    }
                    else
                    {
                        RevealUnit(unit, alliance, gameState);
                    }
                }
            }
        }
    }

    public static void PhaseStart(Alliance alliance, GameState gameState)
    {
        if (App.game.scenario.State(gameState).deployPhase)
        {
            // Deployment hexes are revealed at the start of every phase while the deploy phase
            // lasts.
            RevealDeploymentHexes(gameState);
        }

        if (alliance.id == App.game.scenario.playerAlliance.id && App.game.scenario.noFoW)
        {
            RevealAll(alliance, gameState);
        }
        // if it's not the alliance's turn, make the ally's LOS their default
        else if (alliance.team == null || alliance.team.alliances[0].id == alliance.id)
        {
            // Reached only for an alliance with no team, or for the first alliance of its team.
            // For each ally, fog is reset and every deployed unit not allied to this alliance is
            // re-flagged against the fresh hex state.
            ResetUnspottedHexes(alliance, gameState);
            for (int a = 0; a < alliance.allies.Length; a++)
            {
                var ally = alliance.allies[a];
                Unit unit = null;
                // A timeout of -1 waits indefinitely for the reader lock; the finally block
                // releases it even if a visibility check throws.
                App.game.scenario.State(gameState).rwl.AcquireReaderLock(-1);
                try
                {
                    var units = App.game.scenario.State(gameState).units;
                    for (int i = 0; i < units.Count; i++)
                    {
                        unit = units[i];
                        if (!unit.faction.alliance.IsAlliedToAlliance(alliance) && unit.IsDeployed(gameState))
                        {
                            if (!CanUnitBeSeen(unit, ally, gameState))
                            {
                                HideUnit(unit, ally, gameState);
                            }
                            else
                            {
                                RevealUnit(unit, ally, gameState);
                            }
                        }
                    }
                }
                finally
                {
                    App.game.scenario.State(gameState).rwl.ReleaseReaderLock();
                }
            }
        }
    }

    /// <summary>
    /// Hex visibility per alliance uses -1 for fogged, 0 for revealed with no counted sight, and
    /// positive values for the number of overlapping sights. Only hexes at exactly 0 fall back to
    /// fog; hexes still counted keep their value.
    /// </summary>
    public static void ResetUnspottedHexes(Alliance alliance, GameState gameState)
    {
        for (int a = 0; a < alliance.allies.Length; a++)
        {
            var ally = alliance.allies[a];
            for (int i = 0; i < App.game.scenario.hexes.Length; i++)
            {
                Hex hex = App.game.scenario.hexes[i];
                if (hex.State(gameState).visibility[ally.id] == 0)
                {
                    hex.SetState(gameState).visibility[ally.id] = -1;
                }
            }
        }
    }

    public static void RevealDeploymentHexes(GameState gameState)
    {
        // this is only used in the actual gameplay. no reason to reveal anything during simulation
        if (!gameState.IsSimulated())
        {
            foreach (var alliance in App.game.scenario.alliances)
            {
                // Each alliance's deployment hexes are revealed only to that alliance.
                List<Hex> validHexes = GameDeployment.GetValidDeploymentHexes(alliance, true, gameState);
                foreach (var hex in validHexes)
                {
                    RevealHex(hex, alliance, gameState);
                }
            }
        }
    }

    /// <summary>
    /// Re-evaluates the unit for every alliance, its own included. A unit that can be seen is
    /// revealed again even if already flagged, so lastSeenTurn and the UI are refreshed each call.
    /// An undeployed unit is never hidden and keeps its flags.
    /// </summary>
    public static void SetUnitVisibility(Unit unit, GameState gameState)
    {
        for (int i = 0; i < App.game.scenario.alliances.Count; i++)
        {
            if (CanUnitBeSeen(unit, App.game.scenario.alliances[i], gameState))
            {
                RevealUnit(unit, App.game.scenario.alliances[i], gameState);
            }
            else if (unit.IsDeployed(gameState))
            {
                HideUnit(unit, App.game.scenario.alliances[i], gameState);
            }
        }
    }

    /// <summary>
    /// Like SetUnitVisibility, but RevealUnit runs only when the flag is not yet set, so its turn
    /// record and UI event fire once per change. Hiding still repeats every call.
    /// </summary>
    public static void UpdateUnitVisibility(Unit unit, GameState gameState)
    {
        for (int i = 0; i < App.game.scenario.alliances.Count; i++)
        {
            if (CanUnitBeSeen(unit, App.game.scenario.alliances[i], gameState))
            {
                if (!unit.State(gameState).visible[App.game.scenario.alliances[i].id])
                {
                    RevealUnit(unit, App.game.scenario.alliances[i], gameState);
                }
            }
            else if (unit.IsDeployed(gameState))
            {
                HideUnit(unit, App.game.scenario.alliances[i], gameState);
            }
        }
    }

    /// <summary>
    /// Overwrites every hex with 0, positive counts included. Units in both fields are revealed
    /// without consulting CanUnitBeSeen.
    /// </summary>
    public static void RevealAll(Alliance alliance, GameState gameState)
    {
        for (int i = 0; i < App.game.scenario.hexes.Length; i++)
        {
            Hex hex = App.game.scenario.hexes[i];
            hex.SetState(gameState).visibility[alliance.id] = 0; // FULL VISIBILITY
            // make sure the hex is revealed if there are transports that are hiding troops
            if (hex.State(gameState).units[0] != null)
            {
                RevealUnit(hex.State(gameState).units[0], alliance, gameState);
            }
            if (hex.State(gameState).units[1] != null)
            {
                RevealUnit(hex.State(gameState).units[1], alliance, gameState);
            }
        }
    }

    public static void FoWChange(Hex increaseHex, Hex decreaseHex, Unit unit, UnitType increaseUnitType,
        UnitType decreaseUnitType, Alliance alliance, GameState gameState)
    {
        // The old hex's sight is removed except when simulating a move for the current alliance.
        // In that case only sight is added.
        if (!gameState.IsSimulated() || alliance.id != App.game.scenario.State(gameState).currentAlliance.id)
        {
            GameTrueLOS.TrueLOS(decreaseHex, decreaseUnitType.GetLOS(gameState),
                decreaseUnitType.category.id, alliance, gameState, true, false);
        }
        GameTrueLOS.TrueLOS(increaseHex, increaseUnitType.GetLOS(gameState),
            increaseUnitType.category.id, alliance, gameState, false, false);

        // Radar visibility is updated after true line of sight, with the same hexes and unit
        // types.
        GameRadarLOS.FoWChange(increaseHex, decreaseHex, unit, increaseUnitType, decreaseUnitType,
            alliance, gameState);
    }

    /// <summary>
    /// The path must hold at least one hex, since path[0] is read unconditionally. With one hex,
    /// the loop is skipped and that hex loses and then regains sight. With two hexes, only the
    /// endpoints are processed.
    /// </summary>
    public static void LoSAlongPath(List<Hex> path, Unit unit, UnitType increaseUnitType,
        UnitType decreaseUnitType, GameState gameState)
    {
        // first path node
        if (!gameState.IsSimulated() || unit.alliance.id != App.game.scenario.State(gameState).currentAlliance.id)
        {
            GameTrueLOS.TrueLOS(path[0], decreaseUnitType.GetLOS(gameState),
                decreaseUnitType.category.id, unit.alliance, gameState, true, false);
        }

        // intermediate nodes LoS - halved for air units
        var losStart = increaseUnitType.GetLOS(gameState);
        // The halving checks the unit's current type, not increaseUnitType, and truncates, e.g. an
        // air LOS of 5 becomes 2.
        if (unit.State(gameState).unitType.category.IsCategory(App.categories.air))
        {
            losStart /= 2;
        }

        for (int i = 1; i < path.Count - 1; i++)
        {
            GameTrueLOS.TrueLOS(path[i], losStart, increaseUnitType.category.id, unit.alliance, gameState, false, true);
        }

        // last node's LoS
        GameTrueLOS.TrueLOS(path[path.Count - 1], increaseUnitType.GetLOS(gameState),
            increaseUnitType.category.id, unit.alliance, gameState, false, false);

        GameRadarLOS.LoSAlongPath(path, unit, increaseUnitType, decreaseUnitType, gameState);
    }

    /// <summary>
    /// Floors at 0 and never returns to -1: a hex at 2 goes to 1, then 0, then stays at 0. Fog
    /// comes back only through ResetUnspottedHexes.
    /// </summary>
    public static void VisibilityDecrease(Hex hex, Alliance alliance, GameState gameState)
    {
        if (hex.State(gameState).visibility[alliance.id] > 0)
        {
            hex.SetState(gameState).visibility[alliance.id] = hex.State(gameState).visibility[alliance.id] - 1;
        }
    }

    public static void VisibilityDecreaseArea(Hex hex, Unit unit, Alliance alliance, GameState gameState)
    {
        VisibilityDecreaseArea(hex, unit, unit.State(gameState).unitType.GetLOS(gameState), alliance, gameState);
    }

    /// <summary>
    /// With a unit, range is ignored and the unit's own LOS goes through true line of sight. A
    /// plain radius decrement is used only when the unit is null.
    /// </summary>
    public static void VisibilityDecreaseArea(Hex hex, Unit unit, int range, Alliance alliance, GameState gameState)
    {
        if (unit != null)
        {
            TrueLoSVisibilityDecreaseArea(hex, unit, alliance, gameState);
        }
        else
        {
            List<Hex> hexes = Map.GetHexesInRange(hex, range);
            for (int i = 0; i < hexes.Count; i++)
            {
                VisibilityDecrease(hexes[i], alliance, gameState);
            }
        }
    }

    public static void TrueLoSVisibilityDecreaseArea(Hex hex, Unit unit, Alliance alliance, GameState gameState)
    {
        GameTrueLOS.TrueLOS(hex, unit.State(gameState).unitType.GetLOS(gameState),
            unit.State(gameState).unitType.category.id, alliance, gameState, true, false);
    }

    /// <summary>
    /// A fogged hex jumps from -1 straight to 1, and a revealed hex goes from 0 to 1, so both count
    /// one sight afterwards.
    /// </summary>
    public static void VisibilityIncrease(Hex hex, Alliance alliance, GameState gameState)
    {
        if (hex.State(gameState).visibility[alliance.id] < 0)
        {
            hex.SetState(gameState).visibility[alliance.id] = 1;
        }
        else
        {
            hex.SetState(gameState).visibility[alliance.id] = hex.State(gameState).visibility[alliance.id] + 1;
        }
        RevealVisibleUnitsOnHex(hex, alliance, gameState);
    }

    /// <summary>
    /// Skipped when simulating for the current alliance, the same rule FoWChange uses for the
    /// decrease.
    /// </summary>
    public static void TrueLoSVisibilityIncreaseArea(Hex hex, Unit unit, Alliance alliance, GameState gameState)
    {
        if (!gameState.IsSimulated() || alliance.id != App.game.scenario.State(gameState).currentAlliance.id)
        {
            GameTrueLOS.TrueLOS(hex, unit.State(gameState).unitType.GetLOS(gameState),
                unit.State(gameState).unitType.category.id, alliance, gameState, false, false);
        }
    }

    public static void VisibilityIncreaseArea(Hex hex, Unit unit, Alliance alliance, GameState gameState)
    {
        VisibilityIncreaseArea(hex, unit, unit.State(gameState).unitType.GetLOS(gameState), alliance, gameState);
    }

    /// <summary>
    /// As with the decrease, range matters only when the unit is null.
    /// </summary>
    public static void VisibilityIncreaseArea(Hex hex, Unit unit, int range, Alliance alliance, GameState gameState)
    {
        if (unit != null)
        {
            TrueLoSVisibilityIncreaseArea(hex, unit, alliance, gameState);
        }
        else
        {
            List<Hex> hexes = Map.GetHexesInRange(hex, range);
            for (int i = 0; i < hexes.Count; i++)
            {
                VisibilityIncrease(hexes[i], alliance, gameState);
            }
        }

    }

    /// <summary>
    /// Lifts fog to 0 without adding a counted sight, so counted hexes are left as they are.
    /// </summary>
    public static void RevealHex(Hex hex, Alliance alliance, GameState gameState)
    {
        if (hex.State(gameState).visibility[alliance.id] < 0)
        {
            hex.SetState(gameState).visibility[alliance.id] = 0;
        }
        RevealVisibleUnitsOnHex(hex, alliance, gameState);
    }

    public static void RevealVisibleUnitsOnHex(Hex hex, Alliance alliance, GameState gameState)
    {
        var hexUnits = hex.State(gameState).units;
        for (int i = 0; i < hexUnits.Count; i++)
        {
            // Skips units of this exact alliance and units already flagged, so RevealUnit's side
            // effects happen once per unit.
            if (hexUnits[i] != null && hexUnits[i].faction.alliance.id != alliance.id
                && !hexUnits[i].State(gameState).visible[alliance.id] && CanUnitBeSeen(hexUnits[i], alliance, gameState))
            {
                RevealUnit(hexUnits[i], alliance, gameState);
            }
        }
    }

    /// <summary>
    /// Reads the stored flags rather than recomputing sight. The unit counts as visible if any
    /// alliance allied to the given one has it flagged, which is how allies share spotting.
    /// </summary>
    public static bool IsUnitVisible(Unit unit, Alliance alliance, GameState gameState)
    {
        if (!unit.IsDeployed(gameState))
        {
            return false;
        }
        // all units are visible in the editor
        if (App.mode == App.modes.editor)
        {
            return true;
        }
        // no FoW - everything considered visible - used for campaign scenarios as an opt-in feature
        if (App.game.scenario.noFoW)
        {
            return true;
        }
        // 3rd parties have their allies as their visibility
        for (int i = 0; i < App.game.scenario.alliances.Count; i++)
        {
            if (App.game.scenario.alliances[i].IsAlliedToAlliance(alliance)
                && unit.State(gameState).visible[App.game.scenario.alliances[i].id])
            {
                return true;
            }
        }
        return false;
    }

    public static bool CanUnitBeSeen(Unit unit, Alliance alliance, GameState gameState)
    {
        return CanUnitBeSeenOnHex(unit, unit.State(gameState).hex, alliance, gameState);
    }

    public static bool CanUnitBeSeenOnHex(Unit unit, Hex hex, Alliance alliance, GameState gameState)
    {
        return CanUnitBeSeenOnHex(unit, hex, alliance, gameState, false);
    }

    /// <summary>
    /// The checks run in order and the first match wins. With ignoreDeath, a destroyed unit passes
    /// the deployment check so the display can react to its death, but an undeployed living unit
    /// still fails.
    /// </summary>
    public static bool CanUnitBeSeenOnHex(Unit unit, Hex hex, Alliance alliance, GameState gameState, bool ignoreDeath)
    {
        var unitState = unit.State(gameState);
        if (!unit.IsDeployed(gameState))
        {
            if (!ignoreDeath)
            {
                return false;
            }
            if (!unit.IsDead(gameState)) // if the unit was destroyed, the display needs to respond, even if fow
            {
                return false;
            }
        }

        // all units are visible in the editor
        if (App.mode == App.modes.editor)
        {
            return true;
        }

        if (unit.faction.alliance.IsAlliedToAlliance(alliance))
        {
            return true;
        }

        // A static unit with no repair and no upgrade that is already flagged stays seen, even if
        // its hex is now fogged.
        if (unitState.unitType.chassis.statisch && unitState.unitType.noRepair && unitState.unitType.noUpgrade
                && IsUnitVisible(unit, alliance, gameState))
        {
            return true;
        }

        if (!hex.State(gameState).IsVisible(alliance))
        {
            return false;
        }

        if (unitState.unitType.submerged) // submerged subs can't be seen
        {
            return false;
        }

        // subs can't be seen unless next to escorts
        if (unitState.unitType.submergable)
        {
            // Submergable units are spotted only by an allied unit in field 0 on their own hex or
            // a neighbouring one.
            var neighbours = hex.GetNeighboursPlusSelfArray();
            for (int i = 0; i < neighbours.Length; i++)
            {
                if (neighbours[i].State(gameState).units[0] != null
                    && neighbours[i].State(gameState).units[0].faction.alliance.IsAlliedToAlliance(alliance))
                {
                    return true;
                }
            }
            return false;
        }

        if (unitState.unitType.camouflaged || (unitState.commander != null && unitState.commander.type.camouflaged))
        {
            // Camouflage checks neighbours only, never the unit's own hex, and it takes precedence
            // over concealment below.
            Hex[] neighbours = hex.GetNeighboursArray();

            // category 2: any allied unit on a neighbouring hex, in either field
            if (unitState.unitType.category.id == 2)
            {
                for (int i = 0; i < neighbours.Length; i++)
                {
                    for (int a = 0; a < 2; a++)
                    {
                        if (neighbours[i].State(gameState).units[a] != null
                            && neighbours[i].State(gameState).units[a].faction.alliance.IsAlliedToAlliance(alliance))
                        {
                            return true;
                        }
                    }
                }
            }
            else // others : neighbours of the same category with 'spotter' ability
            {
                for (int i = 0; i < neighbours.Length; i++)
                {
                    // Only field 0 is checked, and the spotter must share the hidden unit's
                    // category.
                    Unit checkUnit = neighbours[i].State(gameState).units[0];
                    if (checkUnit != null
                        && checkUnit.faction.alliance.IsAlliedToAlliance(alliance)
                        && checkUnit.State(gameState).unitType.uClass.spotter
                        && checkUnit.State(gameState).unitType.category.id == unitState.unitType.category.id)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        else if (unitState.unitType.concealable && hex.GetTerrainTypeStats(gameState).conceals)
        {
            // Concealing terrain hides the unit unless an allied unit in field 0 is on an adjacent
            // hex.
            Hex[] neighbours = hex.GetNeighboursArray();
            for (int i = 0; i < neighbours.Length; i++)
            {
                if (neighbours[i].State(gameState).units[0] != null
                    && neighbours[i].State(gameState).units[0].faction.alliance.IsAlliedToAlliance(alliance))
                {
                    return true;
                }
            }
            return false;
        }
        // All other units on a visible hex are seen.
        return true;
    }

    /// <summary>
    /// The target must first be flagged visible to the unit's alliance. Then non-spotters cannot
    /// target camouflaged units, and concealed targets need adjacency. Last, true line of sight
    /// must connect both hexes within the unit's LOS.
    /// </summary>
    public static bool CanUnitSeeTarget(Unit unit, Unit target, GameState gameState)
    {
        if (IsUnitVisible(target, unit.faction.alliance, gameState))
        {
            UnitType targetUnitType = target.State(gameState).unitType;
            UnitType unitUnitType = unit.State(gameState).unitType;
            if (!unitUnitType.uClass.spotter)
            {
                if (targetUnitType.camouflaged
               || (target.State(gameState).commander != null && target.State(gameState).commander.type.camouflaged))
                {
                    return false;
                }
            }
            // Adjacency overrides concealment; from farther away, a concealed target on concealing
            // terrain cannot be seen.
            if (targetUnitType.concealable && target.State(gameState).hex.GetTerrainTypeStats(gameState).conceals
                && !unit.State(gameState).hex.IsAdjacentTo(target.State(gameState).hex))
            {
                return false;
            }
            return GameTrueLOS.TrueLOS(unit.State(gameState).hex, target.State(gameState).hex,
                unitUnitType.GetLOS(gameState), unitUnitType.category.id, gameState);
        }
        return false;
    }

    public static bool IsUnitCamouflaged(Unit unit, GameState gameState)
    {
        // The unit counts as camouflaged through its own type or through its commander's type.
        if (unit.State(gameState).unitType.camouflaged
            || (unit.State(gameState).commander != null && unit.State(gameState).commander.type.camouflaged))
        {
            return true;
        }
        return false;
    }

    public static void RevealUnit(Unit unit, Alliance alliance, GameState gameState)
    {
        unit.SetState(gameState).visible[alliance.id] = true;
        if (!gameState.IsSimulated())
        {
            // The turn is recorded only outside simulation.
            unit.SetState(gameState).lastSeenTurn[alliance.id] = App.game.scenario.State(gameState).turn;
            GeneralUI.gameUI.OnUnitRevealed(unit, alliance);
        }
    }

    public static void HideUnit(Unit unit, Alliance alliance, GameState gameState)
    {
        // lastSeenTurn is left untouched, so it keeps the last turn the unit was revealed.
        unit.SetState(gameState).visible[alliance.id] = false;
        if (!gameState.IsSimulated())
        {
            GeneralUI.gameUI.OnUnitHidden(unit, alliance);
        }
    }
}
