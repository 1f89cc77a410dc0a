/*
 * Switches a unit to the type AbilitySwitch returns for uparmour. The action serialises as code 19
 * with only the unit id and has no delay. Outside the deploy phase the switch uses up all steps
 * and action points. A deployed unit has its fog of war recomputed on its own hex from the
 * previous type to the new one.
 */
using System.Collections.Generic;

namespace ActionsNamespace
{
    public class UpArmourAction : Action
    {
        private int unitId;

        private UpArmourAction() : base(ActionIds.action_uparmour)
        {
            delay = 0.0f;
        }

        public UpArmourAction(int unitId) : this()
        {
            this.unitId = unitId;
        }

        public UpArmourAction(Unit unit) : this(unit.id)
        {
        }

        public override List<int> ToIntList()
        {
            var list = new List<int> {19, unitId};
            return list;
        }

        public override bool EquivalentTo(Action otherAction)
        {
            var action = otherAction as UpArmourAction;
            if (action == null) return false;

            return base.EquivalentTo(action) && unitId == action.unitId;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode()*397 ^ unitId;
        }

        public override bool Perform(GameState gameState, bool checkVisibility, Alliance visibilityAlliance)
        {
            bool hidden = false;

            Unit unit = App.game.scenario.GetUnitById(unitId, gameState);
            // The previous type must be read before SwitchTo so fog of war can compare the two
            // types.
            UnitType previousUnitType = unit.State(gameState).unitType;
            UnitType newUnitType = AbilitySwitch.GetSwitchUnitType(unit, AbilitySwitch.types.uparmour, gameState);

            unit.SwitchTo(newUnitType, gameState);
            // During the deploy phase the switch keeps the unit's steps and action points.
            if (!App.game.scenario.State(gameState).deployPhase)
            {
                unit.SetState(gameState).steps = 0;
                unit.SetState(gameState).ap = 0;
            }

            if (unit.IsDeployed(gameState))
            {
                if (checkVisibility)
                {
                    // The returned flag is true only when the unit is deployed on a hex visible to
                    // visibilityAlliance.
                    if (unit.State(gameState).hex.State(gameState).IsVisible(visibilityAlliance)) hidden = true;
                }
                GameLOS.FoWChange(unit.State(gameState).hex, unit.State(gameState).hex, unit,
                    newUnitType, previousUnitType, unit.alliance,
                    gameState);
            }

            if (!gameState.IsSimulated())
                GeneralUI.gameUI.OnUnitSwitchType(unit, newUnitType);

            GameTriggers.CheckTriggers(gameState);

            return hidden;
        }
    }
}
