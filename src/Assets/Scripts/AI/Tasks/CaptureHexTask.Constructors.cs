using System.Collections.Generic;
using AITasks;

public partial class CaptureHexTask
{
    public CaptureHexTask(AITeam team, Hex targetHex, bool continuousAdvance, Hex disembarkHex, double aggressionModifier)
        : base(team, AITaskType.CaptureHex, new List<App.categories> { App.categories.land })
    {
        this.aggressionModifier = aggressionModifier;
        AddSubTask(new GoToHex(1.0, targetHex, continuousAdvance, disembarkHex));
        AddSubTask(new AirDropNearTarget(1.0, targetHex, 2));
        AddSubTask(new KillVisibleEnemy(2.0 * AI.AggressionPercentageToDouble(aggressionModifier)));
        AddSubTask(new StayAlive(1.99, AI.AggressionPercentageToDeathPenaltyWeight(aggressionModifier)));
        AddSubTask(new StayInSupply(1.0));
        AddSubTask(new CutEnemySupply(0.5));
        AddSubTask(new CaptureCapturePoints(5.0));
        AddSubTask(new ProtectCapturePoints(1.0));
        AddSubTask(new RetreatOption(1.0));
        AddSubTask(new ProvideCoastalSupply(0.5, disembarkHex));
        AddSubTask(new StayEfficient(0.25));

        AddAntiSubTask(new EnemyTasks.StayAlive(2.0));
        AddAntiSubTask(new EnemyTasks.KillEnemy(1.99, 1.0));
        AddAntiSubTask(new EnemyTasks.CutEnemySupply(1.0));
        AddAntiSubTask(new EnemyTasks.StayInSupply(0.5));
        AddAntiSubTask(new EnemyTasks.CaptureCapturePoints(1.0));
    }
}
