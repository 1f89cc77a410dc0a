using UnityEngine;

public class GameRepair {
	public const float repairCostMod = 0.5f;

	public const float eliteRepairCostExtra = 0.1f;
	public const float eliteRepairCostMod = 1.3f;

	public const int repairPointsMax = 50;
	public const int repairPointsMin = 20;
	public const int repairPointsSlow = 10;

	public const int repairPointsCritical = 10;
	public const int criticalStrengthValue = 3; // repairs with <= this strength are considered critical

	public static int[] GetRepairCostAndPoints(Unit unit, bool elite, GameState gameState) {
		int[] results = new int[2];
		int repairPoints = repairPointsMax;
		if (!App.game.scenario.State(gameState).deployPhase && (unit.IsDeployed(gameState) || (unit.State(gameState).carriedBy != null && unit.State(gameState).carriedBy.IsDeployed(gameState)))) {
			// non-naval units repair slowly if damaged or adjacent to enemy land units
			if (unit.State(gameState).unitType.category.id != (byte)App.categories.naval) {
				if (unit.State(gameState).unitType.slowRepair) {
					repairPoints = GameRepair.repairPointsSlow;
				}
				else if (unit.State(gameState).steps < unit.State(gameState).unitType.stats.steps) {
					repairPoints = repairPointsMin;
				} else {
					Hex hex;
					if (unit.State(gameState).carriedBy != null) {
						hex = unit.State(gameState).carriedBy.State(gameState).hex;
					} else {
						hex = unit.State(gameState).hex;
					}
					Hex[] neighbours = hex.GetNeighboursArray();
					for (int i = 0, length = neighbours.Length; i < length; i++) {
						Unit enemyUnit = neighbours[i].State(gameState).units[0];
						if (enemyUnit != null && enemyUnit.faction.alliance.IsHostileToAlliance(unit.faction.alliance) && enemyUnit.State(gameState).unitType.category.id == (byte)App.categories.land && enemyUnit.State(gameState).unitType.stats.steps > 0) {
							repairPoints = repairPointsMin;
							break;
						}
					}
				}
			} else {
				// naval units outside port, without steps or without ap repair slowly
				if (!unit.State(gameState).hex.GetTerrainTypeStats(gameState).port || unit.State(gameState).steps == 0 || (unit.State(gameState).ap == 0 && unit.State(gameState).unitType.stats.ap != 0)) {
					repairPoints = GameRepair.repairPointsSlow;
				} else if (unit.State(gameState).unitType.slowRepair) {
					repairPoints = GameRepair.repairPointsSlow;
				}
			}
		}
		// limit repair points to supply of unit or carrying unit
		if (unit.State(gameState).unitType.category.IsCategory(App.categories.land)) {
			repairPoints = Mathf.CeilToInt(repairPoints * unit.State(gameState).supply / 100.0f);
		} else if (unit.State(gameState).carriedBy != null && unit.State(gameState).carriedBy.State(gameState).unitType.category.IsCategory(App.categories.land)) {
			repairPoints = Mathf.CeilToInt(repairPoints * unit.State(gameState).carriedBy.State(gameState).supply / 100.0f);
		}
		// limit repairpoints to possbile repairpoints to full strength
		int maxRepairStrength = unit.faction.alliance.GetMaxUnitStrengthCapped();
		if (repairPoints + unit.State(gameState).strength > maxRepairStrength) {
			repairPoints = maxRepairStrength - unit.State(gameState).strength;
		}
		// determine cost
		results[0] = GetRepairCost(unit, repairPoints, elite, gameState);
		results[1] = repairPoints;
		// if faction can't afford cost and the repair points are not minimal, try minimal repair points
		if (results[0] > unit.faction.State(gameState).resources) {
			int altRepairCost = GetRepairCost(unit, repairPointsMin, elite, gameState);
			if (altRepairCost <= unit.faction.State(gameState).resources) {
				results[0] = altRepairCost;
				results[1] = repairPointsMin;
			}
		}
		if (repairPoints + unit.State(gameState).strength > 100) {
			repairPoints = 100 - unit.State(gameState).strength;
		}
		return results;
	}

	public static int GetRepairCost(Unit unit, int repairPoints, bool elite, GameState gameState) {
		int cost = 0;
		if (!elite) {
			cost = Mathf.CeilToInt(unit.State(gameState).originalType.stats.costs[(byte)ResourceType.condition] * repairPoints * GameRepair.repairCostMod / 100.0f);
		} else {
			float costMod = GameRepair.repairCostMod + GameRepair.eliteRepairCostExtra;
			costMod += unit.State(gameState).experience * (GameRepair.eliteRepairCostMod - GameRepair.repairCostMod) / 10000.0f;
			if (unit.State(gameState).unitType.category.id == 2 && GameSpecialisations.HasFactionSpecialisationEffect(unit.faction, GameSpecialisations.effects.pilot_rotation)) {
				costMod *= 0.8f;
			}
			cost = Mathf.CeilToInt(unit.State(gameState).originalType.stats.costs[(byte)ResourceType.condition] * repairPoints * costMod / 100.0f);
		}
		return cost;
	}

	public static int GetRepairExperienceLoss(Unit unit, int repairPoints, bool elite, GameState gameState) {
		float expCost = 0.5f;
		if (unit.State(gameState).unitType.category.id == 2 && GameSpecialisations.HasFactionSpecialisationEffect(unit.faction, GameSpecialisations.effects.pilot_rotation)) {
			expCost = 0.7f;
		}
		return unit.State(gameState).experience - (int)(unit.State(gameState).strength * unit.State(gameState).experience + repairPoints * unit.State(gameState).experience * expCost) / (unit.State(gameState).strength + repairPoints);
	}

	public static bool CanUnitRepair(Unit unit, bool elite, GameState gameState) {
		return CanUnitRepair(unit, elite, gameState, false);
	}

	public static bool CanUnitRepair(Unit unit, bool elite, GameState gameState, bool noCharge) {
		UnitType unitType = unit.State(gameState).unitType;
		if (unitType.noRepair == true || unit.GetVisualStrength(gameState) >= Mathf.Min(10, unit.faction.alliance.GetMaxUnitStrength() / 10) || unit.IsDead(gameState) || unitType.container == true) {
			return false;
		}
		// deployed land units cannot be repaired in hostile hex or without supply
		if (unitType.category.IsCategory(App.categories.land) && unit.IsDeployed(gameState) && (unit.State(gameState).hex.State(gameState).faction.alliance.IsHostileToAlliance(unit.faction.alliance) || unit.State(gameState).supply == 0 || (unit.State(gameState).supply == 0 && unit.State(gameState).hex.State(gameState).region.output == 0))) {
			return false;
		}
		// units of the same type as their organic transport cannot be repaired
		if (unit.State(gameState).transportOrganic != null && unitType.id == unit.State(gameState).transportOrganic.id) {
			return false;
		}
		// rail transport units cannot be repaired
		if (unitType.id == App.defaultTransportRail.id) {
			return false;
		}
		if (noCharge == false) {
			int[] costAndPoints = GetRepairCostAndPoints(unit, elite, gameState);
			// unit faction needs money
			if (costAndPoints[0] > unit.faction.State(gameState).resources) {
				return false;
			}
		}
		// during deployment only core-based units can be repaired from reserves
		if (App.game.scenario.State(gameState).deployPhase) {
			if (unit.core == -1) {
				return false;
			}
		} else {
			// units without ap and naval transports cannot be repaired
			if ((unit.State(gameState).ap == 0 && unit.State(gameState).unitType.stats.ap != 0) || unitType.transportNaval == true) {
				return false;
			}
			// naval units cannot be repaired while deployed, except critically damaged ones or in port
			if (unit.State(gameState).unitType.category.IsCategory(App.categories.naval)) {
				if (unit.IsDeployed(gameState)) {
					// critically damaged surfaced units can always repair
					if (unit.GetVisualStrength(gameState) <= GameRepair.criticalStrengthValue && !unitType.submerged) {
						return true;
					}
					// only repair in port
					if (unit.State(gameState).hex.GetTerrainTypeStats(gameState).port) {
						// steps missing
						// submerged
						if (unit.State(gameState).steps == 0 || unitType.submerged == true) {
							return false;
						}
						Hex[] neighboursArray = unit.State(gameState).hex.GetNeighboursArray();
						int i = 0;
						int length = neighboursArray.Length;
						while (i < length) {
							IReadOnlyHexState state = neighboursArray[i].State(gameState);
							// repair when adjacent to deployment point owned by allied faction
							if (neighboursArray[i].GetTerrainTypeStats(gameState).deployPoint && state.faction.alliance.IsAlliedToAlliance(unit.faction.alliance)) {
								return true;
							}
							i++;
						}
					}
					return false;
				}
			} else if (unit.State(gameState).unitType.category.IsCategory(App.categories.air)) {
				// units cannot be repaired while deployed
				if (unit.IsDeployed(gameState) || unit.State(gameState).steps == 0) {
					return false;
				}
				if (unit.State(gameState).carriedBy != null && unit.State(gameState).carriedBy.State(gameState).unitType.category.IsCategory(App.categories.land) && unit.State(gameState).carriedBy.State(gameState).supply < 100) {
					return false;
				}
				return true;
			}
		}
		return true;
	}

	public static sbyte CanUnitRepairPotential(Unit unit, bool elite, GameState gameState) {
		UnitType unitType = unit.State(gameState).unitType;
		if (unitType.noRepair == true || unitType.container == true || unit.IsDead(gameState)) {
			return -1;
		}
		if (unit.State(gameState).strength >= unit.faction.alliance.GetMaxUnitStrengthCapped() - 9) {
			return 2;
		}
		// units of the same type as their organic transport cannot be repaired
		if (unit.State(gameState).transportOrganic != null && unitType.id == unit.State(gameState).transportOrganic.id) {
			return 9;
		}
		// deployed land units cannot be repaired in hostile hex or without supply
		if (unitType.category.IsCategory(App.categories.land) && unit.IsDeployed() && (unit.State(gameState).hex.State(gameState).faction.alliance.IsHostileToAlliance(unit.faction.alliance) || unit.State(gameState).supply == 0 || (unit.State(gameState).supply == 0 && unit.State(gameState).hex.State(gameState).region.output == 0))) {
			return 3;
		}
		if (App.game.scenario.State(gameState).deployPhase) {
			if (unit.core == -1) {
				return -1;
			}
		} else {
			// naval transports cannot be repaired
			if (unitType.transportNaval) {
				return -1;
			}
			// units without ap cannot be repaired
			if (unit.State(gameState).ap == 0 && unit.State(gameState).unitType.stats.ap != 0) {
				return 1;
			}
			// naval units cannot be repaired while deployed, except critically damaged surfaced ones
			if (unit.State(gameState).unitType.category.IsCategory(App.categories.naval) && unit.IsDeployed(gameState) && (unit.GetVisualStrength(gameState) > GameRepair.criticalStrengthValue || unitType.submerged)) {
				if (unit.State(gameState).steps == 0) {
					return 5;
				}
				if (unitType.submerged == true) {
					return 11;
				}
				// only repair in port
				bool repairOK = false;
				if (unit.State(gameState).hex.GetTerrainTypeStats(gameState).port) {
					Hex[] neighboursArray = unit.State(gameState).hex.GetNeighboursArray();
					int i = 0;
					int length = neighboursArray.Length;
					while (i < length) {
						IReadOnlyHexState state = neighboursArray[i].State(gameState);
						// repair when adjacent to deployment point owned by allied faction
						if (neighboursArray[i].GetTerrainTypeStats(gameState).deployPoint && state.faction.alliance.IsAlliedToAlliance(unit.faction.alliance)) {
							repairOK = true;
							break;
						}
						i++;
					}
				}
				if (!repairOK) {
					return 4;
				}
			}
			if (unit.State(gameState).unitType.category.IsCategory(App.categories.air)) {
				// units cannot be repaired while deployed
				if (unit.IsDeployed(gameState)) {
					return 6;
				}
				if (unit.State(gameState).steps == 0) {
					return 7;
				}
				if (unit.State(gameState).carriedBy != null && unit.State(gameState).carriedBy.State(gameState).unitType.category.IsCategory(App.categories.land) && unit.State(gameState).carriedBy.State(gameState).supply == 0) {
					return 10;
				}
			}
		}
		int[] costAndPoints = GetRepairCostAndPoints(unit, elite, gameState);
		// unit faction needs money
		if (costAndPoints[0] > unit.faction.State(gameState).resources) {
			return 8;
		}
		return 0; // means it can repair
	}
}
