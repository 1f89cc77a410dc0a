/*
 * Orders units by a score of five times range plus strength, highest first.
 */
using System.Collections;
using System.Collections.Generic;

public class UnitActionOrderComparer : IComparer<Unit>
{
	protected GameState gameState;

	public UnitActionOrderComparer(GameState gameState) {
		this.gameState = gameState;
	}

	public int Compare(Unit x, Unit y) {
		// Subtracting x's score from y's sorts descending: range 2 and strength 10 score 20, ahead
		// of range 1 and strength 12 at 17.
		return GetUnitStateScore(y.State(gameState)) - GetUnitStateScore(x.State(gameState));
	}

	protected int GetUnitStateScore(IReadOnlyUnitState u) {
		return u.unitType.stats.range * 5 + u.strength;
	}
}
