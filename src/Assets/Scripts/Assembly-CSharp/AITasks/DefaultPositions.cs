/*
 * Steers each deployed unit toward an assigned hex, else a centre hex, else its current hex, and
 * scores moves and states by how much closer units end up. Initialise builds the unit-id-to-hex
 * map once: from the map passed in, from the position list handed to units in order, or from
 * units' current hexes. PreparePossibleActions picks one long-distance move per unit through
 * GoToHex, and IsPossibleAction accepts only moves equivalent to it. The move heuristic and
 * EvaluateStateValue both come from GetMoveScoreImprovement.
 */
using System.Collections.Generic;
using ActionsNamespace;

namespace AITasks
{
    /// <summary>
    /// Have units move to some points and stay there.
    /// </summary>
    public class DefaultPositions : SubTask
    {
        public DefaultPositions(double weight, Hex centreHex, List<Hex> defaultPositions, Dictionary<int, Hex> positions) : base(weight)
        {
            // An empty positions map is treated like null, leaving unitPositions null so
            // Initialise builds one; a null defaultPositions keeps the field's empty list.
            if (positions == null || positions.Count > 0)
            {
                unitPositions = positions;
            }
            if (defaultPositions != null)
            {
                this.defaultPositions = defaultPositions;
            }
            this.centreHex = centreHex;
        }

        public override void Initialise(GameState gameState)
        {
            // Runs only when no map was passed in, so a supplied map is used as is.
            if (unitPositions == null)
            {
                var units = team.State(gameState).units;
                unitPositions = new Dictionary<int, Hex>();
                int ii = 0;
                if (defaultPositions != null && defaultPositions.Count > 0)
                {
                    // Positions go to deployed units in list order; undeployed units use none, but
                    // only the first defaultPositions.Count units are looked at. E.g. 3 positions
                    // and units A (deployed), B (not deployed), C and D (deployed) give A→p0 and
                    // C→p1, while D gets nothing and uses the fallback target.
                    for (int jj = 0; jj < defaultPositions.Count; ++jj)
                    {
                        if (jj >= units.Count) break;
                        if (units[jj].IsDeployed(gameState))
                        {
                            unitPositions[units[jj].id] = defaultPositions[ii];
                            ++ii;
                        }
                    }
                }
                else
                {
                    for (int jj = 0; jj < units.Count; ++jj)
                    {
                        if (units[jj].IsDeployed(gameState))
                        {
                            unitPositions[units[jj].id] = units[jj].State(gameState).hex;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Positions handed out by Initialise; AddPosition and RemovePosition edit this list, which
        /// matters only while the map is still unbuilt.
        /// </summary>
        protected List<Hex> defaultPositions = new List<Hex>();
        protected Dictionary<int, Hex> unitPositions;
        protected Hex centreHex;
        protected int noTruckMovesCloseToEnemyDistance = 4;

        /// <summary>
        /// Set for one unit by each PreparePossibleActions call; IsPossibleAction compares against
        /// the latest one.
        /// </summary>
        private Action bestAction;
        public override void PreparePossibleActions(List<Action> actions, GameState gameState, Unit unit)
        {
            Hex target;
            if (!unitPositions.TryGetValue(unit.id, out target))
            {
                if (centreHex != null)
                {
                    target = centreHex;
                }
                else
                {
                    target = unit.State(gameState).hex;
                }
            }
            bestAction = GoToHex.PrepareLongDistanceMove(actions, gameState, unit, target, noTruckMovesCloseToEnemyDistance);
        }

        public override bool IsPossibleAction(Action action, GameState gameState, out double heuristic)
        {
            heuristic = 0;
            if (action.isAbstractSingleUnitMove())
            {
                var move = (AbstractSingleUnitMove)action;
                Unit unit = move.GetUnit(gameState);
                // The heuristic is filled for every single-unit move, including moves that are
                // then reported as not possible.
                heuristic = GetMoveScoreImprovement(unit.State(gameState).hex, move.GetHex(gameState), unit);
                if (bestAction != null && action.EquivalentTo(bestAction))
                {
                    return true;
                }
            }
            return false;
        }

        public override double EvaluateStateValue(GameState state, GameState startingState)
        {
            double stateValue = 0;
            var units = team.State(startingState).units;
            for (int ii = 0; ii < units.Count; ++ii)
            {
                if (units[ii].IsDeployed(state))
                {
                    stateValue += GetMoveScoreImprovement(units[ii].State(startingState).hex, units[ii].State(state).hex, units[ii]);
                }
            }
            return stateValue;
        }

        /// <summary>
        /// Returns (distance from start to target − distance from end to target) × weight: a start
        /// 6 hexes away, an end 2 away and weight 1.5 give 6. With no assigned target and no centre
        /// hex the target is endHex, so the result is the distance moved times weight.
        /// </summary>
        protected double GetMoveScoreImprovement(Hex startHex, Hex endHex, Unit unit)
        {
            Hex target;
            if (!unitPositions.TryGetValue(unit.id, out target))
            {
                if (centreHex != null)
                {
                    target = centreHex;
                }
                else
                {
                    target = endHex;
                }
            }
            return (Map.GetHexDistance(startHex, target) - Map.GetHexDistance(endHex, target)) * weight;
        }

        public void AddPosition(Hex hex)
        {
            defaultPositions.Add(hex);
        }

        public void RemovePosition(Hex hex)
        {
            defaultPositions.Remove(hex);
        }

        /// <summary>
        /// Null before Initialise when no map was passed to the constructor.
        /// </summary>
        public Dictionary<int, Hex> GetPositions()
        {
            return unitPositions;
        }

        /// <summary>
        /// Returns the list held by this task, so changes made through it alter what Initialise
        /// hands out.
        /// </summary>
        public List<Hex> GetEditorPositions()
        {
            return defaultPositions;
        }

        public Hex GetTarget()
        {
            return centreHex;
        }

        public void SetTarget(Hex hex)
        {
            centreHex = hex;
        }
    }
}
