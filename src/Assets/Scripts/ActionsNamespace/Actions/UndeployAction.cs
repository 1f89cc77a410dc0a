/*
 * Takes a unit off the map with Unit.Undeploy. Before undeploying, each cargo unit's command cost
 * is added back to its faction's command pool for that cargo's category. Only the unit id is
 * stored, and the unit is looked up in the given state when Perform runs. The action serialises as
 * code 32 with the unit id.
 */
using System.Collections.Generic;

namespace ActionsNamespace
{
    public class UndeployAction : Action
    {
        private readonly int unitId;

        private UndeployAction() : base(ActionIds.action_undeploy)
        {
            delay = 1.0f;
        }

        public UndeployAction(int unitId) : this()
        {
            this.unitId = unitId;
        }

        public UndeployAction(Unit unit) : this(unit.id)
        {
        }

        public override List<int> ToIntList()
        {
            var list = new List<int>(2) {32, unitId};
            return list;
        }

        public override bool Perform(GameState gameState, bool checkVisibility, Alliance visibilityAlliance)
        {
            Unit unit = App.game.scenario.GetUnitById(unitId, gameState);

            bool hidden = false;
            if (checkVisibility)
            {
                // Visibility is checked first, so it uses the hex the unit holds before Undeploy
                // runs.
                if (unit.IsDeployed(gameState))
                {
                    if (unit.State(gameState).hex.State(gameState).IsVisible(visibilityAlliance))
                    {
                        hidden = true;
                    }
                }
            }

            foreach (var cargo in unit.State(gameState).cargo)
            {
                // The command refund goes to the cargo's own faction and category, not the
                // carrier's.
                cargo.faction.SetState(gameState).command[cargo.State(gameState).unitType.category.id] +=
                    cargo.GetCommandCost(gameState);
            }
            unit.Undeploy(gameState);


            GameReactions.ClearReaction(gameState);

            GameTriggers.CheckTriggers(gameState);

            return hidden;
        }

        public override bool EquivalentTo(Action otherAction)
        {
            var action = otherAction as UndeployAction;
            if (action == null) return false;

            return base.EquivalentTo(action) && unitId == action.unitId;
        }

        public override int GetHashCode()
        {
            // The base hash is multiplied by 397 and xor-ed with the unit id.
            return base.GetHashCode()*397 ^ unitId;
        }
    }
}
