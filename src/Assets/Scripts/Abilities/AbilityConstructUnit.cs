/*
 * Checks whether a unit meets a UnitConstructScheme's strength, specialisation and resource needs
 * for constructing a unit with no hostile non-mine neighbour present. It also finds the free
 * neighbouring hexes it may move to afterwards. CanUnitConstructPotential returns -1 when the
 * scheme is ruled out, 0 when it is usable, or codes 1 to 5 for the first blocker. Escape hexes
 * are computed on the live state, and only visible ones get markers.
 */
using UnityEngine;
using System.Collections.Generic;

public class AbilityConstructUnit {

	/// <summary>
	/// Strength the unit must hold beyond the scheme's own strength figure.
	/// </summary>
	const int minimumStrengthReserve = 10;

	public AbilityConstructUnit()
	{
		
	}
	
	public static bool CanUnitConstruct(Unit unit, UnitConstructScheme scheme, GameState gameState) {
		if (!App.game.scenario.State (gameState).deployPhase) {
			if (unit.IsDeployed (gameState)) {
				// A scheme strength of 100 skips the reserve test. Otherwise a scheme strength of
				// 40 needs at least 40 + 10 = 50.
				if (scheme.strength == 100 || (unit.State (gameState).strength >= scheme.strength + AbilityConstructUnit.minimumStrengthReserve)) {
					if (unit.State (gameState).steps > 0) {
						// A type whose ap stat is 0 is not blocked by having 0 ap.
						if ((unit.State (gameState).ap != 0 || unit.State (gameState).unitType.stats.ap == 0)) {
							if (scheme.specialisation == null || (GameSpecialisations.HasFactionSpecialisationType (unit.faction, scheme.specialisation) && scheme.specialisation.factionTypes.Contains (unit.faction.factionType))) {
								if (scheme.resources <= unit.faction.State (gameState).resources) {
									Hex[] neighbours = unit.State (gameState).hex.GetNeighboursArray ();
									bool emptyHex = true;
									
									// Every hostile neighbour that is not a mine blocks
									// construction; hostile mines do not.
									foreach (Hex hex in neighbours) {
										if (hex.State (gameState).units [0] != null && hex.State (gameState).units [0].alliance.IsHostileToAlliance (unit.faction.alliance)) {
											if (!hex.State (gameState).units [0].State (gameState).unitType.uClass.mines) {
												emptyHex = false;
											}
										}
									}
									
									return emptyHex;
								} 
							} 
						}
					}
				}
			} 
		}
		
		return false;
	}

	public static sbyte CanUnitConstructPotential(Unit unit, UnitConstructScheme scheme, GameState gameState) {
		if (App.game.scenario.State (gameState).deployPhase || !unit.IsDeployed (gameState)) {
			return -1;
		}

		if (scheme.specialisation != null) {
			if (!GameSpecialisations.HasFactionSpecialisationType (unit.faction, scheme.specialisation) || !scheme.specialisation.factionTypes.Contains (unit.faction.factionType)) {
				return -1;
			}
		}

		if (unit.State (gameState).steps == 0 || (unit.State (gameState).ap == 0 && unit.State (gameState).unitType.stats.ap > 0)) {
			return 1;
		}

		if (scheme.strength != 100 && unit.State (gameState).strength < scheme.strength + AbilityConstructUnit.minimumStrengthReserve) {
			return 2;
		}

		if (scheme.resources > unit.faction.State (gameState).resources) {
			return 3;
		}

		// Standing on a hex with an exit point yields code 4.
		if (unit.State (gameState).hex.exitPoint != null) {
			return 4;
		}

		Hex[] neighbours = unit.State (gameState).hex.GetNeighboursArray ();
		
		foreach (Hex hex in neighbours) {
			if (hex.State (gameState).units [0] != null && hex.State (gameState).units [0].alliance.IsHostileToAlliance (unit.faction.alliance)) {
				if (!hex.State (gameState).units [0].State (gameState).unitType.uClass.mines) {
					return 5;
				}
			}
		}

		return 0;
	}
	
	/// <summary>
	/// A neighbour qualifies when it is empty and the chassis move cost into its terrain fits the
	/// unit's remaining mp.
	/// </summary>
	public static List<Hex> GetEscapeHexes(Unit unit) {
		List<Hex> neighbours = unit.state.hex.GetNeighbours ();
		List<Hex> hexes = new List<Hex> ();
		
		foreach (Hex hex in neighbours) {
			if (hex.state.units[0] == null && unit.state.unitType.chassis.GetHexMoveCostCurrent (hex.GetTerrainType (), App.game.actualGameState) <= unit.state.mp) {
				hexes.Add (hex);
			}
		}
		
		return hexes;
	}
	
	public static bool IsValidEscape(Unit unit, Hex hex) {
		List<Hex> hexes = AbilityConstructUnit.GetEscapeHexes(unit);
		foreach (Hex h in hexes) {
			if (h.id == hex.id) {
				return true;
			}
		}
		
		return false;
	}

	public static void DisplayEscapeHexes(Unit unit, UnitType constructType) {
		GeneralUI.gameUI.ClearMarkers ();
		GeneralUI.gameUI.abilities.selectedConstructType = constructType;
		List<Hex> hexes = AbilityConstructUnit.GetEscapeHexes(unit);
		
		foreach (Hex hex in hexes) {
			if (hex.state.IsVisible (App.game.scenario.State (App.game.actualGameState).currentAlliance)) {
				GeneralUI.gameUI.AddMarker (GeneralUI.gameUI.escapeMarker, HexActionMarker.Types.construct, hex);
			}
		}
	}

	/// <summary>
	/// The first entry of the type's cost stats serves as the construction price.
	/// </summary>
	public static int GetConstructionCost(UnitType unitType) {
		return unitType.stats.costs [0];
	}
}
