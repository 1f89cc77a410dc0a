/*
 * Decides whether two units may trade hexes: both deployed with steps left, same field and
 * alliance, one hex apart, and each able to enter the other's hex.
 */
using UnityEngine;

public class GameSwap {

    public static bool IsValidSwap(Unit unit1, Unit unit2, GameState gameState) {
        if (!unit1.IsDeployed(gameState) || !unit2.IsDeployed(gameState)) return false;
        if (unit1.State(gameState).steps == 0) return false;
        if (unit2.State(gameState).steps == 0) return false;

        if (unit1.State(gameState).unitType.field != unit2.State(gameState).unitType.field) return false;

        if (unit1.faction.alliance.id != unit2.faction.alliance.id) return false;

        if (Map.GetHexDistance(unit1.State(gameState).hex, unit2.State(gameState).hex) != 1) return false;

        // A swap fails if either unit's type refuses to enter the partner's hex from its own.
        if (!unit2.State(gameState).unitType.CanEnterHex(unit1.State(gameState).hex, unit2.State(gameState).hex, gameState)) return false;
        if (!unit1.State(gameState).unitType.CanEnterHex(unit2.State(gameState).hex, unit1.State(gameState).hex, gameState)) return false;

        return true;
    }
}
