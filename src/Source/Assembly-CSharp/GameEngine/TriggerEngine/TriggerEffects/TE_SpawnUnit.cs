using System.Collections.Generic;
using UnityEngine;

public class TE_SpawnUnit : TriggerEffect
{
	// ints[0] = faction, ints[1] = unit type, ints[2] = transport type, ints[3] = hex, ints[4] = AI team, ints[5] = core,
	// ints[6] = facing, ints[7] = strength (10 = full), ints[8] = entrenchment, ints[9] = unit id (-1 = next free), ints[10] = efficiency, ints[11] = experience

	public TE_SpawnUnit(int id, List<int> ints)
	{
		this.id = id;
		type = TriggerEffectType.SpawnUnit;
		this.ints = ints;
		ignoreAITurn = true;
	}

	public override TriggerEffect Clone()
	{
		return new TE_SpawnUnit(GetNextId(), new List<int>(ints));
	}

	public override void Execute(Trigger parent)
	{
		GameState state = App.game.actualGameState;
		Faction faction = App.game.scenario.GetFactionById(ints[0]);
		UnitType unitType = App.GetUnitTypeById(ints[1]);
		if (faction == null || unitType == null || ints[3] == -1)
		{
			return;
		}
		Hex hex = Map.GetHexById(ints[3]);
		if (hex.State(state).units[unitType.field] != null)
		{
			Hex[] neighboursArray = hex.GetNeighboursArray();
			bool isWater = hex.GetTerrainType().IsUnfrozenWater(state);
			hex = null;
			for (int i = 0; i < neighboursArray.Length; i++)
			{
				if (neighboursArray[i] != null && neighboursArray[i].State(state).units[unitType.field] == null && neighboursArray[i].GetTerrainType().IsUnfrozenWater(state) == isWater)
				{
					hex = neighboursArray[i];
					break;
				}
			}
		}
		if (hex == null)
		{
			return;
		}
		int unitId = -1;
		if (ints[9] != -1 && App.game.scenario.GetUnitById(ints[9], state) == null)
		{
			unitId = ints[9];
		}
		Unit unit = App.game.CreateUnit(unitId, faction, unitType, App.GetUnitTypeById(ints[2]), hex, 0, ints[6], ints[5], state, false);
		unit.SetState(state).strength = ints[7] * 10;
		unit.ApplyStrengthDifficultyMod(state);
		unit.SetState(state).efficiency = ints[10];
		unit.SetState(state).experience = ints[11];
		if (ints[8] > 0 && !unitType.noEntrench)
		{
			hex.SetState(state).entrenchment = ints[8];
		}
		if (ints[4] != -1)
		{
			AITeam team = AI.GetAiTeamById(ints[4]);
			if (team != null)
			{
				team.AddUnit(unit);
			}
		}
		if (Localisation.scenarioDict.ContainsKey("spawn_name_" + id))
		{
			unit.history.customName = Localisation.GetLocalScenarioText("spawn_name_" + id);
		}
		if (!state.IsSimulated())
		{
			GeneralUI.gameUI.OnUnitStatsChange(unit);
		}
	}

	public override void OnMapCropped(int newWidth, int newHeight, int offsetX, int offsetY)
	{
		ints[3] = CropMap.GetHexIdAfterCrops(ints[3], newWidth, newHeight, offsetX, offsetY);
	}

	public override void OnFactionRemoved(Faction faction)
	{
		if (ints[0] == faction.id)
		{
			ints[0] = App.game.scenario.GetFactionByType(App.noMansLand).id;
		}
	}

	public override void OnAITeamRemoved(AITeam team)
	{
		if (ints[4] == team.id)
		{
			ints[4] = -1;
		}
	}

	public override void EditorUI(int posX, int posY, TriggersPanel panel)
	{
		panel.scrollPosES = GeneralUI.scrollBarDefault.Vertical(posX + 240, posY, 240, 330, 0f, panel.effectContentHeight, panel.scrollPosES, 330f, 5f);
		GUI.BeginScrollView(new Rect(posX, posY, 240f, 330f), new Vector2(0f, panel.scrollPosES), new Rect(0f, 0f, 240f, panel.effectContentHeight), GUIStyle.none, GUIStyle.none);
		GUI.Label(new Rect(0f, 0f, 240f, 30f), Localisation.GetLocalText("editor_faction"), GeneralUI.editorUI.settingsPanel.textStyle);
		panel.effectContentHeight = panel.FactionSelect(0, 30, this, 0) + 60;
		GUI.Label(new Rect(0f, panel.effectContentHeight, 240f, 30f), Localisation.GetLocalText("editor_unit_type"), GeneralUI.editorUI.settingsPanel.textStyle);
		panel.UnitTypeSelect(0, panel.effectContentHeight + 30, this, 1);
		panel.effectContentHeight += 60;
		GUI.Label(new Rect(0f, panel.effectContentHeight, 240f, 30f), Localisation.GetLocalText("editor_unit_name"), GeneralUI.editorUI.settingsPanel.textStyle);
		string name = GUI.TextField(new Rect(0f, panel.effectContentHeight + 30, 240f, 20f), Localisation.GetLocalScenarioText("spawn_name_" + id), GeneralUI.instance.editStyle);
		if (name != GeneralUI.emptyString && name != "spawn_name_" + id)
		{
			Localisation.SetScenarioText("spawn_name_" + id, name);
		}
		panel.effectContentHeight += 60;
		panel.HexSelect(0, panel.effectContentHeight, this, 3);
		panel.effectContentHeight += 30;
		GUI.Label(new Rect(0f, panel.effectContentHeight, 120f, 30f), Localisation.GetLocalText("facing"), GeneralUI.editorUI.settingsPanel.textStyle);
		ints[6] = GUI.SelectionGrid(new Rect(0f, panel.effectContentHeight + 30, 240f, 30f), ints[6], panel.facings, 2, GeneralUI.instance.panelButton);
		panel.effectContentHeight += 60;
		GUI.Label(new Rect(0f, panel.effectContentHeight, 180f, 30f), Localisation.GetLocalText("unit_strength"), GeneralUI.editorUI.settingsPanel.textStyle);
		EditBox.EditIntButton(new Rect(180f, panel.effectContentHeight + 5, 60f, 20f), ints[7], delegate(int i)
		{
			ints[7] = Mathf.Max(1, i);
		});
		GUI.Label(new Rect(0f, panel.effectContentHeight + 30, 180f, 30f), Localisation.GetLocalText("unit_experience"), GeneralUI.editorUI.settingsPanel.textStyle);
		EditBox.EditIntButton(new Rect(180f, panel.effectContentHeight + 35, 60f, 20f), ints[11], delegate(int i)
		{
			ints[11] = Mathf.Max(0, i);
		});
		GUI.Label(new Rect(0f, panel.effectContentHeight + 60, 180f, 30f), Localisation.GetLocalText("unit_entrenchment"), GeneralUI.editorUI.settingsPanel.textStyle);
		EditBox.EditIntButton(new Rect(180f, panel.effectContentHeight + 65, 60f, 20f), ints[8], delegate(int i)
		{
			ints[8] = Mathf.Max(0, Mathf.Min(10, i));
		});
		panel.effectContentHeight += 90;
		panel.AITeamSelect(0, panel.effectContentHeight, this, 4);
		panel.effectContentHeight += 90;
		GUI.EndScrollView();
	}
}
