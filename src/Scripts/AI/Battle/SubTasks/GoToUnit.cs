/*
 * Follows a unit. The target hex is taken from the live game state at construction, using the
 * previous hex if the target is undeployed, and is refreshed in Initialise whenever the target is
 * deployed in the given state.
 */
using ActionsNamespace;
using UnityEngine;

namespace AITasks
{
	public class GoToUnit : GoToHex
	{
		Unit targetUnit;
		
		public GoToUnit(double weight, Unit target) : base(weight, target.IsDeployed(App.game.actualGameState) ? target.State(App.game.actualGameState).hex : target.State(App.game.actualGameState).prevHex)
		{
			if(!target.IsDeployed(App.game.actualGameState))
            {
				Debug.Log("Undeployed unit passed to GoToUnit constructor. Will default to previous hex for target.");
            }
			targetUnit = target;
		}

		public override void Initialise(GameState gameState)
		{
			// If the target is null or undeployed, the last known hex stays as the target.
			if (targetUnit != null && targetUnit.IsDeployed(gameState))
			{
				targetHex = targetUnit.State(gameState).hex;
			}
		}

		public Unit GetTargetUnit ()
		{
			return targetUnit;
		}
		
		public void SetTargetUnit (Unit unit)
		{
			targetUnit = unit;
		}
	}
}
