/*
 * Adapts the survival scoring to aircraft that run out of fuel. Moves and landings by aircraft
 * with at most one fuel left are proposed, scored by the strength they would save. The per-unit
 * score subtracts the projected crash damage before applying the strength curve. Only the
 * four-argument IsPossibleAction is overridden, so landing replacements come only from that
 * overload. Calls through the three-argument overload get StayAlive's repair rules unchanged.
 */
using System.Collections.Generic;
using ActionsNamespace;

namespace AITasks
{
    public class StayAliveAir : StayAlive
    {
        public StayAliveAir(double weight, int deathPenaltyWeight = 1)
            : base(weight, deathPenaltyWeight)
        {
        }

        public override bool IsPossibleAction(Action action, GameState gameState, out double heuristic, out List<Action> replacement)
        {
            replacement = null;
            if (action.isAbstractSingleUnitMove())
            {
                var move = (AbstractSingleUnitMove) action;
                var unit = move.GetUnit(gameState);
                // Only a low-fuel aircraft whose move destination allows a landing qualifies. The
                // move is replaced by a combined MoveAndLand to the landing hex.
                if (GameSupplyAir.UnitIsAircraftWithFuel(unit, gameState) && unit.State(gameState).fuel <= 1)
                {
                    var hex = move.GetHex(gameState);
                    Hex landingHex;
                    if (AbilityLanding.CanUnitLandFromHex(unit, hex, gameState, out landingHex))
                    {
                        if (replacement == null)
                            replacement = new List<Action>();
                        replacement.Add(new MoveAndLand(unit, hex, landingHex));
                        heuristic = GetAircraftCrashHeuristic(unit, gameState);
                        return true;
                    }
                }
            }

            // Unlike StayAlive, repairs are offered here regardless of enemy distance.
            if (action.Type() == ActionIds.action_repair)
            {
                var repair = (RepairUnitAction) action;
                heuristic = GetRepairScoreImprovement(repair.GetUnit(gameState), gameState);
                return true;
            }

            if (action is AircraftLandingAction)
            {
                var landing = (AircraftLandingAction) action;
                var unit = landing.GetUnit(gameState);
                if (GameSupplyAir.UnitIsAircraftWithFuel(unit, gameState) && unit.State(gameState).fuel <= 1)
                {
                    heuristic = GetAircraftCrashHeuristic(unit, gameState);
                    return true;
                }
            }

            // Any other action falls to StayAlive's rules, and replacement stays null.
            return base.IsPossibleAction(action, gameState, out heuristic);
        }

        protected double GetAircraftCrashHeuristic(Unit unit, GameState gameState)
        {
            // Crash damage is divided by one plus the remaining fuel, so fuel 0 takes the full
            // damage and fuel 1 takes half. With 40 damage and fuel 1, the projected strength
            // drops by 20.
            return (GetFriendlyStrengthScore(unit, gameState, weight) -
                    GetFriendlyStrengthScore(
                        unit.State(gameState).strength - GameSupplyAir.GetAircraftFuelEmptyDamage(unit, gameState) /
                        (1 + unit.State(gameState).fuel),
                        weight, unit, gameState)) * GetFriendlyValueMultiplier(unit, gameState);
        }

        protected override void EvaluateUnitStateValue(Unit unit, GameState state, GameState startingState, ref double score)
        {
            var unitState = unit.State(state);
            var strength = unitState.strength;
            // Aircraft that are already refuelling are not charged the crash damage.
            if (GameSupplyAir.UnitIsAircraftWithFuel(unit, state) && !GameSupplyAir.AircraftRefueling(unit, state) &&
                unitState.fuel <= 1)
            {
                strength -= GameSupplyAir.GetAircraftFuelEmptyDamage(unit, state) / (1 + unitState.fuel);
            }

            // There is no deployment check, ignored damage or adjacency penalty here. The
            // low-strength penalty below 30 uses a divisor of 30, so strength 20 removes weight /
            // 3.
            if (unit.IsAlive(state) && strength > 0)
            {
                if (!DontMindIfIDie(unit, state))
                {
                    score += GetFriendlyStrengthScore(strength, weight, unit, state) *
                             GetFriendlyValueMultiplier(unit, state);
                    if (strength < 30)
                        score -= (30 - strength) * weight / 30.0;
                }
            }
            else if (unit.IsDead(state) || strength <= 0)
            {
                if (!DontMindIfIDie(unit, state))
                {
                    if (unitState.alliancePhaseKilledIn == unit.alliance.id)
                    {
                        score -= 50 * weight;
                    }

                    score += GetPenaltyForDeath(deathPenaltyWeight) * weight;
                }
            }
        }
    }
} // namespace AITasks
