/*
 * Replaces a unit's base and transport types by id. It charges the upgrade cost and refills
 * strength only when the faction can afford it. The order is: cost check, AssignTransport, fog
 * update and SwitchTo unless the unit is in naval transport form, container refresh on any
 * carrier, then setting originalType. Outside the deploy phase, a unit that is deployed or carried
 * by a deployed unit is left with no steps or AP. A deployed unit's command points are then
 * rebalanced. The action serialises as its id followed by the three ids.
 */
using System.Collections.Generic;

namespace ActionsNamespace
{
    public class UpgradeUnitAction : Action
    {
        private readonly int transportTypeId;
        private readonly int unitId;
        private readonly int unitTypeId;

        private UpgradeUnitAction() : base(ActionIds.action_upgrade)
        {
            delay = 0.0f;
        }

        public UpgradeUnitAction(int unitId, int unitTypeId, int transportTypeId) : this()
        {
            this.unitId = unitId;
            this.unitTypeId = unitTypeId;
            this.transportTypeId = transportTypeId;
        }

        public UpgradeUnitAction(Unit unit, UnitType unitType, UnitType transportType)
            : this(unit.id, unitType.id, transportType.id)
        {
        }

        public override List<int> ToIntList()
        {
            var list = new List<int> {(int) id, unitId, unitTypeId, transportTypeId};
            return list;
        }

        public override bool Perform(GameState gameState, bool checkVisibility, Alliance visibilityAlliance)
        {
            Unit unit = App.game.scenario.GetUnitById(unitId, gameState);
            // Old base and transport types are captured before any change, because the command
            // refund below is based on them.
            UnitType oldUnitType = unit.GetNonTransportType(gameState);
            UnitType newUnitType = App.GetUnitTypeById(unitTypeId);
            UnitType oldTransportUnitType = unit.State(gameState).transportOrganic;
            UnitType newTransportUnitType = App.GetUnitTypeById(transportTypeId);
            bool hidden = false;

            if (checkVisibility)
            {
                if (unit.IsDeployed(gameState))
                {
                    if (unit.State(gameState).hex.State(gameState).IsVisible(visibilityAlliance))
                    {
                        hidden = true;
                    }
                }
            }

            // The type changes below happen either way; only the payment and the refill to the
            // alliance's maximum strength depend on this check.
            if (unit.faction.CanAfford(GameProduction.GetUpgradeCost(unit, newUnitType, newTransportUnitType, gameState), gameState))
            {
                unit.faction.ConsumeResources(GameProduction.GetUpgradeCost(unit, newUnitType, newTransportUnitType, gameState), gameState);
                unit.SetState(gameState).strength = unit.faction.alliance.GetMaxUnitStrength();
            }
            unit.AssignTransport(newTransportUnitType, gameState);


            // A unit currently in naval transport form keeps that form; only its transport and
            // originalType are updated.
            if (!unit.State(gameState).unitType.transportNaval)
            {
                if (unit.IsDeployed(gameState))
                {
                    // Fog is recomputed before SwitchTo, so the current type is passed as the
                    // previous one.
                    GameLOS.FoWChange(unit.State(gameState).hex, unit.State(gameState).hex, unit, newUnitType,
                        unit.State(gameState).unitType,
                        unit.alliance, gameState);
                }

                unit.SwitchTo(newUnitType, gameState);
            }

            Unit transportUnit = unit.State(gameState).carriedBy;
            // A carrier's container is updated because the carried unit's types just changed.
            if (transportUnit != null)
                AbilityStorage.UpdateContainer(transportUnit, gameState);

            unit.SetState(gameState).originalType = newUnitType;

            if (!App.game.scenario.State(gameState).deployPhase)
            {
                if (unit.IsDeployed(gameState)
                    || (unit.State(gameState).carriedBy != null
                        && unit.State(gameState).carriedBy.IsDeployed(gameState)))
                {
                    unit.SetState(gameState).steps = 0;
                    unit.SetState(gameState).ap = 0;
                }
            }

            if (unit.IsDeployed(gameState))
            {
                // Refund the old base type's supply in its own category, and the old transport's
                // if there was one. Then charge the unit's current command cost to the new type's
                // category. Example: old type supplying 3 and a new cost of 4 in the same category
                // leave it 1 lower.
                unit.faction.SetState(gameState).command[oldUnitType.category.id] +=
                    oldUnitType.stats.supply[oldUnitType.category.id];
                if (oldTransportUnitType != null)
                {
                    unit.faction.SetState(gameState).command[oldTransportUnitType.category.id] +=
                        oldTransportUnitType.stats.supply[oldTransportUnitType.category.id];
                }
                unit.faction.SetState(gameState).command[newUnitType.category.id] -=
                    unit.GetCommandCost(gameState);
            }

            // UI Changes
            GameTriggers.CheckTriggers(gameState, Trigger.events.build);
            if (!gameState.IsSimulated())
            {
                GeneralUI.gameUI.OnUnitUpgrade(unit);
                // The UI is told command points changed, with 0 passed as the amount.
                GeneralUI.gameUI.OnCommandPointsChange(unit.faction, 0);
            }

            return hidden;
        }

        public override bool EquivalentTo(Action otherAction)
        {
            var action = otherAction as UpgradeUnitAction;
            if (action == null) return false;

            return base.EquivalentTo(action) && unitId == action.unitId && unitTypeId == action.unitTypeId &&
                   transportTypeId == action.transportTypeId;
        }

        public override int GetHashCode()
        {
            int hashCode = base.GetHashCode();
            // Each of the three ids is folded into the hash with the multiply-by-397-and-xor
            // pattern.
            hashCode = (hashCode*397) ^ unitId;
            hashCode = (hashCode*397) ^ unitTypeId;
            hashCode = (hashCode*397) ^ transportTypeId;
            return hashCode;
        }
    }
}
