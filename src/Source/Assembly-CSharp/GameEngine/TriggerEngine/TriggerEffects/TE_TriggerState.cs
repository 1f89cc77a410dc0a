using System.Collections.Generic;
using UnityEngine;

public class TE_TriggerState : TriggerEffect
{
	// ints[0] = trigger, ints[1] = 1 active / 0 inactive

	public TE_TriggerState(int id, List<int> ints)
	{
		this.id = id;
		type = TriggerEffectType.TriggerState;
		this.ints = ints;
	}

	public override TriggerEffect Clone()
	{
		return new TE_TriggerState(GetNextId(), new List<int>(ints));
	}

	public override void Execute(Trigger parent)
	{
		Trigger trigger = GameTriggers.GetTriggerById(ints[0]);
		if (trigger != null)
		{
			trigger.active = ints[1] == 1;
		}
	}

	public override void EditorUI(int posX, int posY, TriggersPanel panel)
	{
		GUI.Label(new Rect(posX, posY, 240f, 30f), Localisation.GetLocalText("editor_trigger"), GeneralUI.editorUI.settingsPanel.textStyle);
		panel.TriggerSelect(posX, posY + 30, this, 0);
		panel.CheckBox(posX, posY + 60, this, 1, Localisation.GetLocalText("editor_enabled"));
	}
}
