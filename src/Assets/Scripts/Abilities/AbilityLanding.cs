/*
 * Decides where a non-missile unit of category id 2 can land. It can land on a same-alliance
 * hangar unit with spare cargo room, on an empty airfield hex held by an allied faction, or on a
 * same-alliance carrier whose type it can be stored in. Landing covers the unit's own hex and its
 * neighbours. Take-off lists neighbours whose second unit slot is free. CanUnitLandPotential
 * returns -1 when landing is ruled out, 0 when a spot exists, or a blocker code.
 */
using UnityEngine;
using System.Collections.Generic;

public class AbilityLanding {

	public AbilityLanding()
	{
		
	}
	
	public static bool CanUnitLand(Unit unit, GameState gameState) {
		return AbilityLanding.CanUnitLandOnHex (unit, unit.State(gameState).hex, gameState);
	}
	
	/// <summary>
	/// Tries the given hex first, then its neighbours in array order, and returns the first that
	/// passes. landingHex is null on failure.
	/// </summary>
	public static bool CanUnitLandFromHex(Unit unit, Hex hex, GameState gameState, out Hex landingHex) {
		if (AbilityLanding.CanUnitLandOnHex (unit, hex, gameState)) {
			landingHex = hex;
			return true;
		}
		
		Hex[] neighbours = hex.GetNeighboursArray ();
		for (int i = 0; i < neighbours.Length; i++) {
			if (AbilityLanding.CanUnitLandOnHex (unit, neighbours [i], gameState)) {
				landingHex = neighbours [i];
				return true;
			}
		}
		
		landingHex = null;
		return false;
	}
	
	public static bool CanUnitLandOnHex(Unit unit, Hex hex, GameState gameState) {
		// All three landing routes require the unit to be deployed and to have ap left.
		if (unit.IsDeployed (gameState) && unit.State (gameState).ap > 0 && unit.State (gameState).unitType.category.id == 2 && !unit.State (gameState).unitType.uClass.missile) {
			if (hex.State (gameState).units [0] != null && hex.State (gameState).units [0].faction.alliance.id == unit.faction.alliance.id && hex.State (gameState).units [0].State (gameState).unitType.hangar && hex.State (gameState).units [0].State(gameState).cargo.Count < hex.State (gameState).units [0].State (gameState).unitType.cargoLimit) {
				return true;
			} else if (hex.GetTerrainTypeStats (gameState).airfield && hex.State (gameState).faction.alliance.IsAlliedToAlliance (unit.faction.alliance) && unit.IsDeployed (gameState) && hex.State (gameState).units [0] == null) {
				// The carrier route is tried only when the hex failed both earlier routes and the
				// type lists carrier classes or types.
				return true;
			} else if (unit.State (gameState).unitType.carrierClasses != null || unit.State (gameState).unitType.carrierTypes != null) {
				Unit carrier = hex.State(gameState).units[0];

				if (carrier != null && unit.State (gameState).unitType.CanStoreInType(carrier.State(gameState).unitType) && carrier.faction.alliance.id == unit.faction.alliance.id && carrier.State(gameState).cargo.Count < carrier.State (gameState).unitType.cargoLimit) {
					return true;
				}
			}
		}
		
		return false;
	}

	/// <summary>
	/// During the deploy phase, air transports and predeployed units are ruled out. Having no ap
	/// gives code 7.
	/// </summary>
	public static sbyte CanUnitLandPotential(Unit unit, GameState gameState) {
		if (!unit.IsDeployed (gameState) || unit.State (gameState).unitType.category.id != 2 || unit.State (gameState).unitType.uClass.missile) {
			return -1;
		}

		if (App.game.scenario.State (gameState).deployPhase) {
			if (unit.State (gameState).unitType.transportAir) {
				return -1;
			}

			if (App.game.scenario.State (gameState).deployPhase && unit.predeployed) {
				return -1;
			}
		}

		if (unit.State (gameState).ap == 0) {
			return 7;
		}

		// Later hexes overwrite earlier codes, so without an early 0 the result comes from the
		// last hex examined. Code 1 means a full hangar or carrier. Code 6 means an allied unit it
		// cannot use. Codes 4 and 5 mean no allied unit and no allied airfield.
		sbyte returnValue = 0;
		List<Hex> neighbours = unit.State (gameState).hex.GetNeighbours (); // everything except the hex where it is
		neighbours.Add(unit.State (gameState).hex);

		foreach (Hex hex in neighbours) {
			if (hex.State (gameState).units [0] != null && hex.State (gameState).units [0].faction.alliance.id == unit.faction.alliance.id) {
				if (hex.State (gameState).units [0].State (gameState).unitType.hangar || unit.State (gameState).unitType.CanStoreInType (hex.State (gameState).units [0].State (gameState).unitType)) {
					if (hex.State (gameState).units [0].State (gameState).cargo.Count == hex.State (gameState).units [0].State (gameState).unitType.cargoLimit) {
						returnValue = 1;
					} else {
						return 0;
					}
				} else {
					returnValue = 6;
				}
			} else {
				// An allied airfield ends the search at once with 0.
				if (hex.GetTerrainTypeStats (gameState).airfield && hex.State (gameState).faction.alliance.IsAlliedToAlliance (unit.faction.alliance)) {
					return 0;
				} else if (unit.State (gameState).unitType.carrierClasses != null) {
					returnValue = 4;
				} else {
					returnValue = 5;
				}
			}
		}
		
		return returnValue;
	}
	
	public static List<Hex> GetLandingHexes(Unit unit, GameState gameState) {
		List<Hex> neighbours = unit.State (gameState).hex.GetNeighbours (); // everything except the hex where it is
		// The own hex is appended because GetNeighbours leaves it out.
		neighbours.Add(unit.State (gameState).hex);
		List<Hex> hexes = new List<Hex> ();
		
		foreach (Hex hex in neighbours) {
			if (AbilityLanding.CanUnitLandOnHex (unit, hex, gameState)) {
				hexes.Add (hex);
			}
		}
		
		return hexes;
	}
	
	public static List<Hex> GetTakeOffHexes(Unit unit, GameState gameState) {
		List<Hex> neighbours = unit.State (gameState).hex.GetNeighbours (); // everything except the hex where it is
		List<Hex> hexes = new List<Hex> ();
		
		foreach (Hex hex in neighbours) {
			// Only slot 1 of each neighbour must be empty for take-off.
			if (hex.State (gameState).units[1] == null) {
				hexes.Add(hex);
			}
		}
		
		return hexes;
	}
	
	public static void DisplayLandingHexes(Unit unit) {
		GeneralUI.gameUI.ClearMarkers ();
		List<Hex> hexes = AbilityLanding.GetLandingHexes(unit, App.game.actualGameState);
		
		foreach (Hex hex in hexes) {
			// Only hexes visible to the scenario's current alliance get markers.
			if (hex.state.IsVisible (App.game.scenario.state.currentAlliance)) {
				GeneralUI.gameUI.AddMarker (GeneralUI.gameUI.deployMarker, HexActionMarker.Types.landing, hex);
			}
		}
	}
	
	public static void DisplayTakeOffHexes(Unit unit, GameState gameState) {
		GeneralUI.gameUI.ClearMarkers ();
		List<Hex> hexes = AbilityLanding.GetTakeOffHexes(unit, gameState);
		
		foreach (Hex hex in hexes) {
			GeneralUI.gameUI.AddMarker (GeneralUI.gameUI.deployMarker, HexActionMarker.Types.deploy, hex);
		}
	}
}
