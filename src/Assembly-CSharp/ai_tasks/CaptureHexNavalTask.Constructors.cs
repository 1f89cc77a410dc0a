using System.Collections.Generic;
using AITasks;

public partial class CaptureHexNavalTask {

	public CaptureHexNavalTask(AITeam team, Hex targetHex, double aggressionModifier) : base(team, AITaskType.CaptureHexNaval, new List<App.categories> { App.categories.naval }) {
		this.aggressionModifier = aggressionModifier;
		AddSubTask(new AITasks.KillEnemyFromLimitedPositions(2.0 * AI.AggressionPercentageToDouble(aggressionModifier)));
		AddSubTask(new AITasks.NavalAAAbility(1.0));
		AddSubTask(new AITasks.GoToHexWhenFarFromEnemy(1.0, targetHex));
		AddSubTask(new AITasks.StayAlive(1.99, AI.AggressionPercentageToDeathPenaltyWeight(aggressionModifier)));
		AddSubTask(new AITasks.StayAliveSubs(1.0));
		AddSubTask(new AITasks.CaptureCapturePoints(5.0));
		AddSubTask(new AITasks.RetreatOption(1.0));

		AddAntiSubTask(new EnemyTasks.StayAlive(2.0));
		AddAntiSubTask(new EnemyTasks.KillEnemy(1.99, 1.0));
	}
}
