/*
 * Keeps the base task's move selection but scores states and per-turn supply changes with
 * StayInSupply's static functions instead of its own.
 */
using AITasks;
using ActionsNamespace;

namespace EnemyTasks
{
    /// <summary>
    /// Move units to cut off enemy supply paths.
    /// </summary>
    public class CutEnemySupply : AITasks.CutEnemySupply
    {
        public CutEnemySupply(double weight) : base(weight) { }

        /// <summary>
        /// Overridden so that copies keep this type and its swapped scoring.
        /// </summary>
        public override SubTask GetLocalCopy()
        {
            var newSubTask = new CutEnemySupply(weight);
            newSubTask.SetTeam(team);
            return newSubTask;
        }

        public override double EvaluateStateValue(GameState state, GameState startingState)
        {
            return AITasks.StayInSupply.EvaluateStateValueStatic(state, startingState, weight, team);
        }

        protected override double GetTurnScoreImprovement(int startSupply, int endSupply)
        {
            return AITasks.StayInSupply.GetTurnScoreImprovementStatic(startSupply, endSupply, weight);
        }
    }
}
