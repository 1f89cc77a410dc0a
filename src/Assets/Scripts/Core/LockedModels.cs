using UnityEngine;

// Unit models of skirmish games: a unit type can be chosen only when one of its factions' content is owned.
public class LockedModels {

	public static void LockSkirmishModels() {
		foreach (UnitType unitType in App.unitTypes) {
			unitType.availableRmPlayer = unitType.factionTypes.Exists(f => f.IsAvailableInSkirmish(true));
			unitType.availableRmAI = unitType.factionTypes.Exists(f => f.IsAvailableInSkirmish(false));
		}
	}

	public static bool IsValid_RubberDuck() {
		return App.GetUnitTypeByName("floating_device") != null;
	}
}
