/*
 * Drives anti-air fire and sonar use for naval units, with optional moving into position inherited
 * from the limited-positions kill task. Without the move flag, Initialise, PreparePossibleActions
 * and IsValidMove skip the base logic, and the only action accepted is an AI anti-air attack on a
 * valid target. GetClosingActions builds a short final action list for a unit. It returns either
 * an anti-air attack on the target with the largest damage-result entry, or a sonar pulse followed
 * by an attack on a revealed unit. Its state evaluation always returns zero.
 */
using System;
using System.Collections.Generic;
using ActionsNamespace;
using Action = ActionsNamespace.Action;

namespace AITasks
{
    public class NavalAAAbility : KillEnemyFromLimitedPositions
    {
        /// <summary>
        /// When this flag is false the task neither prepares nor accepts moves; copies receive the
        /// same flag.
        /// </summary>
        protected bool MoveAndAttack;
        public NavalAAAbility(double weight, bool moveAndAttack) : base(weight)
        {
            this.MoveAndAttack = moveAndAttack;
        }

        public NavalAAAbility(double weight) : this(weight, false)
        {
        }

        public override SubTask GetLocalCopy()
        {
            NavalAAAbility task = new NavalAAAbility(this.weight, this.MoveAndAttack);
            task.SetTeam(this.team);

            task.CopyInitialisation(this.ValidAttackPositions, this.UnitsInRangeOfOrigin, this.NearbyEnemies, this.OriginIds);

            return task;
        }

        // get targets based on being able to fire AA
        public override List<Unit> GetTargets(Unit unit, GameState gameState, Hex hex)
        {
            // A unit that cannot fire anti-air gets null, not an empty list.
            if (AbilityAAFire.CanUnitFireAA(unit, gameState))
            {
                return AbilityAAFire.GetTargetUnits(unit, gameState, hex, false);
            }
            else
            {
                return null;
            }
        }

        public override Action GetMoveAndAttack(Unit unit, Hex hex, Hex targetHex, Unit targetUnit, GameState gameState)
        {
            // The targetUnit and gameState arguments are not used; the attack is aimed at
            // targetHex.
            return new MoveAndAttack(unit, hex, targetHex, 4);
        }

        public override void Initialise(GameState gameState)
        {
            // The inherited setup runs only when moving into position is allowed; otherwise the
            // task works only from the unit's current hex.
            if (MoveAndAttack)
            {
                base.Initialise(gameState);
            }
        }

        public override void PreparePossibleActions(List<Action> actions, GameState gameState, Unit unit)
        {
            if (MoveAndAttack)
            {
                base.PreparePossibleActions(actions, gameState, unit);
            }
        }

        public override bool IsPossibleAction(Action action, GameState gameState, out double heuristic, out List<Action> replacement)
        {
            heuristic = 0.0;
            replacement = null;
           

            // An anti-air attack is accepted only when its target passes IsValidTarget, and it is
            // scored by the improvement in attack score.
            if (action.Type() == ActionIds.action_ai_antiairattack)
            {
                AIAntiAirAttackAction attack = (AIAntiAirAttackAction)action;
                Unit unit =attack.GetTargetUnit(gameState);
                if (IsValidTarget(unit, gameState))
                {
                    heuristic = GetAttackScoreHeuristicImprovement(attack.GetUnit(gameState), attack.GetTargetUnit(gameState), gameState);
                    return true;

                }
            }
            if (action.Type() == ActionIds.action_move)
            {
                MoveUnitAction moveAction = (MoveUnitAction)action;
                // A move is accepted only when the position check passes; heuristic and
                // replacement are filled through the references.
                if (IsValidMove(ref heuristic, moveAction.GetUnit(gameState), moveAction.GetHex(gameState), gameState, ref replacement, false))
                {
                    return true;
                }
            }
           
            return false;
        }

        protected override bool IsValidMove(ref double heuristic, Unit unit, Hex hex, GameState gameState, ref List<Action> replacement, bool incudeCulledActions, bool returnTargets, out List<Unit> targetsToReturn)
        {
            // targetsToReturn is an out parameter, so it must be nulled before the early return.
            if (!MoveAndAttack)
            {
                targetsToReturn = null;
                return false;
            }
            return base.IsValidMove(ref heuristic, unit, hex, gameState, ref replacement, incudeCulledActions, returnTargets, out targetsToReturn);
        }

        public override List<Action> GetClosingActions(GameState gameState, Unit unit)
        {
            if (AbilityAAFire.CanUnitFireAA(unit, gameState))
            {
                // Targets are gathered from the unit's current hex, because closing actions are
                // taken without moving.
                List<Unit> units = AbilityAAFire.GetTargetUnits(unit, gameState, unit.State(gameState).hex, false);
                if (units != null && units.Count > 0)
                {
                    Hex hitHex = null;

                    // Damage estimates run against a simulated state built from the given one.
                    SimulatedGameState localGamestate = new SimulatedGameState(gameState);
                    if (units.Count > 1)
                    {
                        // Starting at -1 makes the first target with a non-negative result win the
                        // first pass. For example, results of 3, 7 and 5 pick the second target's
                        // hex, and a tie keeps the earlier target because the comparison is
                        // strict.
                        int bestHP = -1;
                        // find the best hex to fire at, based on damage the targets would take
                        for (int i = 0; i < units.Count; i++)
                        {
                            List<List<int>> attackResult = Combat.CalculateDamage(unit, units[i], units[i].State(localGamestate).hex, false, 4, 0, true, localGamestate);

                            int EnemyHP = attackResult[0][4];
                            // A negative entry aborts planning with an exception that names both
                            // unit types, instead of being compared.
                            if (EnemyHP < 0)
                            {
                                throw new Exception("Negative damage in NavalAAAbility task: " + unit.State(localGamestate).unitType.name + " firing at " + units[i].State(localGamestate).unitType.name);
                            }
                            if (EnemyHP > bestHP)
                            {
                                bestHP = EnemyHP;
                                hitHex = units[i].State(localGamestate).hex;
                            }
                        }
                    }
                    else
                    {
                        // With a single target no damage estimate is needed, and its hex is read
                        // from the original state.
                        hitHex = units[0].State(gameState).hex;
                    }
                    List<Action> attacks = new List<Action>(1);
                    // Exactly one attack is returned, aimed at the chosen hex.
                    attacks.Add(new AttackUnitAction(unit, hitHex, 4));
                    return attacks;
                }
            }
            // Sonar is tried only when no anti-air attack was returned, either because the unit
            // cannot fire anti-air or because it found no targets.
            if (AbilitySonar.CanUnitSonar(unit, gameState))
            {
                SonarPulseAction actionMake = new SonarPulseAction(unit);
                List<Unit> revealThem = AbilitySonar.SonarSubsWhichWillBeRevealed(unit, gameState);

                // With nothing to reveal, the pulse alone is the closing action.
                if (revealThem == null || revealThem.Count == 0)
                {
                    List<Action> actions = new List<Action>(1);
                    actions.Add(actionMake);
                    return actions;
                }
                else
                {
                    List<Action> actions = new List<Action>(2);
                    actions.Add(actionMake);
                    SimulatedGameState localState = new SimulatedGameState(gameState);
                    // The pulse is performed on a simulated state so that the revealed units'
                    // hexes and damage are read after the reveal.
                    actionMake.Perform(localState);

                    // If there are things which will be revealed that can be damaged, plan to attack them
                    if (revealThem.Count > 0)
                    {
                        if (revealThem.Count == 1)
                        {
                            actions.Add(new AttackUnitAction(unit, revealThem[0].State(localState).hex, 0));
                        }
                        else // find the best hex to fire at, based on damage the targets would take
                        {
                            Unit bestUnit = null;
                            int bestHP = -1;
                            // Selection works as for anti-air: the strictly largest result wins,
                            // and ties keep the earlier unit. bestUnit is always set on the first
                            // pass, because every value that is not thrown on is at least 0.
                            for (int i = 0; i < revealThem.Count; i++)
                            {
                                List<List<int>> attackResult = Combat.CalculateDamage(unit, revealThem[i], revealThem[i].State(localState).hex, false, 4, 0, true, localState);

                                int EnemyHP = attackResult[0][4];
                                if (EnemyHP < 0)
                                {
                                    throw new Exception("Negative damage in NavalAAAbility task: " + unit.State(localState).unitType.name + " firing at " + revealThem[i].State(localState).unitType.name);
                                }
                                if (EnemyHP > bestHP)
                                {
                                    bestHP = EnemyHP;
                                    bestUnit = revealThem[i];
                                }
                            }
                            actions.Add(new AttackUnitAction(unit, bestUnit.State(localState).hex, 0));
                        }
                    }
                    return actions;
                }
            }
            // Null means the unit had neither an anti-air target nor a sonar pulse available.
            return null;
        }

        public override double EvaluateStateValue(GameState state, GameState startingState)
        {
            // The task adds nothing to a state's value; it steers choices only through the
            // heuristics set in IsPossibleAction and through its closing actions.
            return 0.0;
        }
    }
}
