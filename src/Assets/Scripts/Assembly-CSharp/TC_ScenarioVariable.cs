/*
 * Evaluates a trigger condition that compares a named scenario variable with either a fixed number
 * or a second named variable, and draws its editor controls. ints[0] picks the comparison, ints[1]
 * holds the fixed number, strings[0] names the variable and an optional strings[1] names the
 * variable to compare against. IsValid also writes the current value and the target into a linked
 * objective for display. The editor keeps strings at one or two entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class TC_ScenarioVariable : TriggerCondition
{
	public TC_ScenarioVariable(List<int> ints, List<string> strings)
	{
		type = 13;
		this.ints = ints;
		this.strings = strings;
	}

	public override TriggerCondition Clone()
	{
		// The lists are copied so edits to the clone leave this condition untouched, while the
		// objective reference is shared.
		TC_ScenarioVariable tC_ScenarioVariable = new TC_ScenarioVariable(new List<int>(ints), new List<string>(strings));
		tC_ScenarioVariable.objective = objective;
		return tC_ScenarioVariable;
	}

	public override bool IsValid(Trigger parent, GameState gameState, bool preCheck)
	{
		int num = ints[1];
		// A second variable name replaces the fixed number entirely.
		if (strings.Count == 2)
		{
			num = App.game.scenario.GetVariableScenario(strings[1]);
		}
		if (objective != null)
		{
			objective.status = App.game.scenario.GetVariableScenario(strings[0]);
			// The requirement shows the nearest value that passes: for less-than with 5 the target
			// reads 4, and for greater-than with 5 it reads 6.
			if (ints[0] == 0)
			{
				// An equality test against a fixed 0 shows an empty target.
				if (num == 0 && strings.Count != 2)
				{
					objective.requirement = GeneralUI.emptyString;
				}
				else
				{
					objective.requirement = num.ToString();
				}
			}
			else if (ints[0] == 1)
			{
				objective.requirement = (num - 1).ToString();
			}
			else if (ints[0] == 2)
			{
				objective.requirement = (num + 1).ToString();
			}
			else
			{
				objective.requirement = num.ToString();
			}
		}
		// Mode 0 needs equality, 1 needs less than, 2 needs greater than and 3 needs inequality;
		// any other mode passes.
		if (ints[0] == 0)
		{
			if (App.game.scenario.GetVariableScenario(strings[0]) != num)
			{
				return false;
			}
		}
		else if (ints[0] == 1)
		{
			if (App.game.scenario.GetVariableScenario(strings[0]) >= num)
			{
				return false;
			}
		}
		else if (ints[0] == 2)
		{
			if (App.game.scenario.GetVariableScenario(strings[0]) <= num)
			{
				return false;
			}
		}
		else if (ints[0] == 3 && App.game.scenario.GetVariableScenario(strings[0]) == num)
		{
			return false;
		}
		return true;
	}

	public override void EditorUI(int posX, int posY, TriggersPanel panel)
	{
		GUI.Label(new Rect(posX, posY, 240f, 30f), Localisation.GetLocalText("editor_variable_name"), GeneralUI.editorUI.settingsPanel.textStyle);
		EditBox.EditStringButton(new Rect(posX, posY + 30, 240f, 24f), strings[0], delegate(string s)
		{
			strings[0] = s;
		});
		GUI.Label(new Rect(posX, posY + 60, 240f, 30f), Localisation.GetLocalText("editor_variable_value"), GeneralUI.editorUI.settingsPanel.textStyle);
		// Each click advances the mode one step, wrapping from not-equal back to equal; the button
		// label is the current operator.
		switch (ints[0])
		{
		case 0:
			if (GUI.Button(new Rect(posX, posY + 90, 30f, 23f), "=", GeneralUI.instance.panelButton))
			{
				ints[0] = 1;
			}
			break;
		case 1:
			if (GUI.Button(new Rect(posX, posY + 90, 30f, 23f), "<", GeneralUI.instance.panelButton))
			{
				ints[0] = 2;
			}
			break;
		case 2:
			if (GUI.Button(new Rect(posX, posY + 90, 30f, 23f), ">", GeneralUI.instance.panelButton))
			{
				ints[0] = 3;
			}
			break;
		case 3:
			if (GUI.Button(new Rect(posX, posY + 90, 30f, 23f), "≠", GeneralUI.instance.panelButton))
			{
				ints[0] = 0;
			}
			break;
		}
		// The fixed number can only be edited while no second variable is named.
		if (strings.Count == 1)
		{
			EditBox.EditIntButton(new Rect(posX + 40, posY + 90, 50f, 24f), ints[1], delegate(int i)
			{
				ints[1] = i;
			});
		}
		GUI.Label(new Rect(posX, posY + 120, 120f, 30f), Localisation.GetLocalText("editor_variable_name"), GeneralUI.editorUI.settingsPanel.textStyle);
		string text = GeneralUI.emptyString;
		if (strings.Count == 2)
		{
			text = strings[1];
		}
		EditBox.EditStringButton(new Rect(posX + 120, posY + 120, 120f, 24f), text, delegate(string s)
		{
			// A non-empty entry adds or replaces the second name; clearing it removes the entry,
			// so the fixed number applies again.
			if (s != GeneralUI.emptyString)
			{
				if (strings.Count == 1)
				{
					strings.Add(s);
				}
				else
				{
					strings[1] = s;
				}
			}
			else if (strings.Count == 2)
			{
				strings.RemoveAt(1);
			}
		});
		panel.ObjectiveLinkUI(posX, posY + 210, this);
	}
}
