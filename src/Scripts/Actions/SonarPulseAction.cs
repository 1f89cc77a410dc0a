/*
 * Makes a unit send out a sonar pulse. Perform clears the pending reaction and scans every hex
 * within range 2 of the unit. Each occupant that AbilitySonar allows to be attacked is revealed to
 * the pulsing unit's alliance and gets an anti-submarine reaction hex. The pulse costs the unit
 * all its steps and AP. When some target was revealed, the delay shown in the UI grows.
 */
using System.Collections.Generic;

namespace ActionsNamespace
{
    public class SonarPulseAction : Action, ISingleUnitAction
    {
        /// <summary>
        /// Held as a reference, so GetUnit returns it whatever state is passed in.
        /// </summary>
        protected Unit unit;

        private SonarPulseAction() : base(ActionIds.action_sonarPulse)
        {
            delay = 0f;
        }

        /// <summary>
        /// Ids are resolved against the actual game state at construction, not against the state
        /// later given to Perform.
        /// </summary>
        public SonarPulseAction(int unitId) : this(App.game.scenario.GetUnitById(unitId, App.game.actualGameState))
        {
        }

        public SonarPulseAction(Unit unit) : this()
        {
            this.unit = unit;
        }

        public Unit GetUnit(GameState gameState)
        {
            return unit;
        }

        public override List<int> ToIntList()
        {
            var values = new List<int>();
            values.Add(40);
            values.Add(unit.id);
            return values;
        }

        public override bool Perform(GameState gameState, bool checkVisibility, Alliance visibilityAlliance)
        {
            // Clears the old reaction first so that only this pulse's ASW reaction hexes remain.
            GameReactions.ClearReaction(gameState);

            bool revealSub = false;

            var hexes = Map.GetHexesInRange(unit.State(gameState).hex, 2);

            for (int i = 0; i < hexes.Count; i++)
            {
                // Only the first unit slot of each hex is examined.
                Unit targetUnit = hexes[i].State(gameState).units[0];

                if (targetUnit == null) continue;

                if (AbilitySonar.UnitCanBeAttackedAfterSonar(targetUnit, unit, gameState))
                {
                    revealSub = true;

                    GameLOS.RevealUnit(targetUnit, unit.faction.alliance, gameState);

                    // The reaction hex is the target's current hex, owned by the pulsing unit.
                    GameReactions.AddReactionHex(ReactionNamespace.type.asw, unit, targetUnit.State(gameState).hex, gameState);
                }
            }

            // A pulse uses up the unit's activation whether or not anything was found.
            unit.SetState(gameState).steps = 0;
            unit.SetState(gameState).ap = 0;
            GameTriggers.CheckTriggers(gameState, Trigger.events.move);
            if (!gameState.IsSimulated())
            {
                // The delay stays 0 unless a target was revealed, and is then 1.
                SetDelay(revealSub);
                GeneralUI.gameUI.OnSonarPulse(unit);
            }
            // True only when visibility is checked and the pulsing unit is visible to the given
            // alliance.
            if (checkVisibility && GameLOS.IsUnitVisible(unit, visibilityAlliance, gameState)) return true;

            return false;
        }

        private void SetDelay(bool revealSub)
        {
            if (revealSub)
            {
                delay = 1f;
            }
        }

        public override bool EquivalentTo(Action otherAction)
        {
            var action = otherAction as SonarPulseAction;
            if (action == null) return false;
            return base.EquivalentTo(action) && Equals(unit, action.unit);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = base.GetHashCode();
                hashCode = (hashCode * 397) ^ (unit != null ? unit.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
