/*
 * Penalises unspent movement points: each unit listed for the team in the starting state lowers
 * the value by its mp in the evaluated state multiplied by the weight.
 */
using System.Collections.Generic;
using AITasks;
public class MinimiseMp : SubTask
{
    public MinimiseMp(double weight) : base(weight)
    {
    }

    public override double EvaluateStateValue(GameState state, GameState startingState)
    {
        double localValue = 0.0;

        IList<Unit> units = this.team.State(startingState).units;
        for (int i = 0; i < units.Count; ++i)
        {
            localValue -= (units[i].State(state).mp * this.weight);
        }

        return localValue;
    }
}
