using System.Collections.Generic;
using AITasks;

public partial class AirPatrolTask
{
	public AirPatrolTask(AITeam team, List<Hex> patrolPoints, int currentPatrolPointIndex, List<int> targetUnitClassTypes, Unit preferredRefuelCarrier, Hex preferredRefuelHex, bool passive, double aggressionModifier) : base(team, AITaskType.AirPatrol, new List<App.categories> { App.categories.air })
	{
		this.aggressionModifier = aggressionModifier;
		this.passive = passive;
		this.AddSubTask(new Patrol(1.0, new List<Hex>(patrolPoints), currentPatrolPointIndex));
		this.AddSubTask(new RefuelAndRepair(1.0, 1.0, preferredRefuelCarrier, preferredRefuelHex, 10, null));
		this.AddSubTask(new StayAliveAir(1.99));
		this.AddSubTask(new FollowEnemy(0.01, 5, new List<int>(targetUnitClassTypes)));

		this.AddAntiSubTask(new EnemyTasks.KillVisibleEnemy(2.0));
		if (!passive)
		{
			this.AddSubTask(new KillEnemyOfClassFromLimitedPositions(4.0 * AI.AggressionPercentageToDouble(aggressionModifier), new List<int>(targetUnitClassTypes)));
			this.AddAntiSubTask(new EnemyTasks.StayAlive(4.0));
		}
	}
}
