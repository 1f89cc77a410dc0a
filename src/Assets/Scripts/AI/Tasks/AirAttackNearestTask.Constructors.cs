using System.Collections.Generic;
using AITasks;

public partial class AirAttackNearestTask
{
	public AirAttackNearestTask(AITeam team, bool stayTogether, Unit preferredRefuelCarrier, Hex preferredRefuelHex, List<int> targetUnitClassTypes, double aggressionModifier) : base(team, AITaskType.AirAttackNearest, new List<App.categories> { App.categories.air })
	{
		this.aggressionModifier = aggressionModifier;
		this.AddSubTask(new FollowEnemy(0.1, 10, new List<int>(targetUnitClassTypes)));
		this.AddSubTask(new KillEnemyOfClassFromLimitedPositions(4.0 * AI.AggressionPercentageToDouble(aggressionModifier), AI.MemoryLengthIntoFoW, new List<int>(targetUnitClassTypes)));
		this.AddSubTask(new StayAliveAir(1.99));
		this.AddSubTask(new RefuelAndRepair(1.0, 1.0, preferredRefuelCarrier, preferredRefuelHex, 10, null));

		this.AddAntiSubTask(new EnemyTasks.KillVisibleEnemy(2.0));
		this.AddAntiSubTask(new EnemyTasks.StayAlive(4.0));
	}
}
