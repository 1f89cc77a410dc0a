using System.Collections.Generic;
using ActionsNamespace;

namespace EnemyTasks 
{
    /// <summary>
    /// Move units into place to allow the completion of beneficial attack moves.
    /// Kill enemy.
    /// </summary>
    public class KillEnemyWithMinimalMovement : KillEnemyFromLimitedPositions
    {
        public KillEnemyWithMinimalMovement(double weight) : base(weight) { }

        public override AITasks.SubTask GetLocalCopy()
        {
            var newSubTask = new KillEnemyWithMinimalMovement(weight);
            newSubTask.SetTeam(team);
            // The copy reuses this instance's computed positions and targets rather than
            // recomputing them.
            newSubTask.CopyInitialisation(ValidAttackPositions, UnitsInRangeOfOrigin, NearbyEnemies, OriginIds);
            return newSubTask;
        }

        /// <summary>
        /// Applies only when the unit must move before it can attack.
        /// </summary>
        public override void PreparePossibleActions(List<Action> actions, GameState gameState, Unit unit)
        {
            for (int ii = 0; ii < actions.Count; ++ii)
            {
                // One attack action is enough to give up this task for the unit.
                if (actions[ii].Type() == ActionIds.action_attack)
                {
                    // this isn't a valid task if the AI can attack from its current position
                    ValidAttackPositions = null;
                    return;
                }
            }
            base.PreparePossibleActions(actions, gameState, unit);
        }
    }
}
