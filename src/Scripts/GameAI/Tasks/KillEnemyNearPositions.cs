/*
 * Limits a visible-enemy kill task so that each unit's moves stay within range of a home hex
 * recorded for that unit, and farther moves are rejected before the inherited check. Initialise
 * fills the map from unit id to hex with the team's deployed units when none was supplied.
 * GetPosition adds any unit still missing from the map, using its current hex on first lookup.
 * Copies receive the same dictionary object, so a position recorded through one copy is seen by
 * the others.
 */
using System;
using System.Collections.Generic;
using ActionsNamespace;
using Action = ActionsNamespace.Action;

namespace AITasks
{
    // task that tries to stay within a set range of the team units' starting hexes
    public class KillEnemyNearPositions : KillVisibleEnemy
    {
        // a unit will not choose to end its move more than this number of hexes away from its starting position
        protected int range;
        protected Dictionary<int, Hex> positions;

        public KillEnemyNearPositions(double weight, int range, Dictionary<int, Hex> positions) : base(weight)
        {
            this.range = range;
            this.positions = positions;
        }

        public override void Initialise(GameState gameState)
        {
            // A dictionary passed to the constructor is kept unchanged and only a null one is
            // built here; undeployed units are left for GetPosition to add later.
            if (positions == null)
            {
                IList<Unit> units = this.team.State(gameState).units;
                this.positions = new Dictionary<int, Hex>();
                for (int i = 0; i < units.Count; i++)
                {
                    if (units[i].IsDeployed(gameState))
                    {
                        this.positions[units[i].id] = units[i].State(gameState).hex;
                    }
                }
            }
        }

        public override bool IsPossibleAction(Action action, GameState gameState, out double heuristic, out List<Action> replacement)
        {
            heuristic = 0.0;
            if (action.Type() == ActionIds.action_move)
            {
                Hex hex = ((MoveUnitAction)action).GetHex(gameState);
                Unit unit = ((MoveUnitAction)action).GetUnit(gameState);
                int distance = Map.GetHexDistance(hex, this.GetPosition(unit, gameState));
                // The boundary rule matches the fixed-hex task: a distance above the range fails,
                // and a distance equal to the range fails on any hex whose riverType is not -1.
                if (distance > range || (distance == range && hex.riverType != -1))
                {
                    replacement = null;
                    return false;
                }
            }
            return base.IsPossibleAction(action, gameState, out heuristic, out replacement);
        }

        protected Hex GetPosition(Unit unit, GameState gameState)
        {
            Hex position;
            // A unit seen here for the first time gets its current hex stored, so its later moves
            // are measured from that same hex and not from wherever it has since moved.
            if (!positions.TryGetValue(unit.id, out position))
            {
                position = unit.State(gameState).hex;
                positions[unit.id] = position;
            }
            return position;
        }

        public override SubTask GetLocalCopy()
        {
            // The positions dictionary is passed by reference, not rebuilt, so copies keep the
            // already recorded home hexes.
            KillEnemyNearPositions task = new KillEnemyNearPositions(this.weight, this.range, this.positions);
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
    }
}
