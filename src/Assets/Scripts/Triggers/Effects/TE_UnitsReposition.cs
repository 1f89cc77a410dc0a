/*
 * Moves one deployed unit to a target hex and can shift the rest of its team by the same offset,
 * so the team keeps its formation. Each move carries entrenchment over, updates the hex slots and
 * the unit's position, refreshes line of sight, radar and the minimap, and captures territory.
 * Team members are moved in repeated passes until a pass moves no one, so a unit blocked by a
 * teammate gets another try after that teammate leaves. EditorUI pads the include-team slot on
 * shorter lists and toggles it.
 */
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Slots of ints: 0 target hex, 1 unit, 2 AI team id, 3 include-team flag.
/// </summary>
public class TE_UnitsReposition : TriggerEffect
{
	public TE_UnitsReposition(int id, List<int> ints)
	{
		this.id = id;
		type = 18;
		this.ints = ints;
		ignoreAITurn = true;
	}

	public override TriggerEffect Clone()
	{
		TriggerEffect triggerEffect = new TE_UnitsReposition(GetNextId(), new List<int>(ints));
		return triggerEffect;
	}

	public override void Execute(Trigger parent)
	{
		GameState actualGameState = App.game.actualGameState;
		if (ints[0] == -1)
		{
			return;
		}
		Hex hexById = Map.GetHexById(ints[0]);
		Hex hex = null;
		Unit unit = null;
		if (ints[1] != -1)
		{
			unit = App.game.scenario.GetUnitById(ints[1], actualGameState);
			if (unit == null || !unit.IsDeployed(actualGameState))
			{
				return;
			}
			hex = unit.State(actualGameState).hex;
			// The move needs the target hex's slot for the unit's field to be empty; otherwise
			// nothing moves, team members included.
			if (hexById.State(actualGameState).units[unit.State(actualGameState).unitType.field] == null)
			{
				// The target hex takes the old hex's entrenchment and the vacated hex is reset to
				// 0, so entrenchment follows the unit.
				hexById.SetState(actualGameState).entrenchment = hex.State(actualGameState).entrenchment;
				hex.SetState(actualGameState).entrenchment = 0;
				Hex previousHex = unit.State(actualGameState).hex;
				unit.State(actualGameState).hex.SetState(actualGameState).units[unit.State(actualGameState).unitType.field] = null;
				unit.SetState(actualGameState).hex = hexById;
				hexById.SetState(actualGameState).units[unit.State(actualGameState).unitType.field] = unit;
				unit.visuals.transform.position = hexById.position;
				// Fog-of-war and minimap updates run only once the scenario controller is ready.
				if (App.scenarioController.ready)
				{
					GameLOS.FoWChange(hexById, previousHex, unit, unit.State(actualGameState).unitType, unit.State(actualGameState).unitType, unit.faction.alliance, actualGameState);
					GameRadarLOS.FoWChange(hexById, previousHex, unit, unit.State(actualGameState).unitType, unit.State(actualGameState).unitType, unit.faction.alliance, actualGameState);
					if (!actualGameState.IsSimulated())
					{
						GeneralUI.gameUI.minimap.UpdateHex(previousHex);
						GeneralUI.gameUI.minimap.UpdateHex(hexById);
					}
				}
				if (unit.CanCaptureHexes(actualGameState))
				{
					GameTerritory.CaptureHexes(unit.faction, new List<Hex> { hexById }, actualGameState);
				}
			}
			else
			{
				return;
			}
		}
		else
		{
			return;
		}
		AITeam team = null;
		// ints[2] only gates this phase and must resolve to an AI team; the units moved are those
		// of the anchor unit's own team.
		if (ints[2] != -1)
		{
			team = AI.GetAiTeamById(ints[2]);
			if (team == null)
			{
				return;
			}
		}
		else if (ints.Count > 3 && ints[3] == 1)
		{
			team = unit.State(actualGameState).team;
		}
		if (team == null || unit == null || unit.state.team == null)
		{
			return;
		}
		List<Unit> teamUnits = new List<Unit>();
		foreach (Unit teamUnit in unit.state.team.state.units)
		{
			teamUnits.Add(teamUnit);
		}
		// moved[] limits each member to a single move, and the anchor unit itself is skipped.
		bool[] moved = new bool[teamUnits.Count];
		bool changed = true;
		while (changed)
		{
			changed = false;
			for (int i = 0; i < teamUnits.Count; i++)
			{
				Unit member = teamUnits[i];
				if (unit.id == member.id || moved[i])
				{
					continue;
				}
				// Columns shift by the anchor's x offset. When the anchor changed column parity
				// and the member's column parity differs from the anchor's starting column, y gets
				// -1 for odd columns or +1 for even ones. Example: anchor moves from (2,5) to
				// (3,5); member (5,4) has an odd column and goes to (6,3); member (4,4) shares the
				// anchor's parity and goes to (5,4).
				int x = hexById.x - hex.x + member.State(App.game.actualGameState).hex.x;
				int y = ((!(hex.x % 2 == hexById.x % 2) && !(hex.x % 2 == member.state.hex.x % 2)) ? ((member.state.hex.x % 2 != 0) ? (hexById.y - hex.y + member.state.hex.y - 1) : (hexById.y - hex.y + member.state.hex.y + 1)) : (hexById.y - hex.y + member.state.hex.y));
				Hex targetHex = Map.GetHex(x, y);
				// An off-map or occupied target skips the member for this pass; it is tried again
				// in the next pass if any other unit moved in this one.
				if (targetHex == null || targetHex.State(App.game.actualGameState).units[member.State(actualGameState).unitType.field] != null)
				{
					continue;
				}
				changed = true;
				moved[i] = true;
				targetHex.SetState(App.game.actualGameState).entrenchment = member.State(actualGameState).hex.State(actualGameState).entrenchment;
				member.State(actualGameState).hex.SetState(actualGameState).entrenchment = 0;
				Hex previousMemberHex = member.State(actualGameState).hex;
				member.State(actualGameState).hex.SetState(actualGameState).units[member.State(actualGameState).unitType.field] = null;
				member.SetState(actualGameState).hex = targetHex;
				targetHex.SetState(actualGameState).units[member.State(actualGameState).unitType.field] = member;
				member.visuals.transform.position = targetHex.position;
				if (App.scenarioController.ready)
				{
					GameLOS.FoWChange(targetHex, previousMemberHex, member, member.State(actualGameState).unitType, member.State(actualGameState).unitType, member.faction.alliance, actualGameState);
					GameRadarLOS.FoWChange(targetHex, previousMemberHex, member, member.State(actualGameState).unitType, member.State(actualGameState).unitType, member.faction.alliance, actualGameState);
					if (!actualGameState.IsSimulated())
					{
						GeneralUI.gameUI.minimap.UpdateHex(previousMemberHex);
						GeneralUI.gameUI.minimap.UpdateHex(targetHex);
					}
				}
				if (member.CanCaptureHexes(actualGameState))
				{
					// The member's new hex is captured, as was done for the anchor.
					GameTerritory.CaptureHexes(member.faction, new List<Hex> { member.State(actualGameState).hex }, actualGameState);
				}
			}
		}
	}

	public override void OnMapCropped(int newWidth, int newHeight, int offsetX, int offsetY)
	{
		ints[0] = CropMap.GetHexIdAfterCrops(ints[0], newWidth, newHeight, offsetX, offsetY);
	}

	public override void EditorUI(int posX, int posY, TriggersPanel panel)
	{
		panel.HexSelect(posX, posY, this, 0);
		panel.UnitSelect(posX, posY + 60, this, 1);
		// Lists saved with three slots get the include-team flag, set on when an AI team was
		// already chosen.
		if (ints.Count < 4)
		{
			if (ints[2] != -1)
			{
				ints.Add(1);
			}
			else
			{
				ints.Add(0);
			}
		}
		bool includeTeam = ints[3] == 1;
		includeTeam = GUI.Toggle(new Rect(posX, posY + 120, 240f, 30f), includeTeam, Localisation.GetLocalText("editor_include_team"), GeneralUI.editorUI.settingsPanel.checkBoxStyle);
		if (includeTeam && ints[3] == 0)
		{
			ints[3] = 1;
		}
		if (!includeTeam && ints[3] == 1)
		{
			ints[3] = 0;
		}
	}
}
