/*
 * Lets a healer unit repair allied units beside it whose original category matches its own. Each
 * query looks in the neighbour slot given by the healer type's field and defers to
 * IsTargetValidRepair. The repair amount comes from GetRepairPoints and the price from GameRepair.
 */
using UnityEngine;
using System.Collections.Generic;

public class AbilityHeal {

	/// <summary>
	/// Points restored per repair for normal and slow-repair types. The slow value also serves as
	/// the visual strength limit for a valid target.
	/// </summary>
	const int REPAIR_POINTS = 30;
	const int REPAIR_POINTS_SLOW = 10;

	public AbilityHeal()
	{
		
	}
	
	public static bool CanUnitHeal(Unit unit, GameState gameState) {
		// Can only repair within 1 hex
		if (unit.State (gameState).steps > 0 && unit.State (gameState).unitType.healer) {
			Hex[] neighbours = unit.State (gameState).hex.GetNeighboursArray ();
			
			for (int i = 0; i < neighbours.Length; i++) {
				Unit target = neighbours[i].State (gameState).units[unit.State (gameState).unitType.field];
				if (AbilityHeal.IsTargetValidRepair(unit, target, gameState)) {
					return true;
				}
			}
		}
		
		return false;
	}

	public static sbyte CanUnitHealPotential(Unit unit, GameState gameState) {
		if (!unit.State (gameState).unitType.healer) {
			return -1;
		}

		if (unit.State (gameState).steps == 0) {
			return 1;
		}

		if (!unit.IsDeployed (gameState)) {
			return 2;
		}
		
		Hex[] neighbours = unit.State (gameState).hex.GetNeighboursArray ();
		
		for (int i = 0; i < neighbours.Length; i++) {
			Unit target = neighbours[i].State (gameState).units[unit.State (gameState).unitType.field];
			if (AbilityHeal.IsTargetValidRepair(unit, target, gameState)) {
				return 0;
			}
		}

		return 3;
	}
	
	// Can only repair within 1 hex
	private static bool IsTargetValidRepair(Unit unit, Unit target, GameState gameState) {
		// A target must meet six conditions. It needs ap left. Its original category must equal
		// the healer's. It must be allied. Its current category must equal its original one. Its
		// visual strength must be below 10. Its faction must be able to pay the repair cost. A
		// target of original category id 1 with 0 steps is excluded.
		if (target != null && target.State (gameState).ap != 0 && target.State (gameState).originalType.category.id == unit.State (gameState).unitType.category.id && target.faction.alliance.IsAlliedToAlliance (unit.faction.alliance)) {
			if (target.State (gameState).unitType.category.id == target.State (gameState).originalType.category.id) {
				if (target.GetVisualStrength (gameState) < AbilityHeal.REPAIR_POINTS_SLOW && AbilityHeal.GetRepairCost (target, gameState) <= unit.faction.State (gameState).resources) {
					if (!(target.State (gameState).originalType.category.id == 1 && target.State (gameState).steps == 0)) {
						return true;
					}
				}
			}
		}
		
		return false;
	}

	public static List<Unit> GetRepairTargets(Unit unit, GameState gameState) {
		List<Unit> units = new List<Unit>();

		Hex[] neighbours = unit.State (gameState).hex.GetNeighboursArray ();
		
		for (int i = 0; i < neighbours.Length; i++) {
			Unit target = neighbours[i].State (gameState).units[unit.State (gameState).unitType.field];
			if (AbilityHeal.IsTargetValidRepair(unit, target, gameState)) {
				units.Add (target);
			}
		}
		
		return units;
	}

	public static void DisplayRepairTargets(Unit unit) {
		GeneralUI.gameUI.ClearMarkers ();
		List<Unit> units = AbilityHeal.GetRepairTargets(unit, App.game.actualGameState);
		
		foreach (Unit u in units) {
			GeneralUI.gameUI.AddMarker (GeneralUI.gameUI.deployMarker, HexActionMarker.Types.heal, u.state.hex);
		}
	}

	/// <summary>
	/// The amount is capped by missing strength. At strength 85 a normal type restores min(30, 15)
	/// = 15 points and a slow-repair type restores min(10, 15) = 10.
	/// </summary>
	public static int GetRepairPoints(Unit unit, GameState gameState) {
		if (unit.State (gameState).unitType.slowRepair) {
			return Mathf.Min (REPAIR_POINTS_SLOW, 100 - unit.State (gameState).strength);
		}

		return Mathf.Min (REPAIR_POINTS, 100 - unit.State (gameState).strength);
	}

	/// <summary>
	/// Called with the target, so the target's own slowRepair flag sets the amount being priced.
	/// </summary>
	public static int GetRepairCost(Unit unit, GameState gameState) {
		return GameRepair.GetRepairCost(unit, AbilityHeal.GetRepairPoints (unit, gameState), false, gameState);
	}
}
