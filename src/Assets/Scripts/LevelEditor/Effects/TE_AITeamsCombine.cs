/*
 * Moves every unit of the AI team in ints[0] into the AI team in ints[1] when the trigger fires.
 * The editor UI picks the two team ids, and removing a team resets any slot that holds its id to
 * -1.
 */
using System.Collections.Generic;
using UnityEngine;

public class TE_AITeamsCombine : TriggerEffect
{
	public TE_AITeamsCombine(int id, List<int> ints)
	{
		this.id = id;
		this.type = 14;
		this.ints = ints;
	}

	public override TriggerEffect Clone()
	{
		// The ints list is copied, so editing the clone's team slots leaves this effect's slots
		// unchanged.
		TriggerEffect result = new TE_AITeamsCombine(TriggerEffect.GetNextId(), new List<int>(this.ints));
		return result;
	}

	public override void Execute(Trigger parent)
	{
		GameState actualGameState = App.game.actualGameState;
		AITeam aiTeamById = AI.GetAiTeamById(this.ints[0]);
		AITeam aiTeamById2 = AI.GetAiTeamById(this.ints[1]);
		if (aiTeamById == null || aiTeamById2 == null)
		{
			return;
		}
		// Copying the units to an array first lets the loop walk a fixed snapshot even if AddUnit
		// changes the source team's list.
		Unit[] array = new Unit[aiTeamById.state.units.Count];
		for (int i = 0; i < aiTeamById.state.units.Count; i++)
		{
			array[i] = aiTeamById.state.units[i];
		}
		Unit[] array2 = array;
		for (int i = 0; i < array2.Length; i++)
		{
			Unit unit = array2[i];
			aiTeamById2.AddUnit(unit);
		}
	}

	public override void OnAITeamRemoved(AITeam team)
	{
		if (this.ints[0] == team.id)
		{
			this.ints[0] = -1;
		}
		if (this.ints[1] == team.id)
		{
			this.ints[1] = -1;
		}
	}

	public override void EditorUI(int posX, int posY, TriggersPanel panel)
	{
		GUI.Label(new Rect((float)posX, (float)posY, 240f, 30f), Localisation.GetLocalText("editor_source_team"), GeneralUI.editorUI.settingsPanel.textCenterStyle);
		panel.AITeamSelect(posX, posY + 30, this, 0);
		GUI.Label(new Rect((float)posX, (float)(posY + 90), 240f, 30f), Localisation.GetLocalText("editor_dest_team"), GeneralUI.editorUI.settingsPanel.textCenterStyle);
		panel.AITeamSelect(posX, posY + 90, this, 1);
	}
}
