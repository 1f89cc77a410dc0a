/*
 * Repairs wounds on one unit, looked up by id. GameRepairWounds supplies the cost and points, and
 * the cost is always charged. The points are moved from wounds to strength, and any carrying
 * container is refreshed. Outside the deploy phase the unit's ap is zeroed and its efficiency set
 * to 30, whatever its position or category. Real game states also record auxiliary spending and
 * show the raw points in the UI before triggers run.
 */
using System.Collections.Generic;

namespace ActionsNamespace
{
    public class RepairWoundsAction : Action, ISingleUnitAction
    {
        private readonly int unitId;

        /// <summary>
        /// Every public constructor chains here, so each instance gets the repair-wounds action id
        /// and a delay of 1.
        /// </summary>
        private RepairWoundsAction() : base(ActionIds.action_repairWounds)
        {
            delay = 1;
        }

        public RepairWoundsAction(int unitId) : this()
        {
            this.unitId = unitId;
        }

        public RepairWoundsAction(Unit unit) : this(unit.id)
        {
        }

        public Unit GetUnit(GameState gameState)
        {
            return App.game.scenario.GetUnitById(unitId, gameState);
        }

        public override List<int> ToIntList()
        {
            var result = new List<int>();
            // The 35 tag identifies this action kind; only unitId follows, since this action has
            // no other fields.
            result.Add(35);
            result.Add(unitId);
            return result;
        }

        public override bool Perform(GameState gameState, bool checkVisibility, global::Alliance visibilityAlliance)
        {
            var unit = App.game.scenario.GetUnitById(unitId, gameState);

            var isVisibleToAI = false;

            // True only when checking is requested and the deployed unit stands on a hex visible
            // to the given alliance.
            if (checkVisibility && unit.IsDeployed(gameState) &&
                unit.State(gameState).hex.State(gameState).IsVisible(visibilityAlliance))
            {
                isVisibleToAI = true;
            }

            // Index 0 is the resource cost; index 1 is the points taken from wounds and added to
            // strength.
            var costAndPoints = GameRepairWounds.GetRepairCostAndPoints(unit, gameState);

            //Charging resources
            unit.faction.ConsumeResources(costAndPoints[0], gameState);

            unit.SetState(gameState).wounds = unit.State(gameState).wounds - costAndPoints[1];
            unit.SetState(gameState).strength = (unit.State(gameState).strength + costAndPoints[1]);

            //Update container
            var container = unit.State(gameState).carriedBy;
            if (container != null)
            {
                AbilityStorage.UpdateContainer(container, gameState);
            }

            // Unlike RepairUnitAction, this zeroes ap without checking whether the unit is
            // deployed or carried, and sets efficiency 30 regardless of category or port.
            if (!App.game.scenario.State(gameState).deployPhase)
            {
                unit.SetState(gameState).ap = 0;
                unit.SetEfficiency(30, gameState);
            }

            if (!gameState.IsSimulated())
            {
                // Only units with core -1 count toward the faction's aux investments, and only
                // outside simulation.
                if (unit.core == -1)
                {
                    unit.faction.auxInvestements = unit.faction.auxInvestements + costAndPoints[0];
                }

                //display in the UI
                GeneralUI.gameUI.OnUnitRepairWounds(unit, costAndPoints[1]);
            }

            GameTriggers.CheckTriggers(gameState);
            return isVisibleToAI;
        }

        /// <summary>
        /// Returns false in a simulated state when the last action moved this same unit as a
        /// single-unit move; otherwise it returns true.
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
            var otherRepairWounds = otherAction as RepairWoundsAction;
            if (otherRepairWounds == null)
                return false;

            // Equivalence depends only on the base check and unitId, matching the single field
            // hashed below.
            return base.EquivalentTo(otherRepairWounds) &&
                   unitId == otherRepairWounds.unitId;
        }

        public override int GetHashCode()
        {
            var hashCode = base.GetHashCode();
            hashCode = (hashCode*397) ^ unitId;
            return hashCode;
        }
    }
}
