/*
 * An AI-only combined action that moves a unit to a hex and then launches a torpedo at a target
 * unit. On simulated states, Perform makes the move and launches only if the unit ended on that
 * hex with ap above 0, setting moveSucceeded either way. SplitIntoActions uses that flag to
 * include or drop the launch step. As a result, the split reflects the last Perform on this
 * instance, or both steps if Perform hasn't run.
 */
using System;
using System.Collections.Generic;

namespace ActionsNamespace
{
    public class MoveAndTorpedo : CombinedAction, ISingleUnitAction, ICausesDamage
    {
        private readonly Hex hex;
        /// <summary>
        /// The target is a unit rather than a hex, so the launch aims at whichever hex that unit
        /// occupies in the state it runs against.
        /// </summary>
        private readonly Unit target;
        private readonly Unit unit;
        private bool moveSucceeded = true;

        public MoveAndTorpedo(Unit unit, Hex hex, Unit target)
            : base(ActionIds.action_moveAndTorpedo)
        {
            this.unit = unit;
            this.hex = hex;
            this.target = target;
        }

        /// <summary>
        /// Resolves both the moving unit and the target unit through the actual game state, and the
        /// hex through the map.
        /// </summary>
        public MoveAndTorpedo(int unitId, int hexId, int targetId) : this(
            App.game.scenario.GetUnitById(unitId, App.game.actualGameState), Map.GetHexById(hexId), App.game.scenario.GetUnitById(targetId, App.game.actualGameState))
        {
        }

        public Unit GetUnit(GameState gameState)
        {
            return unit;
        }

        public override List<Action> SplitIntoActions(GameState gameState)
        {
            var actions = new List<Action>(2);
            actions.Add(new MoveUnitAction(unit, hex));
            if (moveSucceeded)
            {
                // The launch step is built from the same unit and target fields as the one Perform
                // runs.
                actions.Add(new TorpedoLaunchAction(unit, target));
            }

            return actions;
        }

        public override bool Perform(GameState gameState, bool checkVisibility = true, Alliance visibilityAlliance = null)
        {
            if (gameState.IsSimulated())
            {
                new MoveUnitAction(unit, hex).Perform(gameState, checkVisibility, visibilityAlliance);
                // The launch needs both conditions: the unit reached the hex and has ap greater
                // than 0 left after the move.
                if (unit.State(gameState).hex.id == hex.id && unit.State(gameState).ap > 0)
                {
                    moveSucceeded = true;
                    new TorpedoLaunchAction(unit, target).Perform(gameState, checkVisibility, visibilityAlliance);
                }
                else
                {
                    moveSucceeded = false;
                }
            }
            else
            {
                throw new Exception("MoveAndTorpedo is an AI only action.  It should never be performed on non simulated states");
            }
            // The method returns false on every path that doesn't throw.
            return false;
        }

        public Hex GetHex(GameState gameState)
        {
            return hex;
        }

        public Unit GetTarget(GameState gameState)
        {
            return target;
        }

        public override bool EquivalentTo(Action otherAction)
        {
            var moveAndTorpedo = otherAction as MoveAndTorpedo;
            if (moveAndTorpedo == null)
            {
                return false;
            }

            // Equivalence needs the same unit, destination hex and target unit.
            return base.EquivalentTo(moveAndTorpedo) && Equals(unit, moveAndTorpedo.unit) && Equals(hex, moveAndTorpedo.hex) && Equals(target, moveAndTorpedo.target);
        }

        public override int GetHashCode()
        {
            var hashCode = base.GetHashCode();
            hashCode = hashCode * 397 ^ (unit != null ? unit.GetHashCode() : 0);
            hashCode = hashCode * 397 ^ (hex != null ? hex.GetHashCode() : 0);
            hashCode = hashCode * 397 ^ (target != null ? target.GetHashCode() : 0);
            // The fields are folded in the order unit, hex, target, each as hash * 397 ^
            // fieldHash, with nulls contributing 0.
            return hashCode;
        }
    }
}
