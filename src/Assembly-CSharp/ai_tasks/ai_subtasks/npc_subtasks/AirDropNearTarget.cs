/*
 * Scores airdrop actions that land near a target hex and penalises paratroopers still aboard
 * planes afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Action = ActionsNamespace.Action;
using ActionsNamespace;
using EnemyTasks;
	
namespace AITasks {
	public class AirDropNearTarget : SubTask {
	
		private readonly int dropDistance;
	
		private Hex target;
	
		public AirDropNearTarget(double weight, Hex target, int dropDistance) : base(weight) {
			this.target = target;
			this.dropDistance = dropDistance;
		}
	
		public override bool IsPossibleAction(Action action, GameState gameState, out double heuristic) {
			// Distance is measured from the dropping unit's current hex; a unit 2 hexes away
			// qualifies when dropDistance is 2.
			if(action is AirDropAction && Map.GetHexDistance(target, ((AirDropAction)action).GetUnit(gameState).State(gameState).hex) <= dropDistance) {
				heuristic = GetDropHeuristic();
				return true;
			}
			heuristic = 0;
			return false;
		}
	
		private double GetDropHeuristic() {
			return 400 * weight;
		}
		
		public override double EvaluateStateValue(GameState state, GameState startingState) {
			double change = 0;
			
			IList<Unit> allies = team.State(startingState).units;
			for(int i = 0; i < allies.Count; i++) {
				// Allies come from the starting state but are tested in the resulting state, so
				// each one still in a plane costs 400 * weight, the gain of one drop; with weight
				// 1 that is 400.
				if(AbilityParatrooper.UnitIsParaInPlane(allies[i], state)) {
					change -= GetDropHeuristic();
				}
			}
			
			return change;
		}
		
		public void SetTarget(Hex hex) {
			target = hex;
		}
	}
}
