using UnityEngine;

public class GameRepairWounds {
	public const float repairCostReduction = 2.0f;
	public const float eliteRepairCostReduction = 1.0f;
	public const int repairPointsMax = 20;
	public const int repairPointsMin = 10;
	
	public static int[] GetRepairCostAndPoints(Unit unit, GameState gameState) {
		int[] results = new int[2];
		
		int repairPoints = repairPointsMax;
		if (unit.State(gameState).steps < unit.State(gameState).unitType.stats.steps) {
			repairPoints = repairPointsMin;
		}
		// limit repair points to current number of wounds
		if (repairPoints > unit.State(gameState).wounds) {
			repairPoints = unit.State(gameState).wounds;
		}
		// limit repair points to supply of unit or carrying unit
		if (unit.State(gameState).unitType.category.IsCategory(App.categories.land)) {
			repairPoints = Mathf.CeilToInt(repairPoints * unit.State(gameState).supply / 100.0f);
		} else if (unit.State(gameState).carriedBy != null && unit.State(gameState).carriedBy.State(gameState).unitType.category.IsCategory(App.categories.land)) {
			repairPoints = Mathf.CeilToInt(repairPoints * unit.State(gameState).carriedBy.State(gameState).supply / 100.0f);
		}
		// limit repairpoints to minimum
		if (repairPoints < repairPointsMin) {
			repairPoints = repairPointsMin;
		}
		// determine cost
		results[0] = GameRepair.GetRepairCost(unit, repairPoints, true, gameState);
		results[1] = repairPoints;

		return results;
	}
	
	public static bool CanUnitRepair(Unit unit, GameState gameState) {
		return CanUnitRepair(unit, gameState, false);
	}
	
	public static bool CanUnitRepair(Unit unit, GameState gameState, bool noCharge) {
		// cannot repair unit if it has too few wounds, has no ap, is submerged or cannot be repaired
		if (unit.State(gameState).wounds < repairPointsMin || unit.State(gameState).ap == 0 || unit.State(gameState).unitType.submerged == true || unit.State(gameState).unitType.noRepair == true || unit.GetVisualStrength(gameState) == repairPointsMin) {
			return false;
		}
		if (noCharge == false) {
			int[] costAndPoints = GetRepairCostAndPoints(unit, gameState);
			// unit faction needs money
			if (costAndPoints[0] > unit.faction.State(gameState).resources) {
				return false;
			}
		}
		return true;

	}

	public static sbyte CanUnitRepairPotential(Unit unit, GameState gameState) {
		if (unit.State(gameState).wounds < repairPointsMin || unit.GetVisualStrength(gameState) == repairPointsMin) {
			return -1;
		}
		// cannot repair unit if it has no ap or is submerged
		if (unit.State(gameState).ap == 0) {
			return 2;
		}
		if (unit.State(gameState).unitType.submerged == true) {
			return 3;
		}
		int[] costAndPoints = GetRepairCostAndPoints(unit, gameState);
		// unit faction needs money
		if (costAndPoints[0] > unit.faction.State(gameState).resources) {
			return 1;
		}
		return 0; // means it can definitely repair
	}
}
