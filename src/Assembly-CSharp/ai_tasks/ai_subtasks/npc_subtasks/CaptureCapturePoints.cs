/*
 * Reuses the capture point protection scoring but aims it at enemy key hexes: a hex qualifies when
 * hostile and key for the AI alliance, and counts as achieved once allied.
 */
using System;

using Action = ActionsNamespace.Action;
using ActionsNamespace;
using EnemyTasks;
	
namespace AITasks {
	public class CaptureCapturePoints : ProtectCapturePoints {
	
		public CaptureCapturePoints(double weight) : base(weight) {
			// Empty
		}
		
		public override bool KeyHexAchievedCondition(Hex hex, GameState gameState) {
			return hex.State(gameState).faction.alliance.IsAlliedToAlliance(AI.AIAlliance);
		}
		
		public override bool KeyHexQualifyingCondition(Hex hex, GameState gameState) {
			return hex.State(gameState).faction.alliance.IsHostileToAlliance(AI.AIAlliance) && hex.IsKeyHex(gameState, AI.AIAlliance);
		}
		
		public override bool IsPossibleAction(Action action, GameState gameState, out double heuristic) {
			
			bool ret = base.IsPossibleAction(action, gameState, out heuristic);
			
			if(action is AttackUnitAction) {
				AttackUnitAction aua = (AttackUnitAction)action;
				// Attacks on a qualifying hex against a unit under strength 3 add the hex's value
				// to the heuristic; strength 2 qualifies, 3 does not. The base result alone
				// decides whether the action is possible.
				if(KeyHexQualifyingCondition(aua.GetHex(gameState), gameState) && aua.GetTargetUnit(gameState).State(gameState).strength < 3) {
					heuristic += GetHeuristic(aua.GetHex(gameState), gameState);
				}
			}
			
			return ret;
		}
		
	}
}
