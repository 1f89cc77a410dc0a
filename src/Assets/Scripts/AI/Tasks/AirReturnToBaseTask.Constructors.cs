using System.Collections.Generic;
using AITasks;

public partial class AirReturnToBaseTask
{
	public AirReturnToBaseTask(AITeam team, Unit preferredRefuelCarrier, Hex preferredRefuelHex) : base(team, AITaskType.AirReturnToBase, new List<App.categories> { App.categories.air })
	{
		this.AddSubTask(new StayAliveAir(1.99));
		this.preferredRefuelCarrier = preferredRefuelCarrier;
		this.preferredRefuelHex = preferredRefuelHex;
		if (preferredRefuelCarrier != null)
		{
			this.AddSubTask(new GoToUnit(10.0, preferredRefuelCarrier));
		}
		else
		{
			this.AddSubTask(new GoToHex(10.0, preferredRefuelHex));
		}

		this.AddAntiSubTask(new EnemyTasks.KillVisibleEnemy(2.0));
	}
}
