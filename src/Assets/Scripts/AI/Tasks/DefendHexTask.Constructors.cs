using System.Collections.Generic;
using AITasks;

public partial class DefendHexTask
{
    public DefendHexTask(AITeam team, Hex targetHex, Dictionary<int, Hex> defensivePositions, int defensiveRange, List<Hex> editorDefensivePositions, Unit targetUnit)
        : base(team, AITaskType.DefendHex, new List<App.categories> { App.categories.land })
    {
        AddSubTask(new KillEnemyNearHex(2.0, targetHex, defensiveRange));
        AddSubTask(new FollowEnemyNearHex(0.1, defensiveRange, new List<int>(), targetHex));
        AddSubTask(new StayAlive(1.99, 1.0));
        AddSubTask(new StayInSupply(1.0));
        AddSubTask(new CutEnemySupply(0.5));
        AddSubTask(new CaptureCapturePoints(5.0));
        AddSubTask(new ProtectCapturePoints(1.0));
        AddSubTask(new RetreatOption(1.0));
        AddSubTask(new StayEfficient(0.25));
        if (targetUnit != null)
        {
            AddSubTask(new GoToUnit(0.1, targetUnit));
            this.targetUnit = targetUnit;
        }
        else
        {
            AddSubTask(new DefaultPositionsWhenFarFromEnemy(0.01, targetHex, editorDefensivePositions, defensivePositions, defensiveRange));
        }

        AddAntiSubTask(new EnemyTasks.StayAlive(2.0));
        AddAntiSubTask(new EnemyTasks.KillEnemy(1.99, 1.0));
        AddAntiSubTask(new EnemyTasks.CutEnemySupply(1.0));
        AddAntiSubTask(new EnemyTasks.StayInSupply(0.5));
        AddAntiSubTask(new EnemyTasks.CaptureCapturePoints(1.0));
    }
}
