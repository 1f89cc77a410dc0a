/*
 * Task with no settings of its own: the editor draws nothing, and Clone builds a fresh IdleTask
 * for the new team.
 */
using AITasks;
using UnityEngine;

public partial class IdleTask : AITask
{
    public override AITask Clone(AITeam newTeam)
    {
        return new IdleTask(newTeam);
    }

    public override AITask EditorUI(int x, int y, int height, TriggerEffect selectedEffect, ref float scrollPos)
    {
        return this;
    }
}
