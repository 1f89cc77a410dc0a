using ActionsNamespace;
using AITasks;

namespace EnemyTasks
{
    /// <summary>
    /// Move units into place to allow the completion of attacks that cut off enemy supply paths.
    /// </summary>
    public class StayInSupply : AITasks.StayInSupply
    {
        public StayInSupply(double weight) : base(weight) { }

        public override double EvaluateStateValue(GameState state, GameState startingState)
        {
            return AITasks.CutEnemySupply.EvaluateStateValueStatic(state, startingState, weight, team);
        }

        protected override double GetTurnScoreImprovement(int startSupply, int endSupply)
        {
            return AITasks.CutEnemySupply.GetTurnScoreImprovementStatic(startSupply, endSupply, weight);
        }
    }
}
