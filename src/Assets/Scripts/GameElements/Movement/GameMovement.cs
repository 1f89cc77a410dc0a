using System;
using System.Collections.Generic;
using UnityEngine;

public class GameMovement
{
    public enum MovementTypes
    {
        land
    }

    private const int damagedShipMovementPercentage = 70;
    public static void Init()
    {
        Pathfinding.roadFactor = new float[App.chassises.Count, 2];
        foreach (Chassis chassis in App.chassises)
        {
            for (int i = 0; i < 2; i++)
            {
                Pathfinding.roadFactor[chassis.id, i] = chassis.roadFactor[App.game.scenario.state.climate.id, i];
            }
        }
    }
    public static int GetUnitMaxMP(Unit unit, GameState gameState)
    {
        if (unit.State(gameState).unitType.category.id != 0 || unit.State(gameState).unitType.noSupply || unit.State(gameState).supply > damagedShipMovementPercentage)
        {
            if (unit.State(gameState).unitType.category.id == 1 && !unit.State(gameState).unitType.noRepair && unit.GetVisualStrength(gameState) <= 3)
            {
                return Mathf.Max(1, unit.State(gameState).unitType.stats.mp * damagedShipMovementPercentage / 100);
            }
            else
            {
                return unit.State(gameState).unitType.stats.mp;
            }
        }
        return GetMPOnLowSupply(unit, unit.State(gameState).unitType, gameState);
    }

    public static int GetMPOnLowSupply(Unit unit, UnitType unitType, GameState gameState)
    {
        return Mathf.Max(1, unitType.stats.mp * Mathf.Max(unit.State(gameState).supply, unit.State(gameState).efficiency) / 100);
    }

    public static List<Hex> GetTransportMoves(Unit unit, bool FoW, GameState gameState)
    {
        return GetUnitMoves(unit, unit.State(gameState).transportOrganic, FoW,
            GetMPOnLowSupply(unit, unit.State(gameState).transportOrganic, gameState), false, gameState);
    }

    public static List<Hex> GetUnitMoves(Unit unit, bool FoW, bool potential, GameState gameState)
    {
        return GetUnitMoves(unit, unit.State(gameState).unitType, FoW, unit.State(gameState).mp, potential, gameState);
    }

    /**
    * @brief returns the hexes where unit can move to with an internal BFS algorithm
    *
    * @param unit the moving unit
    * @param unitType the moving unit's type, used to save calls to unit.state
    * @param FoW if the calculation should take FoW into account or not (adding/removing enemy units that are visible)
    * @param potential if the unit check is attacking potential for a potential unit (ie blitz)
    *
    * @return List<Hex> list of all possible hexes
    */
    public static List<Hex> GetUnitMoves(Unit unit, UnitType unitType, bool FoW, int startMP, bool potential, GameState gameState)
    {
        if (startMP <= 0)
        {
            return new List<Hex>();
        }

        List<Hex> hexes = new List<Hex>(15);
        object key;
        string typeKey;
        var pathfinderArrays = Pathfinding.pathfindingArrays.GetAndLockMoveArrays(out key, out typeKey);
        try
        {
            Hex hexInQuestion = unit.State(gameState).hex;

            bool unitRail = unitType.chassis.rail;
            bool groundChassis = unitType.category.id == 0;

            if (!hexInQuestion.HasRiver(gameState) || !groundChassis || unitType.swimmer || Pathfinding.HasBridge(hexInQuestion, unitRail, gameState)) // check the hex's still 'on' or off a bridge
            {
                PathfindingArrays.InitialiseMoveArrays(ref pathfinderArrays);
                // use closed_cost to keep track of the movement left
                // at the end, it'll be the MP available to the
                // unit at that hex (or -1 if it's not there)

                pathfinderArrays.closed_added[hexInQuestion.id] = true;
                pathfinderArrays.closed_cost[hexInQuestion.id] = startMP;

                double hexInQuestionMoveEnergyLeft;
                int lastIndex = 0, counter = 0;
                while (true)
                {
                    // reset closed hex mark
                    pathfinderArrays.closed_added[hexInQuestion.id] = false;

                    hexInQuestionMoveEnergyLeft = pathfinderArrays.closed_cost[hexInQuestion.id];
                    

                    // check each of the unit's neighbours
                    Hex[] hexInQuestionNeighbours = hexInQuestion.GetNeighboursArray();
                    for (int i = 0; i < hexInQuestionNeighbours.Length; i++)
                    {
                        if (unitType.homebound && !hexInQuestionNeighbours[i].State(gameState).faction.alliance.IsAlliedToAlliance(unit.faction.alliance))
                        {
                            continue;
                        }
                        double moveEnergyUsed = Pathfinding.MoveCost(unit, unitType, hexInQuestion, hexInQuestionNeighbours[i], lastIndex == 0, FoW, gameState);

                        // if the hex is within range,
                        // isn't an obstruction
                        // and the MC left at the hex is better than that of a
                        // previously checked route, it's good
                        if (hexInQuestionMoveEnergyLeft - moveEnergyUsed >= 0 && hexInQuestionMoveEnergyLeft - moveEnergyUsed > pathfinderArrays.closed_cost[hexInQuestionNeighbours[i].id]
                                && !isBlocked(hexInQuestionNeighbours[i], unit, lastIndex == 0, FoW, gameState) && unitType.CanEnterHex(hexInQuestion, hexInQuestionNeighbours[i], gameState)
                                && (!hexInQuestionNeighbours[i].State(gameState).faction.alliance.neutral || unitType.category.id != 0))
                        {
                            // ground can't move freely across rivers
                            if (groundChassis)
                            {
                                if (!unitRail)
                                {
                                    if (hexInQuestionNeighbours[i].HasRiver(gameState) && !unitType.swimmer && !Pathfinding.HasBridge(hexInQuestionNeighbours[i], false, gameState))
                                    {
                                        continue;
                                    }
                                }
                                else if (hexInQuestionNeighbours[i].riverType != -1 && !unitType.swimmer && !Pathfinding.HasBridge(hexInQuestionNeighbours[i], true, gameState))
                                {
                                    continue;
                                }
                            }
                            // add to the final options if it's not already there
                            // and if it's not occupied by an allied unit
                            if (!pathfinderArrays.closed_added[hexInQuestionNeighbours[i].id] && (hexInQuestionNeighbours[i].State(gameState).units[unitType.field] == null
                                || (potential && hexInQuestionNeighbours[i].State(gameState).units[unitType.field].IsAlliedToAlliance(unit.faction.alliance))
                                || (!hexInQuestionNeighbours[i].State(gameState).IsVisible(unit.faction.alliance) || !GameLOS.IsUnitVisible(hexInQuestionNeighbours[i].State(gameState).units[unitType.field], unit.faction.alliance, gameState))))
                            {
                                hexes.Add(hexInQuestionNeighbours[i]);
                            }
                            // set / update the mp left at that node
                            pathfinderArrays.closed_cost[hexInQuestionNeighbours[i].id] = hexInQuestionMoveEnergyLeft - moveEnergyUsed;
                            // if it's not in the next hexes to check array, add it
                            if (!pathfinderArrays.closed_added[hexInQuestionNeighbours[i].id])
                            {
                                if (counter >= pathfinderArrays.hexesToCheck.Count)
                                {
                                    pathfinderArrays.hexesToCheck.Add(hexInQuestionNeighbours[i]);
                                }
                                else
                                {
                                    pathfinderArrays.hexesToCheck[counter] = hexInQuestionNeighbours[i];
                                }
                                counter++;
                                pathfinderArrays.closed_added[hexInQuestionNeighbours[i].id] = true;
                            }
                        }
                    }

                    // if there are hexes to check, update the next hex to check
                    if (lastIndex < counter)
                    {
                        hexInQuestion = pathfinderArrays.hexesToCheck[lastIndex];
                    }
                    // if not, this is the end of the BFS
                    else
                    {
                        break;
                    }
                    lastIndex++;
                }
            }

            // units at full steps can always move into an adjacent hex
            if (unit.State(gameState).steps == unit.State(gameState).unitType.stats.steps)
            {
                Hex[] uNeighbours = unit.State(gameState).hex.GetNeighboursArray();
                for (int i = 0; i < uNeighbours.Length; i++)
                {
                    if (unitType.homebound && !uNeighbours[i].State(gameState).faction.alliance.IsAlliedToAlliance(unit.faction.alliance))
                    {
                        continue;
                    }
                    Unit neighbourUnit = uNeighbours[i].State(gameState).units[unitType.field];
                    if ((neighbourUnit == null || (potential && neighbourUnit.IsAlliedToAlliance(unit.faction.alliance)
                        || (FoW && !GameLOS.IsUnitVisible(neighbourUnit, unit.faction.alliance, gameState)))) && unitType.CanEnterHex(uNeighbours[i], unit.State(gameState).hex, gameState)
                        && !hexes.Contains(uNeighbours[i]) && (!uNeighbours[i].State(gameState).faction.alliance.neutral || unitType.category.id != 0))
                    {
                        hexes.Add(uNeighbours[i]);
                    }
                }
            }
        }
        finally
        {
            System.Threading.Monitor.Exit(key);
        }

        return hexes;
    }

    public static bool isBlocked(Hex hex, Unit unit, bool firstHexInPath, bool FoW, GameState gameState, IReadOnlyUnitState unitState = null, IReadOnlyHexState hexState = null)
    {
        if (hexState == null)
        {
            hexState = hex.State(gameState);
        }
        if (unitState == null)
        {
            unitState = unit.State(gameState);
        }
        // bomber 'recovering' - being on the hex it got off from - can only move one time
        if (firstHexInPath && (hexState.IsVisible(unit.alliance) || GameRadarLOS.IsHexVisible(hex, unit.alliance, gameState))
                && unitState.unitType.category.id == 2 && Map.GetHexDistance(hex, unitState.hex) == 1)
        {
            return false;
        }
        Unit neighbourUnit = hexState.units[unitState.unitType.field]; // check if there's a unit
        if (neighbourUnit != null && neighbourUnit.alliance.IsHostileToAlliance(unit.alliance)) // check if it's a unit with which we're at war
        {
            if (neighbourUnit.State(gameState).unitType.submerged || (unitState.unitType.submerged))
            {
                return false;
            }
            if (FoW && !GameLOS.IsUnitVisible(neighbourUnit, unit.faction.alliance, gameState) && !GameRadarLOS.IsUnitVisible(neighbourUnit, unit.faction.alliance, gameState))
            {
                return false;
            }
            return true;
        }
        return false;
    }
}
