/*
 * Attack task whose follow distance is stored in its first subtask, a FollowEnemy, while its
 * aggression value is kept on the task itself. The editor panel edits both, and Clone carries them
 * over to a task for the new team.
 */
using AITasks;
using UnityEngine;

public partial class AttackNearestTask : AITask
{
    double aggressionModifier;

    /// <summary>
    /// Delegates with an aggression modifier of 50.
    /// </summary>
    public AttackNearestTask(AITeam team, bool stayTogether)
        : this(team, stayTogether, 50)
    {
    }

    public override AITask Clone(AITeam newTeam)
    {
        return new AttackNearestTask(newTeam, IsTeamStayingTogether(), aggressionModifier);
    }

    public bool IsTeamStayingTogether()
    {
        return true;
    }

    public void SetStayTogether(bool stayTogether)
    {
    }

    public void SetFollowRange(int range)
    {
        // Expects subtask 0 to be a FollowEnemy; the cast throws otherwise.
        FollowEnemy followTask = (FollowEnemy)subTasks[0];
        followTask.SetFollowRange(range);
    }

    public int GetFollowRange()
    {
        FollowEnemy followTask = (FollowEnemy)subTasks[0];
        return followTask.GetFollowRange();
    }

    public void SetAggressionModifier(double aggressionModifier)
    {
        this.aggressionModifier = aggressionModifier;
    }

    public double GetAggressionModifier()
    {
        return aggressionModifier;
    }

    public override AITask EditorUI(int x, int y, int height, TriggerEffect selectedEffect, ref float scrollPos)
    {
        GUI.Label(new Rect(x, y, 150, 30), Localisation.GetLocalText("editor_distance"), GeneralUI.editorUI.settingsPanel.textStyle);
        EditBox.EditIntButton(new Rect(x + 150, y, 50, 24), GetFollowRange(), delegate (int val) { SetFollowRange(val); });

        GUI.Label(new Rect(x, y + 30, 150, 30), Localisation.GetLocalText("editor_aggression"), GeneralUI.editorUI.settingsPanel.textStyle);
        // Entered values are clamped to the range 0 to 100 before they are stored, and the field
        // shows the stored value truncated to an int.
        EditBox.EditIntButton(new Rect(x + 150, y + 30, 50, 24), (int)GetAggressionModifier(), delegate (int val) { SetAggressionModifier(Mathf.Min(100, Mathf.Max(0, val))); });

        return this;
    }
}
