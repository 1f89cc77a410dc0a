/*
 * Scores only attacks that a unit can make from where it stands, so move actions and every other
 * type are rejected. Plain attacks are accepted with their heuristic gain, while
 * alternative-weapon attacks are accepted only when the target passes IsValidTarget. The
 * four-argument overload forwards to the three-argument one and never supplies replacement
 * actions.
 */
using System;
using System.Collections.Generic;
using ActionsNamespace;
using Action = ActionsNamespace.Action;

namespace AITasks
{
    public class KillEnemyWithoutMoving : KillEnemy
    {
        public KillEnemyWithoutMoving(double weight) : base(weight)
        {
        }

        public override SubTask GetLocalCopy()
        {
            // The team is copied separately because the constructor takes only the weight.
            KillEnemyWithoutMoving task = new KillEnemyWithoutMoving(this.weight);
            task.SetTeam(this.team);
            return task;
        }

        public override bool IsPossibleAction(Action action, GameState gameState, out double heuristic)
        {
            heuristic = 0.0;
            // Plain attacks skip the IsValidTarget check that alternative-weapon attacks must
            // pass.
            if (action.Type() == ActionIds.action_attack)
            {
                AttackUnitAction attack = (AttackUnitAction)action;
                heuristic = GetAttackScoreHeuristicImprovement(attack.GetUnit(gameState), attack.GetTargetUnit(gameState), gameState);
                return true;
            }
            else if (action.Type() == ActionIds.action_ai_altweaponattack)
            {
                AlternativeWeaponAttack altAttack = (AlternativeWeaponAttack)action;
                Unit targetUnit = altAttack.GetTargetUnit(gameState);
                if (IsValidTarget(targetUnit, gameState))
                {
                    heuristic = GetAttackScoreHeuristicImprovement(altAttack.GetUnit(gameState), targetUnit, gameState);
                    return true;
                }
            }
            // Moves, and alternative-weapon attacks on invalid targets, end here with a heuristic
            // of zero.
            return false;
        }

        public override bool IsPossibleAction(Action action, GameState gameState, out double heuristic, out List<Action> replacement)
        {
            replacement = null;
            return IsPossibleAction(action, gameState, out heuristic);
        }


    }
}
