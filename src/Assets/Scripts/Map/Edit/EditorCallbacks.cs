using UnityEngine;

public class EditorCallbacks
{
	public void OnAITeamRemove(AITeam team)
	{
		EditorAIPanel panel = GeneralUI.editorUI.settingsPanel.aiPanel;
		// if the selected team was the removed team
		if (panel.selectedTeam!=null && team!=null && team.id==panel.selectedTeam.id)
		{
			// Drop the selection so the panel never points at a removed team.
			panel.selectedTeam = null;
		}

		// keep the scroll position within the remaining teams
		if (panel.scrollPos>AI.teams.Count-16)
		{
			panel.scrollPos = AI.teams.Count-16;
		}
	}
}
