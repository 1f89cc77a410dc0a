using System.Collections.Generic;
using UnityEngine;

public class TE_RevealArea : TriggerEffect
{
	// ints[0] = hex, ints[1] = range, ints[2] = alliance, ints[3] = 1 keep visible / 0 reveal, ints[4] = unit as centre

	public TE_RevealArea(int id, List<int> ints)
	{
		this.id = id;
		type = TriggerEffectType.RevealArea;
		this.ints = ints;
	}

	public override TriggerEffect Clone()
	{
		return new TE_RevealArea(GetNextId(), new List<int>(ints));
	}

	public override void Execute(Trigger parent)
	{
		GameState state = App.game.actualGameState;
		Alliance alliance = App.game.scenario.GetAllianceById(ints[2]);
		Hex center = null;
		if (ints[4] != -1)
		{
			Unit unit = App.game.scenario.GetUnitById(ints[4], state);
			if (unit != null && unit.IsDeployed(state))
			{
				center = unit.State(state).hex;
			}
		}
		else if (ints[0] != -1)
		{
			center = Map.GetHexById(ints[0]);
		}
		if (center == null || alliance == null)
		{
			return;
		}
		foreach (Hex hex in Map.GetHexesInRange(center, ints[1]))
		{
			if (ints[3] == 1)
			{
				GameLOS.VisibilityIncrease(hex, alliance, state);
			}
			else
			{
				GameLOS.RevealHex(hex, alliance, state);
			}
			if (!state.IsSimulated())
			{
				GeneralUI.gameUI.minimap.UpdateHex(hex);
			}
		}
	}

	public override void OnMapCropped(int newWidth, int newHeight, int offsetX, int offsetY)
	{
		ints[0] = CropMap.GetHexIdAfterCrops(ints[0], newWidth, newHeight, offsetX, offsetY);
	}

	public override void OnAllianceRemoved(Alliance alliance)
	{
		if (ints[2] == alliance.id)
		{
			ints[2] = App.game.scenario.alliances[0].id;
		}
	}

	public override void EditorUI(int posX, int posY, TriggersPanel panel)
	{
		panel.HexSelect(posX, posY, this, 0);
		panel.UnitSelect(posX, posY + 30, this, 4);
		GUI.Label(new Rect(posX, posY + 90, 120f, 30f), Localisation.GetLocalText("editor_distance"), GeneralUI.editorUI.settingsPanel.textStyle);
		EditBox.EditIntButton(new Rect(posX + 120, posY + 90, 120f, 23f), ints[1], delegate(int i)
		{
			ints[1] = Mathf.Max(0, i);
		});
		GUI.Label(new Rect(posX, posY + 120, 240f, 30f), Localisation.GetLocalText("editor_alliance"), GeneralUI.editorUI.settingsPanel.textStyle);
		panel.AllianceSelection(posX, posY + 150, this, 2, true);
		panel.CheckBox(posX, posY + 180, this, 3, Localisation.GetLocalText("editor_keep_visible"));
	}
}
