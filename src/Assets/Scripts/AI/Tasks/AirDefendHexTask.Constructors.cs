using System.Collections.Generic;
using AITasks;

public partial class AirDefendHexTask
{
	public AirDefendHexTask(AITeam team, Hex targetHex, int defensiveRange, Unit preferredRefuelCarrier, Hex preferredRefuelHex, Unit targetUnit) : base(team, AITaskType.AirDefendHex, new List<App.categories> { App.categories.air })
	{
		this.AddSubTask(new KillEnemyFromLimitedPositionsNearHex(4.0, targetHex, defensiveRange));
		this.AddSubTask(new FollowEnemyNearHex(0.1, defensiveRange, new List<int>(), targetHex));
		this.AddSubTask(new StayAliveAir(1.99));
		this.AddSubTask(new RefuelAndRepair(1.0, 1.0, preferredRefuelCarrier, preferredRefuelHex, defensiveRange, targetHex));

		this.AddAntiSubTask(new EnemyTasks.KillVisibleEnemy(2.0));
		this.AddAntiSubTask(new EnemyTasks.StayAlive(4.0));
		if (targetUnit != null)
		{
			this.SetTargetUnit(targetUnit);
		}
	}
}
