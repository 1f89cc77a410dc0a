/*
 * Limits GoToHex to a distance band. While a unit is more than range hexes from targetHex, the
 * inherited preliminary actions, move proposals and move scores apply. Inside the band they return
 * nothing or zero, and with no target hex no unit counts as far.
 */
using System.Collections.Generic;
using ActionsNamespace;
using UnityEngine;

namespace AITasks
{
    public class StayNearHex : GoToHex
    {
        protected int range;

        public StayNearHex(double weight, Hex targetHex, int range)
            : base(weight, targetHex)
        {
            this.range = range;
        }

        public bool IsFarFromTarget(Hex unitHex)
        {
            return targetHex != null && Map.GetHexDistance(unitHex, targetHex) > range;
        }

        public override List<Action> GetPreliminaryActions(GameState gameState, Unit unit)
        {
            // Preliminary actions also require the unit to be deployed; PreparePossibleActions
            // below does not check this.
            if (unit.IsDeployed(gameState) && IsFarFromTarget(unit.State(gameState).hex))
                return base.GetPreliminaryActions(gameState, unit);
            return null;
        }

        public override void PreparePossibleActions(List<Action> actions, GameState gameState, Unit unit)
        {
            if (IsFarFromTarget(unit.State(gameState).hex))
                base.PreparePossibleActions(actions, gameState, unit);
        }

        public override bool IsPossibleAction(Action action, GameState gameState, out double heuristic)
        {
            if (action is AbstractSingleUnitMove)
            {
                var unit = (action as AbstractSingleUnitMove).GetUnit(gameState);
                if (IsFarFromTarget(unit.State(gameState).hex))
                    return base.IsPossibleAction(action, gameState, out heuristic);
            }

            heuristic = 0.0;
            return false;
        }

        protected override double GetMoveScoreImprovement(Hex startHex, Hex endHex, double bias, Hex localTargetHex)
        {
            if (localTargetHex == null)
            {
                Debug.LogError("Target hex is null.  Team = " + team.id + " task: " + team.state.task);
            }

            // The band is checked against targetHex, while the gain is measured toward
            // localTargetHex.
            if (!IsFarFromTarget(startHex))
                return 0.0;
            // A move starting 8 hexes away and ending 5 away, with bias 1 and weight 2, scores (8
            // − 5 − 1) × 2 = 4.
            return (Map.GetHexDistance(startHex, localTargetHex) - Map.GetHexDistance(endHex, localTargetHex) - bias) *
                   weight;
        }
    }
} // namespace AITasks
