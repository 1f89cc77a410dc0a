using System.Collections.Generic;
using AITasks;

public partial class DefendStartingPositions
{
    public DefendStartingPositions(AITeam team, Dictionary<int, Hex> positions, int range)
        : base(team, AITaskType.DefendStartingPositions, new List<App.categories> { App.categories.land })
    {
        AddSubTask(new KillEnemyNearPositions(2.0, range, positions));
        AddSubTask(new StayAlive(1.99, 1.0));
        AddSubTask(new StayInSupply(1.0));
        AddSubTask(new CutEnemySupply(0.5));
        AddSubTask(new CaptureCapturePoints(5.0));
        AddSubTask(new ProtectCapturePoints(1.0));
        AddSubTask(new RetreatOption(1.0));
        AddSubTask(new StayEfficient(0.25));
        AddSubTask(new DefaultPositionsWhenFarFromEnemy(0.01, null, null, positions, range));

        AddAntiSubTask(new EnemyTasks.StayAlive(2.0));
        AddAntiSubTask(new EnemyTasks.KillEnemy(1.99, 1.0));
        AddAntiSubTask(new EnemyTasks.CutEnemySupply(1.0));
        AddAntiSubTask(new EnemyTasks.StayInSupply(0.5));
        AddAntiSubTask(new EnemyTasks.CaptureCapturePoints(1.0));
    }
}
