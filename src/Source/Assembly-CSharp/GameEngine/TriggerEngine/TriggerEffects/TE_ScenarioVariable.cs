using System.Collections.Generic;
using UnityEngine;

public class TE_ScenarioVariable : TriggerEffect
{
	public TE_ScenarioVariable(int id, List<int> ints, List<string> strings)
	{
		this.id = id;
		type = TriggerEffectType.ScenarioVariable;
		this.ints = ints;
		this.strings = strings;
	}

	public override TriggerEffect Clone()
	{
		return new TE_ScenarioVariable(GetNextId(), new List<int>(ints), new List<string>(strings));
	}

	public override void Execute(Trigger parent)
	{
		int var = App.game.scenario.GetVariableScenario(strings[0]);
		if (ints[1] == 0)
		{
			App.game.scenario.SetScenarioVariable(strings[0], ints[0]);
		}
		else if (ints[1] == 1)
		{
			App.game.scenario.SetScenarioVariable(strings[0], var + ints[0]);
		}
		else if (ints[1] == 2)
		{
			App.game.scenario.SetScenarioVariable(strings[0], var - ints[0]);
		}
		else if (ints[1] == 3)
		{
			App.game.scenario.SetScenarioVariable(strings[0], var * ints[0]);
		}
		else if (ints[1] == 4)
		{
			App.game.scenario.SetScenarioVariable(strings[0], var / ints[0]);
		}
	}

	public override void EditorUI(int posX, int posY, TriggersPanel panel)
	{
		string[] operands = new string[5] { "=", "+", "-", "x", "/" };
		GUI.Label(new Rect(posX, posY, 240f, 30f), Localisation.GetLocalText("editor_variable_name"), GeneralUI.editorUI.settingsPanel.textStyle);
		EditBox.EditStringButton(new Rect(posX, posY + 30, 240f, 24f), strings[0], delegate(string s)
		{
			strings[0] = s;
		});
		GUI.Label(new Rect(posX, posY + 60, 240f, 30f), Localisation.GetLocalText("editor_variable_value"), GeneralUI.editorUI.settingsPanel.textStyle);
		if (GUI.Button(new Rect(posX, posY + 90, 24f, 24f), operands[ints[1]], GeneralUI.instance.panelButton))
		{
			ints[1] = (ints[1] + 1) % operands.Length;
		}
		EditBox.EditIntButton(new Rect(posX + 30, posY + 90, 210f, 24f), ints[0], delegate(int i)
		{
			ints[0] = i;
		});
	}
}
