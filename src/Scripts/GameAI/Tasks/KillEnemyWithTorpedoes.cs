/*
 * Plans torpedo attacks for the team. Initialise checks whether any team unit can fire a torpedo
 * and, if so, compares naval strengths to decide whether only capital ships count as targets.
 * PreparePossibleActions maps each valid target to its nearest firing hex among the unit's moves.
 * IsPossibleAction accepts torpedo launches, or turns a move into move-and-torpedo replacements
 * scored by the best attack heuristic. Both later steps read the torpedo flag set during
 * Initialise, so Initialise should run before them.
 */
using System;
using System.Collections.Generic;
using ActionsNamespace;
using Action = ActionsNamespace.Action;

namespace AITasks
{
    public class KillEnemyWithTorpedoes : KillEnemyFromLimitedPositions
    {
        /// <summary>
        /// When true, IsValidTarget accepts only capital ships; Initialise recalculates it whenever
        /// the team has torpedoes.
        /// </summary>
        protected bool onlyCapitalShips = true;
        /// <summary>
        /// Starts true and is recalculated only by DoesTeamHaveTorpedoes; PreparePossibleActions
        /// and IsPossibleAction read the stored value without refreshing it.
        /// </summary>
        protected bool teamHasTorpedoes = true;
        public KillEnemyWithTorpedoes(double weight) : base(weight)
        {
        }
        public KillEnemyWithTorpedoes(double weight, bool onlyCapitalShips, bool hasTorpedoes) : this(weight)
        {
            this.onlyCapitalShips = onlyCapitalShips;
            this.teamHasTorpedoes = hasTorpedoes;
        }

        public override SubTask GetLocalCopy()
        {
            // Passing both flags carries the capital-only choice and torpedo flag made during
            // Initialise over to the copy without rerunning the strength comparison.
            KillEnemyWithTorpedoes task = new KillEnemyWithTorpedoes(this.weight, this.onlyCapitalShips, this.teamHasTorpedoes);
            task.SetTeam(this.team);

            task.CopyInitialisation(this.ValidAttackPositions, this.UnitsInRangeOfOrigin, this.NearbyEnemies, this.OriginIds);

            return task;
        }

        public bool DoesTeamHaveTorpedoes(GameState gameState)
        {
            // Reset to false first so the result reflects the current state; the loop stops at the
            // first unit able to fire.
            teamHasTorpedoes = false;
            IList<Unit> units = GetTeamUnits(gameState);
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

        public override void Initialise(GameState gameState)
        {
            // Without torpedoes the strength comparison is skipped and onlyCapitalShips keeps
            // whatever value it held before.
            if (DoesTeamHaveTorpedoes(gameState))
            {
                int enemyCapitalShipStrength = 0;
                int enemyEscortShipStrength = 0;
                int alliedEscortShipStrength = 0;
                onlyCapitalShips = true; // now assume this, switch to false if good reason...

                for (int i = 0; i < App.game.scenario.alliances.Count; i++)
                {
                    // Hostile alliances feed both enemy totals; the else-if means a ship counted
                    // as an escort is never also counted as a capital ship.
                    if (App.game.scenario.alliances[i].IsHostileToAlliance(this.team.alliance))
                    {
                        for (int j = 0; j < App.game.scenario.alliances[i].factions.Count; j++)
                        {
                            IList<Unit> units = App.game.scenario.alliances[i].factions[j].State(gameState).units;
                            for (int k = 0; k < units.Count; k++)
                            {
                                if (UnitIsEscortShip(units[k], gameState))
                                {
                                    enemyEscortShipStrength += units[k].State(gameState).strength;
                                }
                                else if (UnitIsCapitalShip(units[k].State(gameState).unitType))
                                {
                                    enemyCapitalShipStrength += units[k].State(gameState).strength;
                                }
                            }
                        }
                    }
                    else if (App.game.scenario.alliances[i].IsAlliedToAlliance(this.team.alliance))
                    {
                        // For allied alliances only escort strength is summed, so allied capital
                        // ships play no part in the decision.
                        for (int j = 0; j < App.game.scenario.alliances[i].factions.Count; j++)
                        {
                            IList<Unit> units = App.game.scenario.alliances[i].factions[j].State(gameState).units;
                            for (int k = 0; k < units.Count; k++)
                            {
                                if (UnitIsEscortShip(units[k], gameState))
                                {
                                    alliedEscortShipStrength += units[k].State(gameState).strength;
                                }
                            }
                        }
                    }
                }

                // Example: enemy escorts 40 against allied escorts 60 keeps capital-only if enemy
                // capital ships total 150, but the same escorts with capital ships totalling 90
                // make every unit a valid target.
                if (enemyEscortShipStrength >= alliedEscortShipStrength || enemyCapitalShipStrength <= 100)
                {
                    onlyCapitalShips = false; // attack escorts first!
                }
            }
        }

        public static bool UnitIsCapitalShip(UnitType unitType)
        {
            // A capital ship is a naval type with defense type id 3 and positive ap. An escort
            // passes the same naval and ap tests with any other defense type id, so no type is
            // both.
            return unitType.category.IsCategory(App.categories.naval) && unitType.stats.defenseType.id == 3 && unitType.stats.ap > 0;
        }

        public static bool UnitIsEscortShip(Unit unit, GameState gameState)
        {
            return unit.State(gameState).unitType.category.IsCategory(App.categories.naval) && unit.State(gameState).unitType.stats.defenseType.id != 3 && unit.State(gameState).unitType.stats.ap > 0;
        }

        public override void PreparePossibleActions(List<Action> actions, GameState gameState, Unit unit)
        {
            // Holds the hex distance behind each target's recorded firing hex, so a later move
            // replaces it only when strictly closer.
            Dictionary<int, int> costsByUnitId = new Dictionary<int, int>();
            // Rebuilt on every call, so with no torpedoes or no move actions the map ends up
            // empty.
            this.ValidAttackPositions = new Dictionary<int, int>();

            // find the options to make torpedo attacks this turn
            if (this.teamHasTorpedoes)
            {
                for (int i = 0; i < actions.Count; i++)
                {
                    // Only move actions supply candidate firing hexes; targets are looked up as if
                    // the unit stood on each destination.
                    if (actions[i].Type() == ActionIds.action_move)
                    {
                        MoveUnitAction movement = (MoveUnitAction)actions[i];
                        Hex hex = movement.GetHex(gameState);
                        List<Unit> units = AbilityTorpedo.GetTargetUnitsWithChecks(unit, gameState, hex, true);
                        if (units != null && units.Count > 0)
                        {
                            for (int j = 0; j < units.Count; j++)
                            {
                                if (IsValidTarget(units[j], gameState))  // won't want this check if I find a second valid type of target in future (i.e. need to undertake multiple checks)
                                {
                                    // Cost is straight hex distance from the unit's current hex,
                                    // not the move's path cost. Example: if target 7 is reachable
                                    // from destinations 3 and 2 hexes away, the 2-hex one is
                                    // stored; on a tie the first seen is kept.
                                    int cost = Map.GetHexDistance(unit.State(gameState).hex, hex);
                                    if (!costsByUnitId.ContainsKey(units[j].id) || (cost < costsByUnitId[units[j].id]))
                                    {
                                        costsByUnitId[units[j].id] = cost;
                                        this.ValidAttackPositions[units[j].id] = hex.id;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        public override bool IsValidTarget(Unit unit, GameState gameState)
        {
            // Replaces the inherited target check entirely: with onlyCapitalShips false, every
            // unit passes, naval or not.
            return (!onlyCapitalShips) || (UnitIsCapitalShip(unit.State(gameState).unitType));
        }

        public override bool IsPossibleAction(Action action, GameState gameState, out double heuristic, out List<Action> replacement)
        {
            // Set up front so every false return leaves heuristic at 0 and replacement null.
            replacement = null;
            heuristic = 0.0;
            if (teamHasTorpedoes)
            {
                // A direct launch is accepted only if its target passes IsValidTarget, and it is
                // scored by the attack heuristic for that launcher and target.
                if (action.Type() == ActionIds.action_torpedo)
                {
                    TorpedoLaunchAction torpedo = (TorpedoLaunchAction)action;
                    if (IsValidTarget(torpedo.GetTargetUnit(gameState), gameState))
                    {
                        heuristic = GetAttackScoreHeuristicImprovement(torpedo.GetUnit(gameState), torpedo.GetTargetUnit(gameState), gameState);
                        return true;
                    }
                }
                else if (action.Type() == ActionIds.action_move)
                {
                    MoveUnitAction moveAction = (MoveUnitAction)action;
                    Unit unit = moveAction.GetUnit(gameState);
                    Hex moveHex = moveAction.GetHex(gameState);
                    List<Unit> units = AbilityTorpedo.GetTargetUnitsWithChecks(unit, gameState, moveHex, true);
                    if (units != null && units.Count > 0)
                    {
                        bool foundValidTarget = false;
                        double bestFinalAttackScoreDefault = double.NegativeInfinity;
                        for (int i = 0; i < units.Count; i++)
                        {
                            // Move actions go through IsValidTargetForMove with the move
                            // destination as the unit's hex, rather than through IsValidTarget
                            // alone.
                            if (IsValidTargetForMove(moveHex, units[i].State(gameState).hex, units[i], gameState))
                            {
                                foundValidTarget = true;
                                if (replacement == null)
                                {
                                    replacement = new List<Action>();
                                }
                                // Each valid target gets its own move-and-torpedo replacement, so
                                // a move with three valid targets yields three alternatives.
                                replacement.Add(new MoveAndTorpedo(unit, moveHex, units[i]));
                                double score = GetAttackScoreHeuristicImprovement(unit, units[i], gameState);
                                // The heuristic reports the best single score among the valid
                                // targets; for example, scores 1.5, 4 and 2.2 give 4.
                                if (score > bestFinalAttackScoreDefault)
                                {
                                    bestFinalAttackScoreDefault = score;
                                }
                            }
                        }

                        if (foundValidTarget)
                        {
                            heuristic = bestFinalAttackScoreDefault;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public override double EvaluateStateValue(GameState state, GameState startingState)
        {
            // Returns zero, so this task adds no value to any state it scores.
            return 0.0;
        }

        public override List<Action> GetClosingActions(GameState gameState, Unit unit)
        {
            // Returns null rather than an empty list, so this task offers no closing actions.
            return null;
        }

        // get the predicted result of combat on the relevant game state
        protected override List<List<int>> GetCombatResult(Unit unit, Unit targetUnit, Hex moveHex, GameState gameStateForCalcs)
        {
            // Damage is predicted from the move hex against the target's current hex in the given
            // state; the literal arguments are passed through to Combat.CalculateDamage unchanged.
            return Combat.CalculateDamage(unit, targetUnit, moveHex, targetUnit.State(gameStateForCalcs).hex, false, 1, 0, true, gameStateForCalcs);
        }
    }
}
