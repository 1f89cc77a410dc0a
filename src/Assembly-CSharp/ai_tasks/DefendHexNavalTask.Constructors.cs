using System.Collections.Generic;
using AITasks;

public partial class DefendHexNavalTask {

	public DefendHexNavalTask(AITeam team, Hex targetHex, Dictionary<int, Hex> defensivePositions, int defensiveRange, List<Hex> editorDefensivePositions, Unit targetUnit) : base(team, AITaskType.DefendHexNaval, new List<App.categories> { App.categories.naval }) {
		AddSubTask(new AITasks.FollowEnemyNearHex(0.1, defensiveRange, new List<int>(), targetHex));
		AddSubTask(new AITasks.KillEnemyFromLimitedPositionsNearHex(2.0, targetHex, defensiveRange));
		AddSubTask(new AITasks.NavalAAAbility(1.0));
		AddSubTask(new AITasks.StayAlive(1.99, 1.0));
		AddSubTask(new AITasks.StayAliveSubs(1.0));
		AddSubTask(new AITasks.RetreatOption(1.0));
		AddSubTask(new AITasks.StayInSupply(0.5));
		AddSubTask(new AITasks.StayEfficient(0.25));
		AddSubTask(new AITasks.ProvideCoastalSupply(0.5, targetUnit == null ? targetHex : null));
		if (targetUnit != null) {
			AddSubTask(new AITasks.GoToUnit(0.1, targetUnit));
			this.targetUnit = targetUnit;
		} else {
			AddSubTask(new AITasks.DefaultPositionsAndPatrolWhenFarFromEnemy(0.1, targetHex, editorDefensivePositions, defensivePositions, defensiveRange));
		}

		AddAntiSubTask(new EnemyTasks.StayAlive(2.0));
		AddAntiSubTask(new EnemyTasks.KillEnemy(1.99, 1.0));
	}
}
