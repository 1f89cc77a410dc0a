using UnityEngine;
using System.Collections.Generic;

public class DeployPoint {
	public Hex hex;
	public List<Alliance> alliances = new List<Alliance>();
	public List<Faction> factions;
	public List<UnitCategory> categories;
	public List<int> cores = new List<int>();
	public int availableUntil;
	public int availableFrom ;
	
	//Check date requirements
	public bool IsValidForTurn(int turn, GameState gameState) {
		if(availableFrom > 0 && App.game.scenario.State(gameState).deployPhase || availableFrom > App.game.scenario.State(gameState).turn) {
			return false;
		}
		if(availableUntil > 0 && App.game.scenario.State(gameState).turn > availableUntil) {
			return false;
		}
		if(availableUntil == 0 && !App.game.scenario.State(gameState).deployPhase) {
			return false;
		}
		return true;
	}
	
	//Check faction requirements
	public bool IsValidForAlliance(Alliance alliance, GameState gameState) {
		foreach(Alliance a in alliances) {
			if(a.id == alliance.id) {
				return true;
			}
		}
		return false;
	}
	
	public bool IsPotentiallyValidForUnit(Unit unit, GameState gameState) {
		if (cores[0] != -1 && unit.core != cores[0]) {
			return false;
		}
		if (!unit.State(gameState).unitType.CanEnterHex(hex, gameState)) {
			if (unit.State(gameState).unitType.category.id == 0 && hex.GetTerrainType().IsUnfrozenWater(gameState) && App.defaultTransportNaval.CanEnterHex(hex, gameState)) {
				// Transport ships can enter the Coast tile and be used as transport for ground units
			}
			else if (unit.State(gameState).unitType.id == App.defaultTransportNaval.id && !hex.GetTerrainType().IsUnfrozenWater(gameState) && unit.State(gameState).originalType.CanEnterHex(hex, gameState)) {
				// Dock ships can be deployed in DeployConstruction (e.g. P.D. Port) for ground units that would usually forbid them from entering the hex 
			}
			else {
				return false;
			}
		}
		bool isValid = false;
		foreach(Alliance a in alliances) {
			if( unit.faction.alliance.id == a.id) {
				isValid = true;
				break;
			}
		}
		if(!isValid) {
			return false;
		}
		isValid = true;
		if(factions != null) {
			isValid = false;
			foreach(Faction e in factions) {
				if(unit.faction.id == e.id) {
					isValid = true;
					break;
				}
			}
			if(!isValid) {
				return false;
			}
		}
		if(categories != null) {
			isValid = false;
			foreach(UnitCategory cat in categories) {
				if (GameEmbark.GetCategoryTransportSafe(unit, gameState).id == cat.id) {
					isValid = true;
					break;
				}
			}
			if(!isValid) {
				return false;
			}
		}
		return isValid;
	}
	
	//Check is deploy point is valid for this particular unit
	public bool IsValidForUnit(Unit unit, GameState gameState) {
		if(hex.State(gameState).units[unit.State(gameState).unitType.category.field] != null) {
			return false;
		}
		return IsPotentiallyValidForUnit(unit, gameState);
	}
}
