/*
 * Holds a state id and a delay, writes them out as an int list, and reports from Perform whether
 * the delay is still positive; equivalence and hashing both add the state id to the base
 * behaviour.
 */
using System.Collections.Generic;

namespace ActionsNamespace
{
    internal class UpdateSimulatedGameState : Action
    {
        /// <summary>
        /// Stays -1 unless the int-id constructor sets it.
        /// </summary>
        private readonly int stateId = -1;

        public UpdateSimulatedGameState(SimulatedGameState state, int delay)
            : base(ActionIds.action_update_simulated_state)
        {
            this.delay = delay;
        }

        public UpdateSimulatedGameState(int stateId, int delay) : base(ActionIds.action_update_simulated_state)
        {
            this.stateId = stateId;
            this.delay = delay;
        }

        public override List<int> ToIntList()
        {
            // Three entries: a fixed leading code, the state id, then the delay cast to int.
            var list = new List<int> {400, stateId, (int) delay};
            return list;
        }

        public override bool Perform(GameState gameState, bool checkVisibility, Alliance visibilityAlliance)
        {
            // Leaves gameState untouched; a delay of 0 or below gives false.
            if (delay > 0)
                return true;
            return false;
        }

        private bool Equals(GameState x, GameState y)
        {
            UnitStateRoughComparer unitComparer = new UnitStateRoughComparer();

            // Units come from the actual game state's scenario state, not from x or y; the first
            // rough mismatch gives false, and no units gives true.
            IList<Unit> unitsVal = App.game.scenario.State(App.game.actualGameState).units;
            for (int i = 0; i < unitsVal.Count; ++i)
                if (!unitComparer.Equals(unitsVal[i], x, y))
                    return false;
            return true;
        }

        public override bool EquivalentTo(Action otherAction)
        {
            var action = otherAction as UpdateSimulatedGameState;
            if (action == null) return false;

            // Actions of any other type are never equivalent.
            return base.EquivalentTo(action) && stateId == action.stateId;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode()*397 ^ stateId;
        }
    }
}
