using System.Collections.Generic;
using UnityEngine;

public class TC_UnitVisibility : TriggerCondition
{
	// ints[0] = -9999, ints[1] = unit, ints[2..4] = owner team / alliance / faction, ints[5] = AI team, ints[6] = range, ints[7] = hex,
	// ints[8..10] = viewer team / alliance / faction, ints[11] = visible units needed (-1 = one), ints[12] = specification count, ints[13..] = specifications

	public TC_UnitVisibility(List<int> ints)
	{
		type = TriggerConditionType.UnitVisibility;
		this.ints = ints;
	}

	public override TriggerCondition Clone()
	{
		TC_UnitVisibility clone = new TC_UnitVisibility(new List<int>(ints));
		clone.objective = objective;
		return clone;
	}

	public override bool IsValid(Trigger parent, GameState gameState, bool preCheck)
	{
		List<Alliance> viewers = new List<Alliance>();
		if (ints[8] != -1)
		{
			viewers.AddRange(TeamManager.GetTeamById(App.game, ints[8]).alliances);
		}
		else if (ints[9] != -1)
		{
			viewers.Add(App.game.scenario.GetAllianceById(ints[9]));
		}
		else if (ints[10] != -1)
		{
			viewers.Add(App.game.scenario.GetFactionById(ints[10]).alliance);
		}
		if (viewers.Count == 0)
		{
			return false;
		}
		List<Unit> consideredUnits = new List<Unit>();
		if (ints[1] != -1)
		{
			Unit unit = App.game.scenario.GetUnitById(ints[1], gameState);
			if (unit != null)
			{
				consideredUnits.Add(unit);
			}
		}
		else
		{
			List<Faction> factions = new List<Faction>();
			if (ints[2] != -1)
			{
				foreach (Alliance alliance in TeamManager.GetTeamById(App.game, ints[2]).alliances)
				{
					factions.AddRange(alliance.factions);
				}
			}
			else if (ints[3] != -1)
			{
				factions.AddRange(App.game.scenario.GetAllianceById(ints[3]).factions);
			}
			else if (ints[4] != -1)
			{
				factions.Add(App.game.scenario.GetFactionById(ints[4]));
			}
			else
			{
				factions.AddRange(App.game.scenario.factions);
			}
			Hex center = ints[7] != -1 ? Map.GetHexById(ints[7]) : null;
			foreach (Faction faction in factions)
			{
				foreach (Unit unit in faction.State(gameState).units)
				{
					if (!unit.IsDeployed(gameState))
					{
						continue;
					}
					if (center != null && Map.GetHexDistance(center, unit.State(gameState).hex) > ints[6])
					{
						continue;
					}
					if (ints[5] != -1 && (unit.State(gameState).team == null || unit.State(gameState).team.id != ints[5]))
					{
						continue;
					}
					if (ints[12] > 0)
					{
						bool matches = false;
						for (int i = 0; i < ints[12]; i++)
						{
							if ((ints[13 + i * 2] == 0 && unit.State(gameState).unitType.id == ints[14 + i * 2]) || (ints[13 + i * 2] == 1 && unit.State(gameState).unitType.uClass.id == ints[14 + i * 2]) || (ints[13 + i * 2] == 2 && unit.State(gameState).unitType.category.id == ints[14 + i * 2]))
							{
								matches = true;
								break;
							}
						}
						if (!matches)
						{
							continue;
						}
					}
					consideredUnits.Add(unit);
				}
			}
		}
		int visibleCount = 0;
		foreach (Unit unit in consideredUnits)
		{
			foreach (Alliance viewer in viewers)
			{
				if (unit.IsDeployed(gameState) && unit.faction.alliance.id != viewer.id && unit.State(gameState).visible[viewer.id])
				{
					visibleCount++;
					break;
				}
			}
		}
		int needed = Mathf.Max(1, ints[11]);
		if (objective != null)
		{
			objective.status = visibleCount;
			objective.requirement = needed.ToString();
		}
		return visibleCount >= needed;
	}

	public override void OnMapCropped(int newWidth, int newHeight, int offsetX, int offsetY)
	{
		ints[7] = CropMap.GetHexIdAfterCrops(ints[7], newWidth, newHeight, offsetX, offsetY);
	}

	public override void OnAllianceRemovedFixData(Alliance alliance)
	{
		if (ints[3] == alliance.id)
		{
			ints[3] = -1;
		}
		if (ints[9] == alliance.id)
		{
			ints[9] = -1;
		}
	}

	public override void OnFactionRemoved(Faction faction)
	{
		if (ints[4] == faction.id)
		{
			ints[4] = -1;
		}
		if (ints[10] == faction.id)
		{
			ints[10] = -1;
		}
	}

	public override void OnAITeamRemoved(AITeam team)
	{
		if (ints[5] == team.id)
		{
			ints[5] = -1;
		}
	}

	public override void EditorUI(int posX, int posY, TriggersPanel panel)
	{
		panel.scrollPosCS = GeneralUI.scrollBarDefault.Vertical(posX + 240, posY, 240, 330, 0f, panel.conditionContentHeight, panel.scrollPosCS, 330f, 5f);
		GUI.BeginScrollView(new Rect(posX, posY, 240f, 330f), new Vector2(0f, panel.scrollPosCS), new Rect(0f, 0f, 240f, panel.conditionContentHeight), GUIStyle.none, GUIStyle.none);
		GUI.Label(new Rect(0f, 0f, 240f, 30f), Localisation.GetLocalText("editor_spotter"), GeneralUI.editorUI.settingsPanel.textStyle);
		panel.conditionContentHeight = panel.OwnerSelect(0, 30, this, 8) + 60;
		panel.UnitSelect(0, panel.conditionContentHeight, this, 1);
		panel.conditionContentHeight += 60;
		if (ints[1] == -1)
		{
			GUI.Label(new Rect(0f, panel.conditionContentHeight, 120f, 30f), Localisation.GetLocalText("amount"), GeneralUI.editorUI.settingsPanel.textStyle);
			EditBox.EditIntButton(new Rect(120f, panel.conditionContentHeight, 120f, 24f), ints[11], delegate(int i)
			{
				ints[11] = i;
			});
			panel.conditionContentHeight += 60;
			GUI.Label(new Rect(0f, panel.conditionContentHeight, 240f, 30f), Localisation.GetLocalText("editor_owner"), GeneralUI.editorUI.settingsPanel.textStyle);
			panel.conditionContentHeight += panel.OwnerSelect(0, panel.conditionContentHeight + 30, this, 2) + 60;
			panel.AITeamSelect(0, panel.conditionContentHeight, this, 5);
			panel.conditionContentHeight += 90;
			panel.HexSelect(0, panel.conditionContentHeight, this, 7);
			panel.conditionContentHeight += 30;
			GUI.Label(new Rect(0f, panel.conditionContentHeight, 120f, 30f), Localisation.GetLocalText("editor_distance"), GeneralUI.editorUI.settingsPanel.textStyle);
			EditBox.EditIntButton(new Rect(120f, panel.conditionContentHeight, 120f, 23f), ints[6], delegate(int i)
			{
				ints[6] = i;
			});
			panel.conditionContentHeight += 60;
			GUI.Label(new Rect(0f, panel.conditionContentHeight, 240f, 30f), Localisation.GetLocalText("editor_unit_definition"), GeneralUI.editorUI.settingsPanel.textStyle);
			ints[12] = panel.UnitSpecificationsList(0, panel.conditionContentHeight + 30, this, 13, ints[12]);
			panel.conditionContentHeight += ints[12] * 30 + 60;
		}
		panel.ObjectiveLinkUI(0, panel.conditionContentHeight, this);
		panel.conditionContentHeight += 60;
		GUI.EndScrollView();
	}
}
