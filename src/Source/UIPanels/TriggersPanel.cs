using System.Collections.Generic;
using UnityEngine;

public class TriggersPanel : MonoBehaviour
{
	public float scrollPosCS;

	public float scrollPosES;

	public int conditionContentHeight;

	public int effectContentHeight;

	public int eventTypeId;

	public string[] eventTypes;

	public string[] objectiveTypes;

	public string[] objectiveStatus;

	public string[] enableOrDisable;

	public string[] removeTypes;

	public string[] triggerOrFolderStrings;

	public string[] killTypes;

	public string[] facings;

	public string[] bridgeTypes;

	public string[] CPTypes;

	public string[] supplyOutputTypes;

	public string[] supplySourceTypes;

	public string[] unitSupplyTypes;

	public string[] difficultyLevels;

	public string[] commanderStatusTypes;

	public string[] unitStatusTypes;

	public string[] specificationTypes;

	public Texture2D commanderImageCondition;

	public Texture2D commanderImageEffect;

	public string[,] commanderStats;

	public AITask triggerTask;

	public AITeam triggerTeam;

	public Skin unitSkin;

	private void Start()
	{
		eventTypes = new string[2] { Localisation.GetLocalText("editor_event_special"), Localisation.GetLocalText("editor_event_historical") };
		objectiveTypes = new string[2] { Localisation.GetLocalText("editor_primary"), Localisation.GetLocalText("editor_secondary") };
		objectiveStatus = new string[3] { Localisation.GetLocalText("editor_objective_open"), Localisation.GetLocalText("editor_objective_completed"), Localisation.GetLocalText("editor_objective_failed") };
		enableOrDisable = new string[2] { Localisation.GetLocalText("editor_disabled"), Localisation.GetLocalText("editor_enabled") };
		removeTypes = new string[4] { Localisation.GetLocalText("editor_remove_destroy"), Localisation.GetLocalText("editor_remove_reserve"), Localisation.GetLocalText("editor_remove_undeploy"), Localisation.GetLocalText("editor_remove_exit") };
		triggerOrFolderStrings = new string[2] { Localisation.GetLocalText("triggers"), Localisation.GetLocalText("folders") };
		killTypes = new string[2] { Localisation.GetLocalText("editor_destroyed"), Localisation.GetLocalText("editor_removed") };
		facings = new string[2] { Localisation.GetLocalText("editor_facing_left"), Localisation.GetLocalText("editor_facing_right") };
		bridgeTypes = new string[3] { Localisation.GetLocalText("editor_bridge_road"), Localisation.GetLocalText("editor_bridge_rail"), Localisation.GetLocalText("editor_bridge_all") };
		CPTypes = new string[3] { Localisation.GetLocalText("category_land"), Localisation.GetLocalText("category_naval"), Localisation.GetLocalText("category_air") };
		supplyOutputTypes = new string[2] { Localisation.GetLocalText("editor_absolute"), Localisation.GetLocalText("editor_percentage") };
		supplySourceTypes = new string[2] { Localisation.GetLocalText("editor_region"), Localisation.GetLocalText("editor_hex") };
		unitSupplyTypes = new string[2] { Localisation.GetLocalText("unit_supply"), Localisation.GetLocalText("unit_fuel") };
		difficultyLevels = new string[5] { "I", "II", "III", "IV", "V" };
		commanderStatusTypes = new string[7];
		for (int i = 0; i < commanderStatusTypes.Length; i++)
		{
			commanderStatusTypes[i] = Localisation.GetLocalText("editor_commander_status_" + i);
		}
		unitStatusTypes = new string[8];
		for (int i = 0; i < unitStatusTypes.Length; i++)
		{
			unitStatusTypes[i] = Localisation.GetLocalText("editor_unit_status_" + i);
		}
		specificationTypes = new string[3] { Localisation.GetLocalText("editor_unit_type"), Localisation.GetLocalText("editor_unit_class"), Localisation.GetLocalText("editor_unit_category") };
	}

	public void DisplayConditions(int posX, int posY)
	{
		GeneralUI.editorUI.settingsPanel.selectedCondition.EditorUI(posX, posY, this);
	}

	public void DisplayEffects(int posX, int posY)
	{
		TriggerEffect effect = GeneralUI.editorUI.settingsPanel.selectedEffect;
		if (effect.type == TriggerEffectType.AITeamSetup)
		{
			triggerTeam = AI.GetAiTeamById(effect.ints[0]);
		}
		effect.EditorUI(posX, posY, this);
	}

	public void Comparison(TriggerCondition condition, int x, int y, int index)
	{
		Comparison(condition.ints, x, y, index);
	}

	public void Comparison(TriggerEffect effect, int x, int y, int index)
	{
		Comparison(effect.ints, x, y, index);
	}

	private void Comparison(List<int> ints, int x, int y, int index)
	{
		string[] signs = new string[4] { "=", "<", ">", "≠" };
		if (GUI.Button(new Rect(x, y, 30f, 23f), signs[ints[index]], GeneralUI.instance.panelButton))
		{
			ints[index] = (ints[index] + 1) % signs.Length;
		}
	}

	public void CheckBox(int x, int y, TriggerCondition condition, int index, string label)
	{
		CheckBox(x, y, condition.ints, index, label);
	}

	public void CheckBox(int x, int y, TriggerEffect effect, int index, string label)
	{
		CheckBox(x, y, effect.ints, index, label);
	}

	private void CheckBox(int x, int y, List<int> ints, int index, string label)
	{
		bool on = GUI.Toggle(new Rect(x, y, 240f, 30f), ints[index] == 1, label, GeneralUI.editorUI.settingsPanel.checkBoxStyle);
		ints[index] = on ? 1 : 0;
	}

	public void HexSelect(int x, int y, TriggerCondition condition, int index)
	{
		HexSelect(x, y, condition.ints, index);
	}

	public void HexSelect(int x, int y, TriggerEffect effect, int index)
	{
		HexSelect(x, y, effect.ints, index);
	}

	private void HexSelect(int x, int y, List<int> ints, int index)
	{
		if (GUI.Button(new Rect(x, y, 120f, 30f), Localisation.GetLocalText("target_hex"), GeneralUI.instance.panelButton))
		{
			GeneralUI.editorUI.settingsPanel.Hide();
			List<Hex> selectedHexes = new List<Hex>();
			if (ints[index] != -1)
			{
				selectedHexes.Add(Map.GetHexById(ints[index]));
			}
			GeneralUI.editorUI.tools.SetHexSelectFunc(delegate(Hex hex)
			{
				ints[index] = hex.id;
				GeneralUI.editorUI.settingsPanel.Show();
			}, selectedHexes);
		}
		if (ints[index] != -1 && GUI.Button(new Rect(x + 120, y, 120f, 30f), Localisation.GetLocalText("remove_hex"), GeneralUI.instance.panelButton))
		{
			ints[index] = -1;
		}
	}

	public void UnitSelect(int x, int y, TriggerCondition condition, int index)
	{
		UnitSelect(x, y, condition.ints, index);
	}

	public void UnitSelect(int x, int y, TriggerEffect effect, int index)
	{
		UnitSelect(x, y, effect.ints, index);
	}

	private void UnitSelect(int x, int y, List<int> ints, int index)
	{
		Unit unit = null;
		if (ints[index] != -1)
		{
			unit = App.game.scenario.GetUnitById(ints[index], App.game.actualGameState);
		}
		if (GUI.Button(new Rect(x, y, 120f, 30f), Localisation.GetLocalText("target_unit"), GeneralUI.instance.panelButton))
		{
			GeneralUI.editorUI.settingsPanel.Hide();
			List<Unit> selectedUnits = new List<Unit>();
			if (unit != null)
			{
				selectedUnits.Add(unit);
			}
			GeneralUI.editorUI.tools.SetUnitSelectFunc(delegate(Unit selected)
			{
				ints[index] = selected.id;
				GeneralUI.editorUI.settingsPanel.Show();
			}, selectedUnits);
		}
		if (ints[index] != -1 && GUI.Button(new Rect(x + 120, y, 120f, 30f), Localisation.GetLocalText("remove"), GeneralUI.instance.panelButton))
		{
			ints[index] = -1;
		}
		if (unit != null)
		{
			GUI.Label(new Rect(x, y + 30, 240f, 30f), Localisation.GetLocalText("unit_" + unit.state.unitType.id) + " [" + unit.id + "]", GeneralUI.editorUI.settingsPanel.textCenterStyle);
		}
		else
		{
			GUI.Label(new Rect(x, y + 30, 240f, 30f), "-", GeneralUI.editorUI.settingsPanel.textCenterStyle);
		}
	}

	public void UnitTypeSelect(int x, int y, TriggerEffect effect, int index)
	{
		List<int> ints = effect.ints;
		string label = "-";
		UnitType unitType = App.GetUnitTypeById(ints[index]);
		if (unitType != null)
		{
			label = Localisation.GetLocalText("unit_" + unitType.id);
		}
		if (GUI.Button(new Rect(x, y, 240f, 30f), label, GeneralUI.instance.panelButton))
		{
			GeneralUI.editorUI.settingsPanel.Hide();
			GeneralUI.editorUI.tools.SetUnitTypeFunc(delegate(UnitType selected)
			{
				ints[index] = selected.id;
				GeneralUI.editorUI.settingsPanel.Show();
			});
		}
	}

	public void TriggerSelect(int x, int y, TriggerCondition condition, int index)
	{
		TriggerSelect(x, y, condition.ints, index);
	}

	public void TriggerSelect(int x, int y, TriggerEffect effect, int index)
	{
		TriggerSelect(x, y, effect.ints, index);
	}

	private void TriggerSelect(int x, int y, List<int> ints, int index)
	{
		Trigger trigger = GameTriggers.GetTriggerById(ints[index]);
		string label = trigger != null ? trigger.name : Localisation.GetLocalText("editor_select_trigger");
		if (GUI.Button(new Rect(x, y, 200f, 30f), label, GeneralUI.instance.panelButton))
		{
			GeneralUI.editorUI.tools.SetTriggerFunc(delegate(Trigger selected)
			{
				ints[index] = selected.id;
			});
		}
	}

	public void FolderSelect(int x, int y, TriggerEffect effect, int index)
	{
		List<int> ints = effect.ints;
		List<TriggerFolder> folders = App.game.scenario.folders;
		int current = folders.IndexOf(GameTriggers.GetFolderById(ints[index]));
		if (folders.Count > 0 && GUI.Button(new Rect(x, y, 30f, 30f), "<", GeneralUI.instance.panelButton))
		{
			current = current <= 0 ? folders.Count - 1 : current - 1;
			ints[index] = folders[current].id;
		}
		if (folders.Count > 0 && GUI.Button(new Rect(x + 180, y, 30f, 30f), ">", GeneralUI.instance.panelButton))
		{
			current = current >= folders.Count - 1 ? 0 : current + 1;
			ints[index] = folders[current].id;
		}
		string label = current != -1 ? folders[current].name : "-";
		GUI.Label(new Rect(x + 30, y, 150f, 30f), label, GeneralUI.editorUI.settingsPanel.textCenterStyle);
	}

	public int FactionSelect(int x, int y, TriggerEffect effect, int index)
	{
		return FactionSelect(x, y, effect, index, App.game.scenario.factions);
	}

	public int FactionSelect(int x, int y, TriggerEffect effect, int index, List<Faction> factions)
	{
		for (int i = 0; i < factions.Count; i++)
		{
			GUIStyle style = factions[i].id == effect.ints[index] ? GeneralUI.instance.panelButtonActive : GeneralUI.instance.panelButton;
			if (GUI.Button(new Rect(x, y + i * 30, 240f, 30f), Localisation.GetLocalText("faction_" + factions[i].factionType.name), style))
			{
				effect.ints[index] = factions[i].id;
			}
		}
		return factions.Count * 30;
	}

	public void AllianceSelection(int x, int y, TriggerCondition condition, int index, bool setAlliance)
	{
		AllianceSelection(x, y, condition.ints, index, setAlliance);
	}

	public void AllianceSelection(int x, int y, TriggerEffect effect, int index, bool setAlliance)
	{
		AllianceSelection(x, y, effect.ints, index, setAlliance);
	}

	private void AllianceSelection(int x, int y, List<int> ints, int index, bool setAlliance)
	{
		List<Alliance> alliances = App.game.scenario.alliances;
		string[] allianceLabels = new string[alliances.Count - 1];
		int selected = -1;
		for (int i = 1; i < alliances.Count; i++)
		{
			allianceLabels[i - 1] = Localisation.GetLocalText("alliance_" + alliances[i].id);
			if (alliances[i].id == ints[index])
			{
				selected = i - 1;
			}
		}
		int chosen = GUI.Toolbar(new Rect(x, y, 240f, 30f), selected, allianceLabels, GeneralUI.instance.panelButton);
		if (setAlliance && chosen != selected && chosen != -1)
		{
			ints[index] = alliances[chosen + 1].id;
		}
	}

	public int OwnerSelect(int x, int y, TriggerCondition condition, int index, bool hasInvert = true)
	{
		return OwnerSelect(x, y, condition.ints, 3, hasInvert, index);
	}

	public int OwnerSelect(int x, int y, TriggerCondition condition, int levels, bool hasInvert, int index)
	{
		return OwnerSelect(x, y, condition.ints, levels, hasInvert, index);
	}

	public int OwnerSelect(int x, int y, TriggerEffect effect, int index, bool hasInvert = true)
	{
		return OwnerSelect(x, y, effect.ints, 3, hasInvert, index);
	}

	public int OwnerSelect(int x, int y, TriggerEffect effect, int levels, bool hasInvert, int index)
	{
		return OwnerSelect(x, y, effect.ints, levels, hasInvert, index);
	}

	// levels: team, alliance, faction from ints[index] on; only one of them is set, -1 = not set
	private int OwnerSelect(int x, int y, List<int> ints, int levels, bool hasInvert, int index)
	{
		while (ints.Count < index + levels)
		{
			ints.Add(-1);
		}
		for (int level = 0; level < levels; level++)
		{
			List<int> ids = new List<int>();
			List<string> names = new List<string>();
			string levelName;
			if (level == 0)
			{
				levelName = Localisation.GetLocalText("team");
				foreach (Team team in App.game.scenario.teams)
				{
					ids.Add(team.id);
					names.Add(levelName + " " + (team.id + 1));
				}
			}
			else if (level == 1)
			{
				levelName = Localisation.GetLocalText("editor_alliance");
				foreach (Alliance alliance in App.game.scenario.alliances)
				{
					ids.Add(alliance.id);
					names.Add(Localisation.GetLocalText("alliance_" + alliance.id));
				}
			}
			else
			{
				levelName = Localisation.GetLocalText("editor_faction");
				foreach (Faction faction in App.game.scenario.factions)
				{
					ids.Add(faction.id);
					names.Add(Localisation.GetLocalText("faction_" + faction.factionType.name));
				}
			}
			if (hasInvert)
			{
				ids.Insert(0, -1);
				names.Insert(0, levelName + ": -");
			}
			int current = ids.IndexOf(ints[index + level]);
			int next = current;
			if (ids.Count > 0 && GUI.Button(new Rect(x, y + level * 30, 30f, 30f), "<", GeneralUI.instance.panelButton))
			{
				next = current <= 0 ? ids.Count - 1 : current - 1;
			}
			if (ids.Count > 0 && GUI.Button(new Rect(x + 210, y + level * 30, 30f, 30f), ">", GeneralUI.instance.panelButton))
			{
				next = current >= ids.Count - 1 ? 0 : current + 1;
			}
			if (next != current)
			{
				for (int other = 0; other < levels; other++)
				{
					ints[index + other] = -1;
				}
				ints[index + level] = ids[next];
				current = next;
			}
			string label = current != -1 ? names[current] : levelName + ": -";
			GUI.Label(new Rect(x + 30, y + level * 30, 180f, 30f), label, GeneralUI.editorUI.settingsPanel.textCenterStyle);
		}
		return levels * 30;
	}

	public void AITeamSelect(int x, int y, TriggerCondition condition, int index)
	{
		AITeamSelect(x, y, condition.ints, index);
	}

	public void AITeamSelect(int x, int y, TriggerEffect effect, int index)
	{
		AITeamSelect(x, y, effect.ints, index);
	}

	private void AITeamSelect(int x, int y, List<int> ints, int index)
	{
		GUI.Label(new Rect(x, y, 240f, 30f), Localisation.GetLocalText("editor_ai_team"), GeneralUI.editorUI.settingsPanel.textStyle);
		if (GUI.Button(new Rect(x, y + 30, 30f, 30f), "<", GeneralUI.instance.panelButton))
		{
			ints[index]--;
			if (ints[index] < -1)
			{
				ints[index] = AI.teams.Count - 1;
			}
		}
		if (GUI.Button(new Rect(x + 210, y + 30, 30f, 30f), ">", GeneralUI.instance.panelButton))
		{
			ints[index]++;
			if (ints[index] > AI.teams.Count - 1)
			{
				ints[index] = -1;
			}
		}
		AITeam team = AI.GetAiTeamById(ints[index]);
		string label = team != null ? "[" + (team.id + 1) + "] " + team.name : "-";
		GUI.Label(new Rect(x + 30, y + 30, 180f, 30f), label, GeneralUI.editorUI.settingsPanel.textCenterStyle);
	}

	public void UnitStatus(int x, int y, TriggerCondition condition, int index)
	{
		condition.ints[index] = GUI.SelectionGrid(new Rect(x, y, 240f, 60f), condition.ints[index], unitStatusTypes, 4, GeneralUI.instance.panelButton);
	}

	public void UnitStatus(int x, int y, TriggerEffect effect, int index)
	{
		effect.ints[index] = GUI.SelectionGrid(new Rect(x, y, 240f, 60f), effect.ints[index], unitStatusTypes, 4, GeneralUI.instance.panelButton);
	}

	public int UnitSpecificationsList(int x, int y, TriggerCondition condition, int index, int count)
	{
		return UnitSpecificationsList(x, y, condition.ints, index, count);
	}

	public int UnitSpecificationsList(int x, int y, TriggerEffect effect, int index, int count)
	{
		return UnitSpecificationsList(x, y, effect.ints, index, count);
	}

	// pairs of (0 = unit type, 1 = unit class, 2 = unit category; id) from ints[index] on
	private int UnitSpecificationsList(int x, int y, List<int> ints, int index, int count)
	{
		if (GUI.Button(new Rect(x + 210, y - 30, 30f, 30f), new GUIContent("+", "tooltip_add"), GeneralUI.instance.panelButton))
		{
			ints.Insert(index + count * 2, 0);
			ints.Insert(index + count * 2 + 1, App.unitTypes[0].id);
			count++;
		}
		for (int i = 0; i < count; i++)
		{
			int kindIndex = index + i * 2;
			int rowY = y + i * 30;
			if (GUI.Button(new Rect(x, rowY, 60f, 30f), specificationTypes[ints[kindIndex]], GeneralUI.instance.panelButton))
			{
				ints[kindIndex] = (ints[kindIndex] + 1) % 3;
				ints[kindIndex + 1] = SpecificationIds(ints[kindIndex])[0];
			}
			List<int> ids = SpecificationIds(ints[kindIndex]);
			int current = ids.IndexOf(ints[kindIndex + 1]);
			if (GUI.Button(new Rect(x + 60, rowY, 30f, 30f), "<", GeneralUI.instance.panelButton))
			{
				current = current <= 0 ? ids.Count - 1 : current - 1;
				ints[kindIndex + 1] = ids[current];
			}
			if (GUI.Button(new Rect(x + 180, rowY, 30f, 30f), ">", GeneralUI.instance.panelButton))
			{
				current = current >= ids.Count - 1 ? 0 : current + 1;
				ints[kindIndex + 1] = ids[current];
			}
			GUI.Label(new Rect(x + 90, rowY, 90f, 30f), SpecificationName(ints[kindIndex], ints[kindIndex + 1]), GeneralUI.editorUI.settingsPanel.textCenterStyle);
			if (GUI.Button(new Rect(x + 210, rowY, 30f, 30f), new GUIContent("-", "tooltip_remove"), GeneralUI.instance.panelButton))
			{
				ints.RemoveAt(kindIndex);
				ints.RemoveAt(kindIndex);
				count--;
				break;
			}
		}
		return count;
	}

	private List<int> SpecificationIds(int kind)
	{
		List<int> ids = new List<int>();
		if (kind == 0)
		{
			foreach (UnitType unitType in App.unitTypes)
			{
				ids.Add(unitType.id);
			}
		}
		else if (kind == 1)
		{
			foreach (UnitClass unitClass in App.unitClasses)
			{
				ids.Add(unitClass.id);
			}
		}
		else
		{
			foreach (UnitCategory category in App.unitCategories)
			{
				ids.Add(category.id);
			}
		}
		return ids;
	}

	private string SpecificationName(int kind, int id)
	{
		if (kind == 0)
		{
			return Localisation.GetLocalText("unit_" + id);
		}
		if (kind == 1)
		{
			return Localisation.GetLocalText("unitclass_" + App.GetClassById(id).name);
		}
		return Localisation.GetLocalText("category_" + App.GetUnitCategoryById(id).name);
	}

	public void ObjectiveLinkUI(int x, int y, TriggerCondition condition)
	{
		List<Objective> objectives = new List<Objective>();
		foreach (Alliance alliance in App.game.scenario.alliances)
		{
			objectives.AddRange(alliance.objectives);
			objectives.AddRange(alliance.objectives2);
		}
		GUI.Label(new Rect(x, y, 240f, 30f), Localisation.GetLocalText("editor_objective_link"), GeneralUI.editorUI.settingsPanel.textStyle);
		int current = objectives.IndexOf(condition.objective);
		if (GUI.Button(new Rect(x, y + 30, 30f, 30f), "<", GeneralUI.instance.panelButton))
		{
			current--;
			if (current < -1)
			{
				current = objectives.Count - 1;
			}
			condition.objective = current == -1 ? null : objectives[current];
		}
		if (GUI.Button(new Rect(x + 210, y + 30, 30f, 30f), ">", GeneralUI.instance.panelButton))
		{
			current++;
			if (current > objectives.Count - 1)
			{
				current = -1;
			}
			condition.objective = current == -1 ? null : objectives[current];
		}
		string label = "-";
		if (condition.objective != null)
		{
			label = condition.objective.text != GeneralUI.emptyString ? condition.objective.text : "(" + condition.objective.id + ")";
		}
		GUI.Label(new Rect(x + 30, y + 30, 180f, 30f), label, GeneralUI.editorUI.settingsPanel.textCenterStyle);
	}
}
