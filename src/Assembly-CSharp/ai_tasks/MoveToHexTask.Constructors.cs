using System.Collections.Generic;
using AITasks;

public partial class MoveToHexTask {

	public MoveToHexTask(AITeam team, Hex targetHex, Hex disembarkHex, double aggressionModifier) : base(team, AITaskType.MoveToHex, null) {
		this.aggressionModifier = aggressionModifier;
		AddSubTask(new AITasks.GoToHex(1.0, targetHex, false, disembarkHex));
		AddSubTask(new AITasks.StayAlive(1.99, AI.AggressionPercentageToDeathPenaltyWeight(aggressionModifier)));
		AddSubTask(new AITasks.StayInSupply(1.0));
		AddSubTask(new AITasks.StayEfficient(0.25));

		AddAntiSubTask(new EnemyTasks.StayAlive(2.0));
		AddAntiSubTask(new EnemyTasks.KillEnemy(1.99, 1.0));
	}
}
