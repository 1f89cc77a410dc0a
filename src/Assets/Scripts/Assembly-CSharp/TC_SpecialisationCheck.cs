/*
 * Checks whether a chosen specialisation is held, or lacking, across a team, an alliance or a
 * single faction, and edits that choice in the trigger editor. ints[0] is the specialisation id,
 * and ints[1] to ints[3] are team, alliance and faction ids, where -1 means unset. ints[4] set to
 * 1 requires the specialisation, while any other value requires its absence. The removal hooks
 * point stale faction and alliance ids at fallbacks.
 */
using System.Collections.Generic;
using UnityEngine;

public class TC_SpecialisationCheck : TriggerCondition
{
	public TC_SpecialisationCheck(List<int> ints)
	{
		type = 24;
		this.ints = ints;
	}

	public override TriggerCondition Clone()
	{
		TC_SpecialisationCheck tC_SpecialisationCheck = new TC_SpecialisationCheck(new List<int>(ints));
		tC_SpecialisationCheck.objective = objective;
		return tC_SpecialisationCheck;
	}

	public override bool IsValid(Trigger parent, GameState gameState, bool preCheck)
	{
		// flag is what HasFactionSpecialisationType must return for a faction to satisfy the
		// condition.
		bool flag = ((ints[4] == 1) ? true : false);
		SpecialisationType specialisationTypeById = GameSpecialisations.GetSpecialisationTypeById(ints[0]);
		// Only the first set owner id is checked, in the order team, alliance, faction; if all
		// three are -1 the condition fails.
		if (ints[1] != -1)
		{
			Team teamById = TeamManager.GetTeamById(App.game, ints[1]);
			if (teamById != null)
			{
				// One matching faction anywhere in the team is enough; an unknown team id falls
				// through to false.
				foreach (Alliance alliance in teamById.alliances)
				{
					foreach (Faction faction in alliance.factions)
					{
						if (GameSpecialisations.HasFactionSpecialisationType(faction, specialisationTypeById) == flag)
						{
							return true;
						}
					}
				}
			}
		}
		else if (ints[2] != -1)
		{
			Alliance allianceById = App.game.scenario.GetAllianceById(ints[2]);
			foreach (Faction faction2 in allianceById.factions)
			{
				if (GameSpecialisations.HasFactionSpecialisationType(faction2, specialisationTypeById) == flag)
				{
					return true;
				}
			}
		}
		else if (ints[3] != -1)
		{
			Faction factionById = App.game.scenario.GetFactionById(ints[3]);
			if (GameSpecialisations.HasFactionSpecialisationType(factionById, specialisationTypeById) == flag)
			{
				return true;
			}
		}
		return false;
	}

	public override void OnFactionRemoved(Faction faction)
	{
		if (ints[3] == faction.id)
		{
			// A removed faction is replaced by the faction of the no-man's-land type.
			ints[3] = App.game.scenario.GetFactionByType(App.noMansLand).id;
		}
	}

	public override void OnAllianceRemovedFixData(Alliance alliance)
	{
		if (ints[2] == alliance.id)
		{
			// A removed alliance is replaced by the scenario's first alliance.
			ints[2] = App.game.scenario.alliances[0].id;
		}
	}

	public override void EditorUI(int posX, int posY, TriggersPanel panel)
	{
		GUI.Label(new Rect(posX, posY, 240f, 30f), Localisation.GetLocalText("editor_owner"), GeneralUI.editorUI.settingsPanel.textStyle);
		// OwnerSelect returns a height, which offsets the specialisation row and the checkbox
		// below it.
		panel.conditionContentHeight = panel.OwnerSelect(posX, posY + 30, this, 1, hasInvert: false) + 60;
		GUI.Label(new Rect(posX + 30, posY + panel.conditionContentHeight + 30, 180f, 30f), Localisation.GetLocalText("spec_" + GameSpecialisations.GetSpecialisationTypeById(ints[0]).name + "_title"), GeneralUI.editorUI.settingsPanel.textCenterStyle);
		if (GUI.Button(new Rect(posX, posY + panel.conditionContentHeight + 30, 30f, 30f), "<", GeneralUI.instance.panelButton))
		{
			SpecialisationType specialisationTypeById = GameSpecialisations.GetSpecialisationTypeById(ints[0]);
			// The arrows step through App.specialisationTypes and wrap around: from index 0, '<'
			// gives -1 and picks the last type, and from the last index, '>' reaches Count and
			// picks index 0.
			int num = App.specialisationTypes.IndexOf(specialisationTypeById) - 1;
			if (num < 0)
			{
				ints[0] = App.specialisationTypes[App.specialisationTypes.Count - 1].id;
			}
			else
			{
				ints[0] = App.specialisationTypes[num].id;
			}
		}
		if (GUI.Button(new Rect(posX + 210, posY + panel.conditionContentHeight + 30, 30f, 30f), ">", GeneralUI.instance.panelButton))
		{
			SpecialisationType specialisationTypeById2 = GameSpecialisations.GetSpecialisationTypeById(ints[0]);
			int num2 = App.specialisationTypes.IndexOf(specialisationTypeById2) + 1;
			if (num2 == App.specialisationTypes.Count)
			{
				ints[0] = App.specialisationTypes[0].id;
			}
			else
			{
				ints[0] = App.specialisationTypes[num2].id;
			}
		}
		panel.conditionContentHeight += 60;
		// The box is tied to index 4, the flag that IsValid reads.
		panel.CheckBox(posX, posY + panel.conditionContentHeight, this, 4, Localisation.GetLocalText("unlocked"));
	}
}
