/*
 * Reverses the base attack-positioning task: the attackers are the team's enemies, the targets are
 * this team's units, and heuristics are minimised, starting from positive infinity so that lower
 * values win. Strength and value scores come from StayAlive's friendly-side functions, and
 * EvaluateStateValue sums StayAlive's per-unit evaluation using deathPenaltyWeight.
 */
using AITasks;
using ActionsNamespace;
using System.Collections.Generic;

namespace EnemyTasks 
{
    /// <summary>
    /// Move units into place to allow the completion of beneficial attack moves.
    /// Kill enemy.
    /// </summary>
    public class KillEnemyFromLimitedPositions : AITasks.KillEnemyFromLimitedPositions
    {
        public KillEnemyFromLimitedPositions(double weight, double deathPenaltyWeight = 1) : base(weight)
        {
            this.deathPenaltyWeight = deathPenaltyWeight;
        }

        private readonly double deathPenaltyWeight;

        public override SubTask GetLocalCopy()
        {
            var newSubTask = new KillEnemyFromLimitedPositions(weight);
            newSubTask.SetTeam(team);
            // CopyInitialisation passes this instance's initialised data on to the copy.
            newSubTask.CopyInitialisation(ValidAttackPositions, UnitsInRangeOfOrigin, NearbyEnemies, OriginIds);
            return newSubTask;
        }

        public override IList<Unit> GetTeamUnits(GameState gameState)
        {
            return team.GetEnemies(gameState);
        }

        /// <summary>
        /// Only units of this team that StayAlive.DontMindIfIDie does not exempt can be targets,
        /// and the base checks then apply.
        /// </summary>
        public override bool IsValidTarget(Unit unit, GameState gameState)
        {
            if (!IsUnitTeamTarget(unit, gameState))
            {
                return false;
            }
            return base.IsValidTarget(unit, gameState);
        }

        protected override double HeuristicInitialiseValue()
        {
            return double.PositiveInfinity;
        }

        protected override bool ActionHeuristicIsBetter(double actionHeuristic, double bestHeuristic)
        {
            return actionHeuristic < bestHeuristic;
        }

        protected override double GetEnemyStrengthScore(double strength, Unit target, GameState gameState)
        {
            return AITasks.StayAlive.GetFriendlyStrengthScore(strength, weight, target, gameState);
        }

        protected override double GetEnemyValueMultiplierNotStatic(Unit unit, GameState gameState)
        {
            return AITasks.StayAlive.GetFriendlyValueMultiplier(unit, gameState);
        }

        protected bool IsUnitTeamTarget(Unit unit, GameState gameState)
        {
            return team.State(gameState).units.Contains(unit) && !AITasks.StayAlive.DontMindIfIDie(unit, gameState);
        }

        /// <summary>
        /// Returns 0 when DontMindIfIDie holds for unit. For target strength above 70, the result
        /// is the score change from strength to strength − 70 times the value multiplier, with −20
        /// added when less than 30 would remain: strength 90 leaves 20 and adds −20, while 100
        /// leaves 30 and adds nothing. At 70 or below, the death penalty is returned.
        /// </summary>
        protected override double GetAttackScoreHeuristicImprovement(Unit unit, Unit target, GameState gameState)
        {
            if (AITasks.StayAlive.DontMindIfIDie(unit, gameState)) return 0;
            double strength = target.State(gameState).strength;
            if (strength > 70)
            {
                double deathPenaltyAdjustment = 0;
                if (strength - 70 < 30) deathPenaltyAdjustment = -20;
                return deathPenaltyAdjustment + (GetEnemyStrengthScore(strength - 70, target, gameState) -
                    GetEnemyStrengthScore(strength, target, gameState)) * GetEnemyValueMultiplierNotStatic(target, gameState);
            }
            return AITasks.StayAlive.GetPenaltyForDeath(deathPenaltyWeight);
        }

        public override double EvaluateStateValue(GameState state, GameState startingState)
        {
            double stateValue = 0;
            var units = team.State(startingState).units;
            for (int ii = 0; ii < units.Count; ++ii)
            {
                // Accumulates into stateValue by reference for each unit of the team in the
                // starting state.
                AITasks.StayAlive.StaticEvaluateUnitStateValue(
                    units[ii], state, startingState, ref stateValue, weight, deathPenaltyWeight);
            }
            return stateValue;
        }
    }
}
