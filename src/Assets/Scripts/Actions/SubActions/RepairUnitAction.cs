/*
 * Repairs one unit, looked up by id in a given game state, either as an elite or a normal repair
 * and optionally without charging resources. Perform gets cost and points from GameRepair and
 * charges the faction unless noCharge is set. It then moves the points from wounds to strength and
 * refreshes any carrying container. Outside the deploy phase it ends the unit's turn, and in a
 * non-simulated state it records auxiliary spending and notifies the UI before checking triggers.
 * ToIntList, EquivalentTo and GetHashCode all rely on the same three fields.
 */
using System;
using System.Collections.Generic;

namespace ActionsNamespace
{
    public class RepairUnitAction : Action, ISingleUnitAction
    {
        /// <summary>
        /// Kept as an int so ToIntList can emit it directly; Perform reads it back with
        /// Convert.ToBoolean, so any non-zero value means elite.
        /// </summary>
        private readonly int eliteInt;
        private readonly bool noCharge;
        private readonly int unitId;

        /// <summary>
        /// Every public constructor chains here, so each instance gets the repair action id and a
        /// delay of 1.
        /// </summary>
        private RepairUnitAction() : base(ActionIds.action_repair)
        {
            delay = 1;
        }

        public RepairUnitAction(int unitId, int eliteInt, bool noCharge) : this()
        {
            this.unitId = unitId;
            this.eliteInt = eliteInt;
            this.noCharge = noCharge;
        }

        public RepairUnitAction(Unit unit, bool elite, bool noCharge) : this(unit.id, Convert.ToInt32(elite), noCharge)
        {
        }

        public RepairUnitAction(Unit unit, bool elite) : this(unit.id, Convert.ToInt32(elite), false)
        {
        }

        public RepairUnitAction(int unitId, int eliteInt) : this(unitId, eliteInt, false)
        {
        }

        public Unit GetUnit(GameState gameState)
        {
            return App.game.scenario.GetUnitById(unitId, gameState);
        }

        public override List<int> ToIntList()
        {
            var result = new List<int>();

            // The leading 3 tags the list as this action kind, followed by unitId, eliteInt and
            // noCharge as 0 or 1, in that order.
            result.Add(3);
            result.Add(unitId);
            result.Add(eliteInt);
            result.Add(Convert.ToInt32(noCharge));

            return result;
        }

        public override bool Perform(GameState gameState, bool checkVisibility, global::Alliance visibilityAlliance)
        {
            var unit = App.game.scenario.GetUnitById(unitId, gameState);

            var elite = Convert.ToBoolean(eliteInt);

            var isVisibleToDefenderAlliance = false;

            // Visibility is only true when checking is requested and the deployed unit's hex is
            // visible to the given alliance; this becomes Perform's return value.
            if (checkVisibility && unit.IsDeployed(gameState) &&
                unit.State(gameState).hex.State(gameState).IsVisible(visibilityAlliance))
            {
                isVisibleToDefenderAlliance = true;
            }

            // Index 0 is the resource cost, which is charged and added to aux investments; index 1
            // is the points that are added to strength and taken from wounds.
            var costAndPoints = GameRepair.GetRepairCostAndPoints(unit, elite, gameState);

            if (!noCharge)
            {
                unit.faction.ConsumeResources(costAndPoints[0], gameState);
            }

            // Elite repair keeps the unit's experience, while a normal repair subtracts a loss
            // computed from the points restored.
            if (!elite)
            {
                unit.SetState(gameState).experience = unit.State(gameState).experience -
                                                      GameRepair.GetRepairExperienceLoss(unit, costAndPoints[1], false,
                                                          gameState);
            }

            // Captured before strength changes so the UI can show the difference afterwards.
            var oldVisualStrength = unit.GetVisualStrength(gameState);
            unit.SetState(gameState).strength = unit.State(gameState).strength + costAndPoints[1];

            unit.SetState(gameState).wounds = unit.State(gameState).wounds - costAndPoints[1];

            //Update container
            var container = unit.State(gameState).carriedBy;
            if (container != null)
            {
                AbilityStorage.UpdateContainer(container, gameState);
            }

            if (!App.game.scenario.State(gameState).deployPhase)
            {
                // Outside the deploy phase, a unit that is deployed or carried loses its remaining
                // steps and ap, so repairing uses up its turn.
                if (unit.IsDeployed(gameState) || unit.State(gameState).carriedBy != null)
                {
                    unit.SetState(gameState).steps = 0;
                    unit.SetState(gameState).ap = 0;
                }

                // Deployed units of category 1 that are not on a port hex also drop to efficiency
                // 30.
                if (unit.IsDeployed(gameState) && unit.State(gameState).unitType.category.id == 1 &&
                    (!unit.State(gameState).hex.GetTerrainTypeStats(gameState).port))
                {
                    unit.SetEfficiency(30, gameState);
                }
            }

            if (!gameState.IsSimulated())
            {
                // Units with core -1 add the repair cost to the faction's aux investments, but
                // only in a real game state.
                if (unit.core == -1)
                {
                    unit.faction.auxInvestements = unit.faction.auxInvestements + costAndPoints[0];
                }

                //display in the UI
                var increasedStrength = (unit.GetVisualStrength(gameState) - oldVisualStrength)*10;
                GeneralUI.gameUI.OnUnitRepair(unit, increasedStrength);
            }


            GameTriggers.CheckTriggers(gameState);

            return isVisibleToDefenderAlliance;
        }

        /// <summary>
        /// In a simulated state, returns false when the previous action was a single-unit move of
        /// this same unit; otherwise it returns true.
        /// </summary>
        public override bool IsAIPriority(GameState gameState)
        {
            if (gameState is SimulatedGameState)
            {
                var lastAction = ((SimulatedGameState) gameState).GetLastAction();
                if (lastAction != null && lastAction.isAbstractSingleUnitMove() &&
                    ((AbstractSingleUnitMove) lastAction).GetUnit(gameState).id == unitId)
                    return false;
            }
            return true;
        }

        public override bool EquivalentTo(Action otherAction)
        {
            var otherRepair = otherAction as RepairUnitAction;
            if (otherRepair == null)
                return false;

            // Two repairs are equivalent only when the base check passes and the unit, elite flag
            // and charge flag all match.
            return base.EquivalentTo(otherRepair) &&
                   unitId == otherRepair.unitId &&
                   eliteInt == otherRepair.eliteInt &&
                   noCharge == otherRepair.noCharge;
        }

        public override int GetHashCode()
        {
            var hashCode = base.GetHashCode();
            // The same fields used by EquivalentTo are mixed in with the usual 397
            // multiply-and-xor, so equivalent actions hash alike.
            hashCode = (hashCode*397) ^ unitId;
            hashCode = (hashCode*397) ^ eliteInt;
            hashCode = (hashCode*397) ^ noCharge.GetHashCode();
            return hashCode;
        }
    }
}
