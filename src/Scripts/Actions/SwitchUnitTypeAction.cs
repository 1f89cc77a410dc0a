/*
 * Switches a unit to another unit type. The stored switch kind decides what the change costs.
 * Outside the deploy phase, some kinds spend AP or steps, some halve MP, some refill counters and
 * some cost nothing. During the deploy phase the switch is free and all counters are refilled from
 * the new type. Before the switch, fog of war is updated for a deployed unit. Outside simulation,
 * a unit that ends on a hex the player cannot see is hidden.
 */
using System.Collections.Generic;

namespace ActionsNamespace
{
    public class SwitchUnitTypeAction : Action
    {
        /// <summary>
        /// Holds an AbilitySwitch.types value as an int, so it serializes as-is and is compared
        /// against cast enum values in Perform.
        /// </summary>
        private readonly int switchType;
        protected Unit unit;
        private readonly int unitTypeId;

        private SwitchUnitTypeAction() : base(ActionIds.action_switch)
        {
            delay = 0f;
        }

        public SwitchUnitTypeAction(Unit unit, int unitTypeId, int switchType) : this()
        {
            this.unit = unit;
            this.unitTypeId = unitTypeId;
            this.switchType = switchType;
        }

        public SwitchUnitTypeAction(int unitId, int unitTypeId, int switchType) : this(
            App.game.scenario.GetUnitById(unitId, App.game.actualGameState),
            unitTypeId,
            switchType)
        {
        }

        public SwitchUnitTypeAction(Unit unit, UnitType unitType, AbilitySwitch.types switchType) : this(unit, unitType.id,
                                                                                                         (int)switchType)
        {
        }

        public override List<int> ToIntList()
        {
            var values = new List<int>();
            // Layout is tag 2, unit id, target type id, switch kind, matching the int constructor.
            values.Add(2);
            values.Add(unit.id);
            values.Add(unitTypeId);
            values.Add(switchType);
            return values;
        }

        public Unit GetUnit(GameState gameState)
        {
            return unit;
        }

        public override bool Perform(GameState gameState, bool checkVisibility, Alliance visibilityAlliance)
        {
            UnitType newType = App.GetUnitTypeById(unitTypeId);
            bool returnValue = false;
            // Visibility is judged on the unit's hex before the switch, and only for a deployed
            // unit.
            if (checkVisibility && unit.IsDeployed(gameState) && unit.State(gameState).hex.State(gameState).IsVisible(visibilityAlliance)) returnValue = true;
            // Fog of war moves from the old type to the new type on the same hex; this is skipped
            // during the deploy phase and for undeployed units.
            if (unit.IsDeployed(gameState) && !App.game.scenario.State(gameState).deployPhase)
                GameLOS.FoWChange(unit.State(gameState).hex, unit.State(gameState).hex, unit, newType, unit.State(gameState).unitType, unit.alliance, gameState);

            unit.SwitchTo(newType, gameState);
            if (!App.game.scenario.State(gameState).deployPhase)
            {
                switch (switchType)
                {
                    // Supply, submerge and surface make the new type the unit's originalType and
                    // cost all AP.
                    case (int)AbilitySwitch.types.supply:
                        unit.SetState(gameState).originalType = newType;
                        unit.SetState(gameState).ap = 0;
                        break;
                    case (int)AbilitySwitch.types.submerge:
                        unit.SetState(gameState).originalType = newType;
                        unit.SetState(gameState).ap = 0;
                        break;
                    case (int)AbilitySwitch.types.surface:
                        unit.SetState(gameState).originalType = newType;
                        unit.SetState(gameState).ap = 0;
                        break;
                    // Radar, kamikaze, flight, support and radarbuilding switches leave every
                    // counter unchanged.
                    case (int)AbilitySwitch.types.radar:
                    {
                        break;
                    }
                    case (int)AbilitySwitch.types.kamikaze:
                    {
                        break;
                    }
                    case (int)AbilitySwitch.types.flight:
                    {
                        break;
                    }
                    case (int)AbilitySwitch.types.crashLand:
                        // MP becomes half of the new type's MP, rounded down; for example, 5
                        // becomes 2.
                        unit.SetState(gameState).mp = App.GetUnitTypeById(unitTypeId).stats.mp / 2;
                        break;
                    case (int)AbilitySwitch.types.makeWayAway:
                        unit.SetState(gameState).mp = App.GetUnitTypeById(unitTypeId).stats.mp / 2;
                        break;
                    // An upgrade refills steps, MP and AP for the new type only while the unit
                    // still has steps left.
                    case (int)AbilitySwitch.types.upgrade:
                        // keep the activations
                        if (unit.State(gameState).steps > 0)
                        {
                            unit.SetState(gameState).steps = App.GetUnitTypeById(unitTypeId).stats.GetSteps(unit, gameState);
                            unit.SetState(gameState).mp = GameMovement.GetUnitMaxMP(unit, gameState);
                            unit.SetState(gameState).ap = App.GetUnitTypeById(unitTypeId).stats.ap;
                        }
                        break;
                    case (int)AbilitySwitch.types.support:
                        break;
                    // Only counters that are still above zero are refilled, so an exhausted
                    // counter stays at zero.
                    case (int)AbilitySwitch.types.grantResupply:
                        // keep the activations
                        if (unit.State(gameState).mp > 0)
                        {
                            unit.SetState(gameState).mp = GameMovement.GetUnitMaxMP(unit, gameState);
                        }
                        if (unit.State(gameState).ap > 0)
                        {
                            unit.SetState(gameState).ap = App.GetUnitTypeById(unitTypeId).stats.ap;
                        }
                        break;
                    case (int)AbilitySwitch.types.radarbuilding:
                        break;
                    default:
                        // Any other switch kind costs the unit all its steps and AP.
                        unit.SetState(gameState).steps = 0;
                        unit.SetState(gameState).ap = 0;
                        break;
                }
            }
            else
            {
                // In the deploy phase, only these three kinds update originalType, and every kind
                // gets full counters below.
                switch (switchType)
                {
                    case (int)AbilitySwitch.types.supply:
                        unit.SetState(gameState).originalType = newType;
                        break;
                    case (int)AbilitySwitch.types.submerge:
                        unit.SetState(gameState).originalType = newType;
                        break;
                    case (int)AbilitySwitch.types.surface:
                        unit.SetState(gameState).originalType = newType;
                        break;
                }

                unit.SetState(gameState).steps = newType.stats.GetSteps(unit, gameState);
                unit.SetState(gameState).mp = newType.stats.mp;
                unit.SetState(gameState).ap = newType.stats.ap;
            }

            if (!gameState.IsSimulated())
            {
                GeneralUI.gameUI.OnUnitSwitchType(unit, newType);
                // Reads the unit's own state rather than gameState, and hides the model when its
                // hex is not visible to the player's alliance.
                if (unit.IsDeployed() && !unit.state.hex.state.IsVisible(App.game.scenario.playerAlliance))
                {
                    unit.visuals.SetAlpha(0f);
                    unit.unitObject.gameObject.SetActive(false);
                }
            }

            GameTriggers.CheckTriggers(gameState);
            return returnValue;
        }

        public override bool EquivalentTo(Action otherAction)
        {
            var action = otherAction as SwitchUnitTypeAction;
            if (action == null) return false;
            // All three of unit, target type and switch kind must match for equivalence.
            return base.EquivalentTo(action) && Equals(unit, action.unit) && unitTypeId == action.unitTypeId &&
                   switchType == action.switchType;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = base.GetHashCode();
                hashCode = (hashCode * 397) ^ (unit != null ? unit.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ unitTypeId;
                hashCode = (hashCode * 397) ^ switchType;
                return hashCode;
            }
        }
    }
}
