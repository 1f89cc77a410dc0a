/*
 * Answers questions about a unit's alternate unit types, keyed by the types enum, and applies one
 * kind of switch. Each check first looks the requested type up in the unit type's switchTypes
 * dictionary and then applies per-type rules on deployment, action points, steps, cooldown,
 * terrain and game phase. CanUnitSwitch gives a yes or no for switching now.
 * CanUnitSwitchPotential gives a status code for the same switch types. RevertTypes walks every
 * unit of an alliance and switches back the deployed units that have an instantRevert entry.
 */
using System.Collections.Generic;

public class AbilitySwitch
{
	public enum types
	{
		none,
		anti_tank,
		artillery,
		anti_air,
		submerge,
		surface,
		torpedo,
		bomb,
		ohka,
		rail,
		road,
		airlift,
		kamikaze,
		uparmour,
		revert,
		banzai,
		amphibious,
		weapon,
		instantRevert,
		supply,
		radar,
		flight,
		crashLand,
		makeWayAway,
		upgrade,
		support,
		grantResupply,
		radarbuilding,
	};

	private static Dictionary<string, int> hb;

	public AbilitySwitch()
	{
	}

	/// <summary>
	/// The match is exact and case-sensitive, and only lowercase names are recognised, so
	/// "instantrevert" maps to instantRevert. Any other string, null included, yields none, and so
	/// do enum members with no case here, such as radar or flight.
	/// </summary>
	public static types GetSwitchTypeByName(string name) {
		switch (name) {
		case "anti_tank":
			return types.anti_tank;
		case "artillery":
			return types.artillery;
		case "anti_air":
			return types.anti_air;
		case "submerge":
			return types.submerge;
		case "surface":
			return types.surface;
		case "torpedo":
			return types.torpedo;
		case "bomb":
			return types.bomb;
		case "ohka":
			return types.ohka;
		case "rail":
			return types.rail;
		case "road":
			return types.road;
		case "airlift":
			return types.airlift;
		case "kamikaze":
			return types.kamikaze;
		case "uparmour":
			return types.uparmour;
		case "revert":
			return types.revert;
		case "instantrevert":
			return types.instantRevert;
		case "banzai":
			return types.banzai;
		case "amphibious":
			return types.amphibious;
		case "weapon":
			return types.weapon;
		case "supply":
			return types.supply;
		}
		return types.none;
	}

	public static bool HasUnitSwitchType(Unit unit, types switchID, GameState gameState) {
		return HasUnitTypeSwitchType(unit.State(gameState).unitType, switchID);
	}

	/// <summary>
	/// A null switchTypes dictionary counts as having no switch, so the callers below never index a
	/// missing dictionary.
	/// </summary>
	public static bool HasUnitTypeSwitchType(UnitType unitType, types switchID) {
		if (unitType.switchTypes != null && unitType.switchTypes.ContainsKey(switchID)) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Returns null when the unit has no entry for switchID. An entry may also hold a null
	/// unitType, as RevertTypes allows.
	/// </summary>
	public static UnitType GetSwitchUnitType(Unit unit, types switchID, GameState gameState) {
		if (!HasUnitTypeSwitchType(unit.State(gameState).unitType, switchID)) {
			return null;
		}
		return unit.State(gameState).unitType.switchTypes[switchID].unitType;
	}

	/// <summary>
	/// The checks run in order and the first rule that applies decides. For example, an anti_tank
	/// switch with steps 0 and ap 2 on an allied hex returns true. Types with no rule below, such
	/// as submerge or revert, always return false.
	/// </summary>
	public static bool CanUnitSwitch(Unit unit, types switchID, GameState gameState) {
		if (!HasUnitTypeSwitchType(unit.State(gameState).unitType, switchID)) {
			return false;
		}

		if (unit.IsDead(gameState)) {
			return false;
		}

		// A weapon switch also has to pass the allied-hex and points check that follows.
		if (switchID == types.weapon) {
			if (!unit.IsDeployed(gameState)) {
				return false;
			}
			if (unit.State(gameState).weaponCooldown > 0) {
				return false;
			}
		}

		// These types fail when the hex's faction is not allied to the unit's own alliance, or
		// when both steps and ap are zero, because no later rule matches them.
		if (switchID == types.anti_tank || switchID == types.anti_air || switchID == types.artillery || switchID == types.weapon) {
			if ((unit.State(gameState).steps > 0 || unit.State(gameState).ap > 0) && unit.State(gameState).hex.State(gameState).faction.alliance.IsAlliedToAlliance(unit.faction.alliance)) {
				return true;
			}
		}

		if (switchID == types.airlift && unit.State(gameState).unitType.airborne) {
			if (unit.State(gameState).hex.GetTerrainTypeStats(gameState).airfield && unit.State(gameState).steps > 0) {
				return true;
			}
			return false;
		}

		// Indexing is safe here because the entry's existence was checked on entry. The rule
		// applies only when the target type has a rail chassis, and a railType of -1 means the hex
		// has no rail.
		if (switchID == types.rail && unit.State(gameState).unitType.switchTypes[switchID].unitType.chassis.rail) {
			if (unit.State(gameState).hex.railType != -1 && unit.State(gameState).steps > 0) {
				return true;
			}
			return false;
		}

		if (switchID == types.torpedo && !unit.IsDeployed(gameState)) {
			return true;
		}

		if (switchID == types.bomb && !unit.IsDeployed(gameState)) {
			return true;
		}

		if (switchID == types.banzai && GameSpecialisations.hasBanzaiCharge[unit.faction.index]) {
			return true;
		}

		return false;
	}

	//-1 N/A
	//0 regular
	//1 ready
	//2 impossible to be ready
	public static sbyte CanUnitSwitchPotential(Unit unit, types switchID, GameState gameState) {
		if (!HasUnitSwitchType(unit, switchID, gameState)) {
			return -1;
		}
		if (unit.IsDead(gameState)) {
			return -1;
		}

		if (switchID == types.weapon) {
			if (!unit.IsDeployed(gameState)) {
				return -1;
			}
			if (unit.State(gameState).weaponCooldown > 0) {
				return 2;
			}
		}

		// A unit that has spent both ap and steps reports 1. With ap 2 and steps 0 the code falls
		// through and returns 0.
		if (switchID == types.anti_tank || switchID == types.anti_air || switchID == types.artillery || switchID == types.weapon) {
			if (unit.State(gameState).ap == 0 && unit.State(gameState).steps == 0) {
				return 1;
			}
		}

		// On an airfield with steps left nothing is returned here, and the result ends up as 0.
		if (switchID == types.airlift && unit.State(gameState).unitType.airborne) {
			if (unit.State(gameState).hex.GetTerrainTypeStats(gameState).airfield) {
				if (unit.State(gameState).steps == 0) {
					return 1;
				}
			}
			else {
				return 2;
			}
		}

		// An undeployed unit or a hex with railType -1 gives 2. A deployed unit on rail with steps
		// left falls through to 0.
		if (switchID == types.rail && unit.State(gameState).unitType.switchTypes[switchID].unitType.chassis.rail) {
			if (unit.IsDeployed(gameState) && unit.State(gameState).hex.railType != -1) {
				if (unit.State(gameState).steps == 0) {
					return 1;
				}
			}
			else {
				return 2;
			}
		}

		if (switchID == types.revert && unit.State(gameState).unitType.category.id == 2 && unit.IsDeployed(gameState) && !App.game.scenario.State(gameState).deployPhase) {
			return 1;
		}

		if (switchID == types.torpedo && unit.IsDeployed(gameState) && !App.game.scenario.State(gameState).deployPhase) {
			return 1;
		}

		if (switchID == types.bomb && unit.IsDeployed(gameState) && !App.game.scenario.State(gameState).deployPhase) {
			return 1;
		}

		if (switchID == types.supply && unit.State(gameState).unitType.category.id == 2 && unit.IsDeployed(gameState) && !App.game.scenario.State(gameState).deployPhase) {
			return 1;
		}

		// Without the faction's banzai specialisation the switch counts as not applicable (-1),
		// whatever the unit's ap.
		if (switchID == types.banzai) {
			if (GameSpecialisations.hasBanzaiCharge[unit.faction.index]) {
				if (unit.State(gameState).ap == 0) {
					return 1;
				}
			}
			else {
				return -1;
			}
		}

		return 0;
	}

	public static void RevertTypes(Alliance alliance, GameState gameState) {
		for (int i = 0; i < alliance.factions.Count; i++) {
			Faction faction = alliance.factions[i];
			for (int j = 0; j < faction.State(gameState).units.Count; j++) {
				Unit unit = faction.State(gameState).units[j];
				// Only deployed units that have an instantRevert entry are switched. Any others in
				// the faction are left untouched.
				if (unit.IsDeployed(gameState) && AbilitySwitch.HasUnitTypeSwitchType(unit.State(gameState).unitType, AbilitySwitch.types.instantRevert)) {
					// A null target in the instantRevert entry means the unit returns to its
					// stored originalType.
					if (unit.State(gameState).unitType.switchTypes[AbilitySwitch.types.instantRevert].unitType != null) {
						unit.SwitchTo(unit.State(gameState).unitType.switchTypes[AbilitySwitch.types.instantRevert].unitType, gameState);
					}
					else {
						unit.SwitchTo(unit.State(gameState).originalType, gameState);
					}

					// Visuals are refreshed only for a non-simulated game state, so that simulated
					// states leave what is on screen unchanged.
					if (!gameState.IsSimulated()) {
						unit.visuals.UpdateViewMode(true);
					}
				}
			}
		}
	}
}
