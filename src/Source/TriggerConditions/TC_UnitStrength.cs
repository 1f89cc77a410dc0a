using System.Collections.Generic;
using UnityEngine;

public class TC_UnitStrength : TriggerCondition
{
	// ints[0] = unit, ints[1] = team, ints[2] = alliance, ints[3] = faction, ints[4] = AI team, ints[5] = comparison,
	// ints[6] = average strength, ints[7] = 1 include destroyed units, ints[8] = specification count, ints[9..] = specifications

	public TC_UnitStrength(List<int> ints)
	{
		type = TriggerConditionType.UnitStrength;
		this.ints = ints;
	}

	public override TriggerCondition Clone()
	{
		TC_UnitStrength clone = new TC_UnitStrength(new List<int>(ints));
		clone.objective = objective;
		return clone;
	}

	public override bool IsValid(Trigger parent, GameState gameState, bool preCheck)
	{
		List<Unit> consideredUnits = new List<Unit>();
		if (ints[0] != -1)
		{
			Unit unit = App.game.scenario.GetUnitById(ints[0], gameState);
			if (unit == null)
			{
				return false;
			}
			consideredUnits.Add(unit);
		}
		else
		{
			List<Faction> factions = new List<Faction>();
			if (ints[1] != -1)
			{
				foreach (Alliance alliance in TeamManager.GetTeamById(App.game, ints[1]).alliances)
				{
					factions.AddRange(alliance.factions);
				}
			}
			else if (ints[2] != -1)
			{
				factions.AddRange(App.game.scenario.GetAllianceById(ints[2]).factions);
			}
			else if (ints[3] != -1)
			{
				factions.Add(App.game.scenario.GetFactionById(ints[3]));
			}
			else
			{
				factions.AddRange(App.game.scenario.factions);
			}
			foreach (Faction faction in factions)
			{
				foreach (Unit unit in faction.State(gameState).units)
				{
					if (!unit.IsDeployed(gameState) && !(ints[7] == 1 && unit.IsDead(gameState)))
					{
						continue;
					}
					if (ints[4] != -1 && (unit.State(gameState).team == null || unit.State(gameState).team.id != ints[4]))
					{
						continue;
					}
					if (ints[8] > 0)
					{
						bool matches = false;
						for (int i = 0; i < ints[8]; i++)
						{
							if ((ints[9 + i * 2] == 0 && unit.State(gameState).unitType.id == ints[10 + i * 2]) || (ints[9 + i * 2] == 1 && unit.State(gameState).unitType.uClass.id == ints[10 + i * 2]) || (ints[9 + i * 2] == 2 && unit.State(gameState).unitType.category.id == ints[10 + i * 2]))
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
		int total = 0;
		int count = 0;
		foreach (Unit unit in consideredUnits)
		{
			if (unit.IsDead(gameState))
			{
				if (ints[7] == 1)
				{
					count++;
				}
				continue;
			}
			total += unit.State(gameState).strength;
			count++;
		}
		if (count == 0)
		{
			return false;
		}
		int strength = total / count;
		if (objective != null)
		{
			objective.status = strength;
			objective.requirement = ints[6].ToString();
		}
		if (ints[5] == 0)
		{
			return strength == ints[6];
		}
		if (ints[5] == 1)
		{
			return strength < ints[6];
		}
		if (ints[5] == 2)
		{
			return strength > ints[6];
		}
		return strength != ints[6];
	}

	public override void OnAllianceRemovedFixData(Alliance alliance)
	{
		if (ints[2] == alliance.id)
		{
			ints[2] = -1;
		}
	}

	public override void OnFactionRemoved(Faction faction)
	{
		if (ints[3] == faction.id)
		{
			ints[3] = -1;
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
		panel.scrollPosCS = GeneralUI.scrollBarDefault.Vertical(posX + 240, posY, 240, 330, 0f, panel.conditionContentHeight, panel.scrollPosCS, 330f, 5f);
		GUI.BeginScrollView(new Rect(posX, posY, 240f, 330f), new Vector2(0f, panel.scrollPosCS), new Rect(0f, 0f, 240f, panel.conditionContentHeight), GUIStyle.none, GUIStyle.none);
		panel.UnitSelect(0, 0, this, 0);
		panel.conditionContentHeight = 60;
		GUI.Label(new Rect(0f, panel.conditionContentHeight, 120f, 30f), Localisation.GetLocalText("unit_strength"), GeneralUI.editorUI.settingsPanel.textStyle);
		panel.Comparison(this, 120, panel.conditionContentHeight, 5);
		EditBox.EditIntButton(new Rect(150f, panel.conditionContentHeight, 90f, 24f), ints[6], delegate(int i)
		{
			ints[6] = i;
		});
		panel.conditionContentHeight += 60;
		if (ints[0] == -1)
		{
			GUI.Label(new Rect(0f, panel.conditionContentHeight, 240f, 30f), Localisation.GetLocalText("editor_owner"), GeneralUI.editorUI.settingsPanel.textStyle);
			panel.conditionContentHeight += panel.OwnerSelect(0, panel.conditionContentHeight + 30, this, 1) + 60;
			panel.AITeamSelect(0, panel.conditionContentHeight, this, 4);
			panel.conditionContentHeight += 90;
			panel.CheckBox(0, panel.conditionContentHeight, this, 7, Localisation.GetLocalText("editor_include_destroyed"));
			panel.conditionContentHeight += 60;
			GUI.Label(new Rect(0f, panel.conditionContentHeight, 240f, 30f), Localisation.GetLocalText("editor_unit_definition"), GeneralUI.editorUI.settingsPanel.textStyle);
			ints[8] = panel.UnitSpecificationsList(0, panel.conditionContentHeight + 30, this, 9, ints[8]);
			panel.conditionContentHeight += ints[8] * 30 + 60;
		}
		panel.ObjectiveLinkUI(0, panel.conditionContentHeight, this);
		panel.conditionContentHeight += 60;
		GUI.EndScrollView();
	}
}
