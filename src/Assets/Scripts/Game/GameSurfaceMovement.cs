/*
 * Finds the hexes a submerged unit could reach if it surfaced, and submerges every eligible unit
 * of an alliance. GetMoves runs a breadth-first search over remaining movement points, using the
 * surfaced type's stats and the isBlocked check. IsValidMove is a linear search of GetMoves'
 * result. SubmergeAllSubs switches each deployed submergable unit and then hides all submerged
 * units from hostile alliances.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameSurfaceMovement {
    /// <summary>
    /// Returns an empty list for units that are not submerged. Otherwise it searches outward from
    /// the unit's hex with the surface type's movement points as the budget. A hex is kept only if
    /// it is reached within budget, is not blocked and can be entered from the hex before it.
    /// </summary>
    public static List<Hex> GetMoves(Unit unit, bool FoW, GameState gameState) {

        if (!unit.State(gameState).unitType.submerged) {
            return new List<Hex>();
        }

        List<Hex> result = new List<Hex>();
        List<Hex> depthHexes = new List<Hex>();
        // Costs and entry rules come from the surface type, not the current submerged type,
        // because the move is planned as if the unit had already surfaced.
        UnitType originalUnitType = unit.State(gameState).unitType.switchTypes[AbilitySwitch.types.surface].unitType;

        int numberOfHexes = App.map.mapHexWidth * App.map.mapHexHeight;

        double[] costSoFar = new double[numberOfHexes];
        bool[] checkedHex = new bool[numberOfHexes];

        Hex hex = unit.State(gameState).hex;
        checkedHex[hex.id] = true;
        // costSoFar stores points left rather than points spent. For example, with 3 mp and a step
        // cost of 1, the neighbour gets 2. A step is dropped when it would push the remainder
        // below zero.
        costSoFar[hex.id] = originalUnitType.stats.mp;

        double currentCost;
        
        // depth is the read index into depthHexes, which acts as the search queue. The loop ends
        // once every queued hex has been expanded.
        int depth = 0;
        while (true) {
            currentCost = costSoFar[hex.id];
            Hex[] hexNeighbours = hex.GetNeighboursArray();
            for (int i = 0; i < hexNeighbours.Length; i++) {
                if (hexNeighbours[i] == null) continue;

                // depth == 0 is true only while the start hex is being expanded, so MoveCost is
                // told when a step is the unit's first.
                double moveCost = Pathfinding.MoveCost(unit, originalUnitType, hex, hexNeighbours[i], depth == 0, FoW, gameState);
                if (moveCost == -1 || currentCost-moveCost < 0) continue;

                if(isBlocked(hexNeighbours[i], unit, FoW, gameState)) continue;

                if(!originalUnitType.CanEnterHex(hex, hexNeighbours[i], gameState)) continue;

                if (!checkedHex[hexNeighbours[i].id]) {
                    depthHexes.Add(hexNeighbours[i]);

                    Unit surfaceUnit = hexNeighbours[i].State(gameState).units[unit.State(gameState).unitType.field];
                    // The hex stays in the queue for further search, but it is offered as a
                    // destination only if its same-field slot is empty or the occupant is not
                    // visible to the unit's alliance.
                    if(surfaceUnit == null || !hexNeighbours[i].State(gameState).IsVisible(unit.faction.alliance) || !GameLOS.IsUnitVisible(surfaceUnit, unit.faction.alliance, gameState)) {
                        result.Add(hexNeighbours[i]);
                    }

                    costSoFar[hexNeighbours[i].id] = currentCost- moveCost;
                    checkedHex[hexNeighbours[i].id] = true;

                } else if (currentCost-moveCost > costSoFar[hexNeighbours[i].id]) {
                    costSoFar[hexNeighbours[i].id] = (currentCost-moveCost);
                    depthHexes.Add(hexNeighbours[i]);
                }
            }

            if (depth < depthHexes.Count) {
                hex = depthHexes[depth];
            } else break;
            
            depth++;
        }


        return result;
    }

    /// <summary>
    /// Only an enemy in the unit's own field can block, and only when the mover's alliance can see
    /// it. Under fog of war an unseen hex never blocks. A submerged occupant must pass the
    /// line-of-sight check even without fog of war.
    /// </summary>
    public static bool isBlocked(Hex hex, Unit unit, bool FoW, GameState gameState) {
        if (FoW) {
            if (!hex.State(gameState).IsVisible(unit.alliance)) return false;
        }

        Unit hexUnit = hex.State(gameState).units[unit.State(gameState).unitType.field];
        if (hexUnit == null) return false;
        if (hexUnit.alliance == unit.alliance) return false;

        if (FoW || hexUnit.State(gameState).unitType.submerged) {
            if (!GameLOS.IsUnitVisible(hexUnit, unit.alliance, gameState)) return false;
        }

        return true;
    }


    /// <summary>
    /// Undeployed units and units with zero steps fail at once, before the move list is built.
    /// </summary>
    public static bool IsValidMove(Unit unit, Hex hex, bool FoW, GameState gameState) {
        if (!unit.IsDeployed(gameState)) return false;
        if(unit.State(gameState).steps==0) return false;

        List<Hex> moves = GetMoves(unit, FoW, gameState);
        for (int i = 0; i < moves.Count; i++) {
            if (moves[i].id == hex.id) return true;
        }
        return false;
    }

    public static void SubmergeAllSubs(Alliance alliance, GameState gameState) {
        for (int i = 0; i < alliance.factions.Count; i++) {
            Faction faction = alliance.factions[i];
            for (int j = 0; j < faction.State(gameState).units.Count; j++) {
                Unit unit = faction.State(gameState).units[j];
                if (unit.IsDeployed(gameState)) {
                    if (unit.State(gameState).unitType.submergable) {
                        UnitType type = unit.State(gameState).unitType.switchTypes[AbilitySwitch.types.submerge].unitType;
                        if (type.CanEnterHex(unit.State(gameState).hex, gameState)) {
                            // The fog-of-war update is passed both the old and new types, so it
                            // runs before SwitchTo replaces the unit's type.
                            GameLOS.FoWChange(unit.State(gameState).hex, unit.State(gameState).hex, unit, type, unit.State(gameState).unitType, unit.alliance, gameState);
                            unit.SwitchTo(type, gameState);

                            // Movement and action points are reset to the submerged type's full
                            // stats after the switch.
                            unit.SetState(gameState).mp = type.stats.mp;
                            unit.SetState(gameState).ap = type.stats.ap;
                        }
                    }
                    // This runs for units that submerged just now and for ones already submerged,
                    // hiding each from every alliance hostile to its own.
                    if (unit.State(gameState).unitType.submerged) {
                        for (int k = 0; k < App.game.scenario.alliances.Count; k++) {
                            if (App.game.scenario.alliances[k].IsHostileToAlliance(unit.faction.alliance)) {
                                GameLOS.HideUnit(unit, App.game.scenario.alliances[k], gameState);
                            }
                        }
                    }
                }
            }
        }
    }
}
