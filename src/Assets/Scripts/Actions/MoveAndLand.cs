/*
 * An AI-only combined action that moves an aircraft unit to a hex and then lands it on landHex. On
 * simulated states, Perform makes the move and lands only if the unit reached that hex, writing
 * moveSucceeded on failure. SplitIntoActions reads moveSucceeded to decide whether to include the
 * landing step. Live states throw.
 */
using System;
using System.Collections.Generic;

namespace ActionsNamespace
{
    public class MoveAndLand : CombinedAction, ISingleUnitAction
    {
        private readonly Hex hex;
        private readonly Hex landHex;
        private readonly Unit unit;
        /// <summary>
        /// This field starts as true and is read by SplitIntoActions. Perform writes it only when
        /// the move fails, and it isn't part of equivalence or hashing.
        /// </summary>
        private bool moveSucceeded = true;

        public MoveAndLand(Unit unit, Hex hex, Hex landHex)
            : base(ActionIds.action_moveAndLand)
        {
            this.unit = unit;
            this.hex = hex;
            this.landHex = landHex;
        }

        public Unit GetUnit(GameState gameState)
        {
            return unit;
        }

        public override List<Action> SplitIntoActions(GameState gameState)
        {
            var actions = new List<Action>(2);
            // The move step is always returned, and the landing follows only while moveSucceeded
            // is true.
            actions.Add(new MoveUnitAction(unit, hex));
            if (moveSucceeded)
            {
                actions.Add(new AircraftLandingAction(unit, landHex));
            }

            return actions;
        }

        public override bool Perform(GameState gameState, bool checkVisibility = true, Alliance visibilityAlliance = null)
        {
            if (gameState.IsSimulated())
            {
                new MoveUnitAction(unit, hex).Perform(gameState, checkVisibility, visibilityAlliance);
                // Unlike MoveAndAttack, landing only needs the unit to be on the hex, with no
                // action-point check. This branch leaves moveSucceeded unchanged.
                if(unit.State(gameState).hex.id == hex.id)
                {
                    new AircraftLandingAction(unit, landHex).Perform(gameState, checkVisibility, visibilityAlliance);
                }
                else
                {
                    moveSucceeded = false;
                }
            }
            else
            {
                throw new Exception("MoveAndLand is an AI only action.  It should never be performed on non simulated states");
            }
            // The method returns false on every path that doesn't throw.
            return false;
        }

        public Hex GetHex(GameState gameState)
        {
            return hex;
        }

        public override bool EquivalentTo(Action otherAction)
        {
            var moveAndLand = otherAction as MoveAndLand;
            if (moveAndLand == null)
            {
                return false;
            }

            // landHex takes part in equivalence, so the same move with a different landing hex is
            // a different action.
            return base.EquivalentTo(moveAndLand) && Equals(unit, moveAndLand.unit) && Equals(hex, moveAndLand.hex) && Equals(landHex, moveAndLand.landHex);
        }

        public override int GetHashCode()
        {
            var hashCode = base.GetHashCode();
            hashCode = hashCode * 397 ^ (unit != null ? unit.GetHashCode() : 0);
            hashCode = hashCode * 397 ^ (hex != null ? hex.GetHashCode() : 0);
            hashCode = hashCode * 397 ^ (landHex != null ? landHex.GetHashCode() : 0);
            // The fields are folded in the order unit, hex, landHex, with nulls contributing 0.
            return hashCode;
        }
    }
}
