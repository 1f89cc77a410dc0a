/*
 * Removing an AI team detaches it from its units, lets each trigger condition and effect react,
 * updates the AI team list, then notifies the editor UI.
 */
using UnityEngine;

public class EditorActions
{
	//AI
	public void AITeamRemove(AITeam team)
	{
		foreach (Unit unit in App.game.scenario.state.units)
		{
			if (unit.state.team==team)
			{
				team.RemoveUnit(unit);
			}
		}

		foreach (Trigger trigger in App.game.scenario.triggers)
		{
			foreach (TriggerCondition condition in trigger.conditions)
			{
				condition.OnAITeamRemoved(team);
			}

			foreach (TriggerEffect effect in trigger.effects)
			{
				effect.OnAITeamRemoved(team);
			}
		}

		AI.RemoveTeam(AI.teams[AI.teams.Count-1]);

		GeneralUI.editorUI.cb.OnAITeamRemove(team);
	}
}
