using ActionsNamespace;
using AITasks;

namespace EnemyTasks
{
    /// <summary>
    /// Move units that are using less than 70 strength to rally
    /// so that they can use their strength more efficiently.
    /// </summary>
    public class ReduceEnemyEfficiency : SubTask
    {
        public ReduceEnemyEfficiency(double weight) : base(weight) { }

        public override double EvaluateStateValue(GameState state, GameState startingState)
        {
            double stateValue = 0;
            var units = team.State(startingState).units;
            for (int ii = 0; ii < units.Count; ++ii)
            {
                AITasks.StayEfficient.EvaluateUnitStateValue(
                    units[ii], state, startingState, ref stateValue, weight);
            }
            return stateValue;
        }
    }
}
