/*
 * Narrows the class-filtered limited-positions task to torpedo attacks: targets are the units a
 * torpedo from a given hex can reach, and each attack becomes a move followed by a torpedo.
 * Initialise and PreparePossibleActions both first recompute whether any team unit can fire a
 * torpedo, and skip their work otherwise. The task adds nothing to state evaluation or closing
 * actions.
 */
using System;
using System.Collections.Generic;
using ActionsNamespace;
using Action = ActionsNamespace.Action;

namespace AITasks
{
    public class KillEnemyOfClassFromLimitedPositionsWithTorpedoes : KillEnemyOfClassFromLimitedPositions
    {
        protected bool teamHasTorpedoes = true;
        public KillEnemyOfClassFromLimitedPositionsWithTorpedoes(double weight, int memoryLength, List<int> types) : base(weight, memoryLength, types)
        {
        }

        public KillEnemyOfClassFromLimitedPositionsWithTorpedoes(double weight, bool hasTorpedoes, int memoryLength, List<int> types) : this(weight, memoryLength, types)
        {
            // Kept only until DoesTeamHaveTorpedoes, which overwrites it.
            this.teamHasTorpedoes = hasTorpedoes;
        }

        // constructor with default memoryLength of 2
        public KillEnemyOfClassFromLimitedPositionsWithTorpedoes(double weight, List<int> types) : this(weight, 2, types)
        {
        }

        public override SubTask GetLocalCopy()
        {
            // The types list is passed by reference, so adding or removing a class through the
            // copy also changes this task.
            KillEnemyOfClassFromLimitedPositionsWithTorpedoes task = new KillEnemyOfClassFromLimitedPositionsWithTorpedoes(this.weight, this.teamHasTorpedoes, this.memoryLength, this.types);
            task.SetTeam(this.team);

            task.CopyInitialisation(this.ValidAttackPositions, this.UnitsInRangeOfOrigin, this.NearbyEnemies, this.OriginIds);

            return task;
        }

        // get targets based on being able to fire torpedoes
        public override List<Unit> GetTargets(Unit unit, GameState gameState, Hex hex)
        {
            return AbilityTorpedo.GetTargetUnitsWithChecks(unit, gameState, hex, true);
        }

        public override Action GetMoveAndAttack(Unit unit, Hex hex, Hex targetHex, Unit targetUnit, GameState gameState)
        {
            // The target hex is ignored; the action needs only the mover, the firing hex and the
            // target unit.
            return new MoveAndTorpedo(unit, hex, targetUnit);
        }

        public override void Initialise(GameState gameState)
        {
            if (DoesTeamHaveTorpedoes(gameState))
            {
                base.Initialise(gameState);
            }
        }

        public override void PreparePossibleActions(List<Action> actions, GameState gameState, Unit unit)
        {
            if (DoesTeamHaveTorpedoes(gameState))
            {
                base.PreparePossibleActions(actions, gameState, unit);
            }
            else
            {
                // Resetting to an empty map stops attack positions from an earlier call from
                // surviving once no unit can fire.
                ValidAttackPositions = new Dictionary<int, int>();
            }
        }

        public bool DoesTeamHaveTorpedoes(GameState gameState)
        {
            IList<Unit> units = GetTeamUnits(gameState);
            // Reset to false first so the stored flag reflects only the current state; the loop
            // stops at the first capable unit.
            teamHasTorpedoes = false;
            for (int i = 0; i < units.Count; i++)
            {
                if (AbilityTorpedo.CanUnitFireTorpedo(units[i], gameState))
                {
                    teamHasTorpedoes = true;
                    break;
                }
            }
            
            return teamHasTorpedoes;
        }

        public override double EvaluateStateValue(GameState state, GameState startingState)
        {
            return 0.0;
        }

        public override List<Action> GetClosingActions(GameState gameState, Unit unit)
        {
            return null;
        }
    }
}
