/*
 * Finds anti-aircraft fire targets for a unit: hostile units held in field slot 1 of hexes within
 * two hexes. CanUnitFireAA gates GetTargetsWithChecks, while CanUnitFireAAPotential reports as a
 * code why a unit cannot fire. The lookups that return hexes, units or a single hex's target all
 * share the same hostility test against the attacker's alliance. DisplayTargets draws the range
 * and one marker per target hex, using the actual game state.
 */
using System.Collections.Generic;

public class AbilityAAFire {

	private const int AAfireRange = 2;

	public static bool CanUnitFireAA(Unit unit, GameState gameState) {
		// Fails for types without AA fire, for units with no action points left or not deployed,
		// and during the deploy phase.
		if (!unit.State(gameState).unitType.AAFire || unit.State(gameState).ap == 0 || !unit.IsDeployed(gameState) || App.game.scenario.State(gameState).deployPhase) {
			return (false);
		}
		return (true);
	}

	/// <summary>
	/// Codes are checked in this order: -1 when the type cannot fire AA or the unit is dead, 1
	/// during the deploy phase, 2 when not deployed, 3 when no action points remain, and 0 when
	/// able to fire. A dead, undeployed unit returns -1, not 2.
	/// </summary>
	public static sbyte CanUnitFireAAPotential(Unit unit, GameState gameState) {
		if (!unit.State(gameState).unitType.AAFire || unit.IsDead(gameState)) {
			return (-1);
		}
		if (App.game.scenario.State(gameState).deployPhase) {
			return (1);
		}
		if (!unit.IsDeployed(gameState)) {
			return (2);
		}
		if (unit.State(gameState).ap == 0) {
			return (3);
		}
		return (0);
	}

	public static List<Hex> GetTargetsWithChecks(Unit unit, GameState gameState, Hex unitHex, bool ignoreVisiblity) {
		if (CanUnitFireAA(unit, gameState)) {
			return (GetTargets(unit, gameState, unitHex, ignoreVisiblity));
		}
		return (new List<Hex>());
	}

	public static List<Hex> GetTargets(Unit unit, GameState gameState) {
		return (GetTargets(unit, gameState, unit.State(gameState).hex, false));
	}

	public static List<Hex> GetTargets(Unit unit, GameState gameState, Hex unitHex, bool ignoreVisibility) {
		// Get hexes in range
		List<Hex> targets = new List<Hex>();
		List<Hex> hexesInRange = Map.GetHexesInRange(unitHex, AAfireRange);
		for (int j = 0; j < hexesInRange.Count; j++) {
			// Slot 1 of a hex's units array holds the unit of field 1, since CreateUnit indexes
			// hex units by unitType.field.
			Unit unit2 = hexesInRange[j].State(gameState).units[1];
			if (unit2 != null && unit2.IsHostileToAlliance(unit.faction.alliance)) {
				targets.Add(hexesInRange[j]);
			}
		}
		return (targets);
	}

	public static List<Unit> GetTargetUnits(Unit unit, GameState gameState, Hex unitHex, bool ignoreVisibility) {
		// Get units in range
		List<Unit> targets = null;
		int x = unitHex.x;
		int y = unitHex.y;
		// Scans the square of side 2*range+1 around the hex and keeps only the hexes that the
		// distance check puts within range; null hexes are skipped.
		for (int i = x - AAfireRange; i <= x + AAfireRange; i++) {
			for (int j = y - AAfireRange; j <= y + AAfireRange; j++) {
				Hex hex = Map.GetHex(i, j);
				if (hex != null && Map.GetHexDistance(unitHex, hex) <= AAfireRange) {
					Unit unit2 = hex.State(gameState).units[1];
					if (unit2 != null && unit2.IsHostileToAlliance(unit.faction.alliance)) {
						if (targets == null) {
							targets = new List<Unit>();
						}
						targets.Add(unit2);
					}
				}
			}
		}
		return (targets);
	}

	public static Unit GetValidTargetOnHex(Unit attacker, Hex hex, GameState gameState, bool ignoreVisibility) {
		if (hex.State(gameState).units[1] != null && hex.State(gameState).units[1].IsHostileToAlliance(attacker.faction.alliance)) {
			return (hex.State(gameState).units[1]);
		}
		return (null);
	}

	public static void DisplayTargets(Unit unit) {
		// Clear markers
		GeneralUI.gameUI.ClearMarkers();
		// Display range
		GeneralUI.gameUI.DisplayAttackRange(unit, 2);
		// Get targets
		List<Hex> targets = GetTargets(unit, App.game.actualGameState);
		// Display markers for each
		foreach (Hex target in targets) {
			GeneralUI.gameUI.AddMarker(GeneralUI.gameUI.AAFireMarker, HexActionMarker.Types.AAFire, target);
		}
	}

}
