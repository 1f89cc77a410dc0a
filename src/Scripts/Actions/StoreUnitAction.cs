/*
 * Loads a unit into a carrier. Perform links the unit and the carrier in both directions and takes
 * the unit off the map. Outside the deploy phase, both units' steps and AP drop to zero. The
 * action counts as visible when the hex the unit left can be seen by the given alliance. ToIntList
 * writes tag 34 and then the unit and carrier ids, the same order as the int constructor.
 */
using System.Collections.Generic;

namespace ActionsNamespace
{
    public class StoreUnitAction : Action
    {
        private readonly Unit carrier;
        private readonly Unit unit;

        private StoreUnitAction() : base(ActionIds.action_storeInside)
        {
            // A fixed one-unit delay; Perform never changes it.
            delay = 1f;
        }

        public StoreUnitAction(int unitId, int carrierId)
            : this(
                App.game.scenario.GetUnitById(unitId, App.game.actualGameState),
                App.game.scenario.GetUnitById(carrierId, App.game.actualGameState))
        {
        }

        public StoreUnitAction(Unit unit, Unit carrier) : this()
        {
            this.unit = unit;
            this.carrier = carrier;
        }

        public override List<int> ToIntList()
        {
            var values = new List<int>(3);
            values.Add(34);
            values.Add(unit.id);
            values.Add(carrier.id);
            return values;
        }

        public override bool Perform(GameState gameState, bool checkVisibility, Alliance visibilityAlliance)
        {
            // Both sides of the link are set: the unit points to its carrier and the carrier lists
            // the unit as cargo.
            unit.SetState(gameState).carriedBy = carrier;
            carrier.SetState(gameState).cargo.Add(unit);

            // During the deploy phase, storing is free and neither unit loses steps or AP.
            if (!App.game.scenario.State(gameState).deployPhase)
            {
                unit.SetState(gameState).steps = 0;
                unit.SetState(gameState).ap = 0;
                carrier.SetState(gameState).steps = 0;
                carrier.SetState(gameState).ap = 0;
            }

            // The visibility test below reads the unit's prevHex after this call, so it judges the
            // hex the unit left.
            unit.Undeploy(gameState);

            bool returnValue = false;
            if (checkVisibility && unit.State(gameState).prevHex.State(gameState).IsVisible(visibilityAlliance)) returnValue = true;

            // Clears reactions after the move so no reaction stays tied to the unit's old
            // position.
            GameReactions.ClearReaction(gameState);
            if (!gameState.IsSimulated())
            {
                GeneralUI.gameUI.OnUnitStorage(unit, carrier);
            }
            // Fired as a move event, so triggers watching movement see the unit leave its hex.
            GameTriggers.CheckTriggers(gameState, Trigger.events.move);

            return returnValue;
        }

        public Unit GetUnit(GameState gameState)
        {
            return unit;
        }

        public Unit GetCarrier(GameState gameState)
        {
            return carrier;
        }

        public override bool EquivalentTo(Action otherAction)
        {
            var action = otherAction as StoreUnitAction;
            if (action == null) return false;
            return base.EquivalentTo(action) && Equals(unit, action.unit) && Equals(carrier, action.carrier);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = base.GetHashCode();
                hashCode = (hashCode * 397) ^ (unit != null ? unit.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (carrier != null ? carrier.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
