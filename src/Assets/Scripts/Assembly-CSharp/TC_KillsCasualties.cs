/*
 * Checks a kill-count condition, where kills come from the per-faction kill records of the chosen
 * killers and are then filtered by target owner and optional unit specifications. Each public
 * entry point first runs LegacyFix, which rewrites an older ints layout into the current one; the
 * rest of the code indexes ints by that layout. IsValid gathers matching kills, optionally reports
 * the count to a linked objective, and compares it with the configured amount. The remove hooks
 * reset owner ids that point at deleted alliances or factions, and EditorUI edits the same ints
 * fields.
 */
using System.Collections.Generic;
using UnityEngine;

public class TC_KillsCasualties : TriggerCondition
{
	public TC_KillsCasualties(List<int> ints)
	{
		type = 1;
		this.ints = ints;
	}

	public override TriggerCondition Clone()
	{
		TC_KillsCasualties tC_KillsCasualties = new TC_KillsCasualties(new List<int>(ints));
		tC_KillsCasualties.objective = objective;
		return tC_KillsCasualties;
	}

	/// <summary>
	/// Owner fields are checked from most to least specific. For killers, ints[3] (faction) wins
	/// over ints[2] (alliance), then ints[1] (team), else every faction in every alliance. The same
	/// applies for targets with ints[6], ints[5] and ints[4].
	/// </summary>
	public override bool IsValid(Trigger parent, GameState gameState, bool preCheck)
	{
		LegacyFix();
		// A list this short is treated as unset, and the condition fails.
		if (ints.Count < 6)
		{
			return false;
		}
		List<int[]> list = new List<int[]>();
		if (ints[3] != -1)
		{
			Faction factionById = App.game.scenario.GetFactionById(ints[3]);
			CountKills(factionById, ref list);
		}
		else if (ints[2] != -1)
		{
			Alliance allianceById = App.game.scenario.GetAllianceById(ints[2]);
			foreach (Faction faction3 in allianceById.factions)
			{
				CountKills(faction3, ref list);
			}
		}
		else if (ints[1] != -1)
		{
			Team teamById = TeamManager.GetTeamById(App.game, ints[1]);
			foreach (Alliance alliance2 in teamById.alliances)
			{
				foreach (Faction faction4 in alliance2.factions)
				{
					CountKills(faction4, ref list);
				}
			}
		}
		else
		{
			foreach (Alliance alliance3 in App.game.scenario.alliances)
			{
				foreach (Faction faction5 in alliance3.factions)
				{
					CountKills(faction5, ref list);
				}
			}
		}
		// Kill records are int arrays where item[2] is the faction compared against the target
		// fields and item[1] is the unit type id.
		List<int[]> list2 = new List<int[]>();
		if (ints[6] != -1)
		{
			foreach (int[] item in list)
			{
				if (item[2] == ints[6])
				{
					list2.Add(item);
				}
			}
		}
		else if (ints[5] != -1)
		{
			foreach (int[] item2 in list)
			{
				if (App.game.scenario.GetFactionById(item2[2]).alliance.id == ints[5])
				{
					list2.Add(item2);
				}
			}
		}
		else if (ints[4] != -1)
		{
			foreach (int[] item3 in list)
			{
				// A target team only matches factions whose alliance has a team, so kills on
				// factions in teamless alliances are dropped.
				if (App.game.scenario.GetFactionById(item3[2]).alliance.team != null && App.game.scenario.GetFactionById(item3[2]).alliance.team.id == TeamManager.GetTeamById(App.game, ints[4]).id)
				{
					list2.Add(item3);
				}
			}
		}
		else
		{
			list2 = list;
		}
		// ints[10] holds the number of unit specifications, stored as (kind, id) pairs from
		// ints[11]. Kind 0 matches the unit type, 1 its class and 2 its category. A kill is kept
		// if any pair matches, and the break stops it being added twice.
		int num = ints[10];
		if (num == 0)
		{
			list = list2;
		}
		else
		{
			list.Clear();
			foreach (int[] item4 in list2)
			{
				for (int i = 0; i < num; i++)
				{
					UnitType unitTypeById = App.GetUnitTypeById(item4[1]);
					if (ints[11 + i * 2] == 0 && unitTypeById.id == ints[12 + i * 2])
					{
						list.Add(item4);
						break;
					}
					if (ints[11 + i * 2] == 1 && unitTypeById.uClass.id == ints[12 + i * 2])
					{
						list.Add(item4);
						break;
					}
					if (ints[11 + i * 2] == 2 && unitTypeById.category.id == ints[12 + i * 2])
					{
						list.Add(item4);
						break;
					}
				}
			}
		}
		// The requirement shown for the objective is the boundary count that satisfies the
		// comparison. With amount 5, "less than" (mode 1) shows 4 and "greater than" (mode 2)
		// shows 6.
		if (objective != null)
		{
			objective.status = list.Count;
			if (ints[7] == 0)
			{
				objective.requirement = ints[8].ToString();
			}
			else if (ints[7] == 1)
			{
				objective.requirement = (ints[8] - 1).ToString();
			}
			else if (ints[7] == 2)
			{
				objective.requirement = (ints[8] + 1).ToString();
			}
			else if (ints[7] == 3)
			{
				objective.requirement = ints[8].ToString();
			}
		}
		// Modes in ints[7] are 0 equal, 1 less than, 2 greater than and 3 not equal. Any other
		// value leaves the condition true.
		if (ints[7] == 0)
		{
			if (list.Count != ints[8])
			{
				return false;
			}
		}
		else if (ints[7] == 1)
		{
			if (list.Count >= ints[8])
			{
				return false;
			}
		}
		else if (ints[7] == 2)
		{
			if (list.Count <= ints[8])
			{
				return false;
			}
		}
		else if (ints[7] == 3 && list.Count == ints[8])
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Appends references to the faction's kill records into the shared list. When ints[9] is 1,
	/// transport kills are included too.
	/// </summary>
	private void CountKills(Faction faction, ref List<int[]> kills)
	{
		foreach (int[] kill in faction.stats.kills)
		{
			kills.Add(kill);
		}
		if (ints[9] == 1)
		{
			foreach (int[] transportKill in faction.stats.transportKills)
			{
				kills.Add(transportKill);
			}
		}
	}

	public override void OnAllianceRemovedFixData(Alliance alliance)
	{
		LegacyFix();
		if (ints[2] == alliance.id)
		{
			ints[2] = -1;
		}
	}

	public override void OnFactionRemoved(Faction faction)
	{
		LegacyFix();
		if (ints[3] == faction.id)
		{
			ints[3] = -1;
		}
		if (ints[6] == faction.id)
		{
			ints[6] = -1;
		}
	}

	/// <summary>
	/// A list is in the current layout once ints[0] holds the -9999 marker. The old entries 0–7
	/// move up one slot, a 0 is inserted as the transport flag at ints[9], and the pair count goes
	/// into ints[10]. Example: an old list of 10 entries becomes 13 entries, with count (10-8)/2 =
	/// 1 and the old pair at ints[11] and ints[12].
	/// </summary>
	private void LegacyFix()
	{
		if (ints[0] != -9999)
		{
			List<int> list = new List<int>(ints.Count + 2);
			list.Add(-9999);
			for (int i = 0; i < 8; i++)
			{
				list.Add(ints[i]);
			}
			list.Add(0);
			int num = (ints.Count - 8) / 2;
			list.Add(num);
			for (int j = 8; j < ints.Count; j++)
			{
				list.Add(ints[j]);
			}
			ints = list;
			ints = list;
		}
	}

	public override void EditorUI(int posX, int posY, TriggersPanel panel)
	{
		LegacyFix();
		// The scrollbar and scroll view are sized from the previous frame's
		// conditionContentHeight, which is then reset and rebuilt as each control is laid out
		// below.
		panel.scrollPosCS = GeneralUI.scrollBarDefault.Vertical(posX + 240, posY, 240, 330, 0f, panel.conditionContentHeight, panel.scrollPosCS, 330f, 5f);
		GUI.BeginScrollView(new Rect(posX, posY, 240f, 330f), new Vector2(0f, panel.scrollPosCS), new Rect(0f, 0f, 240f, panel.conditionContentHeight), GUIStyle.none, GUIStyle.none);
		panel.conditionContentHeight = 0;
		GUI.Label(new Rect(0f, 0f, 240f, 30f), Localisation.GetLocalText("editor_killer"), GeneralUI.editorUI.settingsPanel.textStyle);
		panel.conditionContentHeight += panel.OwnerSelect(0, 30, this, 3, hasInvert: true, 1);
		GUI.Label(new Rect(0f, panel.conditionContentHeight + 60, 240f, 30f), Localisation.GetLocalText("editor_target"), GeneralUI.editorUI.settingsPanel.textStyle);
		panel.conditionContentHeight += 90 + panel.OwnerSelect(0, panel.conditionContentHeight + 90, this, 4);
		GUI.Label(new Rect(0f, panel.conditionContentHeight + 30, 210f, 30f), Localisation.GetLocalText("amount"), GeneralUI.editorUI.settingsPanel.textStyle);
		panel.Comparison(this, 120, panel.conditionContentHeight + 30, 7);
		panel.conditionContentHeight += 30;
		EditBox.EditIntButton(new Rect(190f, panel.conditionContentHeight, 50f, 24f), ints[8], delegate(int i)
		{
			ints[8] = i;
		});
		panel.conditionContentHeight += 60;
		GUI.Label(new Rect(0f, panel.conditionContentHeight, 240f, 30f), Localisation.GetLocalText("editor_unit_definition"), GeneralUI.editorUI.settingsPanel.textStyle);
		// The specification list edits the pairs starting at index 11, and its return value
		// becomes the new pair count used for the height.
		ints[10] = panel.UnitSpecificationsList(0, panel.conditionContentHeight + 30, this, 11, ints[10]);
		panel.conditionContentHeight += 60 + ints[10] * 30;
		panel.ObjectiveLinkUI(0, panel.conditionContentHeight, this);
		panel.conditionContentHeight += 60;
		GUI.EndScrollView();
	}
}
