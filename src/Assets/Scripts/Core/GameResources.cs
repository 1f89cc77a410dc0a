public class GameResources {
	public static void EndTurn(GameState gameState) {
		// add each faction's income to its resources
		for (int i = 0; i < App.game.scenario.factions.Count; i++) {
			App.game.scenario.factions[i].AddResources(App.game.scenario.factions[i].CalculateIncome(gameState), gameState);
		}
	}
}
