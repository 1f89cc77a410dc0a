using System.Collections.Generic;
using AITasks;

public partial class ExitMapTask
{
    public ExitMapTask(AITeam team)
        : base(team, AITaskType.ExitMapTask, new List<App.categories> { App.categories.land, App.categories.naval })
    {
        AddSubTask(new ExitMap(1.0));
        AddSubTask(new StayAlive(1.99, 1.0));
        AddSubTask(new StayInSupply(0.5));

        AddAntiSubTask(new EnemyTasks.StayAlive(2.0));
        AddAntiSubTask(new EnemyTasks.KillEnemy(1.99, 1.0));
    }
}
