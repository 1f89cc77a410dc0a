/*
 * Decides when a unit may switch between land and water movement, which hexes it may use for that
 * switch, and marks those hexes on the map. The Can* methods answer yes or no. The *Potential
 * methods return one of three things: -1 when the ability is ruled out, 0 when it is usable, or a
 * positive code for the first blocker found. Entering relies on GetWaterHexes, which prices moves
 * with the type from GetAmphibiousType. Exiting relies on GetExitWaterHexes. Queries read the
 * GameState they are given, while the Display methods read the live game state.
 */
using UnityEngine;
using System.Collections.Generic;

public class AbilityAmphibious {

	public AbilityAmphibious()
	{
		
	}
	
	/// <summary>
	/// Three routes qualify a unit. The first is a naval-category type that has an amphibious
	/// switch itself. The second is a naval transport whose original type has one. The third is a
	/// naval transport whose organic transport has one. Each route also needs at least one hex from
	/// GetWaterHexes.
	/// </summary>
	public static bool CanUnitEnterWater(Unit unit, GameState gameState) {
		if (!unit.IsDeployed (gameState)) {
			return false;
		}

		// Predeployed units stay blocked for the whole deploy phase.
		if (unit.predeployed && App.game.scenario.State (gameState).deployPhase) {
			return false;
		}

		if (AbilitySwitch.HasUnitTypeSwitchType (unit.State (gameState).unitType, AbilitySwitch.types.amphibious)  &&  unit.State (gameState).unitType.category.IsCategory (App.categories.naval)) {
			if (AbilityAmphibious.GetWaterHexes (unit, gameState).Count > 0) {
				return true;
			}
		} else if (unit.State (gameState).unitType.transportNaval) {
			if (AbilitySwitch.HasUnitTypeSwitchType (unit.State (gameState).originalType, AbilitySwitch.types.amphibious)) {
				if (AbilityAmphibious.GetWaterHexes (unit, gameState).Count > 0) {
					return true;
				}
			} else if (unit.State (gameState).transportOrganic != null && AbilitySwitch.HasUnitTypeSwitchType (unit.State (gameState).transportOrganic, AbilitySwitch.types.amphibious) && GetWaterHexes (unit, gameState).Count > 0) {
				return true; // Naval Transport with Amphibious Organic
			}
		}
		
		return false;
	}

	/// <summary>
	/// Naval types count only when they are naval transports. Otherwise an amphibious switch is
	/// needed on the current type, the original type or the organic transport. Code 2 means the
	/// unit qualifies, but GetWaterHexes found no hex.
	/// </summary>
	public static sbyte CanUnitEnterWaterPotential(Unit unit, GameState gameState) {
		if (unit.State (gameState).unitType.category.IsCategory (App.categories.naval) && !unit.State (gameState).unitType.transportNaval) {
			return -1;
		}

		if (unit.predeployed && App.game.scenario.State (gameState).deployPhase) {
			return -1;
		}

		if (!unit.IsDeployed (gameState)) {
			return -1;
		}
		
		if (!AbilitySwitch.HasUnitTypeSwitchType (unit.State (gameState).unitType, AbilitySwitch.types.amphibious) && !AbilitySwitch.HasUnitTypeSwitchType (unit.State (gameState).originalType, AbilitySwitch.types.amphibious)) {
			if (unit.State (gameState).transportOrganic == null || !AbilitySwitch.HasUnitTypeSwitchType (unit.State (gameState).transportOrganic, AbilitySwitch.types.amphibious)) {
				return -1;
			}
		}

		if (AbilityAmphibious.GetWaterHexes (unit, gameState).Count == 0) {
			return 2;
		}
		
		return 0;
	}

	public static sbyte CanUnitExitWaterPotential(Unit unit, GameState gameState) {
		if (!AbilitySwitch.HasUnitTypeSwitchType (unit.State (gameState).unitType, AbilitySwitch.types.amphibious) ||  !unit.State (gameState).unitType.category.IsCategory (App.categories.naval)) {
			return -1;
		}

		if (!unit.IsDeployed (gameState)) {
			return -1;
		}

		// During the deploy phase the unit qualifies but cannot exit, reported as code 1 before
		// any hex check.
		if (App.game.scenario.State (gameState).deployPhase) {
			return 1;
		}

		if (AbilityAmphibious.GetExitWaterHexes (unit, gameState).Count == 0) {
			return 2;
		}

		return 0;
	}

	public static bool CanUnitExitWater(Unit unit, GameState gameState) {
		if (App.game.scenario.State (gameState).deployPhase || !unit.IsDeployed (gameState)) {
			return false;
		}
		
		if (AbilitySwitch.HasUnitTypeSwitchType (unit.State (gameState).unitType, AbilitySwitch.types.amphibious) && unit.State (gameState).unitType.category.IsCategory (App.categories.naval) && AbilityAmphibious.GetExitWaterHexes (unit, gameState).Count > 0) {
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// A naval transport's own hex is added even during deployment. A neighbour is added only when
	/// three things hold. No occupant the unit's alliance can see sits in it. It is unfrozen water.
	/// Either the unit has its full stat steps, or the amphibious type's move cost fits its mp. For
	/// example, with mp 3 a hex costing 4 is dropped unless the steps are full.
	/// </summary>
	public static List<Hex> GetWaterHexes(Unit unit, GameState gameState) {
		List<Hex> hexes = new List<Hex> ();

		if (unit.State (gameState).unitType.transportNaval) {
			hexes.Add (unit.State (gameState).hex);
		}
		
		if (!App.game.scenario.State (gameState).deployPhase) {
			UnitType amphibiousType = AbilityAmphibious.GetAmphibiousType (unit, gameState);
			Hex[] neighbours = unit.State (gameState).hex.GetNeighboursArray ();
			foreach (Hex hex in neighbours) {
				if (hex.State (gameState).units [0] == null || !GameLOS.CanUnitBeSeen(hex.State (gameState).units [0], unit.faction.alliance, gameState)) {
					if (hex.GetTerrainType ().IsUnfrozenWater (gameState)) {
						if (unit.State (gameState).steps == unit.State (gameState).unitType.stats.steps || amphibiousType.chassis.GetHexMoveCostCurrent (hex.GetTerrainType (), gameState) <= unit.State (gameState).mp) {
							hexes.Add (hex);
						}
					}
				}
			}
		}
		
		return hexes;
	}
	
	/// <summary>
	/// Move costs come from the land type behind the amphibious switch. A neighbour qualifies when
	/// no visible occupant holds it, it is not unfrozen water, and that cost fits the remaining mp.
	/// Unlike GetWaterHexes, there is no full-steps exemption.
	/// </summary>
	public static List<Hex> GetExitWaterHexes(Unit unit, GameState gameState) {
		UnitType landType = unit.State (gameState).unitType.switchTypes [AbilitySwitch.types.amphibious].unitType;
		List<Hex> neighbours = unit.State (gameState).hex.GetNeighbours(); // everything except the hex where it is
		List<Hex> hexes = new List<Hex> ();

		foreach (Hex hex in neighbours) {
			if (hex.State (gameState).units [0] == null || !GameLOS.CanUnitBeSeen(hex.State (gameState).units [0], unit.faction.alliance, gameState)) {
				if (!hex.GetTerrainType ().IsUnfrozenWater (gameState) && landType.chassis.GetHexMoveCostCurrent (hex.GetTerrainType (), gameState) <= unit.State (gameState).mp) {
					hexes.Add (hex);
				}
			}
		}
		
		return hexes;
	}
	
	/// <summary>
	/// Rebuilds the water-hex list on every call and matches hexes by id.
	/// </summary>
	public static bool IsValidWaterHex(Unit unit, Hex hex, GameState gameState) {
		List<Hex> hexes = AbilityAmphibious.GetWaterHexes (unit, gameState);
		foreach (Hex h in hexes) {
			if (h.id == hex.id) {
				return true;
			}
		}
		
		return false;
	}

	public static void DisplayWaterHexes(Unit unit) {
		GeneralUI.gameUI.ClearMarkers ();
		List<Hex> hexes = AbilityAmphibious.GetWaterHexes (unit, App.game.actualGameState);
		
		foreach (Hex hex in hexes) {
			GeneralUI.gameUI.AddMarker (GeneralUI.gameUI.enterWaterMarker, HexActionMarker.Types.enterWater, hex);
		}
	}
	
	public static void DisplayExitWaterHexes(Unit unit) {
		GeneralUI.gameUI.ClearMarkers ();
		List<Hex> hexes = AbilityAmphibious.GetExitWaterHexes (unit, App.game.actualGameState);
		
		foreach (Hex hex in hexes) {
			GeneralUI.gameUI.AddMarker (GeneralUI.gameUI.deployMarker, HexActionMarker.Types.exitWater, hex);
		}
	}

	/// <summary>
	/// The search order is current type, then original type, then organic transport. The first one
	/// with an amphibious switch supplies the result. Null comes back when none has one.
	/// </summary>
	public static UnitType GetAmphibiousType(Unit unit, GameState gameState) {
		if (AbilitySwitch.HasUnitTypeSwitchType (unit.State (gameState).unitType, AbilitySwitch.types.amphibious)) {
			return unit.State (gameState).unitType.switchTypes [AbilitySwitch.types.amphibious].unitType;
		} else if (AbilitySwitch.HasUnitTypeSwitchType (unit.State (gameState).originalType, AbilitySwitch.types.amphibious)) {
			return unit.State (gameState).originalType.switchTypes [AbilitySwitch.types.amphibious].unitType;
		} else if (AbilitySwitch.HasUnitTypeSwitchType (unit.State (gameState).transportOrganic, AbilitySwitch.types.amphibious)) {
			return unit.State (gameState).transportOrganic.switchTypes [AbilitySwitch.types.amphibious].unitType;
		}

		return null;
	}
}
