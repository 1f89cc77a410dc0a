/*
 * Decides whether a unit with explosives can use them on the hex it stands on, and which empty
 * neighbours it can step to afterwards. The hex is a target in two cases. It can have production
 * and strength left. Or it can have a river, a bridge found by either HasBridge call, and strength
 * left. The price comes from GetExplosivesCost.
 */
using UnityEngine;
using System.Collections.Generic;

public class AbilityExplosives {

	public AbilityExplosives()
	{
		
	}
	
	public static bool CanUnitUseExplosives(Unit unit, GameState gameState) {
		if (App.game.scenario.State (gameState).deployPhase) {
			return false;
		}

		if (unit.IsDeployed (gameState) && unit.State (gameState).unitType.explosives && unit.State (gameState).steps > 0 && unit.faction.CanAfford (GetExplosivesCost (), gameState)) {
			Hex hex = unit.State (gameState).hex;

			if (hex.production > 0 && hex.State (gameState).strength > 0) {
				return true;
			}

			if (hex.riverType != -1) {
				if (Pathfinding.HasBridge (unit.State (gameState).hex, false, gameState) || Pathfinding.HasBridge (unit.State (gameState).hex, true, gameState)) {
					if (hex.State (gameState).strength > 0) {
						return true;
					}
				}
			}
		} 
		
		return false;
	}

	public static sbyte CanUnitUseExplosivesPotential(Unit unit, GameState gameState) {
		if (!unit.State (gameState).unitType.explosives || !unit.IsDeployed (gameState) || App.game.scenario.State (gameState).deployPhase) {
			return -1;
		}

		Hex hex = unit.State (gameState).hex;
		
		// A hex lacking production or strength still passes when either bridge check finds one.
		// Only with neither does the ability drop out with -1.
		if (hex.production == 0 || hex.State (gameState).strength == 0) {
			if (!Pathfinding.HasBridge (unit.State (gameState).hex, false, gameState) && !Pathfinding.HasBridge (unit.State (gameState).hex, true, gameState)) {
				return -1;
			}
		}

		if (unit.State (gameState).steps == 0) {
			return 1;
		}

		if (!unit.faction.CanAfford (GetExplosivesCost (), gameState)) {
			return 2;
		}
		
		return 0;
	}
	
	/// <summary>
	/// Entry is judged by the type's CanEnterHex from the unit's current hex rather than by
	/// comparing move cost with mp.
	/// </summary>
	public static List<Hex> GetEscapeHexes(Unit unit) {
		List<Hex> neighbours = unit.state.hex.GetNeighbours ();
		List<Hex> hexes = new List<Hex> ();
		
		foreach (Hex hex in neighbours) {
			if (hex.state.units[0] == null && unit.state.unitType.CanEnterHex(hex, unit.state.hex, App.game.actualGameState)) {
				hexes.Add (hex);
			}
		}
		
		return hexes;
	}
	
	public static bool IsValidEscape(Unit unit, Hex hex) {
		List<Hex> hexes = AbilityExplosives.GetEscapeHexes(unit);
		foreach (Hex h in hexes) {
			if (h.id == hex.id) {
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Only hexes visible to the scenario's current alliance get markers.
	/// </summary>
	public static void DisplayEscapeHexes(Unit unit) {
		GeneralUI.gameUI.ClearMarkers ();
		List<Hex> hexes = AbilityExplosives.GetEscapeHexes(unit);
		
		foreach (Hex hex in hexes) {
			if (hex.state.IsVisible (App.game.scenario.State (App.game.actualGameState).currentAlliance)) {
				GeneralUI.gameUI.AddMarker (GeneralUI.gameUI.escapeMarker, HexActionMarker.Types.explosives, hex);
			}
		}
	}

	public static int GetExplosivesCost() {
		return 10;
	}
}
