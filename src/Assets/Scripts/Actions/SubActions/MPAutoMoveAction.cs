/*
 * Records a request that a unit should head for a destination hex. It holds only the two ids, so
 * it can be flattened to ints and rebuilt. Performing it resolves both ids and stores the hex as
 * the unit's destination. The unit does not move.
 */
using System.Collections.Generic;

namespace ActionsNamespace
{
    public class MPAutoMoveAction : Action
    {
        private readonly int destinationId;
        private readonly int unitId;

        /// <summary>
        /// Both public constructors chain here, so the action id and a zero delay are set once for
        /// every instance.
        /// </summary>
        private MPAutoMoveAction() : base(ActionIds.action_mp_automove)
        {
            delay = 0;
        }

        public MPAutoMoveAction(int unitId, int destinationId) : this()
        {
            this.unitId = unitId;
            this.destinationId = destinationId;
        }

        public MPAutoMoveAction(Unit unit, Hex destintation) : this(unit.id, destintation.id)
        {
        }

        public override List<int> ToIntList()
        {
            // The layout is the fixed leading value 301, then the unit id, then the destination
            // id, which matches the capacity of three.
            var result = new List<int>(3);
            result.Add(301);
            result.Add(unitId);
            result.Add(destinationId);
            return result;
        }

        public override bool Perform(GameState gameState, bool checkVisibility, global::Alliance visibilityAlliance)
        {
            // The unit is looked up in the supplied state, so a simulated state gets its own
            // change. The hex comes from the map by id alone. The method always returns false,
            // whereas the move actions return whether the defender saw them.
            Unit unit = App.game.scenario.GetUnitById(unitId, gameState);
            Hex dest = Map.GetHexById(destinationId);
            unit.destination = dest;
            return false;
        }

        public override bool EquivalentTo(Action otherAction)
        {
            var otherMPAutoMove = otherAction as MPAutoMoveAction;
            // The as-cast yields null for other action types and for a null argument, so either
            // case is simply not equivalent.
            if (otherMPAutoMove == null)
                return false;

            return base.EquivalentTo(otherMPAutoMove) &&
                   destinationId == otherMPAutoMove.destinationId &&
                   unitId == otherMPAutoMove.unitId;
        }

        public override int GetHashCode()
        {
            var hashCode = base.GetHashCode();
            // Each field is folded in as hash*397 XOR field. For example, a base hash of 1 and a
            // destination of 5 give 397 ^ 5 = 392.
            hashCode = (hashCode*397) ^ destinationId;
            hashCode = (hashCode*397) ^ unitId;
            return hashCode;
        }
    }
}
