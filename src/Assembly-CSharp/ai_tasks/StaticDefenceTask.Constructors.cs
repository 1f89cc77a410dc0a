using System.Collections.Generic;
using AITasks;

public partial class StaticDefenceTask {

	public StaticDefenceTask(AITeam team) : base(team, AITaskType.StaticDefense, null) {
		AddSubTask(new AITasks.KillEnemyWithoutMoving(2.0));
		AddSubTask(new AITasks.StayAlive(1.99, 1.0));

		AddAntiSubTask(new EnemyTasks.StayAlive(2.0));
		AddAntiSubTask(new EnemyTasks.KillEnemy(1.99, 1.0));
	}
}
