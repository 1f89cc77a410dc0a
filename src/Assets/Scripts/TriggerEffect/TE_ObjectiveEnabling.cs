/*
 * Switches a scenario objective on or off when its trigger fires, and lets the editor pick which
 * objective that is. ints holds the alliance id, which of that alliance's two objective lists to
 * browse, the objective id and the target state. Execute uses only the objective id and the state,
 * looking the objective up across the whole scenario. The alliance and list fields are read only
 * by the editor and by OnAllianceRemoved, which resets them to alliance 2 so the browser still
 * points at a valid alliance.
 */
using System.Collections.Generic;
using UnityEngine;

public class TE_ObjectiveEnabling : TriggerEffect
{
    public TE_ObjectiveEnabling(int id, List<int> ints)
    {
        this.id = id;
        this.type = (int)TriggerEffectType.ObjectiveEnabling;

        this.ints = ints;
    }

	public override TriggerEffect Clone()
	{
        TriggerEffect effect = new TE_ObjectiveEnabling(TriggerEffect.GetNextId(), new List<int>(this.ints));
        return effect;
	}

	public override void Execute(Trigger parent)
    {
        Objective objective = App.game.scenario.GetObjectiveById(this.ints[2]);

        if (objective != null)
        {
            // Only a value of 1 activates the objective; any other value deactivates it.
            objective.active = ints[3] == 1;
        }
        else
        {
            // A missing id is only logged, and no objective state changes.
            Debug.Log("Error: Objective ID (" + this.ints[2] + ") in \"Set Objective State\" trigger does not exist");
        }
    }

    /// <summary>
    /// This function is called when an alliance is removed
    /// </summary>
    public override void OnAllianceRemoved(Alliance alliance)
    {
        if (ints[0] == alliance.id)
        {
            // Falls back to alliance 2's first list and its first objective, or -1 if that
            // alliance is missing or has no objectives; the target state in ints[3] is kept.
            ints[0] = 2;
            ints[1] = 0;
            Alliance fallback = App.game.scenario.GetAllianceById(2);
            ints[2] = (fallback != null && fallback.objectives.Count > 0) ? fallback.objectives[0].id : -1;
        }
    }

    public override void EditorUI(int posX, int posY, TriggersPanel panel)
    {
        GUI.Label(new Rect(posX, posY, 240, 30), Localisation.GetLocalText("editor_alliance"), GeneralUI.editorUI.settingsPanel.textStyle);
        panel.AllianceSelection(posX, posY + 30, this, 0, true);

        GUI.Label(new Rect(posX, posY + 90, 120, 30), Localisation.GetLocalText("editor_objective_id"), GeneralUI.editorUI.settingsPanel.textStyle);

        int prev = ints[1];
        ints[1] = GUI.Toolbar(new Rect(posX, posY + 120, 240, 30), ints[1], panel.objectiveTypes, GeneralUI.instance.panelButton);

        // Toolbar index 1 browses objectives2; any other index browses the first list.
        List<Objective> objectives = App.game.scenario.GetAllianceById(ints[0]).objectives;
        if (ints[1] == 1)
        {
            objectives = App.game.scenario.GetAllianceById(ints[0]).objectives2;
        }

        // Switching lists resets the selection to the new list's first objective, or to -1 when
        // that list is empty.
        if (prev != ints[1])
        {
            if (objectives.Count > 0)
            {
                ints[2] = objectives[0].id;
            }
            else
            {
                ints[2] = -1;
            }
        }

        if (objectives.Count > 0)
        {
            if (GUI.Button(new Rect(posX, posY + 150, 30, 30), "<", GeneralUI.instance.panelButton))
            {
                // Walks backwards; finding the current id sets the flag, so the next iteration,
                // one index earlier, is chosen. For ids [5, 7, 9] with 7 selected this picks 5.
                // With 5 selected, the i > 0 check fails, nothing is found and the selection wraps
                // to 9, as it also does when the current id is not in the list.
                bool next = false;
                for (int i = objectives.Count - 1; i >= 0; i--)
                {
                    if (objectives[i].id == ints[2] && i > 0)
                    {
                        next = true;
                        continue;
                    }
                    if (next)
                    {
                        ints[2] = objectives[i].id;
                        break;
                    }
                }

                if (!next)
                {
                    ints[2] = objectives[objectives.Count - 1].id;
                }
            }
            if (GUI.Button(new Rect(posX + 210, posY + 150, 30, 30), ">", GeneralUI.instance.panelButton))
            {
                // Mirrors the backward step: with 9 selected in [5, 7, 9], the last-index check
                // fails and the selection wraps to 5.
                bool next = false;
                for (int i = 0; i < objectives.Count; i++)
                {
                    if (objectives[i].id == ints[2] && i < objectives.Count - 1)
                    {
                        next = true;
                        continue;
                    }
                    if (next)
                    {
                        ints[2] = objectives[i].id;
                        break;
                    }
                }

                if (!next)
                {
                    ints[2] = objectives[0].id;
                }
            }

            Objective objective = App.game.scenario.GetObjectiveById(ints[2]);

            if (objective != null)
            {
                // Objectives without text are shown by their id in brackets.
                if (objective.text != GeneralUI.emptyString)
                    GUI.Label(new Rect(posX + 30, posY + 150, 180, 30), objective.text, GeneralUI.editorUI.settingsPanel.textCenterStyle);
                else
                    GUI.Label(new Rect(posX + 30, posY + 150, 180, 30), "(" + ints[2] + ")", GeneralUI.editorUI.settingsPanel.textCenterStyle);
            }
            else
            {
                GUI.Label(new Rect(posX, posY + 150, 240, 30), Localisation.GetLocalText("-"), GeneralUI.editorUI.settingsPanel.textCenterStyle);
            }
        }
        else
        {
            GUI.Label(new Rect(posX, posY + 150, 240, 30), Localisation.GetLocalText("editor_no_objectives"), GeneralUI.editorUI.settingsPanel.textCenterStyle);
        }

        // The grid index is stored as the state, and Execute treats index 1 as active.
        ints[3] = GUI.SelectionGrid(new Rect(posX, posY + 180, 240, 30), ints[3], panel.enableOrDisable, 2, GeneralUI.instance.panelButton);
    }
}
