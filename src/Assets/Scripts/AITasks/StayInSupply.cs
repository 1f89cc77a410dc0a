/*
 * Rewards moves that keep land units supplied. IsPossibleAction looks at moves by supply-dependent
 * units that are below 100 supply and can capture hexes. It credits a move when its path joins the
 * unit's supply region to others with spare capacity, or when it ends on a producing hex. Both
 * heuristics value each affected unit as if its supply were raised to 100. EvaluateStateValue uses
 * no heuristics: it sums the weighted supply change of every deployed, supply-dependent unit
 * between the starting and final states.
 */
using System.Collections.Generic;
using ActionsNamespace;

namespace AITasks
{
    public class StayInSupply : SubTask
    {
        public StayInSupply(double weight)
            : base(weight)
        {
        }

        public override bool IsPossibleAction(Action action, GameState gameState, out double heuristic)
        {
            heuristic = 0.0;
            var retVal = false;
            if (action.isAbstractSingleUnitMove())
            {
                var move = (AbstractSingleUnitMove) action;
                var unit = move.GetUnit(gameState);
                if (UnitIsAffectedBySupply(unit, gameState) && unit.State(gameState).supply < 100 && unit.CanCaptureHexes(gameState))
                {
                    var mergedRegions = DoesMoveMergeRegions(move, gameState);
                    // The list from DoesMoveMergeRegions always ends with the start region, so
                    // more than one entry means at least one other region is reached.
                    if (mergedRegions != null && mergedRegions.Count > 1)
                    {
                        int deficitChange;
                        var heuristicScore = GetRegionMergeHeuristicImprovement(unit.State(gameState).hex.State(gameState).region,
                            mergedRegions, gameState, out deficitChange);
                        // The move counts only when the other regions add spare capacity. The
                        // heuristic is assigned here, not added, and stays 0 otherwise.
                        if (deficitChange > 0)
                        {
                            retVal = true;
                            heuristic = heuristicScore;
                        }
                    }

                    // The capture heuristic is added whether or not the merge counted. It can also
                    // mark the move as possible through retVal.
                    heuristic += GetSupplySourceCaptureHeuristicImprovement(
                        unit.State(gameState).hex.State(gameState).region, move.GetHex(gameState), gameState,
                        ref retVal);
                }
            }

            return retVal;
        }

        public override double EvaluateStateValue(GameState state, GameState startingState)
        {
            return EvaluateStateValueStatic(state, startingState, weight, team);
        }

        public static double EvaluateStateValueStatic(GameState state, GameState startingState, double weight,
            AITeam team)
        {
            var score = 0.0;
            var units = team.State(startingState).units;
            // Units come from startingState and are skipped when they are not deployed in the
            // final state.
            for (var i = 0; i < units.Count; i++)
                if (units[i].IsDeployed(state))
                {
                    if (UnitIsAffectedBySupply(units[i], state))
                    {
                        score += GetTurnScoreImprovementStatic(units[i].State(startingState).supply,
                            units[i].State(state).supply, weight);
                    }
                }

            return score;
        }

        /// <summary>
        /// Both heuristics go through this virtual method, while EvaluateStateValueStatic calls the
        /// static form directly.
        /// </summary>
        protected virtual double GetTurnScoreImprovement(int startSupply, int endSupply)
        {
            return GetTurnScoreImprovementStatic(startSupply, endSupply, weight);
        }

        public static double GetTurnScoreImprovementStatic(int startSupply, int endSupply, double weight)
        {
            // Linear: supply rising from 60 to 80 with weight 0.5 adds 10, and a drop gives a
            // negative score.
            return (endSupply - startSupply) * weight;
        }

        private double GetSupplySourceCaptureHeuristicImprovement(SupplyRegion region, Hex hex, GameState gameState,
            ref bool isPossible)
        {
            // Only destinations with production output count.
            if (hex.GetProductionOutput(gameState) > 0)
            {
                var previousCapacity = region.SpareCapacity();
                var newCapacity = previousCapacity + hex.GetProductionOutput(gameState);
                // The capture counts when the start region's spare capacity plus the new output is
                // positive. Spare capacity −3 and output 5 give 2.
                if (newCapacity > 0)
                {
                    var heuristic = 0.0;
                    isPossible = true;
                    //Set supply of all units at target to 100 as if supply source was captured last turn
                    var units = team.State(gameState).units;
                    for (var i = 0; i < units.Count; i++)
                    {
                        if (units[i].IsDeployed(gameState) && UnitIsAffectedBySupply(units[i], gameState) &&
                            units[i].State(gameState).hex.State(gameState).region != null)
                        {
                            // Each unit in the start region or on the target hex is credited with
                            // (100 − supply) × weight.
                            if (units[i].State(gameState).hex.State(gameState).region.id == region.id ||
                                units[i].State(gameState).hex.id == hex.id)
                            {
                                heuristic += GetTurnScoreImprovement(units[i].State(gameState).supply, 100);
                            }
                        }
                    }

                    return heuristic;
                }
            }

            return 0;
        }

        public static bool UnitIsAffectedBySupply(Unit unit, GameState gameState)
        {
            return unit.State(gameState).unitType.category.IsCategory(App.categories.land) &&
                   !unit.State(gameState).unitType.noSupply;
        }

        private double GetRegionMergeHeuristicImprovement(SupplyRegion region, List<SupplyRegion> mergedRegions,
            GameState gameState,
            out int deficitChange)
        {
            var heuristic = 0.0;
            var previousCapacity = region.SpareCapacity();
            var moveCapacity = 0;
            for (var i = 0; i < mergedRegions.Count; i++)
                moveCapacity += mergedRegions[i].SpareCapacity();
            // Units are credited only when the combined spare capacity is positive. The break
            // counts each unit once even if regions repeat.
            if (moveCapacity > 0)
            {
                //Set supply of all units in merged regions to 100 as if supply source was captured last turn
                var units = team.State(gameState).units;
                for (var i = 0; i < units.Count; i++)
                {
                    if (units[i].IsDeployed(gameState) && UnitIsAffectedBySupply(units[i], gameState))
                        for (var r = 0; r < mergedRegions.Count; r++)
                        {
                            if (units[i].State(gameState).hex.State(gameState).region != null &&
                                units[i].State(gameState).hex.State(gameState).region.id == mergedRegions[r].id)
                            {
                                heuristic += GetTurnScoreImprovement(units[i].State(gameState).supply, 100);
                                break;
                            }
                        }
                }
            }

            deficitChange = moveCapacity - previousCapacity;
            return heuristic;
        }

        public List<SupplyRegion> DoesMoveMergeRegions(AbstractSingleUnitMove move, GameState gameState)
        {
            List<SupplyRegion> regions = null;
            var unit = move.GetUnit(gameState);
            var startRegion = unit.State(gameState).hex.State(gameState).region;
            if (startRegion == null)
                return null;
            var path = move.GetPath(gameState);
            // Walks the path from its last hex back to its first, which fixes the order of regions
            // in the result.
            for (var j = path.Count - 1; j >= 0; j--)
            {
                var hex = path[j].State(gameState);
                var region = hex.region;
                if (region != null)
                {
                    if (regions == null || !regions.Contains(region))
                    {
                        // A path hex of the unit's own faction adds its region when that region
                        // differs from the start region.
                        if (hex.faction.id == unit.faction.id)
                        {
                            if (startRegion.id != region.id)
                            {
                                //Different region
                                if (regions == null)
                                    regions = new List<SupplyRegion>();
                                regions.Add(region);
                            }
                        }
                        else
                        {
                            //Could connect to region of adjacent hex
                            var neighbours = path[j].GetNeighboursArray();
                            // A path hex of another faction can still link regions, so own-faction
                            // neighbours in a different region are collected.
                            for (var i = 0; i < neighbours.Length; i++)
                            {
                                if (neighbours[i] != null)
                                {
                                    var neighbourRegion = neighbours[i].State(gameState).region;
                                    if (neighbourRegion != null)
                                    {
                                        if (regions == null || !regions.Contains(neighbourRegion))
                                        {
                                            if (neighbours[i].State(gameState).faction != null &&
                                                neighbours[i].State(gameState).faction.id == unit.faction.id &&
                                                startRegion.id != neighbourRegion.id)
                                            {
                                                if (regions == null)
                                                    regions = new List<SupplyRegion>();
                                                regions.Add(neighbourRegion);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The start region is appended last, and only when another region was found; otherwise
            // the result is null.
            if (regions != null)
                regions.Add(startRegion);
            return regions;
        }
    }
} // namespace AITasks
