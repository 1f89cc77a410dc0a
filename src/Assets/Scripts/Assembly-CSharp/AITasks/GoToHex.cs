/*
 * Moves an AI team's units toward a target hex, normally the hostile capture point nearest the
 * team centre. Naval transports head for a separate disembark hex and are pushed to unload near
 * allied land. Initialise settles the target and the disembark hex, and GetPreliminaryActions
 * hands out pathfinding moves to units still far from enemies. PreparePossibleActions stores one
 * best move per unit, which IsPossibleAction accepts, and EvaluateStateValue sums weighted
 * distance gains plus disembark bonuses and penalties. All scoring goes through
 * GetMoveScoreImprovement, where a negative bias raises a score and a positive one lowers it.
 */
using System;
using System.Collections.Generic;
using ActionsNamespace;
using Action = ActionsNamespace.Action;

namespace AITasks
{
    public class GoToHex : SubTask
    {
        /// <summary>
        /// Base size of the disembark bonus or penalty, in the same units as hex distance before
        /// weighting.
        /// </summary>
        protected const double disembarkBias = 250.0;

        protected const int disembarkDistance = 3;

        protected const int innerDisembarkDistance = 2;

        /// <summary>
        /// Move picked by PreparePossibleActions for the unit prepared last. Null when that unit is
        /// undeployed, has no steps, already stands on its move target, or nothing was found.
        /// </summary>
        protected Action bestAction;

        /// <summary>
        /// When set, a target that has become allied is replaced during Initialise.
        /// </summary>
        protected bool continuousAdvance;

        /// <summary>
        /// Where naval transports aim; Initialise sets it to targetHex when it is null.
        /// </summary>
        protected Hex disembarkHex;

        /// <summary>
        /// When set, preliminary moves are withheld from units drifting away from the team centre.
        /// </summary>
        protected bool stayTogetherInPreliminaries;

        protected Hex targetHex;

        /// <summary>
        /// Fallback transport moves must end farther than this many hexes from an enemy.
        /// </summary>
        protected int noTruckMovesCloseToEnemyDistance = 4;

        public GoToHex(double weight, Hex targetHex) : base(weight)
        {
            this.targetHex = targetHex;
        }

        public GoToHex(double weight, Hex targetHex, bool continuousAdvance) : this(weight, targetHex)
        {
            this.continuousAdvance = continuousAdvance;
        }

        public GoToHex(double weight, Hex targetHex, bool continuousAdvance, Hex disembarkHex) : this(weight, targetHex, continuousAdvance)
        {
            this.disembarkHex = disembarkHex;
        }

        public void SetStayTogether(bool stayTogether)
        {
            this.stayTogetherInPreliminaries = stayTogether;
        }

        /// <summary>
        /// A missing target switches on continuous advance and picks one. disembarkHex is filled
        /// only after the target is settled, so it follows any replacement. FindNewTarget can leave
        /// targetHex null when no capture point is hostile.
        /// </summary>
        public override void Initialise(GameState gameState)
        {
            if (this.targetHex == null)
            {
                if (!this.continuousAdvance)
                {
                    this.continuousAdvance = true;
                }

                this.FindNewTarget(gameState);
            }
            else if (this.continuousAdvance &&
                     this.targetHex.State(gameState).faction.alliance
                         .IsAlliedToAlliance(this.team.alliance))
            {
                this.FindNewTarget(gameState);
            }

            if (this.disembarkHex == null)
            {
                this.disembarkHex = this.targetHex;
            }

            base.Initialise(gameState);
        }

        protected void FindNewTarget(GameState gameState)
        {
            this.targetHex = FindNewTarget(this.team, gameState);
        }

        public static Hex FindNewTarget(AITeam team, GameState gameState)
        {
            return FindNewTarget(team, gameState, GetTeamCentre(team, gameState));
        }

        /// <summary>
        /// Returns the hostile capture point closest to centre, keeping the first of equally near
        /// ones, or null when none is hostile.
        /// </summary>
        public static Hex FindNewTarget(AITeam team, GameState gameState, Hex centre)
        {
            var num = int.MaxValue;
            int num2;
            Hex result = null;
            for (var index = 0;
                index < App.game.scenario.capturePoints.Count;
                index++)
            {
                if (App.game.scenario.capturePoints[index].hex.State(gameState)
                    .faction.alliance.IsHostileToAlliance(
                        team.alliance))
                {
                    num2 = Map.GetHexDistance(App.game.scenario.capturePoints[index].hex,
                        centre);
                    if (num2 < num)
                    {
                        num = num2;
                        result = App.game.scenario.capturePoints[index].hex;
                    }
                }
            }

            return result;
        }

        protected virtual Hex GetTeamCentre(GameState gameState)
        {
            return GetTeamCentre(this.team, gameState);
        }

        /// <summary>
        /// Averages the coordinates of units whose status is 0 and rounds with Convert.ToInt32,
        /// halves to even. Logs and returns null when the team has no state, and returns the map's
        /// (0, 0) hex when no unit counts.
        /// </summary>
        public static Hex GetTeamCentre(AITeam team, GameState gameState)
        {
            var num = 0.0;
            var num2 = 0.0;
            var num3 = 0;
            var iaiteamState = team.State(gameState);
            if (iaiteamState == null)
            {
                UnityEngine.Debug.LogException(new System.NullReferenceException(string.Format("teamState was null... team: {0}, {1}", team.id, team.name)));
                return null;
            }
            var units = iaiteamState.units;
            for (var index = 0; index < units.Count; index++)
            {
                if (units[index].State(gameState).status == 0)
                {
                    num3++;
                    num += units[index].State(gameState).hex.x;
                    num2 += units[index].State(gameState).hex.y;
                }
            }

            if (num3 == 0)
            {
                return Map.GetHex(0, 0);
            }

            num /= num3;
            num2 /= num3;
            return Map.GetHex(Convert.ToInt32(num), Convert.ToInt32(num2));
        }

        /// <summary>
        /// Offers a whole path as fixed actions to units well away from enemies. A unit needs
        /// steps, movement points and a deployed position, and must be a naval unit with at most
        /// one weapon, a land unit or a naval transport.
        /// </summary>
        public override List<Action> GetPreliminaryActions(GameState gameState, Unit unit)
        {
            var unitState = unit.State(gameState);
            if (unitState.steps > 0 && unitState.mp > 0 && unit.IsDeployed(gameState))
            {
                if (unitState.unitType.category.IsCategory(App.categories.naval) && unitState.unitType.stats.weapons.Count <= 1 ||
                    unitState.unitType.category.IsCategory(App.categories.land) ||                
                    unitState.unitType.transportNaval )
                {
                    // The required distance is at least 5 and one beyond weapon range, so a unit
                    // with range 6 needs every enemy more than 7 hexes away.
                    var num = Math.Max(5, unitState.unitType.stats.range + 1);
                    if (unit.GetDistanceToEnemy(gameState, unit.State(gameState).hex, true, num, true, this.team.category) > num)
                    {
                        // Non-transports always continue. A transport continues only during an
                        // exit-map task or while more than 3 hexes from its disembark hex; closer
                        // transports get no preliminary moves.
                        if (!unitState.unitType.transportNaval || this.team.GetTask(gameState).type ==
                            AITaskType.ExitMapTask ||
                            this.disembarkHex != null &&
                            Map.GetHexDistance(this.disembarkHex,
                                unitState.hex) > 3)
                        {
                            List<Action> intermediateActions;
                            var moveTowardsTarget = Pathfinding
                                .GetMoveTowardsTarget(
                                    unit, this.targetHex, gameState, true, out intermediateActions, unit.id);
                            if (moveTowardsTarget != null)
                            {
                                // With stay-together on, a unit more than 2 hexes from the
                                // deployed units' centre gets nothing if its move would end over 3
                                // hexes from the centre and farther away than where it stands.
                                if (this.stayTogetherInPreliminaries)
                                {
                                    var units = FollowEnemy.GetUnitsCentre(this.team.State(gameState).units, gameState);
                                    if (Map.GetHexDistance(unit.State(gameState).hex, units) > 2)
                                    {
                                        var abstractSingleUnitMove = moveTowardsTarget as AbstractSingleUnitMove;
                                        if (abstractSingleUnitMove != null)
                                        {
                                            var hex = abstractSingleUnitMove.GetHex(gameState);
                                            var hex2 = unit.State(gameState).hex;
                                            if (Map.GetHexDistance(hex, units) > 3 &&
                                                Map.GetHexDistance(hex, units) >
                                                Map.GetHexDistance(hex2, units))
                                            {
                                                return null;
                                            }
                                        }
                                    }
                                }

                                // Intermediate steps from the pathfinder come first and the final
                                // move last.
                                var list = intermediateActions ?? new List<Action>(1);
                                list.Add(moveTowardsTarget);
                                return list;
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The move target depends on the unit, so transports aim at the disembark hex.
        /// </summary>
        public override void PreparePossibleActions(List<Action> actions, GameState gameState, Unit unit)
        {
            this.bestAction = null;
            if (unit.IsDeployed(gameState))
            {
                var targetHex = this.GetMoveTarget(unit, gameState);
                this.bestAction = PrepareLongDistanceMove(actions, gameState, unit, targetHex, noTruckMovesCloseToEnemyDistance);
            }
        }

        /// <summary>
        /// Prefers the pathfinder's move. When it returns nothing, picks from the offered
        /// single-unit moves the hex nearest the target, with the first found winning ties. Returns
        /// null with no target, no steps left, or the unit already on the target.
        /// </summary>
        public static Action PrepareLongDistanceMove(List<Action> actions, GameState gameState, Unit unit, Hex targetHex, int noTruckMovesCloseToEnemyDistance)
        {
            if (targetHex == null || unit.State(gameState).steps <= 0 || unit.State(gameState).hex.id ==
                targetHex.id)
            {
                return null;
            }

            var moveTowardsTarget = Pathfinding.GetMoveTowardsTarget(unit, targetHex, gameState);
            if (moveTowardsTarget == null)
            {
                var num = 99999;
                for (var index = 0; index < actions.Count; index++)
                {
                    if (actions[index].isAbstractSingleUnitMove())
                    {
                        var abstractSingleUnitMove = (AbstractSingleUnitMove)actions[index];
                        var hex = abstractSingleUnitMove.GetHex(gameState);
                        //if a transport move ends within noTruckMovesCloseToEnemyDistance of an enemy, don't choose this action
                        if (!(actions[index] is TransportUnitAction) ||
                            unit.GetDistanceToEnemy(gameState, hex) >
                            noTruckMovesCloseToEnemyDistance)
                        {
                            var num2 = Map.GetHexDistance(hex, targetHex);
                            if (num2 < num)
                            {
                                moveTowardsTarget = actions[index];
                                num = num2;
                            }
                        }
                    }
                }
            }

            return moveTowardsTarget;
        }

        

        /// <summary>
        /// Full bonus within 2 hexes of the disembark hex, none beyond. Distance is reduced by 2
        /// and floored at 0, so distances 0 to 2 give 250 and 3 gives 250 * 0 = 0; anything farther
        /// falls to the else branch and also gets 0.
        /// </summary>
        protected double GetDisembarkBias(Hex unitHex, Hex localDisembarkHex)
        {
            var result = disembarkBias;
            var hexDistance = Map.GetHexDistance(unitHex, localDisembarkHex);
            hexDistance = Math.Max(0, hexDistance - 2);
            var num = 1;
            if (hexDistance <= num)
            {
                result = result * (num - hexDistance) / num;
            }
            else
            {
                result = 0.0;
            }

            return result;
        }

        /// <summary>
        /// Scores every single-unit move, but normally accepts only the one equivalent to
        /// bestAction. Naval transports near their disembark hex with an enemy close are also
        /// accepted when the move ends beside land.
        /// </summary>
        public override bool IsPossibleAction(Action action, GameState gameState, out double heuristic)
        {
            heuristic = 0.0;
            if (targetHex == null)
            {
                UnityEngine.Debug.LogError(string.Format("Null targetHex in EvaluateStateValue of subtask: {0}",
                    GetType().Name));
                return false;
            }

            if (action.isAbstractSingleUnitMove())
            {
                var move = (AbstractSingleUnitMove)action;
                var unit = move.GetUnit(gameState);
                if (unit.State(gameState).unitType.transportNaval &&
                    this.disembarkHex != null)
                {
                    var disembarkBias = this.GetDisembarkBias(unit.State(gameState).hex, this.disembarkHex);
                    // Applies only to plain moves, with a returned enemy distance under 6 and the
                    // transport's current hex within bias range of its disembark hex.
                    if (move is MoveUnitAction &&
                        unit.GetDistanceToEnemy(gameState, true, 5) < 6 &&
                        disembarkBias > 0.0)
                    {
                        var neighboursArray = move.GetHex(gameState).GetNeighboursArray();
                        for (var index = 0; index < neighboursArray.Length; index++)
                        {
                            var hex = neighboursArray[index];
                            // Checks the land neighbours of the destination; water neighbours and
                            // occupied land that is not allied are passed over.
                            if (hex != null &&
                                !hex.GetTerrainType().IsUnfrozenWater(gameState))
                            {
                                // An allied land neighbour earns half the bias, since the negative
                                // bias is subtracted. With weight 1 and a 2-hex advance, the score
                                // is 2 + 125 = 127.
                                if (hex.State(gameState).faction.alliance
                                        .IsAlliedToAlliance(unit.faction.alliance))
                                {
                                    heuristic = GetMoveScoreImprovement(
                                        move.GetUnit(gameState).State(gameState).hex,
                                        move.GetHex(gameState), -disembarkBias / 2.0,
                                        move.GetUnit(gameState), gameState);
                                    return true;
                                }

                                // Land that is not allied but has a free slot for this unit's
                                // field earns half the bias if allied land lies next to it, and a
                                // quarter otherwise.
                                var unit2 = hex.State(gameState).units[
                                    unit.State(gameState).unitType.@field];
                                if (unit2 == null)
                                {
                                    var neighboursArray2 = hex.GetNeighboursArray();
                                    for (var index2 = 0;
                                        index2 < neighboursArray2.Length;
                                        index2++)
                                    {
                                        var hex2 = neighboursArray2[index2];
                                        if (hex2 != null &&
                                            !hex2.GetTerrainType()
                                                .IsUnfrozenWater(gameState) && hex2
                                                .State(gameState).faction.alliance
                                                .IsAlliedToAlliance(
                                                    unit.faction.alliance))
                                        {
                                            heuristic = GetMoveScoreImprovement(
                                                move.GetUnit(gameState).State(gameState)
                                                    .hex, move.GetHex(gameState),
                                                -disembarkBias / 2.0,
                                                move.GetUnit(gameState), gameState);
                                            return true;
                                        }
                                    }

                                    heuristic = GetMoveScoreImprovement(
                                        move.GetUnit(gameState).State(gameState).hex,
                                        move.GetHex(gameState), -disembarkBias / 4.0,
                                        move.GetUnit(gameState), gameState);
                                    return true;
                                }
                            }
                        }
                    }

                    // A disembark onto a land target earns twice the bias, 500 before weighting,
                    // when within bias range; farther out the bias is 0 and only distance counts.
                    if (move is DisembarkUnitAction &&
                        !this.targetHex.GetTerrainType().IsUnfrozenWater(gameState))
                    {
                        heuristic = GetMoveScoreImprovement(unit.State(gameState).hex,
                            move.GetHex(gameState), -disembarkBias * 2.0, move.GetUnit(gameState),
                            gameState);
                        return true;
                    }
                }
                else
                {
                    // Non-transports, and transports without a disembark hex, get the plain
                    // distance gain.
                    heuristic = GetMoveScoreImprovement(move.GetUnit(gameState).State(gameState).hex,
                        move.GetHex(gameState), 0.0, move.GetUnit(gameState), gameState);
                }

                // Every other move is accepted only if it matches the prepared best move.
                if (this.bestAction != null && action.EquivalentTo(this.bestAction))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Hook for subclasses to leave a unit's move out of EvaluateStateValue; this class counts
        /// every move.
        /// </summary>
        protected virtual bool IgnoreScoreChangeForMove(Unit unit, GameState state, GameState startingState, IReadOnlyUnitState unitState, IReadOnlyUnitState unitStartingState) {
            return false;
        }

        /// <summary>
        /// Sums scores for units deployed in both states, with extra terms for transports that end
        /// near land while an enemy is close.
        /// </summary>
        public override double EvaluateStateValue(GameState state, GameState startingState)
        {
            if (this.targetHex == null)
            {
                UnityEngine.Debug.LogError(string.Format("Null targetHex in EvaluateStateValue of subtask: {0}",
                    GetType().Name));
                return 0.0;
            }

            var num = 0.0;
            var units = this.team.State(startingState).units;
            for (var index = 0; index < units.Count; index++)
            {
                if (units[index].IsDeployed(state) &&
                    units[index].IsDeployed(startingState))
                {
                    var unitState = units[index].State(state);
                    var unitStartingState = units[index].State(startingState);
                    if (this.IgnoreScoreChangeForMove(units[index], state, startingState, unitState, unitStartingState)) {
                        continue;
                    }

                    // The transport branch applies only while the unit is a naval transport at
                    // both ends, meaning it has not disembarked.
                    if (unitStartingState.unitType.transportNaval &&
                        unitState.unitType.transportNaval &&
                        this.disembarkHex != null)
                    {
                        var disembarkBias = this.GetDisembarkBias(unitStartingState.hex,
                            this.disembarkHex);
                        // The bonus checks need a returned enemy distance under 5 and a start hex
                        // within bias range of the disembark hex.
                        if (units[index].GetDistanceToEnemy(state, true, 4) < 5 &&
                            disembarkBias > 0.0)
                        {
                            var neighboursArray = unitState.hex.GetNeighboursArray();
                            for (var index2 = 0;
                                index2 < neighboursArray.Length;
                                index2++)
                            {
                                var hex = neighboursArray[index2];
                                if (hex != null &&
                                    !hex.GetTerrainType().IsUnfrozenWater(state))
                                {
                                    // Allied land adjacent earns a half-bias bonus and stops the
                                    // neighbour scan. Each bonus call also carries the unit's
                                    // distance gain, so the gain is added once per bonus.
                                    if (hex.State(state).faction.alliance
                                        .IsAlliedToAlliance(
                                            units[index].faction.alliance))
                                    {
                                        num += GetMoveScoreImprovement(
                                            unitStartingState.hex, unitState.hex,
                                            -disembarkBias / 2.0, units[index], state);
                                        break;
                                    }

                                    // A free land hex adds half or a quarter of the bias,
                                    // depending on allied land beside it. The scan continues, so
                                    // several free neighbours each add a bonus.
                                    if (hex.State(state).units[
                                            unitState.unitType.@field] == null)
                                    {
                                        var neighboursArray2 = hex.GetNeighboursArray();
                                        var flag = false;
                                        for (var index3 = 0;
                                            index3 < neighboursArray2.Length;
                                            index3++)
                                        {
                                            var hex2 = neighboursArray2[index3];
                                            if (hex2 != null &&
                                                !hex2.GetTerrainType()
                                                    .IsUnfrozenWater(state) && hex2
                                                    .State(state).faction.alliance
                                                    .IsAlliedToAlliance(
                                                        units[index].faction.alliance))
                                            {
                                                flag = true;
                                                num += GetMoveScoreImprovement(
                                                    unitStartingState.hex,
                                                    unitState.hex, -disembarkBias / 2.0,
                                                    units[index], state);
                                                break;
                                            }
                                        }

                                        if (!flag)
                                        {
                                            num += GetMoveScoreImprovement(
                                                unitStartingState.hex, unitState.hex,
                                                -disembarkBias / 4.0, units[index], state);
                                        }
                                    }
                                }
                            }
                        }

                        // Staying embarked always costs twice the bias. With weight 1 and bias
                        // 250, a 2-hex advance scores 2 - 500 = -498, while a disembarked unit
                        // takes the plain branch. Outside bias range the bias is 0 and this is
                        // just the distance gain.
                        num += GetMoveScoreImprovement(unitStartingState.hex,
                            unitState.hex, disembarkBias * 2.0, units[index], state);
                    }
                    else
                    {
                        num += GetMoveScoreImprovement(unitStartingState.hex,
                            unitState.hex, 0.0, units[index], state);
                    }
                }
            }

            return num;
        }

        /// <summary>
        /// Scores against targetHex, even for transports.
        /// </summary>
        protected virtual double GetMoveScoreImprovement(Hex startHex, Hex endHex, double bias)
        {
            return this.GetMoveScoreImprovement(startHex, endHex, bias, targetHex);
        }

        /// <summary>
        /// Scores against the unit's move target, so transports measure progress toward the
        /// disembark hex.
        /// </summary>
        protected virtual double GetMoveScoreImprovement(Hex startHex, Hex endHex, double bias, Unit unit, GameState gameState)
        {
            return this.GetMoveScoreImprovement(startHex, endHex, bias, this.GetMoveTarget(unit, gameState));
        }

        /// <summary>
        /// Weighted change in distance to the target, minus the bias: start 8, end 5, bias 0 and
        /// weight 0.5 give 1.5. A null target is logged, but the distances are still computed.
        /// </summary>
        protected virtual double GetMoveScoreImprovement(Hex startHex, Hex endHex, double bias, Hex localTargetHex)
        {
            if (localTargetHex == null)
            {
                UnityEngine.Debug.LogError("Target hex is null.  Team = " +
                                           this.team.id + " task: " +
                                           this.team.state.task);
            }

            return ((Map.GetHexDistance(startHex, localTargetHex) -
                     Map.GetHexDistance(endHex, localTargetHex)) - bias) * this.weight;
        }

        public Hex GetTarget()
        {
            return this.targetHex;
        }

        /// <summary>
        /// The disembark hex replaces the target only for naval transports, and only when it
        /// differs from the target.
        /// </summary>
        protected Hex GetMoveTarget(Unit unit, GameState gameState)
        {
            if (this.disembarkHex != null && (this.targetHex == null || this.disembarkHex.id != this.targetHex.id) &&
                unit.State(gameState).unitType.transportNaval)
            {
                return this.disembarkHex;
            }

            return this.targetHex;
        }

        /// <summary>
        /// Later scoring uses the new target at once; Initialise may still replace it under
        /// continuous advance or when it is null.
        /// </summary>
        public void SetTarget(Hex hex)
        {
            this.targetHex = hex;
        }

        public Hex GetDisembarkTarget()
        {
            return this.disembarkHex;
        }

        /// <summary>
        /// A null value is replaced with the target at the next Initialise.
        /// </summary>
        public void SetDisembarkTarget(Hex hex)
        {
            this.disembarkHex = hex;
        }

        public bool GetContinuousAdvance()
        {
            return this.continuousAdvance;
        }

        public void SetContinuousAdvance(bool value)
        {
            this.continuousAdvance = value;
        }
    }
}
