using System.Collections.Generic;
using UnityEngine;

public class TE_SpecialisationPoints : TriggerEffect
{
	// ints[0] = faction, ints[1] = points added (negative removes)

	public TE_SpecialisationPoints(int id, List<int> ints)
	{
		this.id = id;
		type = TriggerEffectType.SpecialisationPoints;
		this.ints = ints;
	}

	public override TriggerEffect Clone()
	{
		return new TE_SpecialisationPoints(GetNextId(), new List<int>(ints));
	}

	public override void Execute(Trigger parent)
	{
		Faction faction = App.game.scenario.GetFactionById(ints[0]);
		if (faction != null)
		{
			faction.specialisationPoints += ints[1];
		}
	}

	public override void OnFactionRemoved(Faction faction)
	{
		if (ints[0] == faction.id)
		{
			ints[0] = App.game.scenario.GetFactionByType(App.noMansLand).id;
		}
	}

	public override void EditorUI(int posX, int posY, TriggersPanel panel)
	{
		panel.scrollPosES = GeneralUI.scrollBarDefault.Vertical(posX + 240, posY, 240, 330, 0f, panel.effectContentHeight, panel.scrollPosES, 330f, 5f);
		GUI.BeginScrollView(new Rect(posX, posY, 240f, 330f), new Vector2(0f, panel.scrollPosES), new Rect(0f, 0f, 240f, panel.effectContentHeight), GUIStyle.none, GUIStyle.none);
		GUI.Label(new Rect(0f, 0f, 240f, 30f), Localisation.GetLocalText("editor_faction"), GeneralUI.editorUI.settingsPanel.textStyle);
		panel.effectContentHeight = panel.FactionSelect(0, 30, this, 0) + 60;
		GUI.Label(new Rect(0f, panel.effectContentHeight, 120f, 30f), Localisation.GetLocalText("editor_value"), GeneralUI.editorUI.settingsPanel.textStyle);
		EditBox.EditIntButton(new Rect(120f, panel.effectContentHeight, 120f, 20f), ints[1], delegate(int i)
		{
			ints[1] = i;
		});
		panel.effectContentHeight += 30;
		GUI.EndScrollView();
	}
}
