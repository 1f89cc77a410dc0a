/*
 * Scores moves that carry a hex-capturing unit through hostile-owned hexes onto hostile hexes
 * lying on supply paths, and scores states by how much the enemies' supply fell.
 * PreparePossibleActions must run first. It walks each move's path through DoesMoveCutSupplyPath
 * and caches a cut count per destination hex in pathsCutPerDest, which IsPossibleAction then reads
 * to accept and rank moves. Both the move heuristic and the state value come from a supply drop
 * times weight, and subclasses can override GetTurnScoreImprovement to change the heuristic.
 */
using System.Collections.Generic;
using ActionsNamespace;

namespace AITasks
{
    /// <summary>
    /// Move units to cut off enemy supply paths.
    /// </summary>
    public class CutEnemySupply : SubTask
    {
        public CutEnemySupply(double weight) : base(weight) { }

        /// <summary>
        /// Builds a new instance with the same weight and team; pathsCutPerDest is not copied, so
        /// the copy needs its own PreparePossibleActions call.
        /// </summary>
        public override SubTask GetLocalCopy()
        {
            var newSubTask = new CutEnemySupply(weight);
            newSubTask.SetTeam(team);
            return newSubTask;
        }

        /// <summary>
        /// Maps a destination hex id to the number of supply paths a move ending there cuts; 0
        /// marks hexes known not to cut, so they are not evaluated again. Rebuilt on each
        /// PreparePossibleActions call.
        /// </summary>
        private Dictionary<int, int> pathsCutPerDest;
        public override void PreparePossibleActions(List<Action> actions, GameState gameState, Unit unit)
        {
            pathsCutPerDest = new Dictionary<int, int>(actions.Count * 3);
            // Actions are walked from last to first, so when several moves share a destination,
            // the one latest in the list is the one evaluated and later matches are skipped.
            for (int ii = actions.Count - 1; ii >= 0; --ii)
            {
                if (actions[ii].Type() == ActionIds.action_move)
                {
                    var action = (MoveUnitAction)actions[ii];
                    // Only units that can capture hexes, and destinations that are not unfrozen
                    // water, are considered; a destination already keyed, either evaluated or
                    // lying on an earlier non-cutting path, is skipped.
                    if (action.GetUnit(gameState).CanCaptureHexes(gameState) &&
                        !action.GetHex(gameState).GetTerrainType().IsUnfrozenWater(gameState) &&
                        !pathsCutPerDest.ContainsKey(action.GetHex(gameState).id))
                    {
                        if (DoesMoveCutSupplyPath(action, gameState, out var pathsCut, out List<Hex> path))
                        {
                            pathsCutPerDest[action.GetHex(gameState).id] = pathsCut;
                        }
                        else if (path != null)
                        {
                            // A non-cutting path marks its destination and every hex on it with 0,
                            // so later moves ending on any of those hexes skip the path walk; a
                            // cutting path marks only its destination.
                            pathsCutPerDest[action.GetHex(gameState).id] = 0;
                            for (int jj = 0; jj < path.Count; ++jj)
                            {
                                pathsCutPerDest[path[jj].id] = 0;
                            }
                        }
                    }
                }
            }
        }

        public override bool IsPossibleAction(Action action, GameState gameState, out double heuristic)
        {
            heuristic = 0;
            var improvesState = false;
            if (action.Type() == ActionIds.action_move)
            {
                var moveAction = (MoveUnitAction)action;
                // The pathsCut > 0 test matters because DoesMoveCutSupplyPath can return true with
                // a count of 0 when a hex's supplyPathCount is 0. This throws if
                // PreparePossibleActions has not run, since pathsCutPerDest is then null.
                if (pathsCutPerDest.TryGetValue(moveAction.GetHex(gameState).id, out int pathsCut) &&
                    pathsCut > 0)
                {
                    improvesState = true;
                    // In the base class GetTurnScoreImprovement(100, 0) is 100 × weight, so 2
                    // paths cut with weight 0.5 give 2 × 100 × 0.5 = 100.
                    heuristic = pathsCut * GetTurnScoreImprovement(100, 0);
                }
            }
            return improvesState;
        }

        public override double EvaluateStateValue(GameState state, GameState startingState)
        {
            return EvaluateStateValueStatic(state, startingState, weight, team);
        }

        /// <summary>
        /// Sums (supply in startingState − supply in state) × weight over enemies deployed and
        /// affected by supply in state; e.g. supply 5 → 3 with weight 2 adds 4, and rising supply
        /// subtracts.
        /// </summary>
        public static double EvaluateStateValueStatic(GameState state, GameState startingState, double weight, AITeam team)
        {
            double stateValue = 0;
            for (int ii = 0; ii < team.enemies.Count; ++ii)
            {
                if (team.enemies[ii].IsDeployed(state) && StayInSupply.UnitIsAffectedBySupply(team.enemies[ii], state))
                {
                    stateValue += GetTurnScoreImprovementStatic(
                        team.enemies[ii].State(startingState).supply, team.enemies[ii].State(state).supply, weight);
                }
            }
            return stateValue;
        }

        protected virtual double GetTurnScoreImprovement(int startSupply, int endSupply)
        {
            return GetTurnScoreImprovementStatic(startSupply, endSupply, weight);
        }

        public static double GetTurnScoreImprovementStatic(int startSupply, int endSupply, double weight)
        {
            return (startSupply - endSupply) * weight;
        }

        /// <summary>
        /// Takes the unit and path from the move and hands the path back, so the caller can mark
        /// its hexes when no cut is found.
        /// </summary>
        public bool DoesMoveCutSupplyPath(MoveUnitAction move, GameState gameState, out int pathsCut, out List<Hex> path)
        {
            var unit = move.GetUnit(gameState);
            path = move.GetPath(gameState);
            return DoesMoveCutSupplyPath(gameState, unit, path, out pathsCut);
        }

        /// <summary>
        /// Walks the path from its last element toward its first in two phases that share index ii.
        /// Phase one finds the first hostile-owned hex, then from there the first hex
        /// IsHexOnOrAdjacentToTerritory accepts for the unit's alliance; it breaks without
        /// decrementing, so that hex is checked again in phase two. Phase two goes on down to index
        /// 0, counting supply paths on hostile hexes marked as on a supply path. If phase one never
        /// breaks, nothing is counted and false is returned.
        /// </summary>
        public static bool DoesMoveCutSupplyPath(GameState gameState, Unit unit, List<Hex> path, out int pathsCut)
        {
            // Units that cannot capture report no cut, and the path is never read.
            if (!unit.CanCaptureHexes(gameState))
            {
                pathsCut = 0;
                return false;
            }
            int ii = path.Count - 1;
            var hexIsOnOrAdjacentToSupplyPossible = false;
            var pathCutPossible = false;
            Hex hex;
            pathsCut = 0;
            var encounteredEnemy = false;
            Hex prevHex = null;
            Hex prevHexCache = null;
            for (; ii >= 0; --ii)
            {
                // prevHex lags one step behind hex: it holds the hex from the previous iteration
                // and is null on the first.
                prevHex = prevHexCache;
                hex = path[ii];
                prevHexCache = hex;
                if (!encounteredEnemy && hex.State(gameState).faction.alliance.IsHostileToAlliance(unit.faction.alliance))
                {
                    encounteredEnemy = true;
                }
                if (encounteredEnemy && IsHexOnOrAdjacentToTerritory(hex, unit.faction.alliance, gameState, prevHex))
                {
                    hexIsOnOrAdjacentToSupplyPossible = true;
                    break;
                }
            }

            if (hexIsOnOrAdjacentToSupplyPossible)
            {
                for (; ii >= 0; --ii)
                {
                    hex = path[ii];
                    if (hex.State(gameState).faction.alliance.IsHostileToAlliance(unit.faction.alliance) &&
                        hex.State(gameState).isOnSupplyPath)
                    {
                        // When per-unit supplier data exist, each supplier visible to the moving
                        // unit's alliance counts as one; otherwise the hex's supplyPathCount is
                        // added whole.
                        var hiddenSuppliers = hex.State(gameState).supplyPathUnits;
                        if (hiddenSuppliers != null)
                        {
                            // can't see everything because of fog of war
                            for (int jj = 0; jj < hiddenSuppliers.Count; ++jj)
                            {
                                if (GameLOS.IsUnitVisible(hiddenSuppliers[jj], unit.alliance, gameState))
                                {
                                    ++pathsCut;
                                    pathCutPossible = true;
                                }
                            }
                        }
                        else
                        {
                            pathsCut += hex.State(gameState).supplyPathCount;
                            pathCutPossible = true;
                        }
                    }
                }
            }
            return pathCutPossible;
        }

        /// <summary>
        /// True when the hex itself is owned by the alliance (compared by id), or when a non-null
        /// neighbour is owned by it and is not adjacent to prevHex; with prevHex null, any owned
        /// neighbour counts. Territory that also touches the previous hex on the path therefore
        /// does not make this hex qualify.
        /// </summary>
        public static bool IsHexOnOrAdjacentToTerritory(Hex hex, Alliance alliance, GameState gameState, Hex prevHex)
        {
            if (hex.State(gameState).faction.alliance.id == alliance.id)
            {
                return true;
            }

            Hex[] arr = hex.GetNeighboursArray();
            for (int ii = 0; ii < arr.Length; ++ii)
            {
                if (arr[ii] != null &&
                    arr[ii].State(gameState).faction.alliance.id == alliance.id &&
                    (prevHex == null || !prevHex.IsAdjacentTo(arr[ii])))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
