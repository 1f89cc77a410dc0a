/*
 * Drives a team around a loop of patrol hexes. Initialise fills an empty route with six random
 * hexes near the team's centre, and advances the current index once every deployed unit is within
 * five hexes of the current point. PreparePossibleActions then keeps the single-unit move ending
 * closest to that point, and IsPossibleAction accepts only that move. Heuristics and state values
 * are the distance gained toward the current point, times the weight.
 */
using System;
using System.Collections.Generic;
using ActionsNamespace;
using Action = ActionsNamespace.Action;

namespace AITasks {

	public class Patrol : SubTask {
		protected List<Hex> patrolPoints = new List<Hex>();
		private const int patrolPointRadius = 5;
		private Action bestAction;
		private int currentPatrolPointIndex;

		/// <summary>
		/// The list is stored as given, not copied. currentPatrolPointIndex must be a valid index
		/// into it, or into the six generated points when it is empty.
		/// </summary>
		public Patrol(double weight, List<Hex> points, int currentPatrolPointIndex) : base(weight) {
			this.patrolPoints = points;
			this.currentPatrolPointIndex = currentPatrolPointIndex;
		}

		public override void Initialise(GameState gameState) {
			IList<Unit> units = team.State(gameState).units;

			if (this.patrolPoints.Count == 0) {
				this.patrolPoints = GetRandomPatrolPoints(6, units, gameState);
			}
			Hex currentPoint = this.patrolPoints[this.currentPatrolPointIndex];
			bool pointAchieved = true;
			// Undeployed units are ignored, so a team with no deployed units counts as having
			// reached the point and advances.
			for (int i = 0; i < units.Count; i++) {
				if (units[i].IsDeployed(gameState) && Map.GetHexDistance(units[i].State(gameState).hex, currentPoint) > patrolPointRadius) {
					pointAchieved = false;
					break;
				}
			}
			if (pointAchieved) {
				currentPatrolPointIndex++;
				// Wraps so the route loops: with six points, index 5 goes back to 0.
				if (currentPatrolPointIndex >= patrolPoints.Count) {
					currentPatrolPointIndex = 0;
				}
			}
		}

		private static List<Hex> GetRandomPatrolPoints( int count, IList<Unit> units, GameState gameState) {
			Hex centre = FollowEnemy.GetUnitsCentre(units, gameState);
			List<Hex> candidateHexes = Map.GetHexesInRange(centre, 15);
			List<Hex> points = new List<Hex>();
			Hex last = centre;

			System.Random r = new System.Random();
			for (int i = 0; i < count; i++) {
				// Points may repeat. A point within five hexes of the previous one gets one
				// redraw, and the redraw is kept whatever its distance.
				Hex point = candidateHexes[r.Next(0, candidateHexes.Count-1)];
				if (Map.GetHexDistance(last, point) < patrolPointRadius) {
					point = candidateHexes[r.Next(0, candidateHexes.Count - 1)];
				}
				last = point;
				points.Add(last);
			}
			return points;
		}

		public override void PreparePossibleActions(List<Action> actions, 
			GameState gameState, Unit unit) {
			// Ties keep the first action in list order. If there is no single-unit move,
			// bestAction stays null and IsPossibleAction rejects everything.
			int bestDist = 99999;
			this.bestAction = null;
			Hex currentPoint = this.patrolPoints[this.currentPatrolPointIndex];

			for (int i = 0; i < actions.Count; i++) {
				if (actions[i].isAbstractSingleUnitMove()) {
					AbstractSingleUnitMove move = (AbstractSingleUnitMove)actions[i];
					Hex hex = move.GetHex(gameState);
					int dist = Map.GetHexDistance(hex, currentPoint);
					if (dist < bestDist) {
						bestAction = actions[i];
						bestDist = dist;
					}
				}
			}
		}

		public override bool IsPossibleAction(Action action, GameState gameState, out double heuristic) {
			heuristic = 0;
			if (action.isAbstractSingleUnitMove()) {
				AbstractSingleUnitMove move = (AbstractSingleUnitMove)action;
				Unit unit = move.GetUnit(gameState);
				heuristic = GetMoveScoreImprovement(unit.State(gameState).hex, move.GetHex(gameState), unit);
				if (bestAction != null && action.EquivalentTo(bestAction)) {
					return true;
				}
			}
			return false;
		}

		public override double EvaluateStateValue(GameState state, GameState startingState) {
			double val = 0.0;
			AITeam team = this.team;
			IList<Unit> units = team.State(startingState).units;

			for (int i = 0; i < units.Count; i++) {
				if (units[i].IsDeployed(state) && units[i].IsDeployed(startingState)) {
					val += GetMoveScoreImprovement(units[i].State(startingState).hex, units[i].State(state).hex, units[i]);
				}
			}

			return val;
		}

		private double GetMoveScoreImprovement(Hex startHex, Hex endHex, Unit unit) {
			Hex currentPoint = this.patrolPoints[this.currentPatrolPointIndex];
			// Positive when the end hex is nearer. Starting 8 hexes away and ending 5 away with
			// weight 2 gives (8 - 5) * 2 = 6; moving away gives a negative score.
			return (Map.GetHexDistance(startHex, currentPoint) - Map.GetHexDistance(endHex, currentPoint)) * weight;
		}

		public void AddPatrolPoint(Hex hex) {
			this.patrolPoints.Add(hex);
		}

		public void RemovePatrolPoint(Hex hex) {
			this.patrolPoints.Remove(hex);
		}

		public void ClearPatrolPoints() {
			this.patrolPoints.Clear();
		}

		public List<Hex> GetPatrolPoints() {
			return patrolPoints;
		}

		public int GetCurrentPatrolPointIndex() {
			return currentPatrolPointIndex;
		}
	}

}
