/*
 * An AI-only combined action that moves a unit to a hex and then attacks a target hex with a
 * special-attack value. On simulated states, Perform makes the move and attacks only if the unit
 * really ended on that hex with action points left, and records the outcome in moveSucceeded.
 * SplitIntoActions reads that flag to decide whether the attack step is included. This makes the
 * split depend on the last Perform call on the same instance, and before any Perform both steps
 * are returned.
 */
using System;
using System.Collections.Generic;

namespace ActionsNamespace
{
    public class MoveAndAttack : CombinedAction, ISingleUnitAction, ICausesDamage
    {
        private readonly Hex hex;
        private readonly int specialAttack;
        private readonly Hex targetHex;
        private readonly Unit unit;
        /// <summary>
        /// This field is shared state between Perform and SplitIntoActions, starts as true, and is
        /// left out of equivalence and hashing.
        /// </summary>
        private bool moveSucceeded = true;

        public MoveAndAttack(Unit unit, Hex hex, Hex targetHex, int specialAttack)
            : base(ActionIds.action_moveAndAttack)
        {
            this.unit = unit;
            this.hex = hex;
            this.targetHex = targetHex;
            this.specialAttack = specialAttack;
        }

        /// <summary>
        /// Resolves both hexes through the map and the unit through the actual game state.
        /// </summary>
        public MoveAndAttack(int unitId, int hexId, int targetHexId, int specialAttack) : this(
            App.game.scenario.GetUnitById(unitId, App.game.actualGameState), Map.GetHexById(hexId), Map.GetHexById(targetHexId),
            specialAttack)
        {
        }

        public Unit GetUnit(GameState gameState)
        {
            return unit;
        }

        /// <summary>
        /// The move step is always included, and the attack follows it only when the last simulated
        /// move succeeded.
        /// </summary>
        public override List<Action> SplitIntoActions(GameState gameState)
        {
            var actions = new List<Action>(2);
            actions.Add(new MoveUnitAction(unit, hex));
            if (moveSucceeded)
            {
                actions.Add(new AttackUnitAction(unit, targetHex, specialAttack));
            }

            return actions;
        }

        public override bool Perform(GameState gameState, bool checkVisibility = true, Alliance visibilityAlliance = null)
        {
            if (gameState.IsSimulated())
            {
                new MoveUnitAction(unit, hex).Perform(gameState, checkVisibility, visibilityAlliance);
                // The move counts as a failure if the unit stopped on another hex or has 0 ap
                // left; either way no attack is made.
                if (unit.State(gameState).hex.id == hex.id && unit.State(gameState).ap > 0)
                {
                    moveSucceeded = true;
                    new AttackUnitAction(unit, targetHex, specialAttack).Perform(gameState, checkVisibility, visibilityAlliance);
                }
                else
                {
                    moveSucceeded = false;
                }
            }
            else
            {
                throw new Exception("MoveAndAttack is an AI only action.  It should never be performed on non simulated states");
            }
            // The method returns false on every path that doesn't throw.
            return false;
        }

        public Hex GetHex(GameState gameState)
        {
            return hex;
        }

        public Hex GetTargetHex(GameState gameState)
        {
            return targetHex;
        }

        public int GetSpecialAttack(GameState gameState)
        {
            return specialAttack;
        }

        public override bool EquivalentTo(Action otherAction)
        {
            var moveAndAttack = otherAction as MoveAndAttack;
            if (moveAndAttack == null)
            {
                return false;
            }

            return base.EquivalentTo(moveAndAttack) && Equals(unit, moveAndAttack.unit) && Equals(hex, moveAndAttack.hex) && Equals(targetHex, moveAndAttack.targetHex) && specialAttack == moveAndAttack.specialAttack;
        }

        public override int GetHashCode()
        {
            var hashCode = base.GetHashCode();
            hashCode = hashCode * 397 ^ (unit != null ? unit.GetHashCode() : 0);
            hashCode = hashCode * 397 ^ (hex != null ? hex.GetHashCode() : 0);
            hashCode = hashCode * 397 ^ (targetHex != null ? targetHex.GetHashCode() : 0);
            // specialAttack is an int, so it is XORed in directly without a null check.
            hashCode = hashCode * 397 ^ specialAttack;
            return hashCode;
        }
    }
}
