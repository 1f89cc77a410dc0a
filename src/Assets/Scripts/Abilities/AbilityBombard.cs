/*
 * Checks whether a unit may bombard, lists the hexes it can bombard within its range, and marks
 * them on the map. CanUnitBombardPotential returns -1 when bombardment is ruled out, 0 when it is
 * usable, or a positive code for the first blocker. Both checks price the action with bombardCost.
 */
using UnityEngine;
using System.Collections.Generic;

public class AbilityBombard {

	/// <summary>
	/// The faction resources required for a bombardment; both checks compare against this value.
	/// </summary>
	public const int bombardCost = 5;

	public AbilityBombard()
	{
		
	}
	
	public static bool CanUnitBombard(Unit unit, GameState gameState) {
		if (!App.game.scenario.State (gameState).deployPhase) {
			if (unit.State (gameState).steps > 0 || unit.State (gameState).unitType.staticFire) {
				if (unit.State (gameState).unitType.uClass.bombard) {
					if (unit.faction.State(gameState).resources >= AbilityBombard.bombardCost) {
						return true;
					}
				}
			}
		}
		
		return false;
	}

	public static sbyte CanUnitBombardPotential(Unit unit, GameState gameState) {
		if (!unit.State (gameState).unitType.uClass.bombard) {
			return -1;
		}

		if (App.game.scenario.State (gameState).deployPhase) {
			return -1;
		}

		// A unit with no steps can still bombard if its type has static fire.
		if (unit.State (gameState).steps == 0 && !unit.State (gameState).unitType.staticFire) {
			return 1;
		}

		if (unit.State (gameState).ap == 0) {
			return 2;
		}

		if (unit.faction.State (gameState).resources < AbilityBombard.bombardCost) {
			return 3;
		}
		
		return 0;
	}

	/// <summary>
	/// Scans the square of coordinates around the unit, then keeps only hexes within true hex
	/// distance. With range 2 that scans 25 positions. Any hex not held by a unit allied to the
	/// unit's alliance is a target, and empty hexes count too.
	/// </summary>
	public static List<Hex> GetTargets(Unit unit, GameState gameState) {
		int x = unit.State (gameState).hex.x;
		int y = unit.State (gameState).hex.y;
		int range = unit.State (gameState).unitType.stats.range;
		List<Hex> hexes = new List<Hex> ();

		for (int nx = x - range; nx <= x + range; nx++) {
			for (int ny = y - range; ny <= y + range; ny++)
			{
				Hex hex = Map.GetHex(nx, ny);
				
				if (hex != null) {
					if (Map.GetHexDistance(unit.State (gameState).hex, hex) <= range) {
						if (hex.State (gameState).units[0] == null || !hex.State (gameState).units [0].IsAlliedToAlliance (unit.faction.alliance)) {
							hexes.Add(hex);
						} 
					}
				}
			}
		}

		return hexes;
	}
	
	public static void DisplayTargets(Unit unit) {
		GeneralUI.gameUI.ClearMarkers ();
		GeneralUI.gameUI.DisplayAttackRange (unit, unit.state.unitType.stats.range);
		GeneralUI.instance.tutorialPopup.Show ("artillery_bombardment",0);
		List<Hex> hexes = AbilityBombard.GetTargets(unit, App.game.actualGameState);

		foreach (Hex hex in hexes) {
			GeneralUI.gameUI.AddMarker (GeneralUI.gameUI.targetMarker, HexActionMarker.Types.bombard, hex);
		}
	}
}
