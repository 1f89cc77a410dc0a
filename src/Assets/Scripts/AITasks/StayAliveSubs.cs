/*
 * Steers submarines away from nearby enemies and rewards surface and submerge switches. Initialise
 * enables the task only if the team has a deployed submarine; while disabled, it proposes nothing
 * and scores zero. PreparePossibleActions runs for a unit before IsPossibleAction. It stores in
 * bestAction the move that most increases that submarine's distance from the enemy, and
 * IsPossibleAction then boosts moves equivalent to it. EvaluateStateValue scores each submarine at
 * the end of the simulated turn by enemy distance, fuel, torpedo count and unit type.
 */
using System.Collections.Generic;
using ActionsNamespace;

namespace AITasks
{
    public class StayAliveSubs : SubTask
    {
        /// <summary>
        /// Enemy distance in hexes at or below which a submarine counts as threatened.
        /// </summary>
        protected const int subSafeDist = 2;
        protected const int submergedMoveDist = 2;
        
        protected const int lowFuelThreshold = 2;
        
        /// <summary>
        /// Chosen in PreparePossibleActions and read in IsPossibleAction for the same unit. It is
        /// not carried into local copies.
        /// </summary>
        private Action bestAction = null;

        public bool enabled = false;

        public StayAliveSubs(double weight)
            : base(weight)
        {
        }

        public override SubTask GetLocalCopy()
        {
            // The copy keeps enabled and team but starts with no bestAction.
            var retVal = new StayAliveSubs(weight);
            retVal.enabled = enabled;
            retVal.SetTeam(team);
            return retVal;
        }

        public override void Initialise(GameState gameState)
        {
            enabled = false;
            var units = team.State(gameState).units;
            for (var i = 0; i < units.Count; i++)
            {
                if (AbilitySubmarine.IsUnitDeployedSubmarine(units[i], gameState))
                {
                    enabled = true;
                    break;
                }
            }

            base.Initialise(gameState);
        }

        public override void PreparePossibleActions(List<Action> actions, GameState gameState, Unit unit)
        {
            if (!enabled || !AbilitySubmarine.IsUnitDeployedSubmarine(unit, gameState)) return;
            int minDist = subSafeDist;
            // Returns early when no enemy is within subSafeDist. These returns come before
            // bestAction is reset, so an earlier choice stays in place for this call.
            if (unit.GetDistanceToEnemy(gameState, false, minDist) > minDist) return;
            var dist = unit.GetDistanceToEnemy(gameState, unit.State(gameState).hex, true, 1);
            bestAction = null;
            for (var i = 0; i < actions.Count; i++)
            {
                if (actions[i].isAbstractSingleUnitMove())
                {
                    var move = (AbstractSingleUnitMove) actions[i];
                    var hex = move.GetHex(gameState);
                    var newDist = unit.GetDistanceToEnemy(gameState, hex, true, 1);
                    // Strictly greater keeps the first move found at each distance. If no move
                    // beats the current hex, bestAction stays null.
                    if (newDist > dist)
                    {
                        bestAction = actions[i];
                        dist = newDist;
                    }
                }
            }
        }

        public bool ReloadingTorps(IReadOnlyUnitState unitState)
        {
            // True when some torpedoes are left but fewer than the unit type holds.
            return unitState.torpedos > 0 && unitState.torpedos < unitState.unitType.torpedos;
        }

        public bool JustFiredTorps(IReadOnlyUnitState unitState)
        {
            return unitState.torpedos == unitState.unitType.torpedos;
        }

        public bool SurfacedAtTurnEnd(IReadOnlyUnitState unitState)
        {
            return unitState.unitType.submergable || (unitState.unitType.submerged && unitState.fuel == 0);
        }

        public bool SubmergedAtTurnEnd(IReadOnlyUnitState unitState)
        {
            return unitState.unitType.submerged && unitState.unitType.submerged && unitState.fuel != 0;
        }

        public bool FullyFuelled(IReadOnlyUnitState unitState)
        {
            return unitState.unitType.stats.fuel == unitState.fuel;
        }

        public override bool IsPossibleAction(Action action, GameState gameState, out double heuristic)
        {
            heuristic = 0.0;
            if (!enabled) return false;
            if (action.Type() == ActionIds.action_switch)
            {
                var unit = ((SwitchUnitTypeAction) action).GetUnit(gameState);
                var state = unit.State(gameState);
                // A submergable type is switched when it is fully fuelled, or when it has fuel and
                // an enemy is within subSafeDist.
                if (state.unitType.submergable)
                {
                    if (FullyFuelled(state) || (state.fuel > 0 && unit.GetDistanceToEnemy(gameState, false, subSafeDist) <= subSafeDist))
                    {
                        heuristic = 10;
                        return true;
                    }
                }
                else if (state.unitType.submerged && unit.GetDistanceToEnemy(gameState, false, subSafeDist) > subSafeDist)
                {
                    // A submerged type is switched once no enemy is within subSafeDist.
                    heuristic = 10;
                    return true;
                }
            }

            // A move matching the one chosen for the unit gets the same heuristic of 10.
            if (bestAction != null && action.isAbstractSingleUnitMove() && action.EquivalentTo(bestAction))
            {
                heuristic = 10;
                return true;
            }

            return false;
        }

        public override double EvaluateStateValue(GameState state, GameState startingState)
        {
            var score = 0.0;
            if (enabled)
            {
                var units = team.State(startingState).units;
                for (var i = 0; i < units.Count; i++)
                {
                    if (units[i].IsDeployed(state) && AbilitySubmarine.IsUnitDeployedSubmarine(units[i], state))
                    {
                        var unitState = units[i].State(state);
                        var dist = units[i].GetDistanceToEnemy(state, unitState.hex, false, subSafeDist);
                        // Outside the danger range, a unit scores +5 if SurfacedAtTurnEnd holds or
                        // its fuel is below full.
                        if (dist > subSafeDist)
                        {
                            if (SurfacedAtTurnEnd(unitState) || !FullyFuelled(unitState))
                                score += 5;
                        }
                        else
                        {
                            // Inside the range the penalties add up. A reloading unit for which
                            // SurfacedAtTurnEnd holds, at distance 1, scores −35.
                            if (ReloadingTorps(unitState))
                                score -= 5;
                            if (SurfacedAtTurnEnd(unitState))
                            {
                                if (dist <= 1)
                                {
                                    score -= 30;
                                }
                                else if (!JustFiredTorps(unitState))
                                    score -= 5;
                            }
                            else if (FullyFuelled(unitState))
                            {
                                score += 5;
                            }
                        }
                    }
                }
            }

            return score;
        }
    }
} // namespace AITasks
