/*
 * Finds enemy or other-alliance units near a hex and reports the nearest unit, its distance, or
 * every qualifying unit, and also picks the nearest hex from a list. Every unit search walks
 * alliances, then their factions, then the units in each faction. A unit counts only if it is
 * deployed, is not of a mine class, matches the category when filtering is on, and passes the
 * fog-of-war test. The enemy wrappers pass `CanActivelyBeAttackedByAlliance` as a method group, so
 * they reach the private predicate overload of `GetNearestUnit`. The single-distance searches
 * share one running best distance through `ref` parameters, and they can stop early once a
 * threshold is met.
 */
using System.Collections.Generic;

public class DistanceHelper {
	public static int GetDistanceToEnemy(GameState gameState, Hex hex, bool ignoreFow, int returnAtOrBelowThreshold, bool filterOnCategory, App.categories category, Alliance alliance) {
		int bestDist;
		// When no unit qualifies, bestDist keeps its starting value of 9999, so callers receive
		// 9999 rather than a failure value.
		GetNearestEnemy(gameState, hex, ignoreFow, returnAtOrBelowThreshold, filterOnCategory, category, alliance, out bestDist);
		return bestDist;
	}

	public static Unit GetNearestEnemy(GameState gameState, Hex hex, bool ignoreFow, int returnAtOrBelowThreshold, bool filterOnCategory, App.categories category, Alliance alliance) {
		int bestDist;
		return GetNearestEnemy(gameState, hex, ignoreFow, returnAtOrBelowThreshold, filterOnCategory, category, alliance, out bestDist);
	}

	public static Unit GetNearestEnemy(GameState gameState, Hex hex, bool ignoreFow, int returnAtOrBelowThreshold, bool filterOnCategory, App.categories category, Alliance alliance, out int bestDist) {
		// The method group converts to Predicate<Alliance>, so this resolves to the private
		// overload, which scans every alliance the predicate accepts.
		return GetNearestUnit(gameState, hex, ignoreFow, returnAtOrBelowThreshold, filterOnCategory, category, alliance, alliance.CanActivelyBeAttackedByAlliance, out bestDist);
	}

	public static int GetDistanceToAlliance(GameState gameState, Hex hex, bool ignoreFow, int returnAtOrBelowThreshold, bool filterOnCategory, App.categories category, Alliance visibilityAlliance, Alliance alliance) {
		int bestDist;
		// Passing a single Alliance selects the public overload, so only that alliance's units are
		// searched. Visibility is still judged for visibilityAlliance.
		GetNearestUnit(gameState, hex, ignoreFow, returnAtOrBelowThreshold, filterOnCategory, category, visibilityAlliance, alliance, out bestDist);
		return bestDist;
	}

	public static Unit GetNearestUnit(GameState gameState, Hex hex, bool ignoreFow, int returnAtOrBelowThreshold, bool filterOnCategory, App.categories category, Alliance visibilityAlliance, Alliance alliance) {
		int bestDist;
		return GetNearestUnit(gameState, hex, ignoreFow, returnAtOrBelowThreshold, filterOnCategory, category, visibilityAlliance, alliance, out bestDist);
	}

	public static Unit GetNearestUnit(GameState gameState, Hex hex, bool ignoreFow, int returnAtOrBelowThreshold, bool filterOnCategory, App.categories category, Alliance visibilityAlliance, Alliance alliance, out int bestDist) {
		bestDist = 9999;
		Unit bestUnit = null;
		// The result can be farther than the true nearest only when the threshold triggers an
		// early stop. SearchUnitsOfAlliance explains how that happens.
		SearchUnitsOfAlliance(gameState, hex, ignoreFow, returnAtOrBelowThreshold, filterOnCategory, category, visibilityAlliance, ref bestDist, alliance, ref bestUnit);
		return bestUnit;
	}

	public static List<Unit> GetNearbyEnemies(GameState gameState, Hex hex, bool ignoreFow, bool filterOnCategory, App.categories category, Alliance alliance, int maxDistance, out Unit nearestUnit) {
		return GetNearbyUnits(gameState, hex, ignoreFow, filterOnCategory, category, alliance, alliance.CanActivelyBeAttackedByAlliance, maxDistance, out nearestUnit);
	}

	public static List<Unit> GetNearbyFriendlies(GameState gameState, Hex hex, bool filterOnCategory, App.categories category, Alliance alliance, int maxDistance, out Unit nearestUnit) {
		// Friendly units are always counted regardless of fog, because ignoreFow is forced to true
		// here.
		return GetNearbyUnits(gameState, hex, true, filterOnCategory, category, alliance, alliance.IsAlliedToAlliance, maxDistance, out nearestUnit);
	}

	public static List<Unit> GetNearbyUnits(GameState gameState, Hex hex, bool ignoreFow, bool filterOnCategory, App.categories category, Alliance visibilityAlliance, System.Func<Alliance, bool> alliancePredicate, int maxDistance, out Unit nearestUnit) {
		int bestDist = int.MaxValue;
		nearestUnit = null;
		List<Unit> units = new List<Unit>(10);

		// With ignoreFow set, turn stays 0, but the short-circuit in the visibility test means
		// lastSeenTurn is never read.
		int turn = 0;
		if (!ignoreFow) {
			turn = App.game.scenario.State(gameState).turn;
		}

		for (int i = 0; i < App.game.scenario.alliances.Count; i++) {
			if (alliancePredicate(App.game.scenario.alliances[i])) {
				for (int j = 0; j < App.game.scenario.alliances[i].factions.Count; j++) {
					IList<Unit> factionUnits = App.game.scenario.alliances[i].factions[j].State(gameState).units;
					for (int k = 0; k < factionUnits.Count; k++) {
						IReadOnlyUnitState unitState = factionUnits[k].State(gameState);
						if (factionUnits[k].IsDeployed(gameState)) {
							if (!filterOnCategory || unitState.unitType.category.IsCategory(category)) {
								if (!unitState.unitType.uClass.mines) {
									// A unit passes if it is currently visible or was last seen
									// within two turns. For example, on turn 10 a unit last seen
									// on turn 8 passes and one last seen on turn 7 does not.
									if (ignoreFow || GameLOS.IsUnitVisible(factionUnits[k], visibilityAlliance, gameState) || unitState.lastSeenTurn[visibilityAlliance.id] >= turn - 2) {
										int dist = Map.GetHexDistance(hex, unitState.hex);
										// The comparison is strict, so a unit exactly maxDistance
										// away is excluded. For example, with maxDistance 3,
										// distances 0 to 2 qualify.
										if (dist < maxDistance) {
											units.Add(factionUnits[k]);
											// Because the comparison is strict, the first unit
											// found at a tied distance stays nearest. nearestUnit
											// remains null when the list is empty.
											if (dist < bestDist) {
												bestDist = dist;
												nearestUnit = factionUnits[k];
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
		return units;
	}

	public static Dictionary<Unit, int> GetDistanceToAllEnemies(GameState gameState, Hex hex, bool ignoreFow, bool filterOnCategory, App.categories category, Alliance alliance, out Unit nearestUnit) {
		int bestDist = int.MaxValue;
		nearestUnit = null;
		Dictionary<Unit, int> unitDistances = new Dictionary<Unit, int>(10);

		int turn = 0;
		if (!ignoreFow) {
			turn = App.game.scenario.State(gameState).turn;
		}
		
		for(int i = 0; i < App.game.scenario.alliances.Count; i++) {
			if(alliance.CanActivelyBeAttackedByAlliance(App.game.scenario.alliances[i])) {
				for(int j = 0; j < App.game.scenario.alliances[i].factions.Count; j++) {
					IList<Unit> factionUnits = App.game.scenario.alliances[i].factions[j].State(gameState).units;
					for(int k = 0; k < factionUnits.Count; k++) {
						IReadOnlyUnitState unitState = factionUnits[k].State(gameState);
						if (factionUnits[k].IsDeployed(gameState)) {
							if (!filterOnCategory || unitState.unitType.category.IsCategory(category)) {
								if (!unitState.unitType.uClass.mines) {
									// Here the same alliance both selects the enemies and judges
									// visibility. Unlike GetNearbyUnits, no distance limit
									// applies.
									if (ignoreFow || GameLOS.IsUnitVisible(factionUnits[k], alliance, gameState) || unitState.lastSeenTurn[alliance.id] >= turn - 2) {
										int dist = Map.GetHexDistance(hex, unitState.hex);
										unitDistances[factionUnits[k]] = dist;
										if (dist < bestDist) {
											bestDist = dist;
											nearestUnit = factionUnits[k];
										}
									}
								}
							}
						}
					}
				}
			}
		}
		return unitDistances;
	}

	private static Unit GetNearestUnit(GameState gameState, Hex hex, bool ignoreFow, int returnAtOrBelowThreshold, bool filterOnCategory, App.categories category, Alliance visibilityAlliance, System.Predicate<Alliance> alliancePredicate, out int bestDist) {
		bestDist = 9999;
		Unit bestUnit = null;
		for (int i = 0; i < App.game.scenario.alliances.Count; i++) {
			if (alliancePredicate(App.game.scenario.alliances[i])) {
				// bestDist carries over between alliances, so a later alliance only replaces the
				// result with a strictly closer unit. A true return means the threshold was
				// reached, and the scan ends.
				if (SearchUnitsOfAlliance(gameState, hex, ignoreFow, returnAtOrBelowThreshold, filterOnCategory, category, visibilityAlliance, ref bestDist, App.game.scenario.alliances[i], ref bestUnit)) {
					break;
				}
			}
		}
		return bestUnit;
	}

	private static bool SearchUnitsOfAlliance(GameState gameState, Hex hex, bool ignoreFow, int returnAtOrBelowThreshold, bool filterOnCategory, App.categories category, Alliance visibilityAlliance, ref int bestDist, Alliance alliance, ref Unit bestUnit) {
		int turn = 0;
		if (!ignoreFow) {
			turn = App.game.scenario.State(gameState).turn;
		}
		for (int j = 0; j < alliance.factions.Count; j++) {
			IList<Unit> units = alliance.factions[j].State(gameState).units;
			for (int k = 0; k < units.Count; k++) {
				IReadOnlyUnitState unitState = units[k].State(gameState);
				if (units[k].IsDeployed(gameState)) {
					if (!filterOnCategory || unitState.unitType.category.IsCategory(category)) {
						if (!unitState.unitType.uClass.mines) {
							if (ignoreFow || GameLOS.IsUnitVisible(units[k], visibilityAlliance, gameState) || unitState.lastSeenTurn[visibilityAlliance.id] >= turn - 2) {
								int dist = Map.GetHexDistance(hex, unitState.hex);
								if (dist < bestDist) {
									bestDist = dist;
									bestUnit = units[k];
									// The early return takes the first improving unit at or below
									// the threshold, not the closest one. For example, with
									// threshold 3 and units met at distances 5, 2 and 1, the
									// search returns the unit at 2.
									if (bestDist <= returnAtOrBelowThreshold) {
										return true;
									}
								}
							}
						}
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// The method returns null for an empty list. With the default returnAtOrBelow of 1, it stops
	/// at the first hex within one step of targetHex, even if another hex lies at distance 0.
	/// </summary>
	public static Hex GetNearestHex(Hex targetHex, IList<Hex> hexes, int returnAtOrBelow = 1) {
		int bestDist = int.MaxValue;
		Hex ret = null;
		for (int i = 0; i < hexes.Count; i++) {
			Hex hex = hexes[i];
			int dist = Map.GetHexDistance(hex, targetHex);
			if (dist < bestDist) {
				ret = hex;
				bestDist = dist;
				if (dist <= returnAtOrBelow) {
					return ret;
				}
			}
		}
		return ret;
	}
}
