/*
 * Trigger effect that adds a fixed amount of one kind of command points to a faction. ints[0] is
 * the faction id, ints[1] the index into that faction's command array and ints[2] the signed
 * amount. Execute changes the live game state and then passes the same amount to the game UI.
 * OnFactionRemoved moves the effect to the no-man's-land faction, so the stored id keeps pointing
 * at a faction that exists.
 */
using System.Collections.Generic;
using UnityEngine;

public class TE_CommandPoints : TriggerEffect
{
	public TE_CommandPoints(int id, List<int> ints)
	{
		this.id = id;
		type = TriggerEffectType.CommandPoints;
		this.ints = ints;
	}

	public override TriggerEffect Clone()
	{
		return new TE_CommandPoints(GetNextId(), new List<int>(ints));
	}

	public override void Execute(Trigger parent)
	{
		GameState state = App.game.actualGameState;
		Faction faction = App.game.scenario.GetFactionById(ints[0]);
		// A negative ints[2] removes points. Example: 5 points with an amount of -2 leaves 3.
		faction.State(state).command[ints[1]] += ints[2];
		GeneralUI.gameUI.OnCommandPointsChange(faction, ints[2]);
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
		panel.scrollPosES = GeneralUI.scrollBarDefault.Vertical(posX + 240, posY, 240, 330, 0f, (float)panel.effectContentHeight, panel.scrollPosES, 330f, 5f);
		GUI.BeginScrollView(new Rect((float)posX, (float)posY, 240f, 330f), new Vector2(0f, panel.scrollPosES), new Rect(0f, 0f, 240f, (float)panel.effectContentHeight), GUIStyle.none, GUIStyle.none);
		GUI.Label(new Rect(0f, 0f, 240f, 30f), Localisation.GetLocalText("editor_faction"), GeneralUI.editorUI.settingsPanel.textStyle);
		// FactionSelect returns the y position below its controls, and that value starts the
		// running layout cursor. The final total sizes the scroll content on the next frame,
		// because BeginScrollView above used the previous frame's value.
		panel.effectContentHeight = panel.FactionSelect(0, 30, this, 0) + 60;
		ints[1] = GUI.SelectionGrid(new Rect(0f, (float)panel.effectContentHeight, 240f, 30f), ints[1], panel.CPTypes, 3, GeneralUI.instance.panelButton);
		panel.effectContentHeight += 60;
		GUI.Label(new Rect(0f, (float)panel.effectContentHeight, 120f, 30f), Localisation.GetLocalText("editor_value"), GeneralUI.editorUI.settingsPanel.textStyle);
		EditBox.EditIntButton(new Rect(120f, (float)panel.effectContentHeight, 120f, 20f), ints[2], delegate(int i)
		{
			ints[2] = i;
		});
		panel.effectContentHeight += 30;
		GUI.EndScrollView();
	}
}
