using System.Collections.Generic;
using AITasks;

public partial class AttackNearestTask
{
    public AttackNearestTask(AITeam team, bool stayTogether, double aggressionModifier)
        : base(team, AITaskType.AttackNearest, new List<App.categories> { App.categories.land })
    {
        this.aggressionModifier = aggressionModifier;
        AddSubTask(new FollowEnemy(0.1, 10, new List<int>()));
        AddSubTask(new KillVisibleEnemy(2.0 * AI.AggressionPercentageToDouble(aggressionModifier)));
        AddSubTask(new StayAlive(1.99, AI.AggressionPercentageToDeathPenaltyWeight(aggressionModifier)));
        AddSubTask(new StayInSupply(1.0));
        AddSubTask(new CutEnemySupply(0.5));
        AddSubTask(new CaptureCapturePoints(5.0));
        AddSubTask(new ProtectCapturePoints(1.0));
        AddSubTask(new RetreatOption(1.0));
        AddSubTask(new StayEfficient(0.25));

        AddAntiSubTask(new EnemyTasks.StayAlive(2.0));
        AddAntiSubTask(new EnemyTasks.KillEnemy(1.99, 1.0));
        AddAntiSubTask(new EnemyTasks.CutEnemySupply(1.0));
        AddAntiSubTask(new EnemyTasks.StayInSupply(0.5));
        AddAntiSubTask(new EnemyTasks.CaptureCapturePoints(1.0));
    }
}
