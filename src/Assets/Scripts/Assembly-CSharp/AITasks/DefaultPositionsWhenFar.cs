/*
 * Applies DefaultPositions only to units with no enemy within range, and cuts the position score
 * to a fifth for units near enemies.
 */
using System.Collections.Generic;
using ActionsNamespace;

namespace AITasks
{
    /// <summary>
    /// Have units move to some points and stay there when no enemies are near.
    /// </summary>
    public class DefaultPositionsWhenFarFromEnemy : DefaultPositions
    {
        public DefaultPositionsWhenFarFromEnemy(double weight, Hex centreHex, List<Hex> defaultPositions,
            Dictionary<int, Hex> positions, int range) :
            base(weight, centreHex, defaultPositions, positions)
        {
            this.range = range;
        }

        protected int range;

        public override void PreparePossibleActions(List<Action> actions, GameState gameState, Unit unit)
        {
            // The range used is the larger of the configured range and the unit type's own range;
            // e.g. a configured 3 and a unit range of 5 give 5.
            var actualRange = System.Math.Max(range, unit.State(gameState).unitType.stats.range);
            // If an enemy is at or inside that distance, the base preparation that sets bestAction
            // is skipped for this unit.
            if (unit.GetDistanceToEnemy(gameState, unit.State(gameState).hex, false, actualRange, true, team.category) >
                actualRange)
            {
                base.PreparePossibleActions(actions, gameState, unit);
            }
        }

        public override double EvaluateStateValue(GameState state, GameState startingState)
        {
            double stateValue = 0;
            var units = team.State(startingState).units;
            for (int ii = 0; ii < units.Count; ++ii)
            {
                // Units must be deployed in both states, and nearness is judged in the starting
                // state; a move 4 hexes closer at weight 1 adds 4 when far and 0.8 when near.
                if (units[ii].IsDeployed(state) && units[ii].IsDeployed(startingState))
                {
                    var actualRange = System.Math.Max(range, units[ii].State(startingState).unitType.stats.range);
                    if (units[ii].GetDistanceToEnemy(startingState, units[ii].State(startingState).hex, false, actualRange, true, team.category) >
                        actualRange)
                    {
                        stateValue += GetMoveScoreImprovement(units[ii].State(startingState).hex, units[ii].State(state).hex, units[ii]);
                    }
                    else
                    {
                        stateValue += GetMoveScoreImprovement(
                            units[ii].State(startingState).hex, units[ii].State(state).hex, units[ii]) * 0.2;
                    }
                }
            }
            return stateValue;
        }

        public int GetRange()
        {
            return range;
        }

        public void SetRange(int range)
        {
            this.range = range;
        }
    }
}
