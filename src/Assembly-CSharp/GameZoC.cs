/*
 * Determines zones of control: whether a hex is occupied or next to visible occupying units, and
 * what ZoC value hostile neighbours project onto a hex for a moving unit type. CachedGameZOC
 * memoises GameZoC.CalculateZoC keyed by hex id alone. One cache instance therefore gives correct
 * answers only for a single alliance, unit type, fog setting and game state.
 */
using System.Collections.Generic;

public class CachedGameZOC
{
	/// <summary>
	/// Keyed only by hex id; the other arguments of CalculateZoC are not part of the key.
	/// </summary>
	private Dictionary<int, int> cachedZoC = new Dictionary<int, int>(16);

	public int CalculateZoC(Alliance alliance, Hex hex, UnitType unitType, bool fow, GameState gameState)
	{
		int value;
		if (!this.cachedZoC.TryGetValue(hex.id, out value))
		{
			value = GameZoC.CalculateZoC(alliance, hex, unitType, fow, gameState);
			this.cachedZoC[hex.id] = value;
		}
		return value;
	}
}

public class GameZoC
{
	/// <summary>
	/// True if the hex's own slot for field is occupied. Otherwise it is true when a neighbour's
	/// slot holds a unit that is not mines, not submerged and not camouflaged.
	/// </summary>
	public static bool IsInZoc(Hex hex, int field, GameState gameState)
	{
		if (hex.State(gameState).units[field] != null)
		{
			return true;
		}
		Hex[] array = hex.GetNeighboursArray();
		for (int i = 0; i < array.Length; i++)
		{
			// For fields other than 1, a neighbour counts only when its unfrozen-water status
			// matches the hex's, so land and open water do not project onto each other.
			if (field == 1 || hex.GetTerrainType().IsUnfrozenWater(gameState) == array[i].GetTerrainType().IsUnfrozenWater(gameState))
			{
				Unit unit = array[i].State(gameState).units[field];
				if (unit != null && !unit.State(gameState).unitType.uClass.mines && !unit.State(gameState).unitType.submerged && !GameLOS.IsUnitCamouflaged(unit, gameState))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns 0 for field 1 or submerged unit types. It returns 2 at the first qualifying hostile
	/// neighbour, and 0 otherwise. Neighbours must share the hex's unfrozen-water status.
	/// </summary>
	public static int CalculateZoC(Alliance alliance, Hex hex, UnitType unitType, bool fow, GameState gameState)
	{
		if (unitType.field == 1 || unitType.submerged)
		{
			return 0;
		}
		int num = 0;
		Hex[] array = hex.GetNeighboursArray();
		bool flag = false;
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i] != null && hex.GetTerrainType().IsUnfrozenWater(gameState) == array[i].GetTerrainType().IsUnfrozenWater(gameState))
			{
				IReadOnlyHexState hexState;
				// Without fog every neighbour counts and its state is fetched below. With fog the
				// state is fetched here to test whether the neighbour is visible to the alliance.
				if (!fow)
				{
					hexState = null;
					flag = true;
				}
				else
				{
					hexState = gameState.GetHexState(array[i]);
					flag = hexState.IsVisible(alliance);
				}
				if (flag)
				{
					if (hexState == null)
					{
						hexState = gameState.GetHexState(array[i]);
					}
					Unit unit = hexState.units[unitType.field];
					if (unit != null && unit.IsHostileToAlliance(alliance))
					{
						IReadOnlyUnitState unitState = unit.State(gameState);
						// The hostile unit must not be exempt from ZoC, mines, submerged or
						// camouflaged, and neither may its commander; it must be able to enter the
						// target hex from its own hex; and under fog it must be visible to the
						// alliance.
						if (!unit.State(gameState).unitType.noZOC && !unitState.unitType.uClass.mines && !unitState.unitType.submerged && !unitState.unitType.camouflaged && (unitState.commander == null || !unitState.commander.type.camouflaged) && unit.State(gameState).unitType.CanEnterHex(hex, array[i], gameState) && (!fow || GameLOS.IsUnitVisible(unit, alliance, gameState)))
						{
							return 2;
						}
					}
				}
			}
		}
		return num;
	}
}
