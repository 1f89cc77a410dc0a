/*
 * Decides whether units may attack, which hexes or units around a location hold valid targets,
 * which unit on a hex gets hit, and which weapon fires. All checks share the same gates: weapons
 * and action points, a minimum efficiency for land units, and torpedo and static-fire limits. They
 * also share the per-target filters: hostility, visibility, submersion, the combat-type table, and
 * mine, air and ground rules. The nullable variants allocate a result list only when a first
 * target turns up, so a null return means nothing was found.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameTargetting {
	/// <summary>
	/// Land units whose efficiency is below this value cannot attack.
	/// </summary>
	public const int MIN_EFFICIENCY_REQUIREMENT = 10;

	/// <summary>
	/// Fails if the type has no action points at all. Also fails on zero current AP, unless
	/// ignoreAP is set, and for land units below the efficiency minimum.
	/// </summary>
	public static bool CanUnitAttack(Unit unit, bool ignoreAP, GameState gameState) {
		if (unit.State(gameState).unitType.stats.ap == 0) return false;
		if (unit.State(gameState).ap == 0 && !ignoreAP) return false;
		if (unit.State(gameState).unitType.category.id == (int)App.categories.land) {
			if (unit.State(gameState).efficiency < MIN_EFFICIENCY_REQUIREMENT) {
				return false;
			}
		}

		return true;
	}

	public static bool CanUnitAttackTargetOnHex(Unit attacker, Unit target, Hex hex, GameState gameState) {
		return CanUnitAttackTargetOnHex(attacker, target, hex, gameState, false);
	}

	/// <summary>
	/// The movement-based checks apply only to range 0 attackers. Air targets need an anti-air
	/// class. Every attacker must finally own a weapon matching the target's category and defense
	/// type.
	/// </summary>
	public static bool CanUnitAttackTargetOnHex(Unit attacker, Unit target, Hex hex, GameState gameState, bool ignoreAp) {
		if (attacker.State(gameState).ap == 0 && !ignoreAp) return false;
		if (attacker.State(gameState).unitType.category.id == (int)App.categories.land) {
			if (attacker.State(gameState).efficiency < MIN_EFFICIENCY_REQUIREMENT) {
				return false;
			}
		}

		if (target.State(gameState).unitType.category.id == (int)App.categories.air) {
			if (!attacker.State(gameState).unitType.uClass.targetAir) return false;
		}

		if (attacker.State(gameState).unitType.stats.range == 0) {
			if(!hex.IsAdjacentTo(attacker.State(gameState).hex)) {
				// A melee attacker's own hex always passes. A hex that is not adjacent is checked
				// with the two-argument CanEnterHex. An adjacent hex is checked for entry from the
				// attacker's current hex.
				if (attacker.State(gameState).hex.id != hex.id && !attacker.State(gameState).unitType.CanEnterHex(hex, gameState)) {
					return false;
				}
			} else if (attacker.State(gameState).hex.id != hex.id && !attacker.State(gameState).unitType.CanEnterHex(hex, attacker.State(gameState).hex, gameState)) {
				return false;
			}

			// A minesweeper whose faction has the metal-detector specialisation cannot be hit by a
			// melee attacker whose class is mines.
			if (GameSpecialisations.hasMetalDetector[target.faction.index] && target.State(gameState).unitType.minesweeper) {
				if (attacker.State(gameState).unitType.uClass.mines) {
					return false;
				}
			}
		}

		if (!HasWeaponAgainstTarget(attacker.State(gameState).unitType, target.State(gameState).unitType)) return false;

		return true;
	}

	/// <summary>
	/// Calculate all valid hexes for attacking a given unit
	/// </summary>
	public static List<Hex> GetUnitTargets(Unit unit, GameState gameState) {
		return GetUnitTargets(unit, gameState, unit.State(gameState).hex, false, false);
	}

	public static List<Hex> GetUnitTargets(Unit unit, GameState gameState, Hex unitLocation, bool ignoreVisibility, bool findOneOnly) {
		return GetUnitTargets(unit, gameState, unitLocation, ignoreVisibility, findOneOnly, false);
	}

	public static List<Hex> GetUnitTargetsNullable(Unit unit, GameState gameState, Hex unitLocation, bool ignoreVisibility, bool findOneOnly) {
		return GetUnitTargetsNullable(unit, unit.State(gameState).unitType, gameState, unitLocation, ignoreVisibility, findOneOnly);
	}

	/// <summary>
	/// Wraps the nullable search so callers always get a list, which is empty when nothing is
	/// found.
	/// </summary>
	public static List<Hex> GetUnitTargets(Unit unit, GameState gameState, Hex unitLocation, bool ignoreVisibility, bool findOneOnly,  bool ignoreAP) {
		List<Hex> targetHexes = GetUnitTargetsNullable(unit, unit.State(gameState).unitType, gameState, unitLocation, ignoreVisibility, findOneOnly, ignoreAP);
		if (targetHexes == null) {
			targetHexes = new List<Hex>();
		}

		return targetHexes;
	}

	public static List<Hex> GetUnitTargetsNullable(Unit unit, UnitType unitType, GameState gameState, Hex unitLocation, bool ignoreVisibility, bool findOneOnly) {
		return GetUnitTargetsNullable(unit, unitType, gameState, unitLocation, ignoreVisibility, findOneOnly, false);
	}

	/// <summary>
	/// Returns null if the unit cannot fire or no target qualifies. With findOneOnly it returns as
	/// soon as the first match is found, which suits a yes/no check. The efficiency gate reads the
	/// unit's current type, while weapons, AP, range and targeting rules come from unitType, so a
	/// type the unit may switch to can be tested.
	/// </summary>
	private static List<Hex> GetUnitTargetsNullable(Unit unit, UnitType unitType, GameState gameState, Hex unitLocation, bool ignoreVisibility, bool findOneOnly, bool ignoreAP) {
		IReadOnlyUnitState unitState = unit.State(gameState);

		if (unitType.stats.weapons.Count == 0 || unitType.stats.ap == 0) return null;

		if (unitState.unitType.category.id == (int)App.categories.land) {
			if (unitState.efficiency < GameTargetting.MIN_EFFICIENCY_REQUIREMENT) {
				return null;
			}
		}

		// A torpedo type can only fire from a hex whose terrain is unfrozen water.
		if (unitType.torpedo && !unitLocation.GetTerrainType().IsUnfrozenWater(gameState)) return null;

		// Static-fire types cannot fire from any hex other than the unit's current one.
		if ((unitState.ap == 0 && !ignoreAP) || (unitState.hex.id != unitLocation.id && (unitType.uClass.staticFire || unitType.staticFire))) return null;
		
		int range = unitType.stats.range;
		bool nearby = false;
		// Range 0 means melee: the scan covers distance 1, and each hex must be enterable from
		// unitLocation.
		if (range == 0) {
			nearby = true;
			range = 1;
		}

		List<Hex> hexes = null;

		int x = unitLocation.x;
		int y = unitLocation.y;
		
		// The square of side 2·range+1 around the location is scanned. Off-map hexes come back
		// null, and corners beyond the hex distance are dropped. With range 2, for example, 25
		// coordinates are tried.
		for (int xi = x-range; xi <= x + range; xi++) {
			for (int yi = y-range; yi <= y+range; yi++){
				Hex hex = Map.GetHex(xi, yi);

				if (hex == null) continue;
				
				int distance = Map.GetHexDistance(unitLocation, hex);
				
				if (distance > range) {
					continue;
				}

				if(nearby && !unitType.CanEnterHex(hex, unitLocation, gameState)) {
					continue;
				}
                IReadOnlyHexState hexState = hex.State(gameState);
                // Each hex holds two unit slots, and both are tested.
                for (int j = 0; j < 2; j++) {

					Unit target = hexState.units[j];
					
					if (target == null) continue;
					if (!target.IsHostileToAlliance(unit.alliance)) continue;
					// A target counts as seen if either ordinary line of sight or radar reveals
					// it.
					if (!ignoreVisibility && !GameLOS.IsUnitVisible(target, unit.alliance, gameState) && !GameRadarLOS.IsUnitVisible(target, unit.alliance, gameState)) continue;

					UnitType targetType = target.State(gameState).unitType;
					
					if (targetType.submerged) continue;

					// The type's table must allow the target's category and defense type.
					if (!unitType.canTargetCombatType[targetType.category.id, targetType.stats.defenseType.id]) continue;

					// A mine can be targeted only from distance 1, by a non-anti-air attacker of
					// the same category. Other mine cases are skipped.
					if (targetType.uClass.mines) {
						if (distance == 1 && !unitType.uClass.targetAir && targetType.category.id == unitType.category.id) {
							if (hexes == null) hexes = new List<Hex>();
							hexes.Add(hex);
							if (findOneOnly) return hexes;
						} else {
							continue;
						}
					}

					// Air targets are taken only by anti-air classes. Either way the slot ends
					// here, so air targets never reach the ground rules below.
					if (targetType.category.IsCategory(App.categories.air)) {
						if (unitType.uClass.targetAir) {
							if (hexes == null) hexes = new List<Hex>();
							hexes.Add(hex);
							if (findOneOnly) return hexes;
						}
						continue;
					}

					if (unitType.category.IsCategory(App.categories.air)) {
						if (targetType.category.IsCategory(App.categories.air)) continue;
						// A melee air attacker can hit a ground target on another hex only if that
						// hex also holds a hostile air unit.
						if (nearby && ((hex.id != unitLocation.id) && (hexState.units[(int) Unit.type.air] == null || !hexState.units[(int) Unit.type.air].IsHostileToAlliance(unit.faction.alliance)))) continue;
						if (targetType.category.IsCategory(App.categories.land) && unitType.torpedo) continue;
						if (hexes == null) hexes = new List<Hex>();
						hexes.Add(hex);
						if (findOneOnly) return hexes;

					} else if (!unitType.uClass.targetAir) {
						// Non-air attackers take ground targets only when their class is not
						// anti-air.
						if (hexes == null) hexes = new List<Hex>();
						hexes.Add(hex);
						if (findOneOnly) return hexes;
					}
				}				
			}
		}

		return hexes;

	}

	public static List<Unit> GetUnitTargetUnitsNullable(Unit unit, GameState gameState, Hex unitLocation, bool ignoreVisibility, bool findOneOnly) {
		return GetUnitTargetUnitsNullable(unit, unit.State(gameState).unitType, gameState, unitLocation, ignoreVisibility, findOneOnly);
	}

	/// <summary>
	/// Follows the same rules as the hex search but collects the target units. Differences: no
	/// ignoreAP option, and torpedo types skip their own hex.
	/// </summary>
	public static List<Unit> GetUnitTargetUnitsNullable(Unit unit, UnitType unitType, GameState gameState, Hex unitLocation, bool ignoreVisibility, bool findOneOnly) {
		IReadOnlyUnitState unitState = unit.State(gameState);

		if (unitType.stats.weapons.Count == 0 || unitType.stats.ap == 0) return null;

		if (unitState.unitType.category.id == (int)App.categories.land) {
			if (unitState.efficiency < GameTargetting.MIN_EFFICIENCY_REQUIREMENT) {
				return null;
			}
		}

		if (unitType.torpedo && !unitLocation.GetTerrainType().IsUnfrozenWater(gameState)) return null;

		if (unitState.ap == 0 || (unitState.hex.id != unitLocation.id && (unitType.uClass.staticFire || unitType.staticFire))) return null;

		int range = unitType.stats.range;
		bool nearby = false;
		if (range == 0) {
			nearby = true;
			range = 1;
		}

		List<Unit> units = null;

		int x = unitLocation.x;
		int y = unitLocation.y;
		
		for (int xi = x-range; xi <= x + range; xi++) {
			for (int yi = y-range; yi <= y+range; yi++){
				Hex hex = Map.GetHex(xi, yi);
				if (hex == null) continue;

				if (unitType.torpedo && hex.id == unitLocation.id) continue;
				
				int distance = Map.GetHexDistance(unitLocation, hex);
				
				if (distance > range) {
					continue;
				}

				if(nearby && !unitType.CanEnterHex(hex, unitLocation, gameState)) {
					continue;
				}

                IReadOnlyHexState hexState = hex.State(gameState);
                IList<Unit> hexUnits = hexState.units;
                for (int j = 0; j < 2; j++) {

					Unit target = hexUnits[j];
					
					if (target == null) continue;
					if (!target.IsHostileToAlliance(unit.alliance)) continue;
					if (!ignoreVisibility && !GameLOS.IsUnitVisible(target, unit.alliance, gameState) && !GameRadarLOS.IsUnitVisible(target, unit.alliance, gameState)) continue;

					UnitType targetType = target.State(gameState).unitType;
					
					if (targetType.submerged) continue;

					if (!unitType.canTargetCombatType[targetType.category.id, targetType.stats.defenseType.id]) continue;

					if (targetType.uClass.mines) {
						if (distance == 1 && !unitType.uClass.targetAir && targetType.category.id == unitType.category.id) {
							if (units == null) units = new List<Unit>();
							units.Add(target);
							if (findOneOnly) return units;
						} else {
							continue;
						}
					}

					if (targetType.category.IsCategory(App.categories.air)) {
						if (unitType.uClass.targetAir) {
							if (units == null) units = new List<Unit>();
							units.Add(target);
							if (findOneOnly) return units;
						}
						continue;
					}

					if (unitType.category.IsCategory(App.categories.air)) {
						if (targetType.category.IsCategory(App.categories.air)) continue;
						if (nearby && ((hex.id != unitLocation.id) && (hexState.units[(int) Unit.type.air] == null || !hexState.units[(int) Unit.type.air].IsHostileToAlliance(unit.faction.alliance)))) continue;
						if (targetType.category.IsCategory(App.categories.land) && unitType.torpedo) continue;
						if (units == null) units = new List<Unit>();
						units.Add(target);
						if (findOneOnly) return units;

					} else if (!unitType.uClass.targetAir) {
						if (units == null) units = new List<Unit>();
						units.Add(target);
						if (findOneOnly) return units;
					}
				}				
			}
		}

		return units;

	}

	public static Unit GetValidTargetOnHex(Unit attacker, Hex hex, GameState gameState) {
		return GetValidTargetOnHex(attacker, hex, attacker.State(gameState).hex, gameState);
	}

	public static Unit GetValidTargetOnHex(Unit attacker, Hex hex, Hex unitLocation, GameState gameState) {
		return GetValidTargetOnHex(attacker, attacker.State(gameState).unitType, hex, unitLocation, gameState);
	}

	/// <summary>
	/// Chooses the slot an attack on the hex would hit. An air attacker strikes the ground slot on
	/// its own hex. Elsewhere it strikes the air slot if it is anti-air and that slot is filled,
	/// and the ground slot otherwise. A non-air attacker strikes the air slot if anti-air and the
	/// ground slot otherwise.
	/// </summary>
	public static Unit GetValidTargetOnHex(Unit attacker, UnitType attackerType, Hex hex, Hex unitLocation, GameState gameState) {
		Unit target;
        IReadOnlyHexState hexState = hex.State(gameState);
        if (attackerType.category.IsCategory(App.categories.air)) {
			if (hex.id == unitLocation.id) {
				target = hexState.units[(int) Unit.type.ground];
			} else if (attackerType.uClass.targetAir && hexState.units[(int) Unit.type.air] != null) {
				target = hexState.units[(int) Unit.type.air];
			} else {
				target = hexState.units[(int) Unit.type.ground];
			}
		} else if (attackerType.uClass.targetAir) {
			target = hexState.units[(int) Unit.type.air];
		} else {
			target = hexState.units[(int) Unit.type.ground];
		}

		// A mine is returned only when it is visible, shares the attacker's category and lies
		// within distance 1. Otherwise the result is null.
		if (target != null && target.State(gameState).unitType.uClass.mines) {
			if (!GameLOS.IsUnitVisible(target, attacker.alliance, gameState)) return null;
			if (target.State(gameState).unitType.category.id != attackerType.category.id) return null;
			if(Map.GetHexDistance(unitLocation, hex) > 1) return null;
		}
		
		return target;
	}

	public static bool HasWeaponAgainstTarget(Unit unit, Unit target, GameState gameState) {
		return HasWeaponAgainstTarget(unit.State(gameState).unitType, target.State(gameState).unitType);
	}

	/// <summary>
	/// True if any weapon lists the target's category and either the target's defense type or the
	/// wildcard id -1 among its targets.
	/// </summary>
	public static bool HasWeaponAgainstTarget(UnitType unitType, UnitType targetType) {
		for (int i = 0; i < unitType.stats.weapons.Count; i++) {
			Weapon weapon = unitType.stats.weapons[i];

			for (int j = 0; j < weapon.weaponType.categories.Count; j++) {
				if (weapon.weaponType.categories[j].id == targetType.category.id) {
					for (int k = 0; k < weapon.weaponType.targets.Count; k++) {
						CombatType combatType = weapon.weaponType.targets[k];
						if (combatType.id == -1 || combatType.id == targetType.stats.defenseType.id) {
							return true;
						}
					}
				}
			}
		}

		return false;
	}

    /// <summary>
    /// Returns the weapon for the given unit type to fire at the given target type.
    /// </summary>
    /// <param name="unitType">The unittype that will fire</param>
    /// <param name="targetType">The unit type to fire at</param>
    /// <returns>The weapon being used, null if none  are appropriate</returns>
    public static Weapon GetWeaponAgainstTarget(UnitType unitType, UnitType targetType) {
		// Uses the same matching as HasWeaponAgainstTarget, returning the first matching weapon in
		// list order, so weapon order decides which one fires.
		for (int i = 0; i < unitType.stats.weapons.Count; i++) {
			Weapon weapon = unitType.stats.weapons[i];

			for (int j = 0; j < weapon.weaponType.categories.Count; j++) {
				if (weapon.weaponType.categories[j].id == targetType.category.id) {
					for (int k = 0; k < weapon.weaponType.targets.Count; k++) {
						CombatType combatType = weapon.weaponType.targets[k];
						if (combatType.id == -1 || combatType.id == targetType.stats.defenseType.id) {
							return weapon;
						}
					}
				}
			}
		}

		return null;
	}
}
