/*
 * Penalises idle units. A unit is idle when it is deployed in both states, on the same hex, with
 * the same lastAction. IsPossibleAction always returns false, so this task only sets a heuristic
 * and never claims an action. EvaluateStateValue subtracts 5 * weight for each idle unit and 10 *
 * weight for each unit that is dead with its previous hex equal to its starting hex. Example:
 * weight 2, one idle unit and one such death gives -10 - 20 = -30.
 */
using ActionsNamespace;

namespace AITasks
{
	public class KeepActive : SubTask
	{
		public KeepActive (double weight) : base(weight)
		{
		}
		
		public override bool IsPossibleAction (Action action, GameState gameState, out double heuristic)
		{
			heuristic = 0;
			if (action is ISingleUnitAction && action is IActionAffectsLastAction) {
				Unit unit = ((ISingleUnitAction)action).GetUnit (gameState);
				// The same state is passed twice, so this holds for any deployed unit.
				if (HasBeenIdle (gameState, gameState, unit)) {
					heuristic = 5 * weight;
					
				}
			}
			return false;
		}
		
		protected bool HasBeenIdle (GameState state, GameState startingState, Unit unit)
		{
			if (unit.IsDeployed (startingState) && 
			    unit.IsDeployed (state) && 
			    unit.State (startingState).hex.id == unit.State (state).hex.id && 
			    unit.State (state).lastAction == unit.State (startingState).lastAction) {
				return true;
			}
			return false;
			
		}
		
		public override double EvaluateStateValue (GameState state, GameState startingState)
		{
			double ret = 0;
			
			System.Collections.Generic.IList<Unit> units = team.State (startingState).units;
			for (int i = 0; i < units.Count; i ++) {
				if (HasBeenIdle (state, startingState, units [i])) {
					ret -= 5 * weight;
				}
				if (units[i].IsDeployed(startingState) && 
				    units[i].IsDead(state) && 
				    units[i].State(startingState).hex.id == units[i].State(state).prevHex.id) {
					ret -= 10 * weight;
				}
			}
			
			return ret;
		}
	}
}
