/*
 * Narrows the near distance to the unit's range plus 1, so a unit keeps advancing until an enemy
 * is almost in range. Units with range 1 or less skip the enemy check and always move, and their
 * score changes are never ignored.
 */
using ActionsNamespace;

namespace AITasks
{
	public class GoToHexWhenOutOfRangeOfEnemy : GoToHexWhenFarFromEnemy
	{
		public GoToHexWhenOutOfRangeOfEnemy (double weight, Hex targetHex) : base(weight, targetHex)
		{
		}

		public GoToHexWhenOutOfRangeOfEnemy(double weight, Hex targetHex, bool continuousAdvance, Hex disembarkHex) : base(weight, targetHex, continuousAdvance, disembarkHex)
		{
		}

		protected override bool IsUnitFarFromEnemy(GameState gameState, Unit unit)
		{
			if(SkipEnemyDistCheck(gameState, unit))
            {
				return true;
            }
			return base.IsUnitFarFromEnemy(gameState, unit);
		}

		protected override int GetNearDist(GameState gameState, Unit unit)
        {
			// Example: range 3 gives a near distance of 4.
			return unit.State(gameState).unitType.stats.range + 1;
		}

		private bool SkipEnemyDistCheck(GameState gameState, Unit unit)
        {
			return unit.State(gameState).unitType.stats.range <= 1;
        }

		protected override bool IgnoreScoreChangeForMove(Unit unit, GameState state, GameState startingState, IReadOnlyUnitState unitState, IReadOnlyUnitState unitStartingState)
        {
			if (SkipEnemyDistCheck(state, unit))
			{
				return false;
			}
			int dist = GetNearDist(state, unit);
			// The unit's hex in startingState is checked, so a move is ignored for scoring when
			// the unit began inside the near distance.
			return (unit.GetDistanceToEnemy(state, unit.State(startingState).hex, false, dist, true, team.category) < dist);
		}
	}
}
