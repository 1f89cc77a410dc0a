/*
 * Checks whether the unit-killed event currently being processed includes a dead unit matching
 * owner, AI team and unit-specification filters, optionally also requiring the killer to match an
 * owner. ints[0..2] hold the dead unit's team, alliance and faction, ints[3] its AI team, and
 * ints[4] the number of unit specification pairs stored from ints[5]. The killer's team, alliance
 * and faction follow directly after those pairs, so their positions move with the pair count. The
 * remove hooks and EditorUI use the same shifting offsets.
 */
using System.Collections.Generic;
using UnityEngine;

public class TC_LastKill : TriggerCondition
{
	public TC_LastKill(List<int> ints)
	{
		type = 17;
		this.ints = ints;
	}

	public override TriggerCondition Clone()
	{
		TC_LastKill tC_LastKill = new TC_LastKill(new List<int>(ints));
		tC_LastKill.objective = objective;
		return tC_LastKill;
	}

	public override bool IsValid(Trigger parent, GameState gameState, bool preCheck)
	{
		// The condition only applies while handling event data for a trigger whose event type is
		// 2.
		if (GameTriggers.eventData == null || parent.triggerEvent != 2)
		{
			return false;
		}
		int num = ints[4];
		// Killer fields start at 5 + num*2. With one pair they sit at 7, 8 and 9, and they are
		// only checked when the list reaches past the pairs. The killer is the unit whose id is in
		// eventData[0][0].
		if (ints.Count > 5 + num * 2)
		{
			Unit unitById = App.game.scenario.GetUnitById(GameTriggers.eventData[0][0], gameState);
			if (ints[7 + num * 2] != -1 && unitById.faction.id != ints[7 + num * 2])
			{
				return false;
			}
			if (ints[6 + num * 2] != -1)
			{
				if (unitById.faction.alliance.id != ints[6 + num * 2])
				{
					return false;
				}
			}
			else if (ints[5 + num * 2] != -1 && (unitById.faction.alliance.team == null || unitById.faction.alliance.team.id != ints[5 + num * 2]))
			{
				return false;
			}
		}
		bool flag = false;
		// Every event entry is scanned. The first one whose unit (id at index 2) is found, is dead
		// and passes all filters makes the condition true.
		for (int i = 0; i < GameTriggers.eventData.Count; i++)
		{
			Unit unitById2 = App.game.scenario.GetUnitById(GameTriggers.eventData[i][2], gameState);
			if (unitById2 == null || unitById2.IsAlive())
			{
				continue;
			}
			if (ints[2] != -1 && unitById2.faction.id != ints[2])
			{
				continue;
			}
			if (ints[1] != -1)
			{
				if (unitById2.faction.alliance.id != ints[1])
				{
					continue;
				}
			}
			else if (ints[0] != -1 && (unitById2.faction.alliance.team == null || unitById2.faction.alliance.team.id != ints[0]))
			{
				continue;
			}
			// teamOnDeath is compared with the AI team id set by the editor's AI team selector.
			if (ints[3] != -1 && unitById2.teamOnDeath != ints[3])
			{
				continue;
			}
			if (num > 0)
			{
				bool flag2 = false;
				for (int j = 0; j < num; j++)
				{
					// Unit type, class or category are read from the unit's state in the given
					// gameState. A single matching pair is enough.
					if (ints[5 + j * 2] == 0 && unitById2.State(gameState).unitType.id == ints[6 + j * 2])
					{
						flag2 = true;
						break;
					}
					if (ints[5 + j * 2] == 1 && unitById2.State(gameState).unitType.uClass.id == ints[6 + j * 2])
					{
						flag2 = true;
						break;
					}
					if (ints[5 + j * 2] == 2 && unitById2.State(gameState).unitType.category.id == ints[6 + j * 2])
					{
						flag2 = true;
						break;
					}
				}
				if (!flag2)
				{
					continue;
				}
			}
			flag = true;
			break;
		}
		if (!flag)
		{
			return false;
		}
		return true;
	}

	public override void OnAllianceRemovedFixData(Alliance alliance)
	{
		if (ints[1] == alliance.id)
		{
			ints[1] = -1;
		}
	}

	public override void OnFactionRemoved(Faction faction)
	{
		int num = ints[4];
		if (ints.Count > 5 + num * 2 && ints[7 + num * 2] == faction.id)
		{
			ints[7 + num * 2] = -1;
		}
		if (ints[2] == faction.id)
		{
			// A removed dead-unit faction is replaced by the no-man's-land faction rather than
			// cleared to -1.
			ints[2] = App.game.scenario.GetFactionByType(App.noMansLand).id;
		}
	}

	public override void OnAITeamRemoved(AITeam team)
	{
		if (ints[3] == team.id)
		{
			ints[3] = -1;
		}
	}

	public override void EditorUI(int posX, int posY, TriggersPanel panel)
	{
		panel.scrollPosCS = GeneralUI.scrollBarDefault.Vertical(posX + 240, posY, 240, 330, 0f, panel.conditionContentHeight, panel.scrollPosCS, 330f, 5f);
		GUI.BeginScrollView(new Rect(posX, posY, 240f, 330f), new Vector2(0f, panel.scrollPosCS), new Rect(0f, 0f, 240f, panel.conditionContentHeight), GUIStyle.none, GUIStyle.none);
		// The first selector edits the killer fields at the offset after the pairs, and the second
		// edits the dead-unit fields from index 0.
		panel.conditionContentHeight = panel.OwnerSelect(0, 0, this, 3, hasInvert: true, 5 + ints[4] * 2) + 30;
		panel.conditionContentHeight += panel.OwnerSelect(0, panel.conditionContentHeight, this, 3, hasInvert: true, 0) + 30;
		panel.AITeamSelect(0, panel.conditionContentHeight, this, 3);
		panel.conditionContentHeight += 90;
		GUI.Label(new Rect(0f, panel.conditionContentHeight, 240f, 30f), Localisation.GetLocalText("editor_unit_definition"), GeneralUI.editorUI.settingsPanel.textStyle);
		ints[4] = panel.UnitSpecificationsList(0, panel.conditionContentHeight + 30, this, 5, ints[4]);
		panel.conditionContentHeight += 30 + ints[4] * 30;
		GUI.EndScrollView();
	}
}
