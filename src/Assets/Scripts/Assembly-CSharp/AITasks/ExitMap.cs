/*
 * Sends the team to the nearest usable exit point and rewards units that stand on one. When no
 * target was given, Initialise picks the closest exit to the team centre that is valid for the
 * team's alliance and unit type, and stores it as GoToHex's targetHex. Moves and states not on an
 * exit fall back to GoToHex scoring.
 */
namespace AITasks
{
	/// <summary>
	/// Move to closest exit point.
	/// </summary>
	public class ExitMap : GoToHex
	{
		public ExitMap(double weight) : base(weight, null)
        {
        }

		public override void Initialise(GameState gameState)
		{
			if (targetHex == null)
			{
				// Any closer distance replaces this start value, and ties keep the earlier exit
				// point; if no exit is valid, targetHex stays null.
				int shortestDistance = 999999;
				int thisDistance;
				var teamCentre = GetTeamCentre(gameState);
				for (int ii = 0; ii < App.game.scenario.exitPoints.Count; ++ii)
				{
					// The unit-type check uses the team's first unit only, so the team needs at
					// least one unit.
					if (App.game.scenario.exitPoints[ii].IsValidForAlliance(team.alliance) &&
						App.game.scenario.exitPoints[ii].IsValidForUnitType(team.State(gameState).units[0].State(gameState).unitType))
					{
						thisDistance = Map.GetHexDistance(App.game.scenario.exitPoints[ii].hex, teamCentre);
						if (thisDistance < shortestDistance)
						{
							shortestDistance = thisDistance;
							targetHex = App.game.scenario.exitPoints[ii].hex;
						}
					}
				}
			}
		}

		public override bool IsPossibleAction(ActionsNamespace.Action action, GameState gameState, out double heuristic)
		{
			if (action.isAbstractSingleUnitMove())
			{
				var move = (ActionsNamespace.AbstractSingleUnitMove)action;
				if (IsValidExitPoint(move.GetHex(gameState), move.GetUnit(gameState), gameState))
				{
					// A move onto a valid exit gets a flat 500 × weight and skips GoToHex's
					// distance scoring.
					heuristic = 500 * weight;
					return true;
				}
			}
			return base.IsPossibleAction(action, gameState, out heuristic);
		}

		public override double EvaluateStateValue(GameState state, GameState startingState)
		{
			double result = 0;
			var units = team.State(startingState).units;
			for (int ii = 0; ii < units.Count; ++ii)
			{
				if (units[ii].IsDeployed(state) &&
					IsValidExitPoint(units[ii].State(state).hex, units[ii], state))
				{
					// Adds 500 × weight for each unit deployed on a valid exit in state, on top of
					// the inherited value; e.g. two such units at weight 0.1 add 100.
					result += 500 * weight;
				}
			}
			return result + base.EvaluateStateValue(state, startingState);
		}

		protected bool IsValidExitPoint(Hex hex, Unit unit, GameState gameState)
		{
			return hex.exitPoint != null && hex.exitPoint.IsValidForAlliance(team.alliance) &&
				hex.exitPoint.IsValidForUnitType(unit.State(gameState).unitType);
		}
	}
}
