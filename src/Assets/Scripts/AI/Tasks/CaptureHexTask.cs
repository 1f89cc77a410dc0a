/*
 * Capture task that keeps its target hex, disembark hex and continuous-advance flag in its first
 * subtask, a GoToHex. It mirrors the target into subtask 1 (AirDropNearTarget) and the disembark
 * hex into subtask 9 (ProvideCoastalSupply), while aggression is stored on the task itself. The
 * editor panel picks both hexes and aggression, and it can swap this task for a MoveToHexTask.
 */
using System.Collections.Generic;
using AITasks;
using UnityEngine;

public partial class CaptureHexTask : AITask, IMoveToTask
{
    double aggressionModifier;

    /// <summary>
    /// Delegates with an aggression modifier of 50.
    /// </summary>
    public CaptureHexTask(AITeam team, Hex targetHex, bool continuousAdvance, Hex disembarkHex)
        : this(team, targetHex, continuousAdvance, disembarkHex, 50)
    {
    }

    public Hex GetTarget()
    {
        GoToHex moveTask = (GoToHex)subTasks[0];
        return moveTask.GetTarget();
    }

    public override AITask Clone(AITeam newTeam)
    {
        // Copies both hexes, the advance flag and aggression into a task for newTeam.
        return new CaptureHexTask(newTeam, GetTarget(), GetContinuousAdvance(), GetDisembarkTarget(), aggressionModifier);
    }

    public void SetTarget(Hex hex)
    {
        GoToHex moveTask = (GoToHex)subTasks[0];
        moveTask.SetTarget(hex);
        // A concrete target turns continuous advance off and also retargets the air-drop subtask.
        // Clearing the target turns continuous advance on and leaves the air-drop target
        // unchanged.
        if (hex != null)
        {
            moveTask.SetContinuousAdvance(false);
            ((AirDropNearTarget)subTasks[1]).SetTarget(hex);
        }
        else
        {
            moveTask.SetContinuousAdvance(true);
        }
    }

    public void SetDisembarkTarget(Hex hex)
    {
        GoToHex moveTask = (GoToHex)subTasks[0];
        // The disembark hex, null included, is also passed on to subtask 9.
        moveTask.SetDisembarkTarget(hex);
        ((ProvideCoastalSupply)subTasks[9]).SetTarget(hex);
    }

    public Hex GetDisembarkTarget()
    {
        GoToHex moveTask = (GoToHex)subTasks[0];
        return moveTask.GetDisembarkTarget();
    }

    public bool GetContinuousAdvance()
    {
        GoToHex moveTask = (GoToHex)subTasks[0];
        return moveTask.GetContinuousAdvance();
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
        if (GUI.Button(new Rect(x, y, 100, 30), Localisation.GetLocalText("target_hex"), GeneralUI.instance.panelButton))
        {
            List<Hex> selectedHexes = new List<Hex>();
            if (GetTarget() != null)
            {
                selectedHexes.Add(GetTarget());
            }
            // Picking a hex hides the settings panel, and the callback stores the choice and shows
            // the panel again; the current target is passed in as pre-selected.
            GeneralUI.editorUI.tools.SetHexSelectFunc(delegate (Hex hex)
            {
                SetTarget(hex);
                GeneralUI.editorUI.settingsPanel.Show();
            }, selectedHexes);
            GeneralUI.editorUI.settingsPanel.Hide();
        }
        if (GetTarget() != null && GUI.Button(new Rect(x + 100, y, 100, 30), Localisation.GetLocalText("remove_hex"), GeneralUI.instance.panelButton))
        {
            SetTarget(null);
        }

        if (GUI.Button(new Rect(x, y + 60, 100, 30), Localisation.GetLocalText("disembark_hex"), GeneralUI.instance.panelButton))
        {
            List<Hex> selectedHexes = new List<Hex>();
            if (GetDisembarkTarget() != null)
            {
                selectedHexes.Add(GetDisembarkTarget());
            }
            GeneralUI.editorUI.tools.SetHexSelectFunc(delegate (Hex hex)
            {
                SetDisembarkTarget(hex);
                GeneralUI.editorUI.settingsPanel.Show();
            }, selectedHexes);
            GeneralUI.editorUI.settingsPanel.Hide();
        }
        if (GetDisembarkTarget() != null && GUI.Button(new Rect(x + 100, y + 60, 100, 30), Localisation.GetLocalText("remove_hex"), GeneralUI.instance.panelButton))
        {
            SetDisembarkTarget(null);
        }

        GUI.Label(new Rect(x, y + 120, 150, 30), Localisation.GetLocalText("editor_aggression"), GeneralUI.editorUI.settingsPanel.textStyle);
        EditBox.EditIntButton(new Rect(x + 150, y + 120, 50, 24), (int)GetAggressionModifier(), delegate (int val) { SetAggressionModifier(Mathf.Min(100, Mathf.Max(0, val))); });

        // temp starts false on every draw, so the toggle reads true only on the frame it is
        // clicked. That click builds a MoveToHexTask with the editor's selected team and the
        // current hexes, records its type in selectedEffect.ints[1] when an effect is selected,
        // and returns it so the caller can replace this task; the aggression modifier is not
        // carried over.
        bool temp = false;
        temp = GUI.Toggle(new Rect(x, y + 150, 240, 30), temp, Localisation.GetLocalText("editor_passive"), GeneralUI.editorUI.settingsPanel.checkBoxStyle);
        if (temp)
        {
            AITask task = new MoveToHexTask(GeneralUI.editorUI.settingsPanel.aiPanel.selectedTeam, GetTarget(), GetDisembarkTarget());
            if (selectedEffect != null)
            {
                selectedEffect.ints[1] = (int)task.type;
            }
            return task;
        }
        return this;
    }
}
