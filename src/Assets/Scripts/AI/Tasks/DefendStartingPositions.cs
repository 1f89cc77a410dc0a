/*
 * Defence task whose range is held by subtask 0, a KillEnemyNearPositions, and mirrored into
 * subtask 8, a DefaultPositionsWhenFarFromEnemy that also stores the defensive positions. The
 * editor panel edits only the range.
 */
using System.Collections.Generic;
using AITasks;
using UnityEngine;

public partial class DefendStartingPositions : AITask
{
    protected Unit targetUnit = null;

    public override AITask Clone(AITeam newTeam)
    {
        // Carries the positions and the range over to the new team; targetUnit is not passed.
        return new DefendStartingPositions(newTeam, GetDefensivePositions(), GetDefensiveRange());
    }

    public Dictionary<int, Hex> GetDefensivePositions()
    {
        // While targetUnit is null the positions come from subtask 8; otherwise an empty
        // dictionary is returned.
        if (targetUnit == null)
        {
            DefaultPositionsWhenFarFromEnemy task = (DefaultPositionsWhenFarFromEnemy)subTasks[8];
            return task.GetPositions();
        }
        else
        {
            return new Dictionary<int, Hex>();
        }
    }

    public int GetDefensiveRange()
    {
        KillEnemyNearPositions task = (KillEnemyNearPositions)subTasks[0];
        return task.GetRange();
    }

    public void SetDefensiveRange(int range)
    {
        KillEnemyNearPositions task = (KillEnemyNearPositions)subTasks[0];
        task.SetRange(range);
        // The same range is written to both subtasks so that they stay in step.
        DefaultPositionsWhenFarFromEnemy defaultTask = (DefaultPositionsWhenFarFromEnemy)subTasks[8];
        defaultTask.SetRange(range);
    }

    public override AITask EditorUI(int x, int y, int availableHeight, TriggerEffect selectedEffect, ref float scrollPos)
    {
        // A fixed content height of 60 fits the label and the range field.
        int totalHeight = 60;
        scrollPos = GeneralUI.scrollBarDefault.Vertical(x + 240, y, 240, availableHeight, 0, totalHeight, scrollPos, availableHeight, 5);
        GUI.BeginScrollView(new Rect(x, y, 240, availableHeight), new Vector2(0, scrollPos), new Rect(0, 0, 240, totalHeight), GUIStyle.none, GUIStyle.none);

        GUI.Label(new Rect(0, 0, 200, 30), Localisation.GetLocalText("editor_distance"), GeneralUI.editorUI.settingsPanel.textStyle);
        EditBox.EditIntButton(new Rect(0, 30, 200, 24), GetDefensiveRange(), delegate (int val) { SetDefensiveRange(val); });

        GUI.EndScrollView();

        return this;
    }
}
