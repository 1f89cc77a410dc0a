using System.Collections.Generic;
using UnityEngine;

public class TC_CampaignVariable : TriggerCondition
{
	public TC_CampaignVariable(List<int> ints, List<string> strings)
	{
		type = TriggerConditionType.CampaignVariable;
		this.ints = ints;
		this.strings = strings;
	}

	public override TriggerCondition Clone()
	{
		TC_CampaignVariable clone = new TC_CampaignVariable(new List<int>(ints), new List<string>(strings));
		clone.objective = objective;
		return clone;
	}

	public override bool IsValid(Trigger parent, GameState gameState, bool preCheck)
	{
		int value = App.game.scenario.GetVariableCampaign(strings[0]);
		if (objective != null)
		{
			objective.status = value;
			objective.requirement = ints[1].ToString();
		}
		if (ints[0] == 0)
		{
			return value == ints[1];
		}
		if (ints[0] == 1)
		{
			return value < ints[1];
		}
		if (ints[0] == 2)
		{
			return value > ints[1];
		}
		return value != ints[1];
	}

	public override void EditorUI(int posX, int posY, TriggersPanel panel)
	{
		GUI.Label(new Rect(posX, posY, 240f, 30f), Localisation.GetLocalText("editor_variable_name"), GeneralUI.editorUI.settingsPanel.textStyle);
		EditBox.EditStringButton(new Rect(posX, posY + 30, 240f, 24f), strings[0], delegate(string s)
		{
			strings[0] = s;
		});
		GUI.Label(new Rect(posX, posY + 60, 240f, 30f), Localisation.GetLocalText("editor_variable_value"), GeneralUI.editorUI.settingsPanel.textStyle);
		panel.Comparison(this, posX, posY + 90, 0);
		EditBox.EditIntButton(new Rect(posX + 40, posY + 90, 200f, 24f), ints[1], delegate(int i)
		{
			ints[1] = i;
		});
		panel.ObjectiveLinkUI(posX, posY + 150, this);
	}
}
