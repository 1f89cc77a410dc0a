/*
 * Keeps shared lists of combat, weapon and defense types, with lookups by id or name and two
 * matchup checks. Each lookup scans its list in order and returns the first match, or null if
 * there is none. Nothing here adds entries, so every lookup returns null until the lists are
 * filled. Both checks first need a shared unit category, then a match in the type's targets or
 * counters list, where a combat type with id -1 matches anything.
 */
using System.Collections.Generic;

public class GameWeapons {

	/// <summary>
	/// Static and shared by all callers; duplicate ids or names are allowed, but only the earliest
	/// entry is ever found.
	/// </summary>
	public static List<CombatType> combatTypes = new List<CombatType>();
	public static List<WeaponType> weaponTypes = new List<WeaponType>();
	public static List<DefenseType> defenseTypes = new List<DefenseType>();


	/// <summary>
	/// Callers must handle a null result for unknown ids.
	/// </summary>
	public static CombatType GetCombatTypeById (int id) {
		for (int i = 0; i < combatTypes.Count; i++) {
			if (combatTypes[i].id == id)
				return combatTypes[i];
		}

		return null;
	}

	/// <summary>
	/// Uses exact, case-sensitive string equality.
	/// </summary>
	public static CombatType GetCombatTypeByName (string name) {
		for (int i = 0; i < combatTypes.Count; i++) {
			if (combatTypes[i].name == name)
				return combatTypes[i];
		}

		return null;
	}

	public static WeaponType GetWeaponTypeById (int id) {
		for (int i = 0; i < weaponTypes.Count; i++) {
			if (weaponTypes[i].id == id)
				return weaponTypes[i];
		}

		return null;
	}

	public static WeaponType GetWeaponTypeByName (string name) {
		for (int i = 0; i < weaponTypes.Count; i++) {
			if (weaponTypes[i].name == name)
				return weaponTypes[i];
		}

		return null;
	}

	public static DefenseType GetDefenseTypeById (int id) {
		for (int i = 0; i < defenseTypes.Count; i++) {
			if (defenseTypes[i].id == id)
				return defenseTypes[i];
		}

		return null;
	}

	public static DefenseType GetDefenseTypeByName (string name) {
		for (int i = 0; i < defenseTypes.Count; i++) {
			if (defenseTypes[i].name == name)
				return defenseTypes[i];
		}

		return null;
	}

	public static bool IsWeaponTypeValidAgainstTarget (WeaponType weaponType, UnitType targetType) {
		// Doesn't have any category in common with the target: not one the targets of this weapon type
		for (var i = 0; i < weaponType.categories.Count; ++i) {
			// A weapon type with an empty categories or targets list is never valid against any
			// target.
			if (weaponType.categories [i].id == targetType.category.id) {

				for (var j = 0; j < weaponType.targets.Count; ++j) {
					CombatType targetClass = weaponType.targets [j];
                    // Id -1 is a wildcard for any defense type; otherwise it must equal the
                    // target's defense type id.
                    if (targetClass.id == -1 || targetClass.id == targetType.stats.defenseType.id)
                        return true;
				}
			}
		}

		return false;
	}

	public static bool IsDefenseTypeValidAgainstAttacker (DefenseType defenseType, UnitType attackerType) {
		// Does the defense have any category in common with the attacker?
		for (var i = 0; i < defenseType.categories.Count; ++i) {
            if (defenseType.categories[i].id == attackerType.category.id) {

				//Comparing if the attacker type is effectively a counter of the defense.
				for (int j = 0; j < defenseType.counters.Count; ++j) {
					CombatType targetCombatType = defenseType.counters [j];
                    // Same -1 wildcard rule, checked against the attacker's attack type id.
                    if (targetCombatType.id == -1 || targetCombatType.id == attackerType.stats.attackType.id)
                        return true;
			
				}
			}
		}

		return false;
	}
}
