/*
 * Trigger condition that passes when a chosen hex counts as seen, either by one unit's line of
 * sight or by a group of alliances. The ints list holds the settings: [0] hex id, [1] team index,
 * [2] alliance id, [3] unit id or on/off flag, [4] mode switch, with -1 meaning unset. The editor
 * UI writes these values and the map and alliance hooks keep them valid.
 */
using System.Collections.Generic;
using UnityEngine;

public class TC_HexVisibility : TriggerCondition
{
	public TC_HexVisibility(List<int> ints)
	{
		type = 3;
		this.ints = ints;
	}

	public override TriggerCondition Clone()
	{
		// The list is copied so that edits to the clone do not reach this condition.
		TC_HexVisibility tC_HexVisibility = new TC_HexVisibility(new List<int>(ints));
		tC_HexVisibility.objective = objective;
		return tC_HexVisibility;
	}

	public override bool IsValid(Trigger parent, GameState gameState, bool preCheck)
	{
		// An unset hex always fails the check.
		if (ints[0] == -1)
			return false;
		Hex hexById = Map.GetHexById(ints[0]);
		if (ints[4] != -1)
		{
			Unit unitById = App.game.scenario.GetUnitById(ints[3], gameState);
			// Range check against line of sight, e.g. distance 4 with line of sight 5 passes and
			// distance 6 fails.
			if (Map.GetHexDistance(hexById, unitById.State(gameState).hex) > unitById.State(gameState).unitType.GetLOS(gameState))
			{
				return false;
			}
		}
		else
		{
			List<Alliance> list = new List<Alliance>();
			if (ints[1] != -1)
			{
				// The team's alliances are copied so that adding [2] below does not change the
				// team itself.
				list = new List<Alliance>(App.game.scenario.teams[ints[1]].alliances);
			}
			if (ints[2] != -1)
			{
				list.Add(App.game.scenario.GetAllianceById(ints[2]));
			}
			if (ints[3] != -1)
			{
				foreach (Alliance item in list)
				{
					foreach (Faction faction in item.factions)
					{
						foreach (Unit unit in faction.State(gameState).units)
						{
							if (Map.GetHexDistance(hexById, unit.State(gameState).hex) <= unit.State(gameState).unitType.GetLOS(gameState))
							{
								return true;
							}
						}
					}
				}
				// None of the gathered units is in range.
				return false;
			}
			else if (list.Count == 0 || !hexById.State(gameState).IsVisible(list[0]))
			{
				return false;
			}
		}
		return true;
	}

	public override void OnMapCropped(int newWidth, int newHeight, int offsetX, int offsetY)
	{
		// The hex id is remapped so it points at the same ground after the crop.
		ints[0] = CropMap.GetHexIdAfterCrops(ints[0], newWidth, newHeight, offsetX, offsetY);
	}

	public override void OnAllianceRemovedFixData(Alliance alliance)
	{
		if (ints[2] == alliance.id)
		{
			ints[2] = -1;
		}
	}

	public override void EditorUI(int posX, int posY, TriggersPanel panel)
	{
		panel.scrollPosCS = GeneralUI.scrollBarDefault.Vertical(posX + 240, posY, 240, 330, 0f, panel.conditionContentHeight, panel.scrollPosCS, 330f, 5f);
		GUI.BeginScrollView(new Rect(posX, posY, 240f, 330f), new Vector2(0f, panel.scrollPosCS), new Rect(0f, 0f, 240f, panel.conditionContentHeight), GUIStyle.none, GUIStyle.none);
		if (GUI.Button(new Rect(0f, 0f, 240f, 30f), Localisation.GetLocalText("target_hex"), GeneralUI.instance.panelButton))
		{
			GeneralUI.editorUI.settingsPanel.Hide();
			List<Hex> selectedHexes = new List<Hex>();
			if (ints[0] != -1)
			{
				selectedHexes.Add(Map.GetHexById(ints[0]));
			}
			GeneralUI.editorUI.tools.SetHexSelectFunc(delegate(Hex hex)
			{
				// Picking a hex stores it and brings back the settings panel hidden above.
				ints[0] = hex.id;
				GeneralUI.editorUI.settingsPanel.Show();
			}, selectedHexes);
		}
		panel.conditionContentHeight = 60;
		// The 60 covers the target button, and the owner picker's height is added to it.
		panel.conditionContentHeight += panel.OwnerSelect(0, 60, this, 2, hasInvert: false, 1);
		GUI.EndScrollView();
	}
}
