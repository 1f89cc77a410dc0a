/*
 * Restricts the visible-enemy kill task so that a move ending too far from one fixed hex is
 * rejected before the inherited KillVisibleEnemy check runs. Every other action type goes straight
 * to that base check. The centre hex and the range can be changed after construction through the
 * setters.
 */
using System;
using System.Collections.Generic;
using ActionsNamespace;
using Action = ActionsNamespace.Action;

namespace AITasks
{
    // task that tries to stay within a set range of a hex
    public class KillEnemyNearHex : KillVisibleEnemy
    {
        // a unit will not choose to end its move more than this number of hexes away from the target position
        protected int range;
        protected Hex targetHex;

        public KillEnemyNearHex(double weight, Hex targetHex, int range) : base(weight)
        {
            this.range = range;
            this.targetHex = targetHex;
        }

        public override bool IsPossibleAction(Action action, GameState gameState, out double heuristic, out List<Action> replacement)
        {
            heuristic = 0.0;
            if (action.Type() == ActionIds.action_move)
            {
                Hex hex = ((MoveUnitAction)action).GetHex(gameState);
                int distance = Map.GetHexDistance(hex, this.targetHex);
                // A move is rejected beyond the range, and also at exactly the range when the
                // destination's riverType is not -1. For example, with range 3 a distance of 2
                // passes anywhere, but a distance of 3 passes only where riverType is -1.
                if (distance > range || (distance == range && hex.riverType != -1))
                {
                    // Both out parameters must be assigned before this early return, so
                    // replacement is nulled here after heuristic was zeroed above.
                    replacement = null;
                    return false;
                }
            }
            return base.IsPossibleAction(action, gameState, out heuristic, out replacement);
        }

        public override SubTask GetLocalCopy()
        {
            // The team is set separately because the constructor takes only the weight, hex and
            // range.
            KillEnemyNearHex task = new KillEnemyNearHex(this.weight, this.targetHex, this.range);
            task.SetTeam(this.team);
            return task;
        }

        public void SetRange(int range)
        {
            this.range = range;
        }

        public int GetRange()
        {
            return this.range;
        }

        public Hex GetTarget()
        {
            return targetHex;
        }

        public void SetTarget(Hex hex)
        {
            targetHex = hex;
        }
    }
}
