using System.Collections.Generic;
using AITasks;

public partial class AttackNearestNavalTask {

	public AttackNearestNavalTask(AITeam team, bool stayTogether, List<int> targetUnitClassTypes, double aggressionModifier) : base(team, AITaskType.AttackNearestNaval, new List<App.categories> { App.categories.naval }) {
		this.aggressionModifier = aggressionModifier;
		AddSubTask(new AITasks.KillEnemyOfClassFromLimitedPositions(2.0 * AI.AggressionPercentageToDouble(aggressionModifier), AI.MemoryLengthIntoFoW, new List<int>(targetUnitClassTypes)));
		AddSubTask(new AITasks.NavalAAAbility(1.0));
		AddSubTask(new AITasks.FollowEnemy(0.1, 10, new List<int>(targetUnitClassTypes)));
		AddSubTask(new AITasks.StayAlive(1.99, AI.AggressionPercentageToDeathPenaltyWeight(aggressionModifier)));
		AddSubTask(new AITasks.StayAliveSubs(1.0));
		AddSubTask(new AITasks.RetreatOption(1.0));

		AddAntiSubTask(new EnemyTasks.StayAlive(2.0));
		AddAntiSubTask(new EnemyTasks.KillEnemy(1.99, 1.0));
	}
}
