/*
 * Scores how well a team's units survive a simulated turn, and proposes repair actions.
 * EvaluateStateValue adds up a per-unit score for every unit listed in the starting state. Each
 * unit goes through the virtual EvaluateUnitStateValue, so subclasses can replace the per-unit
 * rule. The public static helpers let other tasks reuse the same strength curve, value multipliers
 * and death penalty. A repair heuristic is the score a unit would gain by returning to full
 * strength.
 */
using ActionsNamespace;
using UnityEngine;

namespace AITasks
{
    public class StayAlive : SubTask
    {
        protected readonly double deathPenaltyWeight;
        /// <summary>
        /// Hex distance to the nearest enemy beyond which repairs are offered. Naval repairs and
        /// wound repairs at 7 or fewer hexes are not proposed.
        /// </summary>
        private const int DistToEnemyWhereNoEmergencyRepair = 7;

        public StayAlive(double weight, double deathPenaltyWeight = 1d)
            : base(weight)
        {
            this.deathPenaltyWeight = deathPenaltyWeight;
        }

        public override void Initialise(GameState gameState)
        {
            // maxStrength is static, so the last Initialise call across all instances decides its
            // value. Base initialisation runs afterwards.
            maxStrength = App.unitStrengthMaxFactor[App.game.difficulty] * 100f;
            base.Initialise(gameState);
        }

        public override bool IsPossibleAction(Action action, GameState gameState, out double heuristic)
        {
            heuristic = 0.0;
            // Non-naval units may always repair. Naval units may repair only when the enemy is
            // more than DistToEnemyWhereNoEmergencyRepair hexes away.
            if (action.Type() == ActionIds.action_repair)
            {
                var repair = (ISingleUnitAction) action;
                var unit = repair.GetUnit(gameState);
                if (!unit.State(gameState).unitType.category.IsCategory(App.categories.naval) ||
                    unit.GetDistanceToEnemy(gameState) > DistToEnemyWhereNoEmergencyRepair)
                {
                    heuristic = GetRepairScoreImprovement(repair.GetUnit(gameState), gameState);
                    return true;
                }
            }

            // Wound repair is offered for any unit category, but only outside that enemy range.
            // Both cases return the full-repair gain as the heuristic.
            if (action.Type() == ActionIds.action_repairWounds)
            {
                var repair = (ISingleUnitAction) action;
                var unit = repair.GetUnit(gameState);
                if (unit.GetDistanceToEnemy(gameState) > DistToEnemyWhereNoEmergencyRepair)
                {
                    heuristic = GetRepairScoreImprovement(repair.GetUnit(gameState), gameState);
                    return true;
                }
            }

            return false;
        }

        public override double EvaluateStateValue(GameState state, GameState startingState)
        {
            var score = 0.0;
            // Units are taken from startingState, so a unit that died during the simulated turn is
            // still scored and receives the death penalty.
            var units = team.State(startingState).units;
            for (var i = 0; i < units.Count; i++)
                EvaluateUnitStateValue(units[i], state, startingState, ref score);
            return score;
        }

        protected virtual void EvaluateUnitStateValue(Unit unit, GameState state, GameState startingState,
            ref double score)
        {
            StaticEvaluateUnitStateValue(unit, state, startingState, ref score, weight, deathPenaltyWeight);
        }

        public static void StaticEvaluateUnitStateValue(Unit unit, GameState state, GameState startingState,
            ref double score, double weight, double deathPenaltyWeight)
        {
            var unitState = unit.State(state);
            // The cast requires state to be a SimulatedGameState. Ignored damage is added back, so
            // a unit counts as alive when only that damage takes it to zero.
            var strength = unitState.strength + ((SimulatedGameState) state).GetDamageToIgnore(unit);
            var aliveOrWasAlive = unit.IsAlive(state) || strength > 0;
            // Units deployed at either end of the turn are scored here. Units that are alive but
            // undeployed at both ends add nothing.
            var deployedOrWasDeployed = aliveOrWasAlive && (unit.IsDeployed(startingState) || unit.IsDeployed(state));
            if (deployedOrWasDeployed)
            {
                if (!DontMindIfIDie(unit, state))
                {
                    score += GetFriendlyStrengthScore(strength, weight, unit, state) *
                             GetFriendlyValueMultiplier(unit, state, unitState);
                    // An extra linear penalty applies below 30 strength. At strength 20 it removes
                    // (30 − 20) × weight / 15, about 0.67 × weight.
                    if (strength < 30)
                        score -= (30 - strength) * weight / 15.0;
                }

                // Units of class id 4 lose 0.2 × weight when their hex is adjacent to an enemy,
                // checked against startingState.
                if (DontGoAdjacent(unit, unitState, state) &&
                    ActionManager.IsHexAdjacentToEnemy(unitState.hex, unitState.unitType.@field, unit.alliance,
                        startingState))
                    score -= 0.2 * weight;
            }
            else if (!aliveOrWasAlive && !DontMindIfIDie(unit, state))
            {
                // A dead unit that isn't expendable loses 150 × deathPenaltyWeight × weight. It
                // loses a further 50 × weight when it was killed in its own alliance's phase.
                if (unitState.alliancePhaseKilledIn == unit.alliance.id)
                {
                    score -= 50 * weight;
                }

                score += GetPenaltyForDeath(deathPenaltyWeight) * weight;
            }
        }

        private static bool DontGoAdjacent(Unit unit, IReadOnlyUnitState unitState, GameState state)
        {
            return unitState.unitType.uClass.id == 4;
        }

        public static double GetPenaltyForDeath(double deathPenaltyWeight)
        {
            return -150.0 * deathPenaltyWeight;
        }

        protected double GetRepairScoreImprovement(Unit unit, GameState gameState)
        {
            var previousMaxStrength = 100.0;
            if (unit.alliance.control == AllianceControl.type.ai)
                previousMaxStrength = maxStrength;
            var unitState = unit.State(gameState);
            // The gain is the full-strength score minus the current score, times the value
            // multiplier. At strength 60 the current score is 0.84 × weight, so the gain is 0.16 ×
            // weight before the multiplier.
            return (GetFriendlyStrengthScore(100.0, weight, maxStrength) -
                    GetFriendlyStrengthScore(unitState.strength, weight, maxStrength)) *
                   GetFriendlyValueMultiplier(unit, gameState, unitState);
        }

        public static double GetFriendlyStrengthScore(Unit unit, GameState gameState, double weight)
        {
            return GetFriendlyStrengthScore(
                unit.State(gameState).strength + ((SimulatedGameState) gameState).GetDamageToIgnore(unit), weight, unit,
                gameState);
        }

        public static double GetFriendlyStrengthScore(double strength, double weight, Unit unit, GameState gameState)
        {
            var previousMaxStrength = 100.0;
            if (unit.alliance.control == AllianceControl.type.ai)
            {
                previousMaxStrength = maxStrength;
            }

            return GetFriendlyStrengthScore(strength, weight, previousMaxStrength);
        }

        public static double GetFriendlyStrengthScore(double strength, double weight, double maxStrength)
        {
            // Concave curve: strength 100 gives weight, 50 gives 0.75 × weight and 0 gives 0, so
            // each point lost counts more as strength drops.
            return (1 - (1 - strength / 100) * (1 - strength / 100)) * weight;
        }

        public static bool DontMindIfIDie(Unit unit, GameState gameState)
        {
            // Kamikaze and single-shot unit types are exempt from strength and death scoring.
            return unit.State(gameState).unitType.kamikaze || unit.State(gameState).unitType.singleShot;
        }

        public static double GetFriendlyValueMultiplier(Unit unit, GameState gameState, IReadOnlyUnitState unitState = null)
        {
            if (unitState == null)
                unitState = unit.State(gameState);
            var multiplier = 1.0;
            // Mines score zero, so keeping or losing them has no effect on the score.
            if (unitState.unitType.uClass.mines)
            {
                return 0.0;
            }

            // Only naval units can get a multiplier other than 1. Every other unit returns 1.0.
            if (unitState.unitType.category.IsCategory(App.categories.naval))
            {
                if (unitState.unitType.uClass.id == 10 ||
                    unitState.unitType.uClass.id == 13)
                {
                    multiplier = 10; //Major navy units are worth a lot
                }
                else if (KillEnemyWithTorpedoes.UnitIsCapitalShip(unitState.unitType))
                {
                    multiplier = 3.0;
                }
                else if (unitState.unitType.transportNaval || unitState.unitType.stats.costs[0] < 25)
                {
                    multiplier = 1.0;
                }
                else
                {
                    multiplier = 1.5;
                }
            }

            return multiplier;
        }

        /// <summary>
        /// Static and shared by all instances. Initialise writes it.
        /// </summary>
        private static double maxStrength = 100.0;
    }
} // namespace AITasks
