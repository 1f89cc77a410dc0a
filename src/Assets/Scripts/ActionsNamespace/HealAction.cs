/*
 * Heals a target unit by adding repair points to its strength, charges the acting unit's faction
 * the repair cost, and zeroes steps and action points on both units. Perform reports whether
 * either unit stands on a hex visible to the given alliance.
 */
using System;
using System.Collections.Generic;

namespace ActionsNamespace {
    public class HealAction : Action {

        /// <summary>
        /// Both constructors set this to 0, so the experience dilution below always runs.
        /// </summary>
        private readonly int eliteInt;

        private readonly int targetId;
        private readonly int unitId;

        private HealAction() : base(ActionIds.action_heal) {
            delay = 1.0f;
        }

        public HealAction(int unitId, int targetId) : this() {
            this.unitId = unitId;
            this.targetId = targetId;
            eliteInt = 0;
        }

        public HealAction(Unit unit, Unit target) : this(unit.id, target.id) {
        }


        public override List<int> ToIntList() {
            List<int> list = new List<int>();
            // Serialized as fixed tag 36, then unitId and targetId; eliteInt is not written.
            list.Add(36);
            list.Add(unitId);
            list.Add(targetId);
            return list;
        }

        public override bool Perform(GameState gameState, bool checkVisibility, Alliance visibilityAlliance) {
            var unit = App.game.scenario.GetUnitById(unitId, gameState);
            var target = App.game.scenario.GetUnitById(targetId, gameState);
            var elite = Convert.ToBoolean(eliteInt);

            var visible = false;
            // Without checkVisibility the result stays false; otherwise the acting unit's hex is
            // checked first, then the target's.
            if (checkVisibility) {
                if (unit.IsDeployed(gameState) && unit.State(gameState).hex.State(gameState).IsVisible(visibilityAlliance)) {
                    visible = true;
                } else if (target.IsDeployed(gameState) && target.State(gameState).hex.State(gameState).IsVisible(visibilityAlliance)) {
                    visible = true;
                }
            }

            // Read once, before any state change, and reused for strength, experience and the UI
            // callback.
            var repairPoints = AbilityHeal.GetRepairPoints(target, gameState);
            // heal efficiency penalty
            if (unit.State(gameState).unitType.category.id == 1) {
                unit.SetEfficiency(30, gameState);
                target.SetEfficiency(30, gameState);
            }
            unit.faction.ConsumeResources(AbilityHeal.GetRepairCost(target, gameState), gameState);


            if (!elite) {
                // Must run before the strength update, since it divides by old strength plus
                // repair: strength 6, experience 10 and repair 4 give 6*10/10 = 6.
                target.SetState(gameState).experience = target.State(gameState).strength * target.State(gameState).experience / (target.State(gameState).strength + repairPoints);
            }
            target.SetState(gameState).strength = target.State(gameState).strength + repairPoints;
            unit.SetState(gameState).steps = 0;
            unit.SetState(gameState).ap = 0;
            target.SetState(gameState).steps = 0;
            target.SetState(gameState).ap = 0;

            // Triggers fire only after strength and action points are updated.
            GameTriggers.CheckTriggers(gameState);

            // Simulated states skip the UI so lookahead leaves the screen unchanged.
            if (!gameState.IsSimulated()) {
                GeneralUI.gameUI.OnUnitRepair(target, unit, repairPoints);
            }

            return visible;
        }

        public override bool EquivalentTo(Action otherAction) {
            if (!(otherAction is HealAction otherHealAction)) {
                return false;
            }

            return base.EquivalentTo(otherAction) && unitId == otherHealAction.unitId &&
                   targetId == otherHealAction.targetId && eliteInt == otherHealAction.eliteInt;
        }

        public override int GetHashCode() {
            var result = base.GetHashCode();
            // Each field is folded in with multiplier 397, so swapping unitId and targetId changes
            // the hash.
            result = (result * 397) ^ unitId;
            result = (result * 397) ^ targetId;
            result = (result * 397) ^ eliteInt;
            return result;
        }
    }
}
