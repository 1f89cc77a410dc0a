/// <summary>
/// At the start of an alliance's phase, every unit of each faction in it has its torpedos counter
/// and weapon cooldown lowered by one. Mine cooldown also drops by one, but only while supply is at
/// least 50. None of these values goes below zero.
/// </summary>
public class Abilities {

	public static void StartPhase(Alliance alliance, GameState gameState) {
		foreach (Faction faction in alliance.factions) {
			foreach (Unit unit in faction.State(gameState).units) {
				// Reduce torpedos
				if (unit.State(gameState).torpedos > 0) {
					unit.SetState(gameState).torpedos = unit.State(gameState).torpedos - 1;
				}
				// Reduce mine cooldown
				if (unit.State(gameState).minesCooldown > 0 && unit.State(gameState).supply >= 50) {
					unit.SetState(gameState).minesCooldown = (byte)(unit.State(gameState).minesCooldown - 1);
				}
				// Reduce weapon cooldown
				if (unit.State(gameState).weaponCooldown > 0) {
					unit.SetState(gameState).weaponCooldown = (byte)(unit.State(gameState).weaponCooldown - 1);
				}
			}
		}
	}
}
