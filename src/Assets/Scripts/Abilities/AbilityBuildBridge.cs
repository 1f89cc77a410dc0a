/*
 * Decides whether a unit can build a bridge on the river hex it stands on. Builders are
 * bridge-builder types, or churchill series units whose faction is flagged in
 * GameSpecialisations.hasHobartsFunnies. The fixed price comes from GetBridgeBuildingCost.
 */
using UnityEngine;

public class AbilityBuildBridge {

	public AbilityBuildBridge()
	{
		
	}
	
	public static bool CanUnitBuildBridge(Unit unit, GameState gameState) {
		if (App.game.scenario.State(gameState).deployPhase) {
			return false;
		}

		if (!unit.State(gameState).unitType.bridgeBuilder && !(GameSpecialisations.hasHobartsFunnies[unit.faction.index] && unit.State(gameState).unitType.series == "churchill")) {
			return false;
		}

		if (unit.IsDeployed (gameState) && unit.State (gameState).steps > 0 && unit.faction.CanAfford (GetBridgeBuildingCost (), gameState) && unit.State (gameState).hex.riverType != -1 && !Pathfinding.HasBridge(unit.State (gameState).hex, false, gameState)) {
			return true;
		}
		
		return false;
	}

	public static sbyte CanUnitBuildBridgePotential(Unit unit, GameState gameState) {
		// A riverType of -1 or an existing bridge rules the ability out before the builder check
		// runs. A unit with no steps gets code 1. A unit whose faction cannot pay gets code 2.
		if (App.game.scenario.State (gameState).deployPhase || !unit.IsDeployed (gameState) || unit.State (gameState).hex.riverType == -1 || Pathfinding.HasBridge(unit.State (gameState).hex, false, gameState)) {
			return -1;
		}

		if (!unit.State(gameState).unitType.bridgeBuilder && !(GameSpecialisations.hasHobartsFunnies[unit.faction.index] && unit.State(gameState).unitType.series == "churchill")) {
			return -1;
		}

		if (unit.State (gameState).steps == 0) {
			return 1;
		}

		if (!unit.faction.CanAfford (GetBridgeBuildingCost (), gameState)) {
			return 2;
		}
		
		return 0;
	}

	public static int GetBridgeBuildingCost() {
		return 10;
	}
}
