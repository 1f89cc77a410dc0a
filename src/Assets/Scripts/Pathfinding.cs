/*
 * Finds and evaluates unit paths on a hex map with an A* search whose step costs come from
 * terrain, escarpment climbs, roads, zone of control, river crossings and efficiency (disruption)
 * loss. The AI calls GetMoveTowardsTarget, which plans with GetLongDistancePath and AStarMpOnly,
 * then picks a hex the unit can reach this turn; TraveledPath replays a path and stops at enemies
 * or when MP runs out. Each AStar call borrows one pooled scratch set from the static
 * pathfindingArrays, whose lock is taken inside GetAndLockArrays and released in AStar's finally
 * block. pathfindingArrays, roadFactor and hasEscarpments are static and shared by every call, so
 * they must be set before any search runs.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Threading;
using ActionsNamespace;

public class Pathfinding {
    /// <summary>
    /// Lowest cost MoveCost ever returns for one step. Because no step costs less, hex distance
    /// times this value never exceeds the MoveCost total of any real path, so HeuristicCostEstimate
    /// never overestimates those costs.
    /// </summary>
    private const double minMoveCost = 0.5;
    /// <summary>
    /// Cost MoveCost returns when the chassis reports -1 for the terrain or the climb. It is large
    /// enough that any MP total below it goes negative after one such step.
    /// </summary>
    private const int MP_EXCESS = 1000;
    /// <summary>
    /// Shared pool of scratch arrays that every AStar call borrows from. It must be assigned before
    /// the first search.
    /// </summary>
    public static PathfindingArrays pathfindingArrays;
    /// <summary>
    /// When false, MoveCost skips the climb cost lookup entirely.
    /// </summary>
    public static bool hasEscarpments;

    /// <summary>
    /// Lazily filled by UnitIsSlow with the terrain whose name is "open", ignoring case.
    /// </summary>
    private static TerrainType OpenTerrain;

    public static int cachedCount;
    /// <summary>
    /// Road cost multiplier indexed by [chassis id, road type of the hex being left]. MoveCost
    /// reads it for land, non-rail steps along a road, so it must be filled before such searches.
    /// </summary>
    public static float[,] roadFactor = null;

    /// <summary>
    /// Rounds up to the next multiple, then adds back the remainder of numToRound modulo 0.001.
    /// Example: 7.25 with multiple 5 gives Ceiling(1.45) = 2, so 10, plus that small remainder.
    /// </summary>
    private static double RoundUpToMultiple (double numToRound, double multiple) {
        // In AStar the multiple is start_turn_mp, so this guard covers a unit with zero MP and
        // avoids dividing by zero.
        if (multiple == 0) {
            Debug.LogError (string.Format ("multiple is 0 in RoundUpToMultiple. numToRound is {0}", numToRound));
            return 0;
        }

        /*
         * The move costs of Hypothetical and Simulated FoWs are done in floating point maths, leading to floating point errors.
         * This causes issues where an AI can predict it will move to the end of a movement range, but in fact stops early. This causes the targetting
         * to not perform an attack that would be possible if it did have the extra movement remaining.
         * 
         * Fix: Take the floating point error into account, and add it back at the end, so predictions remain accurate.
         */
        double floatingPointApproximation = numToRound % 0.001;


        return Math.Ceiling (numToRound / multiple) * multiple + floatingPointApproximation;
    }

    /// <summary>
    /// Charges any MP left over when a step pushes the running cost into a later turn. Example with
    /// multiple 10: before 8, after 12 gives turns 1 then 2, so the result is 1*10 + 4 = 14 and the
    /// 2 unused MP of turn one are lost. When the turn count stays the same the cost is returned
    /// unchanged. From 0, turns are 0 and then 1, so 0 + (3 - 0) = 3 and nothing changes.
    /// </summary>
    private static double ConsumeWastedMpFromFullTurnMovement (double mpBeforeMove, double mpAfterMove, double multiple) {
        int initialTurns = ConvertMpToTurns (mpBeforeMove, multiple);
        int destTurns = ConvertMpToTurns (mpAfterMove, multiple);

        if (initialTurns < destTurns) {
            return initialTurns * multiple + (mpAfterMove - mpBeforeMove);
        } else {
            return mpAfterMove;
        }
    }

    /// <summary>
    /// Turns needed for an MP total, rounded up. With multiple 10: 0 gives 0, 10 gives 1, 10.5
    /// gives 2.
    /// </summary>
    private static int ConvertMpToTurns (double mp, double multiple) {
        int turns = (int)Math.Ceiling (mp / multiple);
        return turns;
    }

    /// <summary>
    /// Hex distance times the minimum step cost. Example: 6 hexes away gives 3.0.
    /// </summary>
    private static double HeuristicCostEstimate (Hex startHex, Hex destHex) {
        int distance = Map.GetHexDistance (startHex, destHex);
        double roadCost = distance * minMoveCost;

        return roadCost;
    }

    /// <summary>
    /// Shortcut without ZoC caching: a fresh AStarArrays is passed only to fill the parameter,
    /// since useArraysForZoC is false; ZoC is applied.
    /// </summary>
    public static double MoveCost (Unit unit, UnitType unitType, Hex hex1, Hex hex2, bool startingHex, bool fow, GameState gameState) {
        return MoveCost (unit, unitType, hex1, hex2, startingHex, fow, gameState, false, new AStarArrays (), false);
    }

    /// <summary>
    /// Same as above, but the caller chooses whether ZoC is ignored.
    /// </summary>
    public static double MoveCost (Unit unit, UnitType unitType, Hex hex1, Hex hex2, bool startingHex, bool fow, GameState gameState, bool ignoreZOC) {
        return MoveCost (unit, unitType, hex1, hex2, startingHex, fow, gameState, false, new AStarArrays (), ignoreZOC);
    }

    /// <summary>
    /// Keeps ZoC on and lets the caller share AStar's zoc cache.
    /// </summary>
    public static double MoveCost (Unit unit, UnitType unitType, Hex hex1, Hex hex2, bool startingHex, bool fow, GameState gameState, bool useArraysForZoC, AStarArrays arrays) {
        return MoveCost (unit, unitType, hex1, hex2, startingHex, fow, gameState, useArraysForZoC, arrays, false);
    }

    /// <summary>
    /// Cost of one step from hex1 into hex2. It starts from the chassis cost for hex2's terrain,
    /// adds the climb cost when escarpments exist, then applies the road factor (land) or the air
    /// attack penalty, then multiplies by (1 + ZoC of hex1), and finally raises the result to
    /// minMoveCost. Example: terrain 2, road factor 0.5 gives 1; ZoC 1 on hex1 doubles it to 2.
    /// </summary>
    public static double MoveCost (Unit unit, UnitType unitType, Hex hex1, Hex hex2, bool startingHex, bool fow, GameState gameState, bool useArraysForZoC, AStarArrays arrays, bool ignoreZOC) {

        double totalMoveCost = unitType.chassis.GetHexMoveCostCurrent (hex2.GetTerrainType (), gameState);

        if (hasEscarpments) {
            // A climb cost of -1 marks a climb this chassis cannot make, so the step is priced out
            // at once.
            int escarpmentMoveCost = unitType.chassis.GetHexClimbCostCurrent (hex1, hex2, gameState);
            if (escarpmentMoveCost == -1) {
                return MP_EXCESS;
            } else {
                totalMoveCost += escarpmentMoveCost;
            }
        }

        // A terrain cost of -1 means the chassis cannot enter. When escarpments are on, the climb
        // cost has already been added to this total before the check.
        if (totalMoveCost == -1) {
            return MP_EXCESS;
        }

        // Roads lower cost only for land units that are not rail, and only when hex1 has a road in
        // hex2's direction.
        if (unitType.category.IsCategory (App.categories.land) && !unitType.chassis.rail && HasRoad (hex1, hex2)) {
            totalMoveCost *= roadFactor[unitType.chassis.id, hex1.roadType];
        } else if (startingHex && unitType.category.IsCategory (App.categories.air) && hex2.State (gameState).units[1] != null && hex2.State (gameState).units[1].faction.alliance.IsHostileToAlliance (unit.faction.alliance)) {

            // An air unit's first step into a hex whose units[1] slot holds a hostile unit costs
            // triple. Under fog of war this applies only when hex1 is visible to the unit's
            // alliance.
            if (!fow || gameState.GetHexState (hex1).IsVisible (unit.faction.alliance)) {
                totalMoveCost *= 3;
            }
        }

        // ZoC is read for hex1, the hex being left, and never for the unit's own starting hex.
        if (!ignoreZOC && !startingHex) {
            //always visible if no fow
            if (!fow || hex1.State (gameState).IsVisible (unit.faction.alliance)) {
                if (useArraysForZoC) {
                    // The zoc cache is built with -1 as "not computed", so each hex's ZoC is
                    // calculated at most once per search after the arrays are reset.
                    if (arrays.zoc[hex1.id] < 0) {
                        arrays.zoc[hex1.id] = GameZoC.CalculateZoC (unit.faction.alliance, hex1, unitType, fow, gameState);
                    }
                    totalMoveCost *= (1 + arrays.zoc[hex1.id]);
                } else {
                    totalMoveCost *= (1 + GameZoC.CalculateZoC (unit.faction.alliance, hex1, unitType, fow, gameState));
                }
            }
        }

        // Keeps every step at least minMoveCost, which the heuristic relies on.
        if (totalMoveCost < minMoveCost) {
            totalMoveCost = minMoveCost;
        }

        return totalMoveCost;
    }

    /// <summary>
    /// Default search: efficiency-minimising, limited to a single turn, using the unit's current
    /// type.
    /// </summary>
    public static List<Hex> AStar (Hex startHex, Hex destHex, Unit unit, GameState gameState) {
        return AStar (startHex, destHex, unit, unit.State (gameState).unitType, gameState, true);
    }

    public static List<Hex> AStar (Hex startHex, Hex destHex, Unit unit, UnitType unitType, GameState gameState) {
        return AStar (startHex, destHex, unit, unitType, gameState, true);
    }

    /// <summary>
    /// Multi-turn, MP-driven search that does not compute lastHexInMpRange; that out value comes
    /// back as -1 from the main overload.
    /// </summary>
    public static List<Hex> AStarMpOnly (Hex startHex, Hex destHex, Unit unit, GameState gameState) {
        int temp;
        return AStar (startHex, destHex, unit, unit.State (gameState).unitType, gameState, false, false, out temp, false);
    }

    /// <summary>
    /// Multi-turn, MP-driven search that also reports how far along the path the unit's base MP
    /// reaches.
    /// </summary>
    public static List<Hex> AStarMpOnly (Hex startHex, Hex destHex, Unit unit, UnitType unitType, GameState gameState, out int lastHexInMpRange) {
        return AStar (startHex, destHex, unit, unitType, gameState, false, false, out lastHexInMpRange, true);
    }

    /// <summary>
    /// Single-turn search that skips the lastHexInMpRange calculation.
    /// </summary>
    public static List<Hex> AStar (Hex startHex, Hex destHex, Unit unit, UnitType unitType, GameState gameState, bool minimiseEfficiencyLoss) {
        int temp;
        return AStar (startHex, destHex, unit, unitType, gameState, minimiseEfficiencyLoss, true, out temp, false);
    }

    //If minimiseEfficiencyLoss is true, any path to destination will be returned, as efficiency loss will be minimised over MP cost. If false, a path to the nearest reachable hex will be returned if the destination cannot be reached.
    //AStar will return a path to the destination, even if the destination is not possible to reach in a single turn. Caller is responsible for checking base don MP provided in the function (and the units MP remaining should this be needed).
    public static List<Hex> AStar (Hex startHex, Hex destHex, Unit unit, UnitType unitType, GameState gameState, bool minimiseEfficiencyLoss, bool singleTurn, out int lastHexInMpRange, bool findLastHexInMpRange = true) {
        if (minimiseEfficiencyLoss) {
            singleTurn = true; //Cannot move over multiple turns when not minimising MP
        }
        // Cleared only when an efficiency-minimising search empties its open set, which sends
        // control to the retry below the finally block.
        bool usedAnyFallsBacks = true;

        object lockingObj;
        string lockingObjName;

        //using thread-safe function
        AStarArrays arrays = pathfindingArrays.GetAndLockArrays (out lockingObj, out lockingObjName);

        try {

            bool isRail = unitType.chassis.rail;
            bool isLand = (App.categories)unitType.category.id == App.categories.land;

            //straght line path
            if (!isLand) {
                // Non-land units drop efficiency minimising here, after singleTurn has already
                // been forced on, so they still search a single turn.
                minimiseEfficiencyLoss = false;
            }

            // Adjacent, enterable destination: returns [start, dest] with lastHexInMpRange 1 and
            // does not check MP cost or blocking.
            if (Map.GetHexDistance (startHex, destHex) == 1 && unitType.CanEnterHex (destHex, startHex, gameState)) {
                lastHexInMpRange = 1;
                List<Hex> toReturn = new List<Hex> ();
                toReturn.Add (startHex);
                toReturn.Add (destHex);
                return toReturn;
            }

            // A land non-swimmer on an unbridged river hex cannot leave it within one turn, so the
            // single-turn search gives up with null and -1.
            if (singleTurn && startHex.HasRiver (gameState) && isLand && !unitType.swimmer && !HasBridge (startHex, isRail, gameState)) {
                lastHexInMpRange = -1;
                return null;
            }

            // Slots are reused across calls, so scores, parents, open and closed flags and
            // open-set bounds are reset before each search.
            PathfindingArrays.InitialiseArrays (ref arrays);

            // The open set is a sparse array indexed by hex id. The min/max index bounds limit
            // FindSmallest's scan to the range that holds entries.
            arrays.openset[startHex.id] = startHex;
            arrays.SetMaxMinOpenSetIndex (startHex.id);
            int openSetCount = 1;
            // True only while the start hex is expanded. It is passed as startingHex to MoveCost
            // and isBlocked, which exempts the first step from ZoC.
            bool isStartHex = true;

            IReadOnlyUnitState unitState = unit.State (gameState);
            int start_turn_mp;
            // The turn size for rounding and river penalties. Using the type's base MP in
            // multi-turn mode keeps results independent of how much MP the unit has left.
            if (singleTurn) {
                start_turn_mp = unitState.mp; //Do not try to go beyond current MP if we are only calculating a single turn
            } else {
                start_turn_mp = unitType.stats.mp; //On cases when we're going to calculate multi-turn, maximum MP is irrelevant and would only dirty the cache if we'd allow it to vary
            }

            arrays.g_score[startHex.id] = 0;
            arrays.g_score_mp_only[startHex.id] = 0;
            arrays.h_score[startHex.id] = HeuristicCostEstimate (startHex, destHex);
            arrays.f_score[startHex.id] = arrays.h_score[startHex.id];

            // 1 while the cost popped so far fits in the first turn, 2 once it exceeds it. Only
            // the multi-turn branch compares against it.
            int MpDivisor = 1;

            //for evaluating naval moves

            Hex closestPathToTarget = null;
            // Naval AI units in a non-simulated game pick the target hex nearest the destination,
            // first from targets at the destination and otherwise from targets at the unit's own
            // hex. Single-turn steps are then nudged by distances to it.
            if (!gameState.IsSimulated () && unit.alliance.control == AllianceControl.type.ai && unitType.category.IsCategory (App.categories.naval)) {
                List<Hex> navalTargets;
                navalTargets = GameTargetting.GetUnitTargets (unit, gameState, destHex, false, false);
                if (navalTargets.Count == 0) {
                    navalTargets = GameTargetting.GetUnitTargets (unit, gameState, unitState.hex, false, false);
                }
                int closestHexDistance = 9999;

                for (int i = 0; i < navalTargets.Count; i++) {
                    int distance = Map.GetHexDistance (destHex, navalTargets[i]);
                    if (distance < closestHexDistance) {
                        closestHexDistance = distance;
                        closestPathToTarget = navalTargets[i];
                    }
                }
            }

            //For long moves, round each individual moves to the nearest X mp.
            while (openSetCount != 0) {

                // Linear scan for the lowest f score. Goal testing happens when a hex is popped,
                // not when it is pushed.
                Hex current = FindSmallest (arrays.openset, arrays.f_score, arrays.minOpenSetIndex, arrays.maxOpenSetIndex);
                if (current == destHex) {
                    List<Hex> reconstructedPath = ReconstructPath (arrays.came_from, destHex);
                    // MP reach is measured with start_turn_mp and with blocking units ignored.
                    lastHexInMpRange = findLastHexInMpRange ? GetHexIndexAlongPath (unit, reconstructedPath, gameState, start_turn_mp, true) : -1;
                    return reconstructedPath;
                }

                arrays.openset[current.id] = null;
                openSetCount--;
                // Closed hexes are never reopened, even if a cheaper route to them turns up later.
                arrays.closedset[current.id] = true;

                double current_g = arrays.g_score[current.id];

                double current_g_mp_only = arrays.g_score_mp_only[current.id];

                if (!singleTurn) {
                    if (current_g <= start_turn_mp) {
                        MpDivisor = 1;
                    } else {
                        MpDivisor = 2;
                    }
                }


                Hex[] neighbours = current.GetNeighboursArray ();
                for (int i = 0; i < neighbours.Length; ++i) {
                    if (neighbours[i] != null) {

                        // Homebound units only expand into hexes owned by an alliance allied to
                        // their own.
                        if (unitType.homebound && !neighbours[i].State (gameState).faction.alliance.IsAlliedToAlliance (unit.faction.alliance)) {
                            continue;
                        }

                        IReadOnlyHexState neighbourHexState = neighbours[i].State (gameState);

                        if (unitType.CanEnterHex (neighbours[i], current, gameState)) {
                            // Land units never enter hexes owned by a neutral alliance; other
                            // categories may.
                            if (!neighbourHexState.faction.alliance.neutral || unitType.category.id != (int)App.categories.land) {
                                if (arrays.closedset[neighbours[i].id]) {
                                    continue;
                                }

                                // Hexes that GameMovement reports as blocked for this unit are not
                                // expanded at all.
                                if (GameMovement.isBlocked (neighbours[i], unit, isStartHex, true, gameState, unitState, neighbourHexState)) {
                                    continue;
                                }

                                double tentative_g_score = current_g;
                                double tentative_g_score_mp_only = current_g_mp_only;
                                bool better = false;

                                // Leaving an unbridged river hex costs a whole extra turn in
                                // multi-turn mode. In single-turn mode that step is dropped.
                                if (isLand && !unitType.swimmer && current.HasRiver (gameState) && !HasBridge (current, isRail, gameState)) {
                                    if (singleTurn) {
                                        continue;
                                    }
                                    tentative_g_score += start_turn_mp; //skip an entire turn
                                } else if (isLand && !unitType.swimmer && neighbours[i].HasRiver (gameState) && !HasBridge (neighbours[i], isRail, gameState)) {
                                    if (isRail) {
                                        continue; //rail cannot cross a river this way
                                    }
                                    if (singleTurn) {
                                        continue;
                                    }
                                    // Entering an unbridged river hex: round up to the next turn
                                    // boundary, then add a full turn. Example with 10 MP and
                                    // current_g 3: about 10, then about 20.00001.
                                    tentative_g_score = RoundUpToMultiple (tentative_g_score, start_turn_mp);
                                    tentative_g_score += start_turn_mp + .00001; // to ensure move cannot start on river when using full move
                                    if (current.id == startHex.id) {
                                        tentative_g_score += .00008; //to make sure that movement is still cheaper than moving off but sufficient to stop moving from unit currently in the middle of a river
                                    }
                                } else {

                                    // Normal step. The zoc cache in arrays is shared with
                                    // MoveCost.
                                    double moveCost = MoveCost (unit, unitType, current, neighbours[i], isStartHex, true, gameState, true, arrays, !singleTurn); //if not a single turn, we always want it to be consistent when rounding up positions based on MP. So we ignore ZoC in this case.

                                    // Efficiency loss weighted by 10000 outranks MP, so the
                                    // least-disrupting route wins. Example: loss 2 and cost 1.5
                                    // add 20001.5, while MP alone is tracked for the cap check
                                    // below.
                                    if (minimiseEfficiencyLoss) {
                                        tentative_g_score += GetStepEfficiencyLoss (unit, current, neighbours[i], gameState, unitState) * 10000 + moveCost;
                                        tentative_g_score_mp_only += moveCost;
                                    } else if (singleTurn) {
                                        // MP decides the route, and efficiency loss divided by
                                        // 10000 only separates routes of nearly equal MP.
                                        tentative_g_score += moveCost + GetStepEfficiencyLoss (unit, current, neighbours[i], gameState, unitState) / 10000.0;

                                        //for evaluating naval moves
                                        if (!gameState.IsSimulated () && unit.alliance.control == AllianceControl.type.ai && unitType.category.IsCategory (App.categories.naval) && closestPathToTarget != null) {
                                            int barDistance = Map.GetHexDistance (neighbours[i], destHex);
                                            int closestTargetBarDistance = Map.GetHexDistance (neighbours[i], closestPathToTarget);
                                            int originalTargetBarDistance = Map.GetHexDistance (current, closestPathToTarget);

                                            //what difference in distance our bar needs to add to our move cost to count as a benefit - the bigger the distance, the more we favour this bar over the original distance
                                            int increment = originalTargetBarDistance - closestTargetBarDistance;
                                            // Bias for naval AI. Example: moving one hex closer to
                                            // the target (increment 1) at distance 4 from the
                                            // destination adds (50 + 4) / 1000000 = 0.000054,
                                            // which is small next to the 0.5 minimum step cost.
                                            double minimiseSumsCostFactor = (50.0 + (double)increment * barDistance) / 1000000.0;
                                            tentative_g_score += minimiseSumsCostFactor;
                                        }

                                    } else {
                                        // Multi-turn step: MP first, with efficiency loss divided
                                        // by 100000 as a minor term.
                                        double moveCostThisStep = moveCost + GetStepEfficiencyLoss (unit, current, neighbours[i], gameState, unitState) / 100000.0;

                                        if (unitType.transportNaval) {
                                            //this is an ugly fix for what we believe is a unity floating point issue (or a compiler issue)
                                            //Essentiall, the move is strictly worse in the adjacent-to-land cases, but due to floating point errors we got paths when the land avoiding paths were chosen over non island avoiding paths.
                                            moveCostThisStep += .0000000000001;
                                            // Net effect: steps into hexes with at least one
                                            // neighbour that is not unfrozen water keep their
                                            // cost, and steps into hexes surrounded only by water
                                            // (or map edge) cost 1e-13 more.
                                            Hex[] neighboursToTest = neighbours[i].GetNeighboursArray ();
                                            for (int j = 0; j < neighboursToTest.Length; j++) {
                                                if (neighboursToTest[j] != null) {
                                                    TerrainType otherTerrain = neighboursToTest[j].GetTerrainType ();
                                                    if (!otherTerrain.IsUnfrozenWater (gameState)) {
                                                        moveCostThisStep -= .0000000000001;
                                                        break;
                                                    }
                                                }
                                            }
                                        }

                                        tentative_g_score += moveCostThisStep;
                                        // Running cost moves to the next turn boundary when this
                                        // step spills over, so leftover MP cannot be carried into
                                        // the next turn.
                                        tentative_g_score = ConsumeWastedMpFromFullTurnMovement (current_g, tentative_g_score, start_turn_mp); //if our unit has wasted MP, do not allow the planned move.

                                        int tentativeMpDivisor = 1;
                                        if (tentative_g_score <= start_turn_mp) {
                                            tentativeMpDivisor = 1;
                                        } else {
                                            tentativeMpDivisor = 2;
                                        }

                                        //if our unit WAS going to wait till the next turn from an occupied hex, penalise this step with the cost of the previous step
                                        if (tentativeMpDivisor > MpDivisor && !isStartHex && MpDivisor == 1) {
                                            if (current.State (gameState).units[unitType.field] != null) {
                                                double extraCost = MoveCost (unit, unitType, arrays.came_from[current.id], current, isStartHex, true, gameState, true, arrays, !singleTurn);
                                                tentative_g_score += moveCostThisStep + extraCost;
                                            }
                                        }
                                    }

                                }

                                // In efficiency mode, routes whose pure MP cost exceeds this
                                // turn's MP are discarded.
                                if (minimiseEfficiencyLoss && tentative_g_score_mp_only > start_turn_mp) {
                                    continue;
                                }

                                // First time this hex is reached: open it and compute its
                                // heuristic once.
                                if (arrays.openset[neighbours[i].id] == null) {
                                    arrays.openset[neighbours[i].id] = neighbours[i];
                                    arrays.SetMaxMinOpenSetIndex (neighbours[i].id);
                                    openSetCount++;
                                    arrays.h_score[neighbours[i].id] = HeuristicCostEstimate (neighbours[i], destHex);
                                    better = true;
                                } else {

                                    double neighbourPreviousScore = arrays.g_score[neighbours[i].id];

                                    // Strictly lower only, so on ties the first parent found is
                                    // kept.
                                    if (tentative_g_score < neighbourPreviousScore) {
                                        better = true;
                                    }
                                }

                                if (better) {
                                    arrays.came_from[neighbours[i].id] = current;
                                    arrays.g_score[neighbours[i].id] = tentative_g_score;
                                    // The MP-only score is stored only in efficiency mode, the
                                    // only mode that reads it.
                                    if (minimiseEfficiencyLoss) {
                                        arrays.g_score_mp_only[neighbours[i].id] = tentative_g_score_mp_only;
                                    }
                                    double h = arrays.h_score[neighbours[i].id];
                                    arrays.f_score[neighbours[i].id] = tentative_g_score + h;
                                }
                            }
                        }
                    }
                }

                isStartHex = false;
            }



            // Open set exhausted without reaching the destination. Efficiency mode sets up a plain
            // retry; otherwise the closest explored hex is used.
            if (minimiseEfficiencyLoss) {
                usedAnyFallsBacks = false;
            } else {
                return FindNearestClosed (unit, destHex, arrays, gameState, start_turn_mp, out lastHexInMpRange, findLastHexInMpRange);
            }
        } finally {
            Monitor.Exit (lockingObj);
        }

        // Retries with efficiency minimising off and the same singleTurn value (true here), so an
        // unreachable destination still yields the nearest reachable hex.
        if (!usedAnyFallsBacks && minimiseEfficiencyLoss) {
            return AStar (startHex, destHex, unit, unitType, gameState, false, singleTurn, out lastHexInMpRange);
        }

        // Fallback: an empty path with -1.
        ErrorLogger.HandleThreadedError ("This code should never be reached");
        lastHexInMpRange = -1;
        return new List<Hex> ();
    }

    /// <summary>
    /// Walks came_from back to a hex with no parent (the start hex), building the list start-first.
    /// pathLength counts the depth so the list is created with its final capacity. Recursion depth
    /// equals the path length.
    /// </summary>
    private static List<Hex> ReconstructPath (FragmentedArray<Hex> came_from, Hex current_node, int pathLength = 1) {
        if (current_node.id < came_from.Length && came_from[current_node.id] != null) {
            List<Hex> p = ReconstructPath (came_from, came_from[current_node.id], pathLength + 1);
            p.Add (current_node);
            return p;
        } else {
            List<Hex> toReturn = new List<Hex> (pathLength);
            toReturn.Add (current_node);
            return toReturn;
        }
    }

    /// <summary>
    /// Returns null when the range holds no open hex. Strict comparison means the lowest index wins
    /// ties.
    /// </summary>
    private static Hex FindSmallest (FragmentedArray<Hex> openset, FragmentedArray<double> f_score, int minOpenSetIndex, int maxOpenSetIndex) {
        Hex closest = null;

        double lowestSoFar = System.Double.PositiveInfinity;
        for (int i = minOpenSetIndex; i <= maxOpenSetIndex; i++) {
            Hex hex = openset[i];
            if (hex != null) {
                double thisCost = f_score[hex.id];
                if (thisCost < lowestSoFar) {
                    closest = hex;
                    lowestSoFar = thisCost;
                }
            }
        }

        return closest;
    }

    /// <summary>
    /// Returns null with -1 when the unit has no steps left and the check is on. Otherwise it runs
    /// a multi-turn MP-only search.
    /// </summary>
    public static List<Hex> GetLongDistancePath (Unit unit, IReadOnlyUnitState unitState, Hex start, Hex dest, GameState gameState, out int lastHexInMpRange, bool includeStepsCheck = true) {
        if (includeStepsCheck && unit.State (gameState).steps <= 0) {
            lastHexInMpRange = -1;
            return null;
        }

        // A slow land unit with an organic transport is planned with the transport's type, so the
        // route uses the faster movement costs.
        if (UnitIsSlow (unitState.unitType, gameState) && unitState.transportOrganic != null && unitState.unitType.category.id == (int)App.categories.land) {
            return AStarMpOnly (start, dest, unit, unitState.transportOrganic, gameState, out lastHexInMpRange);
        }
        return AStarMpOnly (start, dest, unit, unitState.unitType, gameState, out lastHexInMpRange);
    }

    public static ActionsNamespace.Action GetMoveTowardsTarget (Unit unit, Hex targetHex, GameState gameState) {
        List<ActionsNamespace.Action> temp;
        return GetMoveTowardsTarget (unit, targetHex, gameState, false, out temp);
    }

    /// <summary>
    /// AI helper that returns one action moving the unit toward targetHex, or null. It plans a long
    /// path, then looks for the furthest path hex the unit can reach this turn, first through its
    /// organic transport and then on foot. When getMovesForBlockingTeammates is set, an allied
    /// same-team unit on the chosen hex is moved toward the same target first by recursion. Its
    /// action and the actions it needs are returned in preMoves. firstUnitId carries the original
    /// unit so the recursion never tries to move it out of its own way.
    /// </summary>
    public static ActionsNamespace.Action GetMoveTowardsTarget (Unit unit, Hex targetHex, GameState gameState, bool getMovesForBlockingTeammates, out List<ActionsNamespace.Action> preMoves, int firstUnitId = -1) {
        preMoves = null;

        IReadOnlyUnitState unitState = unit.State (gameState);
        Hex currentHex = unitState.hex;

        // No action for a missing target, a unit with no steps, or a unit already on the target.
        if (targetHex == null || unitState.steps <= 0 || currentHex.id == targetHex.id) {
            return null;
        }

        int lastHexInMpRange;
        List<Hex> path = GetLongDistancePath (unit, unitState, currentHex, targetHex, gameState, out lastHexInMpRange, true);

        List<Hex> unitMoves = GameMovement.GetUnitMoves (unit, true, getMovesForBlockingTeammates, gameState);

        if (path != null && path.Count > 0) {

            //zoom can be used twice, so moving 1 onto an organic transport can set up the second zoom for the complete move, in certain circumstances
            if (unitState.transportOrganic != null && unitState.unitType.category.id == (int)App.categories.land) {
                // Moves reachable with the transport's full MP.
                List<Hex> unitMovesZoom1 = GameMovement.GetUnitMoves (unit, unitState.transportOrganic, true, unitState.transportOrganic.stats.mp, getMovesForBlockingTeammates, gameState);
                Hex furthestZoomHex = null;
                bool needsPremoves = false;
                List<ActionsNamespace.Action> preActionsZoom = null;
                ActionsNamespace.Action preActionZoom = null;

                // Scans from the MP-reachable index to the path end. Each later match overwrites
                // the earlier ones, so the furthest matching hex and its premove state are kept.
                for (int i = lastHexInMpRange; i < path.Count; i++) {
                    Hex hex = path[i];
                    Unit possibleBlockingTeammate = null;
                    bool moveOutTeammateFirst = false;
                    if (getMovesForBlockingTeammates) {
                        possibleBlockingTeammate = path[i].State (gameState).units[unitState.unitType.field];
                        if (possibleBlockingTeammate != null && possibleBlockingTeammate.IsAlliedToAlliance (unit.alliance)) {
                            // The original unit and units of another team are never moved aside,
                            // so the hex they hold is skipped.
                            if (possibleBlockingTeammate.id == firstUnitId || possibleBlockingTeammate.State (gameState).team != unit.State (gameState).team) {
                                continue;
                            }
                            moveOutTeammateFirst = true;
                        }
                    }

                    if (unitMovesZoom1.Contains (hex)) {

                        if (moveOutTeammateFirst) {
                            // Recursive attempt to move the blocker toward the same target. If no
                            // move is found, this hex is skipped.
                            ActionsNamespace.Action possibleMoveOutAction = GetMoveTowardsTarget (possibleBlockingTeammate, targetHex, gameState, true, out preActionsZoom, firstUnitId == -1 ? unit.id : firstUnitId);
                            if (possibleMoveOutAction == null) {
                                continue;
                            }
                            preActionZoom = possibleMoveOutAction;
                            needsPremoves = true;
                        } else {
                            preActionsZoom = null;
                            preActionZoom = null;
                            needsPremoves = false;
                        }
                        furthestZoomHex = hex;
                    }
                }


                if (furthestZoomHex != null) {
                    if (needsPremoves) {
                        // The blocker's own prerequisite moves come first, then the blocker's
                        // move.
                        preMoves = preActionsZoom == null ? new List<ActionsNamespace.Action> (1) : preActionsZoom;
                        preMoves.Add (preActionZoom);
                    }


                    // Plain move if the unit can reach the hex itself, otherwise a transport
                    // action.
                    if (unitMoves.Contains (furthestZoomHex)) {
                        return new MoveUnitAction (unit, furthestZoomHex);
                    } else {
                        return new TransportUnitAction (unit, furthestZoomHex);
                    }
                }
            }


            // Walks back from the MP-reachable index and takes the first path hex that is also a
            // legal move this turn.
            for (int i = lastHexInMpRange; i >= 0; i--) {
                for (int j = 0; j < unitMoves.Count; j++) {
                    if (unitMoves[j].id == path[i].id) { //lastHexInMpRange is inclusive (not index in path array, but index using count, so start at 1)

                        if (getMovesForBlockingTeammates) {
                            Unit possibleBlockingTeammate = path[i].State (gameState).units[unitState.unitType.field];
                            if (possibleBlockingTeammate != null && possibleBlockingTeammate.IsAlliedToAlliance (unit.alliance)) {
                                if (possibleBlockingTeammate.id == firstUnitId || possibleBlockingTeammate.State (gameState).team != unit.State (gameState).team) {
                                    // The same rules as the transport scan decide which blockers
                                    // may be moved aside.
                                    continue;
                                }
                                List<ActionsNamespace.Action> actions;
                                ActionsNamespace.Action possibleMoveOutAction = GetMoveTowardsTarget (possibleBlockingTeammate, targetHex, gameState, true, out actions, firstUnitId == -1 ? unit.id : firstUnitId);
                                if (possibleMoveOutAction == null) {
                                    continue;
                                }
                                preMoves = actions == null ? new List<ActionsNamespace.Action> (1) : actions;
                                preMoves.Add (possibleMoveOutAction);
                            }

                        }

                        return new MoveUnitAction (unit, unitMoves[j]);
                    }
                }
            }
        }

        // Null when there is no path or no path hex is a legal move this turn.
        return null;
    }

    /// <summary>
    /// A type is slow when one open-terrain hex costs at least its full MP. Example: cost 3 and MP
    /// 3 gives true. If no terrain is named "open", it logs an error and returns false, and the
    /// search runs again on the next call.
    /// </summary>
    private static bool UnitIsSlow (UnitType unitType, GameState gameState) {
        if (OpenTerrain == null) {
            for (int i = 0; i < App.terrainTypes.Count; i++) {
                if (App.terrainTypes[i].name.ToLower () == "open") {
                    OpenTerrain = App.terrainTypes[i];
                    break;
                }
            }

            if (OpenTerrain == null) {
                Debug.LogError ("Could not find terrain called Open. This is used by the AI to make better long distance move decisions.");
                return false;
            }
        }
        return unitType.chassis.GetHexMoveCostCurrent (OpenTerrain, gameState) >= unitType.stats.mp;
    }

    /// <summary>
    /// Uses the unit's current MP and stops at blocking units. Returns null for an empty path.
    /// </summary>
    public static Hex GetHexAlongPath (Unit unit, List<Hex> potentialPath, GameState gameState) {
        int index = GetHexIndexAlongPath (unit, potentialPath, gameState, null, false);
        if (index >= 0) {
            return potentialPath[GetHexIndexAlongPath (unit, potentialPath, gameState, null, false)];
        } else {
            return null;
        }
    }
    /// <summary>
    /// Walks the path, subtracting each step's cost from the MP. It stops when the MP goes negative
    /// or, unless told to ignore them, when the next hex is blocked. The result is the last index
    /// that is hidden from the unit's alliance or free of units in its field, and occupied visible
    /// hexes are passed over. Example: 4 MP and step costs 1, 2, 2 leave 3, then 1, then -1, so the
    /// result is index 2. Empty path gives -1.
    /// </summary>
    public static int GetHexIndexAlongPath (Unit unit, List<Hex> potentialPath, GameState gameState, double? inputMp = null, bool ignoreBlockingUnits = false) {
        if (potentialPath.Count == 0) {
            return -1;
        }

        // Explicit MP lets AStar measure reach with start_turn_mp instead of what the unit has
        // left.
        double sum = inputMp == null ? unit.State (gameState).mp : (double)inputMp;
        int futhestDistance = 0;
        for (int i = 0; i < potentialPath.Count; i++) {

            if (potentialPath[i].State (gameState).IsVisible (unit.alliance)) {
                Unit blockingUnit = potentialPath[i].State (gameState).units[unit.State (gameState).unitType.field];
                if (blockingUnit == null) {
                    futhestDistance = i;
                }
            } else {
                futhestDistance = i;
            }

            if (i != potentialPath.Count - 1) {
                sum = sum - MoveCost (unit, unit.State (gameState).unitType, potentialPath[i], potentialPath[i + 1], i == 0, true, gameState);
                if (sum < 0) {
                    break;
                }

                if (!ignoreBlockingUnits && GameMovement.isBlocked (potentialPath[i + 1], unit, i == 0, true, gameState)) {
                    break;
                }
            }
        }
        return futhestDistance;
    }

    public static void ClearPathfindingCache () {
    }

    /// <summary>
    /// Replays a move along the default AStar path. It subtracts MP per step with fog off and
    /// collects hostile units met along the way. It stops at a hostile unit unless either unit is
    /// submerged, or the mover is naval and this is the first step. It reduces efficiency by step
    /// loss for land units that are not guerrilla and not rail. The path is cut back to the last
    /// hex that was free of units in the mover's field.
    /// </summary>
    public static List<Hex> TraveledPath (Unit unit, Hex start, Hex dest, out int mpOut, GameState gameState, out List<Unit> blockingUnits, out Hex finalHex, out int efficiency) {

        // No move: returns the start hex with the unit's current MP and efficiency.
        if (start == dest) {
            finalHex = start;
            efficiency = unit.State (gameState).efficiency;
            mpOut = unit.State (gameState).mp;
            blockingUnits = new List<Unit> ();
            List<Hex> toReturn = new List<Hex> ();
            toReturn.Add (start);
            return toReturn;
        }

        blockingUnits = new List<Unit> ();
        List<Hex> path = AStar (start, dest, unit, gameState);
        IReadOnlyUnitState unitState = unit.State (gameState);
        double mp = unitState.mp;
        efficiency = unitState.efficiency;
        finalHex = dest;
        int finalHexIndexInPath = 0;
        // First step is priced as the starting hex, which exempts it from ZoC.
        mp = mp - MoveCost (unit, unitState.unitType, path[0], path[1], true, false, gameState);
        for (int i = 1; i < path.Count; i++) {

            Unit id = path[i].State (gameState).units[unitState.unitType.field];
            if (id != null) {
                if (!id.IsAlliedToAlliance (unit.faction.alliance)) {
                    blockingUnits.Add (id);
                    if (!id.State (gameState).unitType.submerged && !unitState.unitType.submerged) {
                        // The first step of a naval unit does not stop on a hostile unit.
                        if (unitState.unitType.category.id != (int)App.categories.naval || i != 1) //exclude ports
                        {
                            break;
                        }
                    }
                }
            } else {
                // A free hex clears the blockers collected so far, so blockingUnits ends up
                // holding only the hostiles after the last free hex.
                blockingUnits.Clear ();
                finalHexIndexInPath = i;
            }

            if (unitState.unitType.category.id == (int)App.categories.land && !unitState.unitType.guerrilla && !unitState.unitType.chassis.rail) {
                efficiency = efficiency - GetStepEfficiencyLoss (unit, path[i - 1], path[i], gameState, unitState);
            }

            if (i != path.Count - 1) {
                double previous_mp = mp;
                mp = mp - MoveCost (unit, unitState.unitType, path[i], path[i + 1], i == 0, false, gameState);
                if (mp < 0) {
                    Unit neighbour = path[i + 1].State (gameState).units[unitState.unitType.field];
                    // Out of MP: stop, unless the next hex holds a hostile unit and the MP left
                    // covered that step without ZoC. In that case the walk continues into the
                    // enemy, which triggers an attack.
                    if (neighbour == null || !neighbour.faction.alliance.IsHostileToAlliance (unit.faction.alliance) || previous_mp < MoveCost (unit, unitState.unitType, path[i], path[i + 1], i == 0, false, gameState, true)) //allow marching into an enemy unit to trigger attack
                    {
                        break;
                    }
                }
            }
        }
        // Reverses the order in which the blockers were met along the path.
        blockingUnits.Reverse ();
        // Unreliable types lose 20 efficiency when the game's next random double is at most 0.5.
        if (unitState.unitType.unreliable && App.game.SetState (gameState).GetNextRandomDouble () <= 0.5) {
            efficiency = efficiency - 20;
        }

        // Fractional MP is dropped; negative MP rounds toward more negative.
        mpOut = (int)Math.Floor (mp);

        finalHex = path[finalHexIndexInPath];
        // Drops everything after the final hex.
        path.RemoveRange (finalHexIndexInPath + 1, path.Count - finalHexIndexInPath - 1);

        return path;
    }

    /// <summary>
    /// Non-rail units accept a normal or ruined bridge, rail units only a rail bridge, and only
    /// while the construction's strength is above 0.
    /// </summary>
    public static bool HasBridge (Hex hex, bool rail, GameState gameState) {
        IList<Construction> constructions = hex.State (gameState).constructions;
        for (int i = 0; i < constructions.Count; i++) {
            if (((constructions[i].type.id == App.constructionTypeIds.bridge || constructions[i].type.id == App.constructionTypeIds.bridge_ruined) && !rail) || (constructions[i].type.id == App.constructionTypeIds.bridge_rail && rail)) {
                if (constructions[i].State (gameState).strength > 0) {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Checks only the road flag of the hex being left, in the direction of the other hex.
    /// </summary>
    public static bool HasRoad (Hex from, Hex to) {
        int direction = from.GetHexDirection (to);

        if (from.roads[direction]) {
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Checks only hex1's rail flag in the direction of hex2.
    /// </summary>
    public static bool HasRail (Hex hex1, Hex hex2) {
        int direction = hex1.GetHexDirection (hex2);

        if (hex1.rails[direction]) {
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Road type of the hex being left, or -1 when there is no road toward hex2.
    /// </summary>
    public static int GetRoadType (Hex hex1, Hex hex2) {
        if (HasRoad (hex1, hex2)) {
            return hex1.roadType;
        } else {
            return -1;
        }
    }

    public static int GetStepEfficiencyLoss (Unit unit, Hex startHex, Hex destHex, GameState gameState, IReadOnlyUnitState unitState = null) {
        return GetStepEfficiencyLoss (unit, destHex, GetRoadType (startHex, destHex), gameState, unitState);
    }

    /// <summary>
    /// Disruption a land unit takes entering destHex. Road type 0 halves the terrain disruption, no
    /// road (-1) takes it in full, and other road types take none. Guerrilla and non-land units
    /// take 0. Light treads halve the result and heavy treads double it. Example: disruption 5,
    /// road type 0 gives 2 by integer division, and light treads give 1.
    /// </summary>
    public static int GetStepEfficiencyLoss (Unit unit, Hex destHex, int roadType, GameState gameState, IReadOnlyUnitState unitState = null) {
        if (unitState == null) {
            unitState = unit.State (gameState);
        }

        if (unitState.unitType.category.id != (int)App.categories.land) {
            return 0;
        }

        int disruption = 0;
        if (!unitState.unitType.guerrilla) {
            if (roadType == 0) {
                disruption = destHex.GetTerrainTypeStats (gameState).disruption / 2;
            } else if (roadType == -1) {
                disruption = destHex.GetTerrainTypeStats (gameState).disruption;
            }

            if (unitState.unitType.lightTreaded) {
                disruption = disruption / 2;
            } else if (unitState.unitType.heavyTreaded) {
                disruption *= 2;
            }
        }

        return disruption;
    }

    /// <summary>
    /// Fallback when the destination was not reached. It picks the explored (closed) hex with no
    /// unit in the unit's field that lies nearest the destination; ties go to the first in scenario
    /// order, and hexes 999 or more away are never picked. It rebuilds the path to that hex and
    /// measures reach with unitMpCapacity. If no such hex exists, it returns an empty list and -1.
    /// </summary>
    public static List<Hex> FindNearestClosed (Unit unit, Hex destination, AStarArrays arrays, GameState gameState, int unitMpCapacity, out int lastHexInMpRange, bool findLastHexInMpRange) {
        int closestHex = 999;
        Hex shortestPath = null;

        for (int i = 0; i < App.game.scenario.hexes.Length; i++) {
            if (arrays.closedset[App.game.scenario.hexes[i].id]) {
                if (App.game.scenario.hexes[i].State (gameState).units[unit.State (gameState).unitType.field] == null) {
                    int thisHexDist = Map.GetHexDistance (destination, App.game.scenario.hexes[i]);
                    if (thisHexDist < closestHex) {
                        closestHex = thisHexDist;
                        shortestPath = App.game.scenario.hexes[i];
                    }
                }
            }
        }

        if (shortestPath != null) {
            List<Hex> reconstructedPath = ReconstructPath (arrays.came_from, shortestPath);
            lastHexInMpRange = findLastHexInMpRange ? GetHexIndexAlongPath (unit, reconstructedPath, gameState, unitMpCapacity, true) : -1;
            return reconstructedPath;
        }
        lastHexInMpRange = -1;
        return new List<Hex> ();
    }
}

/// <summary>
/// Fixed pool of 260 A* scratch sets and 260 move-search scratch sets, each guarded by its own lock
/// object. A round-robin index, protected by a separate lock, hands out slots so concurrent
/// searches use different arrays.
/// </summary>
public class PathfindingArrays {

    /// <summary>
    /// Next slot to hand out; wraps to 0 after the last.
    /// </summary>
    private int getMovesArrayIndex = 0;
    private int aStarArrayIndex = 0;


    private MovesArrays[] getMovesArrays = new MovesArrays[260];
    private object[] getMovesArrayLockers = new object[260];
    private object getMovesIndexLocker = new object ();
    private AStarArrays[] aStarArrays = new AStarArrays[260];
    private object[] aStarArrayLockers = new object[260];
    private object aStarIndexLocker = new object ();

    public PathfindingArrays () {
        InitialiseArrays ();
    }

    /// <summary>
    /// Rebuilds every slot and its lock object at the current map size, so App.map must already be
    /// set.
    /// </summary>
    public void InitialiseArrays () {

        lock (aStarIndexLocker) {
            for (int i = 0; i < aStarArrays.Length; i++) {
                aStarArrayLockers[i] = new object ();
                lock (aStarArrayLockers[i]) {
                    NewArrays (ref aStarArrays[i]);
                }
            }
        }

        lock (getMovesIndexLocker) {
            for (int i = 0; i < getMovesArrays.Length; i++) {
                getMovesArrayLockers[i] = new object ();
                lock (getMovesArrayLockers[i]) {
                    NewMoveArrays (ref getMovesArrays[i]);
                }
            }
        }

    }

    /// <summary>
    /// Takes the index lock, then the current slot's lock, and may wait on a slot still held by
    /// another search while keeping the index lock. It advances the index in the finally block and
    /// returns the slot still locked, so the caller must exit lockingObject when done.
    /// </summary>
    public AStarArrays GetAndLockArrays (out object lockingObject, out string lockingObjectName) {
        Monitor.Enter (aStarIndexLocker);
        try {
            lockingObject = aStarArrayLockers[aStarArrayIndex];
            lockingObjectName = "lockingObject Monitor GetAndLockArrays";
            Monitor.Enter (lockingObject);
            return aStarArrays[aStarArrayIndex];
        } finally {
            aStarArrayIndex++;
            if (aStarArrayIndex >= aStarArrays.Length) {
                aStarArrayIndex = 0;
            }
            Monitor.Exit (aStarIndexLocker);
        }
    }

    /// <summary>
    /// Same round-robin handout for move-search arrays. The caller must exit lockingObject.
    /// </summary>
    public MovesArrays GetAndLockMoveArrays (out object lockingObject, out string lockingObjectName) {
        Monitor.Enter (getMovesIndexLocker);
        try {
            lockingObject = getMovesArrayLockers[getMovesArrayIndex];
            lockingObjectName = "moveslockingObject Monitor GetAndLockArrays";
            Monitor.Enter (lockingObject);
            return getMovesArrays[getMovesArrayIndex];
        } finally {
            getMovesArrayIndex++;
            if (getMovesArrayIndex >= getMovesArrays.Length) {
                getMovesArrayIndex = 0;
            }
            Monitor.Exit (getMovesIndexLocker);
        }
    }

    /// <summary>
    /// Allocates arrays sized to map width times height, with -1 for scores and ZoC, null for hexes
    /// and false for closed flags. The open-set bounds start inverted so the first
    /// SetMaxMinOpenSetIndex call sets both.
    /// </summary>
    public static void NewArrays (ref AStarArrays arrays) {
        arrays.maxSize = App.map.mapHexWidth * App.map.mapHexHeight;
        arrays.g_score = new FragmentedArray<double> (arrays.maxSize, -1);
        arrays.g_score_mp_only = new FragmentedArray<double> (arrays.maxSize, -1);
        arrays.h_score = new FragmentedArray<double> (arrays.maxSize, -1);
        arrays.f_score = new FragmentedArray<double> (arrays.maxSize, -1);
        arrays.zoc = new FragmentedArray<int> (arrays.maxSize, -1);
        arrays.came_from = new FragmentedArray<Hex> (arrays.maxSize, null);
        arrays.openset = new FragmentedArray<Hex> (arrays.maxSize, null);
        arrays.minOpenSetIndex = arrays.maxSize - 1;
        arrays.maxOpenSetIndex = 0;
        arrays.closedset = new FragmentedArray<bool> (arrays.maxSize, false);
    }

    /// <summary>
    /// Clears a slot for reuse without reallocating and restores the inverted open-set bounds.
    /// </summary>
    public static void InitialiseArrays (ref AStarArrays arrays) {
        ClearFloatArray (ref arrays.g_score);
        ClearFloatArray (ref arrays.g_score_mp_only);
        ClearFloatArray (ref arrays.h_score);
        ClearFloatArray (ref arrays.f_score);
        ClearIntArray (ref arrays.zoc);
        ClearHexArray (ref arrays.came_from);
        ClearHexArray (ref arrays.openset);
        ClearBoolArray (ref arrays.closedset);
        arrays.minOpenSetIndex = arrays.maxSize - 1;
        arrays.maxOpenSetIndex = 0;
    }

    /// <summary>
    /// Sizes the move-search arrays to the map and starts the hex list with capacity 100.
    /// </summary>
    public static void NewMoveArrays (ref MovesArrays arrays) {
        arrays.maxSize = App.map.mapHexWidth * App.map.mapHexHeight;
        arrays.closed_cost = new FragmentedArray<double> (arrays.maxSize, -1);
        arrays.closed_added = new FragmentedArray<bool> (arrays.maxSize, false);
        arrays.hexesToCheck = new List<Hex> (100);
    }

    /// <summary>
    /// Resets costs and added flags; hexesToCheck is left as it is.
    /// </summary>
    public static void InitialiseMoveArrays (ref MovesArrays arrays) {
        ClearFloatArray (ref arrays.closed_cost);
        ClearBoolArray (ref arrays.closed_added);
    }

    /// <summary>
    /// Each Clear helper only forwards to the array's own Clear.
    /// </summary>
    public static void ClearFloatArray (ref FragmentedArray<double> result) {
        result.Clear ();
    }

    public static void ClearIntArray (ref FragmentedArray<int> result) {
        result.Clear ();
    }

    public static void ClearHexArray (ref FragmentedArray<Hex> result) {
        result.Clear ();
    }

    public static void ClearBoolArray (ref FragmentedArray<bool> result) {
        result.Clear ();
    }
}
