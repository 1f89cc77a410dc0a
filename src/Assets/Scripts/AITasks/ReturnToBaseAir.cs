/*
 * Rewards aircraft for going home. Any single-unit move onto a hex the unit can land on, and any
 * landing action, gets a heuristic of 200 times the weight. Each team unit that is alive but not
 * deployed in the evaluated state adds the same amount to state value.
 */
using System;
using System.Collections.Generic;


namespace AITasks {
	public class ReturnToBaseAir : SubTask {

		public ReturnToBaseAir(double weight) : base(weight) {

		}

		public override bool IsPossibleAction(ActionsNamespace.Action action, GameState gameState, out double heuristic) {
			heuristic = 0;
			if (action.isAbstractSingleUnitMove()) {
				ActionsNamespace.AbstractSingleUnitMove move = (ActionsNamespace.AbstractSingleUnitMove)action;
				Unit unit = move.GetUnit(gameState);
				Hex hex = move.GetHex(gameState);

				if ( AbilityLanding.CanUnitLandOnHex(unit, hex, gameState)) {
					heuristic = 200 * weight;
					return true;
				}
			}
			if (action is ActionsNamespace.AircraftLandingAction) {
				heuristic = 200 * weight;
				return true;
			}

			return false;
		}

		public override double EvaluateStateValue(GameState state, GameState startingState) {
			double retVal = 0;
			IList<Unit> units = team.State(startingState).units;

			for (int i = 0; i < units.Count; i++) {
				EvaluateUnitStateValue(units[i], state, startingState, ref retVal);
			}

			return retVal;
		}

		protected void EvaluateUnitStateValue(Unit unit, GameState state, GameState startingState, ref double score) {
			// Units that are still deployed, or destroyed, add nothing.
			if (!unit.IsDeployed(state) && unit.IsAlive(state)) {
				score += 200 * weight;
			}
		}
	}
}
