/*
 * Changes the skin of a chosen set of units when its trigger fires, and lets the scenario editor
 * configure which units and which skin. Execute builds a target list from either one unit id, or a
 * hex radius, or the owner. It then narrows that list by status, the skinless flag, AI team and
 * unit specifications, and applies the skin named in strings[0]. The three On... handlers keep
 * stored ids valid after a map crop or after a faction or AI team is removed. EditorUI writes the
 * same ints and strings slots that Execute reads.
 */
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Slots of ints: 0 unit id, 1 centre hex id, 2 radius, 3 team, 4 alliance, 5 faction, 6 status, 7
/// AI team, 8 skinless-only flag, 9 specification count, then kind/id pairs from 10; -1 in an id
/// slot means no filter.
/// </summary>
public class TE_UnitSkin : TriggerEffect
{
	public TE_UnitSkin(int id, List<int> ints, List<string> strings)
	{
		this.id = id;
		type = 30;
		this.ints = ints;
		this.strings = strings;
	}

	public override TriggerEffect Clone()
	{
		// Both lists are copied, so editing the clone leaves the source effect's values untouched;
		// the clone gets a fresh id from GetNextId.
		TriggerEffect triggerEffect = new TE_UnitSkin(GetNextId(), new List<int>(ints), new List<string>(strings));
		return triggerEffect;
	}

	public override void Execute(Trigger parent)
	{
		GameState actualGameState = App.game.actualGameState;
		List<Unit> targets = new List<Unit>();
		// A single unit id takes priority: when it is set, that unit is the only target and none
		// of the filters below run.
		if (ints[0] != -1)
		{
			Unit unitById = App.game.scenario.GetUnitById(ints[0], actualGameState);
			if (unitById != null)
			{
				targets.Add(unitById);
			}
		}
		else if (ints[1] != -1)
		{
			Hex hexById = Map.GetHexById(ints[1]);
			if (hexById != null)
			{
				// Only slot 0 of each hex is read, so at most one unit per hex within radius
				// ints[2] is collected.
				List<Hex> hexesInRange = Map.GetHexesInRange(hexById, ints[2]);
				foreach (Hex hex in hexesInRange)
				{
					if (hex.State(actualGameState).units[0] != null)
					{
						targets.Add(hex.State(actualGameState).units[0]);
					}
				}
			}
		}
		if (ints[0] == -1)
		{
			if (ints[1] != -1)
			{
				// With a hex area, the owner slots filter the collected units instead of supplying
				// them. Only the first set slot among team, alliance and faction applies. A unit
				// whose alliance has no team is dropped by the team filter.
				if (ints[3] != -1) targets.RemoveAll(u => u.faction.alliance.team == null || u.faction.alliance.team.id != ints[3]);
				else if (ints[4] != -1) targets.RemoveAll(u => u.faction.alliance.id != ints[4]);
				else if (ints[5] != -1) targets.RemoveAll(u => u.faction.id != ints[5]);
			}
			else if (ints[3] != -1)
			{
				// Without a hex, the first set owner slot supplies every unit of that team,
				// alliance or faction; with none set, all scenario units are taken.
				Team teamById = TeamManager.GetTeamById(App.game, ints[3]);
				foreach (Alliance alliance in teamById.alliances)
				{
					foreach (Faction faction in alliance.factions)
					{
						foreach (Unit unit in faction.State(actualGameState).units)
						{
							targets.Add(unit);
						}
					}
				}
			}
			else if (ints[4] != -1)
			{
				Alliance allianceById = App.game.scenario.GetAllianceById(ints[4]);
				foreach (Faction faction in allianceById.factions)
				{
					foreach (Unit unit in faction.State(actualGameState).units)
					{
						targets.Add(unit);
					}
				}
			}
			else if (ints[5] != -1)
			{
				Faction factionById = App.game.scenario.GetFactionById(ints[5]);
				foreach (Unit unit in factionById.State(actualGameState).units)
				{
					targets.Add(unit);
				}
			}
			else
			{
				foreach (Unit unit in App.game.scenario.State(actualGameState).units)
				{
					targets.Add(unit);
				}
			}
			// Status codes keep: 0 alive, 1 deployed, 2 reserve, 3 exited, 4 dead, 5 deployed or
			// reserve, 6 dead or exited, 7 imported; any other value keeps every unit.
			int status = ints[6];
			for (int i = 0; i < targets.Count; i++)
			{
				bool remove = false;
				if (status == 0 && !targets[i].IsAlive(actualGameState))
				{
					remove = true;
				}
				else if (status == 1 && !targets[i].IsDeployed(actualGameState))
				{
					remove = true;
				}
				else if (status == 2 && !targets[i].IsReserve(actualGameState))
				{
					remove = true;
				}
				else if (status == 3 && !targets[i].IsExited(actualGameState))
				{
					remove = true;
				}
				else if (status == 4 && !targets[i].IsDead(actualGameState))
				{
					remove = true;
				}
				else if (status == 5 && !targets[i].IsDeployed(actualGameState) && !targets[i].IsReserve(actualGameState))
				{
					remove = true;
				}
				else if (status == 6 && !targets[i].IsDead(actualGameState) && !targets[i].IsExited(actualGameState))
				{
					remove = true;
				}
				else if (status == 7 && !targets[i].IsImported(actualGameState))
				{
					remove = true;
				}
				// The skinless flag removes units that already carry a skin, whatever the status
				// check decided.
				if (ints[8] == 1 && targets[i].skin != null)
				{
					remove = true;
				}
				if (remove)
				{
					// Stepping i back after RemoveAt keeps the loop from skipping the element that
					// shifted into slot i.
					targets.RemoveAt(i);
					i--;
				}
			}
			List<Unit> candidates = targets;
			targets = new List<Unit>();
			// Each specification j is a pair: ints[10+2j] picks unit type (0), class (1) or
			// category (2), and ints[11+2j] holds the id; a unit is kept on its first match.
			// Example: count 2 with {0,5,1,3} keeps units of type 5 or of class 3.
			int specificationCount = ints[9];
			if (specificationCount > 0)
			{
				foreach (Unit candidate in candidates)
				{
					for (int j = 0; j < specificationCount; j++)
					{
						if (ints[7] != -1)
						{
							int teamId = -1;
							// Dead units, and units with no team in this state, are compared by
							// teamOnDeath; all others by their current team's id. A mismatch skips
							// every specification, so the unit is dropped.
							teamId = ((!candidate.IsAlive(actualGameState) || candidate.State(actualGameState).team == null) ? candidate.teamOnDeath : candidate.State(actualGameState).team.id);
							if (teamId != ints[7])
							{
								continue;
							}
						}
						if (ints[10 + j * 2] == 0 && candidate.State(actualGameState).unitType.id == ints[11 + j * 2])
						{
							targets.Add(candidate);
							break;
						}
						if (ints[10 + j * 2] == 1 && candidate.State(actualGameState).unitType.uClass.id == ints[11 + j * 2])
						{
							targets.Add(candidate);
							break;
						}
						if (ints[10 + j * 2] == 2 && candidate.State(actualGameState).unitType.category.id == ints[11 + j * 2])
						{
							targets.Add(candidate);
							break;
						}
					}
				}
			}
			else if (ints[7] == -1)
			{
				// With no specifications and no AI team filter, all status-filtered candidates
				// pass unchanged.
				targets = candidates;
			}
			else
			{
				foreach (Unit candidate in candidates)
				{
					int teamId = -1;
					teamId = ((!candidate.IsAlive(actualGameState) || candidate.State(actualGameState).team == null) ? candidate.teamOnDeath : candidate.State(actualGameState).team.id);
					if (teamId == ints[7])
					{
						targets.Add(candidate);
					}
				}
			}
		}
		Skin skinByName = null;
		// When the name equals GeneralUI.emptyString, skinByName stays null and null is still
		// passed to every target.
		if (strings[0] != GeneralUI.emptyString)
		{
			skinByName = SkinSelection.GetSkinByName(strings[0], true);
		}
		foreach (Unit target in targets)
		{
			// Deployed units get the skin through their visual style; undeployed ones only have it
			// stored in their skin field.
			if (target.IsDeployed())
			{
				target.visuals.visualStyle.SetSkin(skinByName);
			}
			else
			{
				target.skin = skinByName;
			}
		}
	}

	public override void OnMapCropped(int newWidth, int newHeight, int offsetX, int offsetY)
	{
		// The centre hex id is re-mapped to the id that hex gets after the crop.
		ints[1] = CropMap.GetHexIdAfterCrops(ints[1], newWidth, newHeight, offsetX, offsetY);
	}

	public override void OnFactionRemoved(Faction faction)
	{
		if (ints[5] == faction.id)
		{
			// A removed faction filter falls back to the faction of type App.noMansLand rather
			// than -1, so the effect stays filtered to a faction.
			ints[5] = App.game.scenario.GetFactionByType(App.noMansLand).id;
		}
	}

	public override void OnAITeamRemoved(AITeam team)
	{
		if (ints[7] == team.id)
		{
			// Resetting to -1 turns off the AI team filter.
			ints[7] = -1;
		}
	}

	public override void EditorUI(int posX, int posY, TriggersPanel panel)
	{
		// The scrollbar and scroll view are sized by the content height measured on the previous
		// draw; that height is reset here and rebuilt as controls are placed below.
		panel.scrollPosES = GeneralUI.scrollBarDefault.Vertical(posX + 240, posY, 240, 330, 0f, panel.effectContentHeight, panel.scrollPosES, 330f);
		GUI.BeginScrollView(new Rect(posX, posY, 240f, 330f), new Vector2(0f, panel.scrollPosES), new Rect(0f, 0f, 240f, panel.effectContentHeight), GUIStyle.none, GUIStyle.none);
		panel.effectContentHeight = 0;
		if (panel.unitSkin != null)
		{
			GUI.DrawTexture(new Rect(75f, panel.effectContentHeight, 90f, 90f), panel.unitSkin.texture);
			GUI.Label(new Rect(0f, panel.effectContentHeight + 90, 240f, 30f), panel.unitSkin.name, GeneralUI.editorUI.settingsPanel.textStyle);
		}
		else
		{
			GUI.Label(new Rect(0f, panel.effectContentHeight + 90, 240f, 30f), Localisation.GetLocalText("editor_default_skin"), GeneralUI.editorUI.settingsPanel.textStyle);
		}
		if (GUI.Button(new Rect(30f, panel.effectContentHeight, 30f, 90f), "<", GeneralUI.instance.panelButton))
		{
			// Steps back through App.skins by matching textures. With no current skin, or one at
			// index 0, no match is found and the selection wraps to the last skin.
			int previous = App.skins.Count - 1;
			for (int k = previous; k > 0; k--)
			{
				if (panel.unitSkin != null && App.skins[k].texture == panel.unitSkin.texture)
				{
					previous = k - 1;
					break;
				}
			}
			panel.unitSkin = App.skins[previous];
			strings[0] = panel.unitSkin.name;
		}
		if (GUI.Button(new Rect(180f, panel.effectContentHeight, 30f, 90f), ">", GeneralUI.instance.panelButton))
		{
			// Steps forward in the same way; when the current skin is last or unset, no match is
			// found and the selection wraps to index 0.
			int next = 0;
			for (int i = 0; i < App.skins.Count - 1; i++)
			{
				if (panel.unitSkin != null && App.skins[i].texture == panel.unitSkin.texture)
				{
					next = i + 1;
					break;
				}
			}
			panel.unitSkin = App.skins[next];
			strings[0] = panel.unitSkin.name;
		}
		panel.effectContentHeight += 150;
		panel.UnitSelect(0, panel.effectContentHeight, this, 0);
		panel.effectContentHeight += 60;
		// The filter controls appear only when no single unit is chosen, matching Execute, which
		// ignores them in that case.
		if (ints[0] == -1)
		{
			GUI.Label(new Rect(0f, panel.effectContentHeight, 240f, 30f), Localisation.GetLocalText("editor_owner"), GeneralUI.editorUI.settingsPanel.textStyle);
			panel.effectContentHeight += panel.OwnerSelect(0, panel.effectContentHeight + 30, this, 3) + 60;
			GUI.Label(new Rect(0f, panel.effectContentHeight, 240f, 30f), Localisation.GetLocalText("editor_unit_status"), GeneralUI.editorUI.settingsPanel.textStyle);
			panel.UnitStatus(0, panel.effectContentHeight + 30, this, 6);
			panel.effectContentHeight += 90;
			panel.AITeamSelect(0, panel.effectContentHeight, this, 7);
			panel.effectContentHeight += 90;
			GUI.Label(new Rect(0f, panel.effectContentHeight, 240f, 30f), Localisation.GetLocalText("editor_unit_definition"), GeneralUI.editorUI.settingsPanel.textStyle);
			ints[9] = panel.UnitSpecificationsList(0, panel.effectContentHeight + 30, this, 10, ints[9]);
			// Each specification row takes 30 pixels, so the running height grows with the count
			// returned by the list control.
			panel.effectContentHeight += ints[9] * 30 + 60;
			panel.CheckBox(0, panel.effectContentHeight, this, 8, Localisation.GetLocalText("editor_skinless_only"));
			panel.effectContentHeight += 30;
			panel.HexSelect(0, panel.effectContentHeight, this, 1);
			panel.effectContentHeight += 30;
			GUI.Label(new Rect(0f, panel.effectContentHeight, 120f, 30f), Localisation.GetLocalText("editor_distance"), GeneralUI.editorUI.settingsPanel.textStyle);
			EditBox.EditIntButton(new Rect(120f, panel.effectContentHeight, 120f, 23f), ints[2], delegate(int i)
			{
				ints[2] = i;
			});
			panel.effectContentHeight += 60;
		}
		GUI.EndScrollView();
	}
}
