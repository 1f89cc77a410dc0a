/*
 * Defence task that runs in one of two modes: around a fixed hex, or bound to a chosen unit, with
 * a non-null targetUnit marking unit mode. Subtask 0 (KillEnemyNearHex) and subtask 1
 * (FollowEnemyNearHex) hold the centre hex and range in both modes. Slot 9 holds a
 * DefaultPositionsWhenFarFromEnemy with defensive positions in hex mode, or a GoToUnit in unit
 * mode. SetTarget and SetTargetUnit swap slot 9 between the two, and each phase start re-centres
 * on the target unit's hex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AITasks;
using UnityEngine;

public partial class DefendHexTask : AITask
{
    protected Unit targetUnit = null;

    /// <summary>
    /// Hex-mode constructor: delegates with no target unit.
    /// </summary>
    public DefendHexTask(AITeam team, Hex targetHex, Dictionary<int, Hex> defensivePositions, int defensiveRange, List<Hex> editorDefensivePositions)
    : this(team, targetHex, defensivePositions, defensiveRange, editorDefensivePositions, null)
    {
    }

    /// <summary>
    /// Unit-mode constructor: no hex and no positions, only the unit and the range.
    /// </summary>
    public DefendHexTask(AITeam team, Unit targetUnit, int defensiveRange)
    : this(team, null, null, defensiveRange, null, targetUnit)
    {
    }

    public override AITask Clone(AITeam newTeam)
    {
        return new DefendHexTask(newTeam, GetTarget(), GetDefensivePositions(), GetDefensiveRange(), GetEditorDefensivePositions(), targetUnit);
    }

    public override void InitialisePhase(GameState gameState)
    {
        // In unit mode the kill and follow subtasks move to the unit's current hex before the
        // subtasks initialise. SetTargetWithoutReset keeps unit mode, and an undeployed unit
        // leaves the previous hex in place.
        if (targetUnit != null && targetUnit.IsDeployed(gameState))
        {
            SetTargetWithoutReset(targetUnit.State(gameState).hex);
        }
        base.InitialisePhase(gameState);
    }

    public Hex GetTarget()
    {
        // Returns null while the target unit is deployed in the actual game state, so Clone and
        // the editor treat the task as unit-bound; otherwise returns the hex last given to subtask
        // 0.
        if (targetUnit == null || !targetUnit.IsDeployed(App.game.actualGameState))
        {
            KillEnemyNearHex task = (KillEnemyNearHex)subTasks[0];
            return task.GetTarget();
        }
        else
        {
            return null;
        }
    }

    public void SetTarget(Hex hex)
    {
        KillEnemyNearHex task = (KillEnemyNearHex)subTasks[0];
        task.SetTarget(hex);
        FollowEnemyNearHex followTask = (FollowEnemyNearHex)subTasks[1];
        followTask.SetHex(hex);
        // Leaving unit mode removes the GoToUnit in slot 9 and appends a fresh
        // DefaultPositionsWhenFarFromEnemy with weight 0.01, no positions and the current range.
        // Since AddSubTask appends, it lands back at index 9 only when slot 9 was the last
        // subtask.
        if (targetUnit != null)
        {
            targetUnit = null;
            subTasks.RemoveAt(9);
            AddSubTask(new AITasks.DefaultPositionsWhenFarFromEnemy(0.01, hex, null, null, GetDefensiveRange()));
        }
    }

    private void SetTargetWithoutReset(Hex hex)
    {
        KillEnemyNearHex task = (KillEnemyNearHex)subTasks[0];
        task.SetTarget(hex);
        FollowEnemyNearHex followTask = (FollowEnemyNearHex)subTasks[1];
        followTask.SetHex(hex);
    }

    public Unit GetTargetUnit()
    {
        if (targetUnit != null)
        {
            return targetUnit;
        }
        else
        {
            return null;
        }
    }

    public void SetTargetUnit(Unit unit)
    {
        // Entering unit mode replaces slot 9 with a GoToUnit of weight 0.1, discarding any
        // hex-mode positions. When already in unit mode, slot 9 is left as it is and only
        // targetUnit and the centre hex change.
        if (targetUnit == null)
        {
            subTasks.RemoveAt(9);
            AddSubTask(new GoToUnit(0.1, unit));
        }
        targetUnit = unit;
        // The centre hex is read from the actual game state at the moment of selection, and
        // InitialisePhase refreshes it later.
        SetTargetWithoutReset(unit.State(App.game.actualGameState).hex);
    }

    public void AddDefensivePosition(Hex hex)
    {
        // Position edits apply only in hex mode, where slot 9 holds
        // DefaultPositionsWhenFarFromEnemy; in unit mode they are ignored and the getters return
        // empty collections.
        if (targetUnit == null)
        {
            DefaultPositionsWhenFarFromEnemy task = (DefaultPositionsWhenFarFromEnemy)subTasks[9];
            task.AddPosition(hex);
        }
    }

    public Dictionary<int, Hex> GetDefensivePositions()
    {
        if (targetUnit == null)
        {
            DefaultPositionsWhenFarFromEnemy task = (DefaultPositionsWhenFarFromEnemy)subTasks[9];
            return task.GetPositions();
        }
        else
        {
            return new Dictionary<int, Hex>();
        }
    }

    public void RemoveDefensivePosition(Hex hex)
    {
        if (targetUnit == null)
        {
            DefaultPositionsWhenFarFromEnemy task = (DefaultPositionsWhenFarFromEnemy)subTasks[9];
            task.RemovePosition(hex);
        }
    }

    public List<Hex> GetEditorDefensivePositions()
    {
        if (targetUnit == null)
        {
            DefaultPositionsWhenFarFromEnemy task = (DefaultPositionsWhenFarFromEnemy)subTasks[9];
            return task.GetEditorPositions();
        }
        else
        {
            return new List<Hex>();
        }
    }

    public int GetDefensiveRange()
    {
        KillEnemyNearHex task = (KillEnemyNearHex)subTasks[0];
        return task.GetRange();
    }

    public void SetDefensiveRange(int range)
    {
        // One range drives the kill radius, the follow range and, in hex mode, the
        // default-position range.
        KillEnemyNearHex task = (KillEnemyNearHex)subTasks[0];
        task.SetRange(range);
        FollowEnemyNearHex followTask = (FollowEnemyNearHex)subTasks[1];
        followTask.SetFollowRange(range);
        if (targetUnit == null)
        {
            DefaultPositionsWhenFarFromEnemy defaultTask = (DefaultPositionsWhenFarFromEnemy)subTasks[9];
            defaultTask.SetRange(range);
        }
    }

    public override AITask EditorUI(int x, int y, int availableHeight, TriggerEffect selectedEffect, ref float scrollPos)
    {
        List<Hex> defensivePositions = GetEditorDefensivePositions();
        // Content height is 150 for the fixed rows, plus 30 per position, plus 46 for the add
        // button; for example, 3 positions give 150 + 90 + 46 = 286.
        int totalHeight = 150 + (defensivePositions.Count * 30) + 46;
        // The scrollbar sits just right of the 240-wide view and passes scrollPos back to the
        // caller through the ref parameter.
        scrollPos = GeneralUI.scrollBarDefault.Vertical(x + 240, y, 240, availableHeight, 0, totalHeight, scrollPos, availableHeight, 5);
        GUI.BeginScrollView(new Rect(x, y, 240, availableHeight), new Vector2(0, scrollPos), new Rect(0, 0, 240, totalHeight), GUIStyle.none, GUIStyle.none);

        string label = Localisation.GetLocalText("target_hex");
        if (GetTarget() != null)
        {
            label = "Hex (" + GetTarget().x + "," + GetTarget().y + ")";
        }
        if (GUI.Button(new Rect(0, 0, 200, 30), label, GeneralUI.instance.panelButton))
        {
            List<Hex> selectedHexes = new List<Hex>();
            if (GetTarget() != null)
            {
                selectedHexes.Add(GetTarget());
            }
            GeneralUI.editorUI.tools.SetHexSelectFunc(delegate (Hex hex)
            {
                SetTarget(hex);
                GeneralUI.editorUI.settingsPanel.Show();
            }, selectedHexes);
            GeneralUI.editorUI.settingsPanel.Hide();
        }

        label = Localisation.GetLocalText("target_unit");
        if (GetTargetUnit() != null)
        {
            label = GetTargetUnit().history.GetName();
        }
        if (GUI.Button(new Rect(0, 30, 200, 30), label, GeneralUI.instance.panelButton))
        {
            List<Unit> selectedUnits = new List<Unit>();
            if (GetTargetUnit() != null)
            {
                selectedUnits.Add(GetTargetUnit());
            }
            GeneralUI.editorUI.tools.SetUnitSelectFunc(delegate (Unit unit)
            {
                SetTargetUnit(unit);
                GeneralUI.editorUI.settingsPanel.Show();
            }, selectedUnits);
            GeneralUI.editorUI.settingsPanel.Hide();
        }

        GUI.Label(new Rect(0, 60, 200, 30), Localisation.GetLocalText("editor_distance"), GeneralUI.editorUI.settingsPanel.textStyle);
        EditBox.EditIntButton(new Rect(0, 90, 200, 24), GetDefensiveRange(), delegate (int val) { SetDefensiveRange(val); });

        // The position list is shown only when GetTarget returns a hex.
        if (GetTarget() != null)
        {
            GUI.Label(new Rect(0, 120, 200, 30), Localisation.GetLocalText("editor_defensive_positions"), GeneralUI.editorUI.settingsPanel.textStyle);
            int i = 0;
            for (i = 0; i < defensivePositions.Count; i++)
            {
                if (GUI.Button(new Rect(0, 150 + (i * 30), 200, 30), Localisation.GetLocalText("remove_hex"), GeneralUI.instance.panelButton))
                {
                    RemoveDefensivePosition(defensivePositions[i]);
                }
            }
            // The add button sits below the last remove button, at 150 + count × 30, and is hidden
            // once there are 15 positions; the current positions are passed to the picker as
            // pre-selected.
            if (defensivePositions.Count < 15 && GUI.Button(new Rect(0, 150 + (i * 30), 42, 46), new GUIContent(GeneralUI.emptyString, "tooltip_add"), GeneralUI.editorUI.settingsPanel.addButton))
            {
                GeneralUI.editorUI.tools.SetHexSelectFunc(delegate (Hex hex)
                {
                    AddDefensivePosition(hex);
                    GeneralUI.editorUI.settingsPanel.Show();
                }, defensivePositions);
                GeneralUI.editorUI.settingsPanel.Hide();
            }
        }
        GUI.EndScrollView();

        return this;
    }
}
