/*
 * Takes a unit off the board in one of four ways chosen by removeType, and reports whether the
 * visibility alliance could see the unit's hex. The unit is held as an object, resolved from the
 * actual game state when built from an id. Perform reads and changes its state in whichever state
 * it is given. Only a visible kill in a real game plays the death animation and notifies the UI.
 */
using System.Collections.Generic;

namespace ActionsNamespace
{
    public class RemoveUnitAction : Action
    {
        protected int removeType;
        protected Unit unit;

        private RemoveUnitAction() : base(ActionIds.action_removeUnit)
        {
            delay = 0;
        }

        /// <summary>
        /// The id is resolved in the actual game state, not a simulated one.
        /// </summary>
        public RemoveUnitAction(int unitId, int removeType) : this(
            App.game.scenario.GetUnitById(unitId, App.game.actualGameState), removeType)
        {
        }

        public RemoveUnitAction(Unit unit, int removeType) : this()
        {
            this.unit = unit;
            this.removeType = removeType;
        }

        public override List<int> ToIntList()
        {
            var result = new List<int>(3);
            result.Add(43);
            result.Add(unit.id);
            result.Add(removeType);
            return result;
        }

        public override bool Perform(GameState gameState, bool checkVisibility, global::Alliance visibilityAlliance)
        {
            var isVisibleToAI = false;
            // Visibility is read before any removal step, from the hex the unit holds at that
            // point.
            if (checkVisibility && unit.State(gameState).hex.State(gameState).IsVisible(visibilityAlliance))
            {
                isVisibleToAI = true;
            }

            // Type 0 deals 100 damage, 1 removes, 2 undeploys and 3 exits. Any other value changes
            // nothing but still reports visibility.
            if (removeType == 0)
            {
                unit.Damage(100, gameState);
            }
            else if (removeType == 1)
            {
                unit.Remove(gameState);
            }
            else if (removeType == 2)
            {
                unit.Undeploy(gameState);
            }
            else if (removeType == 3)
            {
                unit.Exit(gameState);
            }

            if (!gameState.IsSimulated() && isVisibleToAI && removeType == 0)
            {
                // In this branch isVisibleToAI is true, so the hidden flag passed is false. The
                // death sequence is chained after the current one.
                Map.GetAnimationControl().SetAnimationSequence(AnimationControl.Types.die, !isVisibleToAI, unit, null,
                    Map.GetAnimationControl().currentSequence);
                GeneralUI.gameUI.OnUnitDeath(unit, unit.State(gameState).carriedBy, unit.State(gameState).hex);
            }

            return isVisibleToAI;
        }

        public override bool EquivalentTo(Action otherAction)
        {
            var removeUnit = otherAction as RemoveUnitAction;
            if (removeUnit == null)
                return false;

            // Units are compared with the static Equals, which treats two nulls as equal and a
            // single null as unequal.
            return base.EquivalentTo(removeUnit) &&
                   Equals(unit, removeUnit.unit) &&
                   removeType == removeUnit.removeType;
        }

        public override int GetHashCode()
        {
            var hashCode = base.GetHashCode();
            // A null unit contributes 0 before removeType is folded in.
            hashCode = (hashCode*397) ^ (unit != null ? unit.GetHashCode() : 0);
            hashCode = (hashCode*397) ^ removeType;
            return hashCode;
        }
    }
}
