/*
 * Finds retreat moves for units near visible hostile units of their own category, and scores how a
 * state changes their distance to such enemies. GetDistanceToEnemy is the shared measure: it scans
 * hexes within MaxDistToEnemy and returns the nearest qualifying enemy's distance, or
 * MaxDistToEnemy when none is closer. RetreatOptionCarriers reuses the search with a 20-hex
 * radius, only for carrier-class units, and adds nothing to state value.
 */
using System;
using System.Collections.Generic;
using ActionsNamespace;
using Action = ActionsNamespace.Action;

namespace AITasks {

	public class RetreatOption : SubTask {
		protected Action bestAction;

		public RetreatOption(double weight) : base(weight) {
		}

		protected virtual int MaxDistToEnemy {
			get {
				return 9;
			}
		}

		public override SubTask GetLocalCopy() {
			SubTask copy = new RetreatOption(weight);
			copy.SetTeam(team);
			return copy;
		}

		public override void PreparePossibleActions(List<Action> actions, 
			GameState gameState, Unit unit) {
			bestAction = null;
			bool enemiesFound;

			// No retreat is sought for units at strength 91 or more, because CanAlwaysRetreat
			// returns false. None is sought either when no enemy is nearer than MaxDistToEnemy.
			if ((!CanAlwaysRetreat(unit, gameState) && unit.State(gameState).strength >= 91) || GetDistanceToEnemy(unit.State(gameState).hex, unit, gameState, out enemiesFound, unit.State(gameState).unitType.category.id) >= MaxDistToEnemy) {
				return;
			}
			FindOneRetreatMove(actions, gameState, unit);
		}

		public bool CanAlwaysRetreat(Unit unit, GameState gameState) {
			return false;
		}

		protected void FindOneRetreatMove(List<Action> actions, GameState gameState, Unit unit) {
			// Starting at 0 means a move must end at least one hex from the nearest enemy. Ties
			// keep the earliest action, and a destination with no enemy in range scores
			// MaxDistToEnemy, so it beats any closer one.
			int bestDist = 0;
			for (int i = 0; i < actions.Count; i++) {
				if (actions[i].isAbstractSingleUnitMove()) {
					AbstractSingleUnitMove move = (AbstractSingleUnitMove)actions[i];
					Hex hex = move.GetHex(gameState);
					bool enemiesFound;
					int dist = GetDistanceToEnemy(hex, unit, gameState, out enemiesFound, unit.State(gameState).unitType.category.id);
					if (dist > bestDist) {
						bestAction = actions[i];
						bestDist = dist;
					}
				}
			}
		}

		protected int GetDistanceToEnemy(Hex hex, Unit unit, GameState gameState, out bool enemiesFound, int categoryId) {
			Unit nearestEnemy;
			return GetDistanceToEnemy(hex, unit, gameState, out enemiesFound, categoryId, out nearestEnemy);
		}

		protected int GetDistanceToEnemy(Hex hex, Unit unit, GameState gameState, out bool enemiesFound, int categoryId, out Unit nearestEnemy) {
			enemiesFound = false;
			int maxDistToEnemy = this.MaxDistToEnemy;
			int range = maxDistToEnemy;
			nearestEnemy = null;

			int x = hex.x, y = hex.y;
			// The square of offsets is cut down to true hex distance by the check below, and only
			// hexes visible to the unit's alliance are searched.
			for (int i = x - range; i <= x + range; i++) {
				for (int j = y - range; j <= y + range; j++) {
					Hex hx = Map.GetHex(i, j);
					if (hx != null && Map.GetHexDistance(hex, hx) <= range) {
						IReadOnlyHexState hs = hx.State(gameState);
						if (hs.IsVisible(unit.alliance)) {
							IList<Unit> hexUnits = hs.units;
							for (int k = 0; k < hexUnits.Count; k++) {
								if (hexUnits[k] != null && hexUnits[k].alliance.IsHostileToAlliance(unit.alliance) && hexUnits[k].State(gameState).unitType.category.id == categoryId && GameLOS.IsUnitVisible(hexUnits[k], unit.alliance, gameState)) {
									int thisDist = Map.GetHexDistance(hex, hx);
									enemiesFound = true;
									// An enemy at exactly the range sets enemiesFound but leaves
									// the result at MaxDistToEnemy and nearestEnemy null. With
									// range 9 and enemies 4 and 7 hexes away, the result is 4.
									if (thisDist < maxDistToEnemy) {
										maxDistToEnemy = thisDist;
										nearestEnemy = hexUnits[k];
									}
									// Stops at the first qualifying unit on a hex, since every
									// unit there is at the same distance.
									break;
								}
							}
						}
					}
				}
			}

			return maxDistToEnemy;
		}

		public override bool IsPossibleAction(Action action, GameState gameState, out double heuristic) {
			heuristic = 0;

			if (action.isAbstractSingleUnitMove() && bestAction != null && action.EquivalentTo(bestAction)) {
				return true;
			}
			return false;
		}


		public override double EvaluateStateValue(GameState state, GameState startingState) {
			double val = 0.0;

			IList<Unit> units = team.State(startingState).units;
			for (int i = 0; i < units.Count; i++) {
				if (units[i].IsDeployed(state) && !UnitCanRetreatWithoutPenalty(units[i], startingState)) {
					bool enemiesFound;
					bool enemiesFoundState;
					int catId = units[i].State(state).unitType.category.id;
					Unit enemyUnit;

					// Positive when the unit ends farther from its nearest enemy than it started.
					// Going from 3 hexes to 6 gives 3, a penalty of 30 at weight 1 when enemies
					// are found from the new hex. Moving closer is clamped to 0.
					int dist = GetDistanceToEnemy(units[i].State(state).hex, units[i], state, out enemiesFound, catId) - GetDistanceToEnemy(units[i].State(startingState).hex, units[i], startingState, out enemiesFoundState, catId, out enemyUnit);
					if (dist < 0) dist = 0;

					if (enemyUnit != null && !enemyUnit.IsAlive(state)) dist = 0; //don't penalise for going away from units that will be destroyed at the start of this turn

					if (enemiesFound) {
						val -= dist * 10 * weight;
					}
				}
			}
			return val;
		}

		protected virtual bool UnitCanRetreatWithoutPenalty(Unit unit, GameState gameState) {
			// Only land-category units are penalised by EvaluateStateValue.
			return !unit.State(gameState).unitType.category.IsCategory(App.categories.land);
		}
	}

	public class RetreatOptionCarriers : RetreatOption {
		public RetreatOptionCarriers(double weight) : base(weight) {
		}

		protected override int MaxDistToEnemy {
			get {
				return 20;
			}
		}

		public override SubTask GetLocalCopy() {
			SubTask copy = new RetreatOptionCarriers(weight);
			copy.SetTeam(team);
			return copy;
		}

		public override void PreparePossibleActions(List<Action> actions,
			GameState gameState, Unit unit) {
			bestAction = null;
			bool enemiesFound;

			// Needs an exact, case-sensitive match on the class name.
			if (unit.State(gameState).unitType.uClass.name != "carrier" || GetDistanceToEnemy(unit.State(gameState).hex, unit, gameState, out enemiesFound, unit.State(gameState).unitType.category.id) >= MaxDistToEnemy) {
				return;
			}
			
			FindOneRetreatMove(actions, gameState, unit);
		}

		public override double EvaluateStateValue(GameState state, GameState startingState) {
			return 0.0;
		}
	}

}
