/*
 * Scores the efficiency of a team's units after a simulated turn, and never proposes actions. Each
 * unit that is alive, or whose type is exempt from survival scoring, adds a concave score. The
 * score uses its efficiency plus the recovery that land units could gain, and it is doubled when
 * the unit started the turn below 80 efficiency.
 */
using ActionsNamespace;

namespace AITasks
{
    public class StayEfficient : SubTask
    {
        public StayEfficient(double weight)
            : base(weight)
        {
        }

        public override bool IsPossibleAction(Action action, GameState gameState, out double heuristic)
        {
            heuristic = 0.0;
            return false;
        }

        public override double EvaluateStateValue(GameState state, GameState startingState)
        {
            var score = 0.0;
            var units = team.State(startingState).units;
            for (var i = 0; i < units.Count; i++)
                EvaluateUnitStateValue(units[i], state, startingState, ref score, weight);
            return score;
        }

        public static void EvaluateUnitStateValue(Unit unit, GameState state, GameState startingState, ref double score,
            double weight)
        {
            if (unit.IsAlive(state) || StayAlive.DontMindIfIDie(unit, state))
            {
                score += GetFriendlyEfficiencyScore(unit, state, startingState, weight);
            }
        }

        public static double GetFriendlyEfficiencyScore(Unit unit, GameState state, GameState startingState, double weight)
        {
            // Recovery is added only for land units; every other category gets 0.
            var efficiency = unit.State(state).efficiency + UnitEfficiencyRecovery(unit, state);
            // Doubling makes worn units count more. Efficiency 50 scores 0.75 × weight, or 1.5 ×
            // weight when the starting efficiency was below 80.
            if (unit.State(startingState).efficiency < 80)
                return GetFriendlyEfficiencyScore(efficiency, weight) * 2.0;
            return GetFriendlyEfficiencyScore(efficiency, weight);
        }

        public static double GetFriendlyEfficiencyScore(double efficiency, double weight)
        {
            // Uses the same curve as StayAlive's strength score: 100 gives weight and 0 gives 0.
            return (1 - (1 - efficiency / 100) * (1 - efficiency / 100)) * weight;
        }

        public static int UnitEfficiencyRecovery(Unit unit, GameState gameState)
        {
            if (unit.State(gameState).unitType.category.IsCategory(App.categories.land))
                return GameEfficiency.GetPotentialEfficiencyRecovery(unit, unit.WillBeIdle(gameState), gameState);
            return 0;
        }
    } // class StayEfficient
} // namespace AITasks
