/*
 * Checks and performs a switch of a unit to its kamikaze type. This needs a kamikaze switch on the
 * unit and the kamikaze specialisation effect on its faction. CanUnitKamikaze also requires the
 * unit to be in reserve. The potential check returns -1 when the ability is ruled out or the unit
 * is dead, 1 when the unit is deployed, and 0 otherwise.
 */
using UnityEngine;

public class AbilityKamikaze {

	public AbilityKamikaze()
	{
		
	}
	
	public static bool CanUnitKamikaze(Unit unit, GameState gameState) {
		if (AbilitySwitch.HasUnitTypeSwitchType (unit.State (gameState).unitType, AbilitySwitch.types.kamikaze)  &&  GameSpecialisations.HasFactionSpecialisationEffect (unit.faction, GameSpecialisations.effects.kamikaze) && unit.IsReserve(gameState)) {
			return true;
		}
		
		return false;
	}

	public static sbyte CanUnitKamikazePotential(Unit unit, GameState gameState) {
		if (!AbilitySwitch.HasUnitSwitchType (unit, AbilitySwitch.types.kamikaze, gameState)  ||  !GameSpecialisations.HasFactionSpecialisationEffect (unit.faction, GameSpecialisations.effects.kamikaze)) {
			return -1;
		}

		if (unit.IsDead (gameState)) {
			return -1;
		}

		if (unit.IsDeployed (gameState)) {
			return 1;
		}

		return 0;
	}
	
	public static void SwitchToKamikaze(Unit unit, GameState gameState) {
		UnitType swapType = unit.State (gameState).unitType.switchTypes [AbilitySwitch.types.kamikaze].unitType;
		Actions.SwitchUnitType(unit, swapType, AbilitySwitch.types.kamikaze);
	}
}
