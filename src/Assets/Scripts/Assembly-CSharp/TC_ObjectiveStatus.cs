/*
 * Tests the state of one objective belonging to an alliance, and provides an editor to pick the
 * alliance, objective list, objective index and wanted status. ints[0] is the alliance id, and
 * ints[1] chooses objectives (0) or objectives2 (any other value). ints[2] is the index into that
 * list, and ints[3] is the status: 0 still open, 1 completed, 2 failed. EditorUI keeps ints[2]
 * inside the chosen list's range so IsValid normally finds the objective.
 */
using System.Collections.Generic;
using UnityEngine;

public class TC_ObjectiveStatus : TriggerCondition
{
	public TC_ObjectiveStatus(List<int> ints)
	{
		type = 22;
		this.ints = ints;
	}

	public override TriggerCondition Clone()
	{
		TC_ObjectiveStatus tC_ObjectiveStatus = new TC_ObjectiveStatus(new List<int>(ints));
		tC_ObjectiveStatus.objective = objective;
		return tC_ObjectiveStatus;
	}

	public override bool IsValid(Trigger parent, GameState gameState, bool preCheck)
	{
		Alliance allianceById = App.game.scenario.GetAllianceById(ints[0]);
		if (ints[1] == 0)
		{
			// A negative or out-of-range index skips all checks, so the condition is true.
			if (ints[2] >= 0 && allianceById.objectives.Count > ints[2])
			{
				// Status 0 means neither completed nor failed, so the condition fails as soon as
				// the objective is resolved either way.
				if (ints[3] == 0 && (allianceById.objectives[ints[2]].completed || allianceById.objectives[ints[2]].failed))
				{
					return false;
				}
				if (ints[3] == 1 && !allianceById.objectives[ints[2]].completed)
				{
					return false;
				}
				if (ints[3] == 2 && !allianceById.objectives[ints[2]].failed)
				{
					return false;
				}
			}
		}
		else if (ints[2] >= 0 && allianceById.objectives2.Count > ints[2])
		{
			if (ints[3] == 0 && (allianceById.objectives2[ints[2]].completed || allianceById.objectives2[ints[2]].failed))
			{
				return false;
			}
			if (ints[3] == 1 && !allianceById.objectives2[ints[2]].completed)
			{
				return false;
			}
			if (ints[3] == 2 && !allianceById.objectives2[ints[2]].failed)
			{
				return false;
			}
		}
		return true;
	}

	public override void EditorUI(int posX, int posY, TriggersPanel panel)
	{
		GUI.Label(new Rect(posX, posY, 240f, 30f), Localisation.GetLocalText("editor_alliance"), GeneralUI.editorUI.settingsPanel.textStyle);
		panel.AllianceSelection(posX, posY + 30, this, 0, setAlliance: true);
		GUI.Label(new Rect(posX, posY + 90, 120f, 30f), Localisation.GetLocalText("editor_objective_id"), GeneralUI.editorUI.settingsPanel.textStyle);
		ints[1] = GUI.Toolbar(new Rect(posX, posY + 120, 240f, 23f), ints[1], panel.objectiveTypes, GeneralUI.instance.panelButton);
		List<Objective> list = App.game.scenario.GetAllianceById(ints[0]).objectives;
		if (ints[1] == 1)
		{
			list = App.game.scenario.GetAllianceById(ints[0]).objectives2;
		}
		// The index is clamped whenever the list changes. On an empty list it becomes count - 1 =
		// -1, which shows the "no objectives" label.
		int count = list.Count;
		if (ints[2] >= count)
		{
			ints[2] = count - 1;
		}
		else if (ints[2] == -1 && count > 0)
		{
			ints[2] = 0;
		}
		if (ints[2] != -1)
		{
			if (GUI.Button(new Rect(posX, posY + 150, 30f, 30f), "<", GeneralUI.instance.panelButton))
			{
				// The arrows wrap around. With 3 objectives, "<" at index 0 goes to 2, and ">" at
				// index 2 goes to 0.
				ints[2]--;
				if (ints[2] < 0)
				{
					ints[2] = count - 1;
				}
			}
			if (GUI.Button(new Rect(posX + 210, posY + 150, 30f, 30f), ">", GeneralUI.instance.panelButton))
			{
				ints[2]++;
				if (ints[2] >= count)
				{
					ints[2] = 0;
				}
			}
			// Objectives with empty text are shown by their index in parentheses, for example
			// "(2)".
			if (list[ints[2]].text != string.Empty)
			{
				GUI.Label(new Rect(posX + 30, posY + 150, 180f, 30f), list[ints[2]].text, GeneralUI.editorUI.settingsPanel.textCenterStyle);
			}
			else
			{
				GUI.Label(new Rect(posX + 30, posY + 150, 180f, 30f), "(" + ints[2] + ")", GeneralUI.editorUI.settingsPanel.textCenterStyle);
			}
		}
		else
		{
			GUI.Label(new Rect(posX, posY + 150, 240f, 30f), Localisation.GetLocalText("editor_no_objectives"), GeneralUI.editorUI.settingsPanel.textCenterStyle);
		}
		ints[3] = GUI.SelectionGrid(new Rect(posX, posY + 180, 240f, 30f), ints[3], panel.objectiveStatus, 3, GeneralUI.instance.panelButton);
	}
}
