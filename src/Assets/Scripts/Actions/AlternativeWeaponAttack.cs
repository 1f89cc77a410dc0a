/*
 * An AI-only combined action that switches a unit to another unit type through a weapon switch and
 * then attacks a target hex with special-attack value 0. SplitIntoActions returns the same two
 * steps as separate actions. Perform runs them directly on simulated states and throws on live
 * ones. Perform always returns false.
 */
using System;
using System.Collections.Generic;

namespace ActionsNamespace
{
    public class AlternativeWeaponAttack : CombinedAction, ISingleUnitAction, ICausesDamage, IAttackAction
    {
        private readonly Hex targetHex;
        private readonly Unit unit;
        /// <summary>
        /// This is the unit type the unit switches to before attacking, and it is also used for
        /// target lookup.
        /// </summary>
        private readonly UnitType unitType;

        public AlternativeWeaponAttack(Unit unit, Hex targetHex, UnitType unitType)
            : base(ActionIds.action_ai_altweaponattack)
        {
            this.unit = unit;
            this.targetHex = targetHex;
            this.unitType = unitType;
        }

        public Unit GetUnit(GameState gameState)
        {
            return unit;
        }


        public override List<Action> SplitIntoActions(GameState gameState)
        {
            // The order matters: the switch comes first so the attack is made with the new type.
            var actions = new List<Action>(2);
            actions.Add(new SwitchUnitTypeAction(unit, unitType, AbilitySwitch.types.weapon));
            actions.Add(new AttackUnitAction(unit, targetHex, 0));

            return actions;
        }

        public override bool Perform(GameState gameState, bool checkVisibility = true, Alliance visibilityAlliance = null)
        {
            if (gameState.IsSimulated())
            {
                // The switch's and the attack's return values are discarded, and the method's
                // result stays false.
                new SwitchUnitTypeAction(unit, unitType, AbilitySwitch.types.weapon).Perform(gameState, checkVisibility, visibilityAlliance);
                new AttackUnitAction(unit, targetHex, 0).Perform(gameState, checkVisibility, visibilityAlliance);
            }
            else
            {
                // Live states must go through SplitIntoActions, because this path only throws.
                throw new Exception("AlternativeWeaponAttack is an AI only action.  It should never be performed on non simulated states");
            }
            return false;
        }

        public Hex GetHex(GameState gameState)
        {
            return targetHex;
        }

        public Unit GetTargetUnit(GameState gameState)
        {
            // Targeting uses the stored unitType rather than the unit's current type, measured
            // from the unit's current hex, so it gives the post-switch target before the switch is
            // applied.
            return GameTargetting.GetValidTargetOnHex(unit, unitType, targetHex, unit.State(gameState).hex, gameState);
        }

        public override bool EquivalentTo(Action otherAction)
        {
            var alternativeWeaponAttack = otherAction as AlternativeWeaponAttack;
            if (alternativeWeaponAttack == null)
            {
                return false;
            }

            // Two actions with the same unit and hex but different weapon types aren't equivalent.
            return base.EquivalentTo(alternativeWeaponAttack) && Equals(unit, alternativeWeaponAttack.unit) && Equals(targetHex, alternativeWeaponAttack.targetHex) && Equals(unitType, alternativeWeaponAttack.unitType);
        }

        public override int GetHashCode()
        {
            var hashCode = base.GetHashCode();
            hashCode = hashCode * 397 ^ (unit != null ? unit.GetHashCode() : 0);
            hashCode = hashCode * 397 ^ (targetHex != null ? targetHex.GetHashCode() : 0);
            hashCode = hashCode * 397 ^ (unitType != null ? unitType.GetHashCode() : 0);
            // The fields are folded in the order unit, targetHex, unitType, each as hash * 397 ^
            // fieldHash, with nulls contributing 0.
            return hashCode;
        }
    }
}
