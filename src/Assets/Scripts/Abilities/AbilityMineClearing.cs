/*
 * Finds hostile mine units beside a minesweeper that share its category and whose hex it could
 * enter, and marks those hexes for clearing. CanUnitClearMines stops at the first such neighbour.
 * GetMineClearingHexes collects all of them. GetOneMineClearingHex returns the first matching mine
 * without the entry test.
 */
using UnityEngine;
using System.Collections.Generic;

public class AbilityMineClearing {

	public AbilityMineClearing()
	{
		
	}
	
	public static bool CanUnitClearMines(Unit unit, GameState gameState) {
		if (App.game.scenario.State (gameState).deployPhase) {
			return false;
		}

		if (unit.IsDeployed (gameState) && unit.State (gameState).unitType.minesweeper) {
			// A faction flagged in GameSpecialisations.hasMetalDetector can clear mines even with
			// a unit that has no steps left.
			if (unit.State (gameState).steps > 0 || GameSpecialisations.hasMetalDetector [unit.faction.index]) {
				List<Hex> neighbours = unit.State (gameState).hex.GetNeighbours ();
				
				foreach (Hex hex in neighbours) {
					Unit target = hex.State (gameState).units [0];
					if (target != null && target.State(gameState).unitType.uClass.mines && target.faction.alliance.IsHostileToAlliance(unit.faction.alliance)) {
						// The mine's category must equal the sweeper's, and the sweeper must be
						// able to enter the mined hex from where it stands.
						if (target.State (gameState).unitType.category.id == unit.State (gameState).unitType.category.id && unit.State(gameState).unitType.CanEnterHex(hex, unit.State(gameState).hex, gameState)) {
							return true;
						}
					}
				}
			}
		}
		
		return false;
	}
	
	public static List<Hex> GetMineClearingHexes(Unit unit, GameState gameState) {
		List<Hex> hexes = new List<Hex>();
		List<Hex> neighbours = unit.State (gameState).hex.GetNeighbours ();

		foreach (Hex hex in neighbours) {
			Unit target = hex.State(gameState).units[0];
			if (target != null && target.State(gameState).unitType.uClass.mines && target.faction.alliance.IsHostileToAlliance(unit.faction.alliance)) {
				if (target.State (gameState).unitType.category.id == unit.State (gameState).unitType.category.id && unit.State(gameState).unitType.CanEnterHex(hex, unit.State(gameState).hex, gameState)) {
					hexes.Add (hex);
				}
			}
		}
		
		return hexes;
	}

	/// <summary>
	/// Skips null entries in the neighbour array. It checks neither deployment nor whether the unit
	/// can enter the hex. Null comes back when no neighbour holds a matching mine.
	/// </summary>
	public static Hex GetOneMineClearingHex(Unit unit, GameState gameState) {
		Hex[] neighbours = unit.State (gameState).hex.GetNeighboursArray ();
		
		for (int i = 0; i < neighbours.Length; i++) {
			if (neighbours [i] != null) {
				Unit target = neighbours[i].State (gameState).units[0];
				
				if (target != null && target.State(gameState).unitType.uClass.mines && target.faction.alliance.IsHostileToAlliance(unit.faction.alliance)) {
					if (target.State (gameState).unitType.category.id == unit.State (gameState).unitType.category.id) {
						return neighbours [i];
					}
				}
			}
		}
	
		return null;
	}
	
	/// <summary>
	/// Reads the live game state and reuses the enter-water marker prefab with the demine marker
	/// type.
	/// </summary>
	public static void DisplayMineClearingHexes(Unit unit) {
		GeneralUI.gameUI.ClearMarkers ();
		List<Hex> hexes = AbilityMineClearing.GetMineClearingHexes(unit, App.game.actualGameState);
		
		foreach (Hex hex in hexes) {
			GeneralUI.gameUI.AddMarker (GeneralUI.gameUI.enterWaterMarker, HexActionMarker.Types.demine, hex);
		}
	}
}
