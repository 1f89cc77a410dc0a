using System.Collections.Generic;
using UnityEngine;

public class TC_VPCount : TriggerCondition
{
	// ints[0] = team, ints[1] = alliance, ints[2] = faction, ints[3] = comparison, ints[4] = count of victory point hexes owned

	public TC_VPCount(List<int> ints)
	{
		type = TriggerConditionType.VPCount;
		this.ints = ints;
	}

	public override TriggerCondition Clone()
	{
		TC_VPCount clone = new TC_VPCount(new List<int>(ints));
		clone.objective = objective;
		return clone;
	}

	public override bool IsValid(Trigger parent, GameState gameState, bool preCheck)
	{
		int count = 0;
		foreach (CapturePoint capturePoint in App.game.scenario.capturePoints)
		{
			if (capturePoint.victoryPoint == 0)
			{
				continue;
			}
			Faction owner = capturePoint.hex.State(gameState).faction;
			if (ints[0] != -1)
			{
				if (owner.alliance.team == null || owner.alliance.team.id != ints[0])
				{
					continue;
				}
			}
			else if (ints[1] != -1)
			{
				if (owner.alliance.id != ints[1])
				{
					continue;
				}
			}
			else if (ints[2] != -1 && owner.id != ints[2])
			{
				continue;
			}
			count++;
		}
		if (objective != null)
		{
			objective.status = count;
			objective.requirement = ints[4].ToString();
		}
		if (ints[3] == 0)
		{
			return count == ints[4];
		}
		if (ints[3] == 1)
		{
			return count < ints[4];
		}
		if (ints[3] == 2)
		{
			return count > ints[4];
		}
		return count != ints[4];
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
		if (ints[2] == faction.id)
		{
			ints[2] = -1;
		}
	}

	public override void EditorUI(int posX, int posY, TriggersPanel panel)
	{
		GUI.Label(new Rect(posX, posY, 240f, 30f), Localisation.GetLocalText("editor_owner"), GeneralUI.editorUI.settingsPanel.textStyle);
		panel.conditionContentHeight = panel.OwnerSelect(posX, posY + 30, this, 0) + 60;
		GUI.Label(new Rect(posX, posY + panel.conditionContentHeight, 120f, 30f), Localisation.GetLocalText("amount"), GeneralUI.editorUI.settingsPanel.textStyle);
		panel.Comparison(this, posX + 120, posY + panel.conditionContentHeight, 3);
		EditBox.EditIntButton(new Rect(posX + 150, posY + panel.conditionContentHeight, 90f, 24f), ints[4], delegate(int i)
		{
			ints[4] = i;
		});
		panel.conditionContentHeight += 60;
		panel.ObjectiveLinkUI(posX, posY + panel.conditionContentHeight, this);
	}
}
