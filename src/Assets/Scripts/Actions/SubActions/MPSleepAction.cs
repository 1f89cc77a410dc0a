/*
 * Sets a unit's sleep value through a small action that carries only the unit id, can be flattened
 * to ints, and compares and hashes by that id.
 */
using System.Collections.Generic;

namespace ActionsNamespace
{
    public class MPSleepAction : Action
    {
        private readonly int unitId;

        /// <summary>
        /// Both public constructors chain here, so the action id and zero delay are always set.
        /// </summary>
        private MPSleepAction() : base(ActionIds.action_mp_sleep)
        {
            delay = 0;
        }

        public MPSleepAction(int unitId) : this()
        {
            this.unitId = unitId;
        }

        public MPSleepAction(Unit unit) : this(unit.id)
        {
        }

        public override List<int> ToIntList()
        {
            // There are two entries: the fixed leading value 300, then the unit id.
            var result = new List<int>(2);
            result.Add(300);
            result.Add(unitId);
            return result;
        }

        public override bool Perform(GameState gameState, bool checkVisibility, global::Alliance visibilityAlliance)
        {
            // The unit is resolved in the supplied state, so simulated states get their own
            // change. Sleep is set to the literal 2, and the method always returns false.
            Unit unit = App.game.scenario.GetUnitById(unitId, gameState);
            unit.sleep = 2;
            return false;
        }

        public override bool EquivalentTo(Action otherAction)
        {
            var otherMPSleep = otherAction as MPSleepAction;
            if (otherMPSleep == null)
                return false;

            return base.EquivalentTo(otherMPSleep) &&
                   unitId == otherMPSleep.unitId;
        }

        public override int GetHashCode()
        {
            var hashCode = base.GetHashCode();
            // The unit id is folded in after the base hash, just as the fields are in the other
            // actions.
            hashCode = (hashCode*397) ^ unitId;
            return hashCode;
        }
    }
}
