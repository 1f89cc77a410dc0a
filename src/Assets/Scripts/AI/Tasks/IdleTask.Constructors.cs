using AITasks;

public partial class IdleTask
{
    public IdleTask(AITeam team)
        : base(team, AITaskType.Idle, null)
    {
    }
}
