/*
 * A KillEnemy task that never proposes or accepts actions: both IsPossibleAction overloads return
 * false with a zero heuristic, and PreparePossibleActions does nothing. It contributes only
 * through inherited KillEnemy code, with the cross-team cooperation multiplier fixed at 1 and
 * strength scored by KillEnemy.GetEnemyStrengthScoreStatic at this task's weight.
 */
using AITasks;
using ActionsNamespace;
using System.Collections.Generic;

namespace EnemyTasks 
{
    /// <summary>
    /// Move units into place to allow the completion of beneficial attack moves.
    /// Stay alive.
    /// </summary>
    public class StayAlive : AITasks.KillEnemy
    {
        public StayAlive(double weight) : base(weight) { }

        /// <summary>
        /// Returns a fresh task of this subclass with the same weight and team.
        /// </summary>
        public override SubTask GetLocalCopy()
        {
            var newSubTask = new StayAlive(weight);
            newSubTask.SetTeam(team);
            return newSubTask;
        }

        public override bool IsPossibleAction(Action action, GameState gameState, out double heuristic)
        {
            heuristic = 0;
            return false;
        }
        public override bool IsPossibleAction(Action action, GameState gameState, out double heuristic,
            out List<Action> replacement)
        {
            heuristic = 0;
            replacement = null;
            return false;
        }
        public override void PreparePossibleActions(List<Action> actions, GameState gameState, Unit unit) { }

        protected override double GetCrossTeamCooperationMultiplier(Unit target, GameState gameState)
        {
            return 1;
        }

        protected override double GetEnemyStrengthScore(double strength, Unit target, GameState gameState)
        {
            return AITasks.KillEnemy.GetEnemyStrengthScoreStatic(strength, target, gameState, weight);
        }
    }
}
