/*
 * An AI anti-air attack by a unit on a hex. It is both serialized and performed by building a
 * fresh AttackUnitAction with special-attack value 4, so its recorded and applied effect is that
 * attack's. The target unit is found through AbilityAAFire for the stored unit and hex.
 */
using System.Collections.Generic;
using ActionsNamespace;

namespace ActionsNamespace
{
    public class AIAntiAirAttackAction : Action, ISingleUnitAction, IActionAffectsLastAction, ICausesDamage
    {
        protected Hex hex;
        protected Unit unit;

        /// <summary>
        /// The private constructor sets the action id and the delay, and the public constructor
        /// chains through it so both values are always set.
        /// </summary>
        AIAntiAirAttackAction()
            : base(ActionIds.action_ai_antiairattack)
        {
            delay = 4f;
        }

        public AIAntiAirAttackAction(Unit unit, Hex hex)
            : this()
        {
            this.unit = unit;
            this.hex = hex;
        }

        public Unit GetUnit(GameState gameState)
        {
            return unit;
        }

        public override List<int> ToIntList()
        {
            // The list is whatever AttackUnitAction produces for the same unit, hex and value 4,
            // not a layout specific to this class.
            return new AttackUnitAction(unit, hex, 4).ToIntList();
        }

        public override bool Perform(GameState gameState, bool checkVisibility = true, Alliance visibilityAlliance = null)
        {
            // The visibility arguments pass straight through, so the result is the attack's own
            // visibility result.
            return new AttackUnitAction(unit, hex, 4).Perform(gameState, checkVisibility, visibilityAlliance);
        }

        public Unit GetTargetUnit(GameState gameState)
        {
            return AbilityAAFire.GetValidTargetOnHex( GetUnit(gameState), GetHex(gameState), gameState, false);
        }

        public Hex GetHex(GameState gameState)
        {
            return hex;
        }

        public override bool EquivalentTo(Action otherAction)
        {
            var aiAntiAirAttackAction = otherAction as AIAntiAirAttackAction;
            if (aiAntiAirAttackAction == null)
            {
                return false;
            }

            // Both unit and hex must match, and static object.Equals treats two nulls as equal.
            return base.EquivalentTo(aiAntiAirAttackAction) && Equals(unit, aiAntiAirAttackAction.unit) && Equals(hex, aiAntiAirAttackAction.hex);
        }

        public override int GetHashCode()
        {
            var hashCode = base.GetHashCode();
            hashCode = hashCode * 397 ^ (unit != null ? unit.GetHashCode() : 0);
            hashCode = hashCode * 397 ^ (hex != null ? hex.GetHashCode() : 0);
            // Each field is folded in as hash * 397 ^ fieldHash, in the order unit then hex, with
            // nulls contributing 0.
            return hashCode;
        }
    }
}
