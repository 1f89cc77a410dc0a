/*
 * Steers an AI team's units toward enemies during move planning. Initialise scans deployed hostile
 * units and stores, for each own unit, the closest enemy it can attack within the follow range. It
 * also picks one team-wide target nearest the team centre, which land teams may swap for a closer
 * hostile capture point. PreparePossibleActions then runs for a unit and records the move hex that
 * best closes on each target, and IsPossibleAction accepts only those hexes. EvaluateStateValue
 * and the heuristic score distance gained toward the nearer of the two targets, so Initialise must
 * run before the other calls.
 */
using System;
using System.Collections.Generic;
using ActionsNamespace;
using Action = ActionsNamespace.Action;

namespace AITasks
{
    public class FollowEnemy : SubTask
    {
        /// <summary>
        /// Smallest distance to the team-wide target reached so far by any candidate move; starts
        /// at the unit's current distance when deployed, else int.MaxValue.
        /// </summary>
        protected int bestActionToTeamDist;

        /// <summary>
        /// Smallest distance to the unit's own nearest enemy reached so far; starts at the current
        /// distance when that enemy is visible, else int.MaxValue.
        /// </summary>
        protected int bestActionToUnitDist;

        /// <summary>
        /// Ids of units whose move list already holds a hex within attack range of their nearest
        /// enemy; positive score gains for them are reported as zero. Null until the first such
        /// unit is found, and reset to null by Initialise.
        /// </summary>
        protected Dictionary<int, bool> excludeFromScoreImprovements;

        /// <summary>
        /// Hex id of the chosen move toward the unit's own nearest enemy, or -1 when none was
        /// chosen or the enemy is already reachable.
        /// </summary>
        protected int moveToNearest;

        /// <summary>
        /// Hex id of the chosen move toward the team-wide target, or -1.
        /// </summary>
        protected int moveToTeamNearest;

        /// <summary>
        /// Own unit id mapped to the closest qualifying enemy found in range by Initialise; units
        /// with no such enemy have no entry.
        /// </summary>
        protected Dictionary<int, Unit> nearestEnemyPerUnit;

        /// <summary>
        /// Team-wide target hex: the hex of nearestTeamEnemyUnit, or a hostile capture point for
        /// land teams. Null switches off PreparePossibleActions and EvaluateStateValue.
        /// </summary>
        protected Hex nearestTeamEnemy;

        /// <summary>
        /// Enemy unit standing on nearestTeamEnemy, or null when the target is a capture point or
        /// nothing was found.
        /// </summary>
        protected Unit nearestTeamEnemyUnit;

        /// <summary>
        /// Maximum hex distance between an own unit and an enemy for that pair to count in
        /// Initialise.
        /// </summary>
        protected int range;

        /// <summary>
        /// Allowed enemy class ids held as keys; null means every class except mines.
        /// </summary>
        protected Dictionary<int, bool> types;

        /// <summary>
        /// Copies the listed class ids into a fresh set, so duplicates collapse to one key. A null
        /// or empty list leaves types null, so any class qualifies.
        /// </summary>
        public FollowEnemy(double weight, int range, List<int> types) : base(weight)
        {
            this.SetFollowRange(range);
            if (types != null && types.Count > 0)
            {
                int index = 0;
                this.types = new Dictionary<int, bool>(types.Count);
                while (index < types.Count)
                {
                    this.types[types[index]] = true;
                    index++;
                }
            }
        }

        /// <summary>
        /// Keeps the given dictionary itself, so later AddUnitClass or RemoveUnitClass calls on
        /// either holder change both. An empty dictionary leaves types null.
        /// </summary>
        public FollowEnemy(double weight, int range, Dictionary<int, bool> types) :
            base(weight)
        {
            this.SetFollowRange(range);
            if (types != null && types.Count > 0)
            {
                this.types = types;
            }
        }

        /// <summary>
        /// Restores the per-pass results so a copy can answer PreparePossibleActions and scoring
        /// without rerunning Initialise; the per-unit dictionary is shared by reference.
        /// </summary>
        public void CopyInitialisation(int moveToNearest, int moveToTeamNearest,
            int bestActionToUnitDist, int bestActionToTeamDist,
            Dictionary<int, Unit> nearestEnemyPerUnit, Hex nearestTeamEnemy,
            Unit nearestTeamEnemyUnit)
        {
            this.moveToNearest = moveToNearest;
            this.moveToTeamNearest = moveToTeamNearest;
            this.bestActionToUnitDist = bestActionToUnitDist;
            this.bestActionToTeamDist = bestActionToTeamDist;
            this.nearestEnemyPerUnit = nearestEnemyPerUnit;
            this.nearestTeamEnemy = nearestTeamEnemy;
            this.nearestTeamEnemyUnit = nearestTeamEnemyUnit;
        }

        /// <remarks>
        /// This subclass must call CopyInitialisation
        /// </remarks>
        public override SubTask GetLocalCopy()
        {
            // The class set goes through the dictionary constructor, so the copy and the original
            // share the same set.
            var copy = new FollowEnemy(this.weight, this.range, this.types);
            copy.SetTeam(this.team);
            // excludeFromScoreImprovements is not passed, so the copy starts with it null.
            copy.CopyInitialisation(this.moveToNearest, this.moveToTeamNearest,
                this.bestActionToUnitDist, this.bestActionToTeamDist,
                this.nearestEnemyPerUnit, this.nearestTeamEnemy,
                this.nearestTeamEnemyUnit);
            return copy;
        }

        public void SetFollowRange(int range)
        {
            this.range = range;
        }

        public int GetFollowRange()
        {
            return this.range;
        }

        /// <summary>
        /// Reference point for the team-wide target search; virtual so a subclass can measure from
        /// somewhere other than the deployed units' average.
        /// </summary>
        protected virtual Hex GetCentre(GameState gameState)
        {
            return GetUnitsCentre(this.team.State(gameState).units, gameState);
        }

        /// <summary>
        /// Averages the x and y of deployed units and rounds each with Convert.ToInt32, which
        /// rounds halves to even. For example, x values 2 and 3 average 2.5 and give 2, while 3 and
        /// 4 average 3.5 and give 4.
        /// </summary>
        public static Hex GetUnitsCentre(IList<Unit> units, GameState gameState)
        {
            var sumX = 0.0;
            var sumY = 0.0;
            var num = 0;
            for (var index = 0; index < units.Count; index++)
            {
                if (units[index].IsDeployed(gameState))
                {
                    num++;
                    sumX += units[index].State(gameState).hex.x;
                    sumY += units[index].State(gameState).hex.y;
                }
            }

            // With no deployed unit there is nothing to average, so the map's (0, 0) hex is
            // returned instead of dividing by zero.
            if (num == 0)
            {
                return Map.GetHex(0, 0);
            }

            sumX /= num;
            sumY /= num;
            return Map.GetHex(Convert.ToInt32(sumX), Convert.ToInt32(sumY));
        }

        /// <summary>
        /// An aircraft with fuel whose TurnsTillTurnBack toward the enemy hex is zero or less is
        /// out of range at any distance. Every other pair only needs a hex distance no greater than
        /// range, so range 3 accepts an enemy 3 hexes away.
        /// </summary>
        protected virtual bool IsEnemyWithinRange(Unit unit, Unit enemy, GameState gameState)
        {
            if (GameSupplyAir.UnitIsAircraftWithFuel(unit, gameState) &&
                RefuelAndRepair.TurnsTillTurnBack(unit, unit.State(gameState).hex,
                    gameState, enemy.State(gameState).hex) <= 0)
            {
                return false;
            }

            return Map.GetHexDistance(unit.State(gameState).hex,
                       enemy.State(gameState).hex) <= this.range;
        }

        /// <summary>
        /// Mines never qualify. Otherwise an empty filter accepts any class, and a non-empty one
        /// needs the enemy's class id as a key.
        /// </summary>
        protected virtual bool IsEnemyOfValidClass(Unit enemy, GameState gameState)
        {
            if (enemy.State(gameState).unitType.uClass.mines)
            {
                return false;
            }
            if (this.types == null || this.types.Count == 0)
            {
                return true;
            }
            if (this.types.ContainsKey(enemy.State(gameState).unitType.uClass.id))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Recomputes all per-pass state from scratch. The resets come first, so a team with no
        /// units or no deployed unit ends with nearestTeamEnemy null, which turns the rest of the
        /// task off.
        /// </summary>
        public override void Initialise(GameState gameState)
        {
            this.moveToNearest = -1;
            this.moveToTeamNearest = -1;
            this.bestActionToUnitDist = int.MaxValue;
            this.bestActionToTeamDist = int.MaxValue;
            this.nearestEnemyPerUnit = new Dictionary<int, Unit>();
            this.excludeFromScoreImprovements = null;
            this.nearestTeamEnemy = null;
            this.nearestTeamEnemyUnit = null;
            var teamType = this.GetTeamType(gameState);
            var units = this.team.State(gameState).units;
            if (units.Count > 0)
            {
                // One deployed unit is enough to run the search.
                var flagNotAllUndeployed = false;
                for (var index = 0; index < units.Count; index++)
                {
                    if (units[index].IsDeployed(gameState))
                    {
                        flagNotAllUndeployed = true;
                        break;
                    }
                }

                if (flagNotAllUndeployed)
                {
                    // Best distance so far per own unit id. It is written together with
                    // nearestEnemyPerUnit, so the lookup below only runs for ids already present.
                    var pointers = new Dictionary<int, int>();
                    var centre = this.GetCentre(gameState);
                    var flagFoundNearest = false;
                    // Large start value so the first qualifying enemy always becomes the team
                    // target.
                    var minTeamEnemyDist = 99999999;
                    for (var index1 = 0;
                        index1 < App.game.scenario.alliances.Count;
                        index1++)
                    {
                        if (App.game.scenario.alliances[index1]
                            .IsHostileToAlliance(this.team.alliance))
                        {
                            for (var index2 = 0;
                                index2 <
                                App.game.scenario.alliances[index1].factions.Count;
                                index2++)
                            {
                                var enemyUnits = App.game.scenario.alliances[index1]
                                    .factions[index2]
                                    .State(gameState)
                                    .units;
                                for (var index3 = 0; index3 < enemyUnits.Count; index3++)
                                {
                                    // An enemy must be deployed, not a hidden submarine for this
                                    // alliance, and of an accepted class before either search
                                    // considers it.
                                    if (enemyUnits[index3].IsDeployed(gameState) &&
                                        !AbilitySubmarine.IsUnitHiddenSubmarine(enemyUnits[
                                                index3],
                                            this.team.alliance, gameState) &&
                                        this.IsEnemyOfValidClass(enemyUnits[index3],
                                            gameState))
                                    {
                                        // Team target candidates: air teams accept any category,
                                        // other teams only enemies of their own category. Land
                                        // teams additionally need the enemy to be visible.
                                        if (teamType == App.categories.air ||
                                            enemyUnits[index3].State(gameState)
                                                .unitType.category.IsCategory(
                                                    teamType))
                                        {
                                            if (teamType != App.categories.land ||
                                                KillVisibleEnemy.IsVisible(enemyUnits[
                                                        index3], this.team.alliance,
                                                    gameState, 2))
                                            {
                                                var distToCentre =
                                                    Map.GetHexDistance(centre,
                                                        enemyUnits[index3].State(gameState)
                                                            .hex);
                                                // The strict comparison keeps the first enemy found
                                                // among equally distant ones.
                                                if (distToCentre < minTeamEnemyDist)
                                                {
                                                    this.nearestTeamEnemyUnit =
                                                        enemyUnits[index3];
                                                    minTeamEnemyDist = distToCentre;
                                                }
                                            }
                                        }

                                        // Per-unit search: a deployed own unit is a candidate if
                                        // it is rail, air with class id 1, a potential torpedo
                                        // attacker of this enemy, or able to attack it on its hex.
                                        // The same category rule and IsEnemyWithinRange then
                                        // apply.
                                        for (var index4 = 0; index4 < units.Count;
                                             index4++)
                                        {
                                            if (units[index4].IsDeployed(gameState) &&
                                                (units[index4].State(gameState)
                                                     .unitType.chassis.rail ||
                                                 units[index4].State(gameState)
                                                     .unitType.category.IsCategory(
                                                         App.categories.air) &&
                                                 units[index4].State(gameState)
                                                     .unitType.uClass.id == 1 ||
                                                 AbilityTorpedo.IsPotentialTarget(units[
                                                     index4], enemyUnits[index3],
                                                     gameState) ||
                                                 GameTargetting
                                                     .CanUnitAttackTargetOnHex(units[
                                                             index4],
                                                         enemyUnits[index3],
                                                         enemyUnits[index3].State(gameState)
                                                             .hex, gameState)))
                                            {
                                                if (teamType == App.categories.air ||
                                                    enemyUnits[index3].State(gameState)
                                                        .unitType.category.IsCategory(
                                                            teamType))
                                                {
                                                    if (this.IsEnemyWithinRange(units[
                                                            index4], enemyUnits[index3],
                                                        gameState))
                                                    {
                                                        var dist =
                                                            Map.GetHexDistance(units[
                                                                    index4]
                                                                    .State(gameState)
                                                                    .hex,
                                                                enemyUnits[index3].State(
                                                                        gameState)
                                                                    .hex);
                                                        // Keeps the closest enemy per unit. A unit 4 hexes
                                                        // from one enemy and 2 from a later one ends up
                                                        // holding the later one.
                                                        if (!this.nearestEnemyPerUnit
                                                                .ContainsKey(
                                                                    units[index4]
                                                                        .id) ||
                                                            dist < pointers[
                                                                units[index4].id])
                                                        {
                                                            flagFoundNearest = true;
                                                            pointers[units[index4].id] =
                                                                dist;
                                                            this.nearestEnemyPerUnit[
                                                                    units[index4].id] =
                                                                enemyUnits[index3];
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The team target survives only when at least one unit has a reachable enemy;
                    // otherwise any team target found above is dropped.
                    if (!flagFoundNearest)
                    {
                        this.nearestTeamEnemy = null;
                        this.nearestTeamEnemyUnit = null;
                    }
                    else
                    {
                        if (this.nearestTeamEnemyUnit != null)
                        {
                            this.nearestTeamEnemy =
                                this.nearestTeamEnemyUnit.State(gameState).hex;
                        }

                        // Land teams weigh hostile capture points against the enemy target by
                        // distance to the centre. An enemy 6 hexes away loses to a capture point 4
                        // away, which becomes the target with no unit. With no enemy target, any
                        // hostile capture point wins.
                        if (teamType == App.categories.land)
                        {
                            var minTargetDist =
                                this.nearestTeamEnemy != null
                                    ? Map.GetHexDistance(this.nearestTeamEnemy, centre)
                                    : int.MaxValue;
                            for (var pi = 0;
                                pi < App.game.scenario.capturePoints.Count;
                                pi++)
                            {
                                if (App.game.scenario.capturePoints[pi].hex
                                    .State(gameState).faction.alliance
                                    .IsHostileToAlliance(
                                        this.team.alliance))
                                {
                                    var distToCentre = Map.GetHexDistance(
                                        App.game.scenario.capturePoints[pi].hex,
                                        centre);
                                    if (distToCentre < minTargetDist)
                                    {
                                        minTargetDist = distToCentre;
                                        this.nearestTeamEnemy =
                                            App.game.scenario.capturePoints[pi].hex;
                                        this.nearestTeamEnemyUnit = null;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private App.categories GetTeamType(GameState gameState)
        {
            return this.team.category;
        }

        /// <summary>
        /// Runs for one unit over its candidate actions and records at most one hex per target. The
        /// fields are overwritten on each call, so IsPossibleAction matches against the unit
        /// prepared last.
        /// </summary>
        public override void PreparePossibleActions(List<Action> actions,
            GameState gameState, Unit unit)
        {
            if (this.nearestTeamEnemy != null)
            {
                this.moveToNearest = -1;
                this.moveToTeamNearest = -1;
                this.bestActionToUnitDist = int.MaxValue;
                this.bestActionToTeamDist = int.MaxValue;
                var flagUnitHasNearest = false;
                Unit nearestEnemy;
                // The unit's own target counts only while it is still visible, and its current
                // distance is the bar a move must beat.
                if (this.nearestEnemyPerUnit.TryGetValue(unit.id, out nearestEnemy) &&
                    KillVisibleEnemy.IsVisible(nearestEnemy, this.team.alliance, gameState, 2)) {
                    flagUnitHasNearest = true;
                    this.bestActionToUnitDist = Map.GetHexDistance(
                        unit.State(gameState).hex,
                        nearestEnemy.State(gameState).hex);
                }

                // An undeployed unit keeps int.MaxValue, so any move toward the team target beats
                // it.
                if (unit.IsDeployed(gameState))
                {
                    this.bestActionToTeamDist = Map.GetHexDistance(
                        unit.State(gameState).hex, this.nearestTeamEnemy);
                }

                for (var index = 0; index < actions.Count; index++)
                {
                    if (actions[index].isAbstractSingleUnitMove())
                    {
                        var action = (AbstractSingleUnitMove)actions[index];
                        var hex = action.GetHex(gameState);
                        if (flagUnitHasNearest)
                        {
                            var dist =
                                Map.GetHexDistance(hex, nearestEnemy.State(gameState).hex);
                            // A reachable hex already puts the enemy within attack range, which is
                            // at least 1 even for range 0. The unit is marked so its positive
                            // gains are zeroed and no approach move is kept. The break also ends
                            // the scan for the team target.
                            if (dist <=
                                Math.Max(1, unit.State(gameState).unitType.stats.range) &&
                                KillVisibleEnemy.IsVisible(nearestEnemy, this.team.alliance, gameState, 2))
                            {
                                if (this.excludeFromScoreImprovements == null)
                                {
                                    this.excludeFromScoreImprovements =
                                        new Dictionary<int, bool>(this.team
                                            .State(gameState).units.Count);
                                }

                                this.excludeFromScoreImprovements[unit.id] = true;
                                this.moveToNearest = -1;
                                break;
                            }

                            if (dist < this.bestActionToUnitDist)
                            {
                                this.bestActionToUnitDist = dist;
                                this.moveToNearest = hex.id;
                            }
                        }

                        // Approach the team target only when the unit is rail, could attack the
                        // target, or the target is a capture point.
                        if (unit.State(gameState).unitType.chassis.rail ||
                            this.nearestTeamEnemyUnit == null ||
                            AbilityTorpedo.IsPotentialTarget(unit,
                                this.nearestTeamEnemyUnit, gameState) ||
                            GameTargetting.CanUnitAttackTargetOnHex(unit,
                                this.nearestTeamEnemyUnit, this.nearestTeamEnemy, gameState))
                        {
                            var distToTeamEnemy =
                                Map.GetHexDistance(hex, this.nearestTeamEnemy);
                            // Against an enemy unit, a hex within attack range ends the scan with
                            // no team move. Capture points have no such stop, so the hex nearest
                            // to them is chosen.
                            if (this.nearestTeamEnemyUnit != null &&
                                distToTeamEnemy <=
                                Math.Max(1, unit.State(gameState).unitType.stats.range))
                            {
                                this.moveToTeamNearest = -1;
                                break;
                            }

                            if (distToTeamEnemy < this.bestActionToTeamDist)
                            {
                                this.bestActionToTeamDist = distToTeamEnemy;
                                this.moveToTeamNearest = hex.id;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every single-unit move gets a distance-gain heuristic, but only the hexes stored by
        /// PreparePossibleActions are accepted.
        /// </summary>
        public override bool IsPossibleAction(Action action, GameState gameState,
            out double heuristic)
        {
            heuristic = 0.0;
            if (action.isAbstractSingleUnitMove())
            {
                var move = (AbstractSingleUnitMove)action;
                var hex = move.GetHex(gameState);
                var unit = move.GetUnit(gameState);
                heuristic = this.GetMoveScoreHeuristic(unit.State(gameState).hex, hex,
                    unit, gameState);
                if (this.moveToNearest == hex.id)
                {
                    return true;
                }

                if (this.moveToTeamNearest == hex.id)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sums each own unit's distance gain between startingState and state, taking the unit list
        /// from startingState.
        /// </summary>
        public override double EvaluateStateValue(GameState state,
            GameState startingState)
        {
            var score = 0.0;
            if (this.nearestTeamEnemy != null)
            {
                var units = this.team.State(startingState).units;
                for (var index = 0; index < units.Count; index++)
                {
                    if (units[index].IsDeployed(state) &&
                        units[index].IsDeployed(startingState))
                    {
                        score += this.GetMoveScoreImprovement(
                            units[index].State(startingState).hex,
                            units[index].State(state).hex, units[index], state,
                            startingState);
                    }
                    else
                    {
                        // A unit that died in the evaluated state is scored from its previous hex,
                        // but only when StayAlive.DontMindIfIDie accepts the loss; otherwise it
                        // adds nothing.
                        if (units[index].IsDead(state) &&
                            units[index].IsAlive(startingState) &&
                            StayAlive.DontMindIfIDie(units[index], state))
                        {
                            score += this.GetMoveScoreImprovement(
                                units[index].State(startingState).hex,
                                units[index].State(state).prevHex, units[index], state,
                                startingState);
                        }
                    }
                }
            }

            return score;
        }

        /// <summary>
        /// Scores a single move within one state, so both target lookups use current positions.
        /// </summary>
        private double GetMoveScoreHeuristic(Hex startHex, Hex endHex,
            Unit unit, GameState state)
        {
            return this.GetMoveScoreImprovement(startHex, endHex, unit, state, state);
        }

        /// <summary>
        /// Only the per-unit enemy distance goes through this hook; the team target always uses
        /// plain hex distance.
        /// </summary>
        protected virtual int GetDistanceForScoreCalc(Hex start, Hex end)
        {
            return Map.GetHexDistance(start, end);
        }

        /// <summary>
        /// Takes the smaller of the per-unit enemy and team target distances at both ends, raises
        /// each to at least the unit's range, and multiplies start minus end by weight. With range
        /// 2, start 5 and end 1, end becomes 2, so the gain is 3 times weight; moving closer than
        /// range earns nothing extra.
        /// </summary>
        private double GetMoveScoreImprovement(Hex startHex, Hex endHex, Unit unit,
            GameState state, GameState startingState)
        {
            int? minDistStart = null, minDistEnd = null;
            Unit nearestEnemy;
            // The per-unit enemy counts only while it is deployed in startingState, and its hex is
            // read from that state.
            if (nearestEnemyPerUnit.TryGetValue(unit.id, out nearestEnemy) &&
                nearestEnemy.IsDeployed(startingState)) {
                var hex = nearestEnemy.State(startingState).hex;
                if (hex != null)
                {
                    minDistStart = this.GetDistanceForScoreCalc(startHex, hex);
                    minDistEnd = this.GetDistanceForScoreCalc(endHex, hex);
                }
            }

            if (this.nearestTeamEnemy != null)
            {
                // A capture-point target always counts; an enemy unit target counts only if this
                // unit can attack it on its hex.
                if (this.nearestTeamEnemyUnit == null || 
                    GameTargetting.CanUnitAttackTargetOnHex(
                        unit, this.nearestTeamEnemyUnit, this.nearestTeamEnemy, state))
                {
                    var distStart = Map.GetHexDistance(startHex, this.nearestTeamEnemy);
                    if (!minDistStart.HasValue ||
                        minDistStart.HasValue && minDistStart.Value > distStart)
                    {
                        minDistStart = distStart;
                    }

                    var distEnd = Map.GetHexDistance(endHex, this.nearestTeamEnemy);
                    if (!minDistEnd.HasValue ||
                        minDistEnd.HasValue && minDistEnd.Value > distEnd)
                    {
                        minDistEnd = distEnd;
                    }
                }
            }

            // Neither target applies, so the move is neutral.
            if (!minDistStart.HasValue)
            {
                return 0.0;
            }

            if (minDistEnd.HasValue &&
                minDistEnd.Value < unit.State(state).unitType.stats.range)
            {
                minDistEnd = unit.State(state).unitType.stats.range;
            }

            if (minDistStart.HasValue &&
                minDistStart.Value <
                unit.State(state).unitType.stats.range)
            {
                minDistStart = unit.State(state).unitType.stats.range;
            }

            int? improvement;
            if (minDistStart.HasValue & minDistEnd.HasValue)
            {
                improvement = minDistStart.Value - minDistEnd.Value;
            }
            else
            {
                improvement = null;
            }

            var score = Convert.ToDouble(improvement) * this.weight;
            // Units already able to hit their enemy gain nothing for moving closer, but losses
            // from moving away still count.
            if (score > 0.0 && this.excludeFromScoreImprovements != null &&
                this.excludeFromScoreImprovements.ContainsKey(unit.id))
            {
                return 0.0;
            }

            return score;
        }

        /// <summary>
        /// Creates the set on first use.
        /// </summary>
        public void AddUnitClass(int classId)
        {
            if (this.types == null)
            {
                this.types = new Dictionary<int, bool>();
            }

            this.types[classId] = true;
        }

        /// <summary>
        /// Removing the last class sets types back to null, which accepts any class again.
        /// </summary>
        public void RemoveUnitClass(int classId)
        {
            this.types.Remove(classId);
            if (this.types.Count == 0)
            {
                this.types = null;
            }
        }

        /// <summary>
        /// Returns a new list, so changing it does not affect the filter; an unfiltered task yields
        /// an empty list.
        /// </summary>
        public List<int> GetUnitClasses()
        {
            if (this.types == null)
            {
                return new List<int>();
            }

            var result = new List<int>(this.types.Count);
            foreach (var kvp in this.types)
            {
                result.Add(kvp.Key);
            }

            return result;
        }
    }
}
