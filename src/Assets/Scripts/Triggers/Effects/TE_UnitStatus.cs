/*
 * Sets fuel, strength, experience stars and entrenchment on selected units when its trigger fires,
 * and provides the editor controls for these values. Execute first pads older ints lists through
 * LegacyFix. It then takes either one unit or units gathered from a hex radius or the whole
 * scenario, filtered by AI team, owner and unit specifications. Each stat is applied only when its
 * slot is above -1, and a core-only flag can limit the changes to core units. OnAITeamRemoved and
 * EditorUI also call LegacyFix first, so every slot they index exists.
 */
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Slots of ints: 0 unit, 1 fuel, 2 strength, 3 experience, 4 entrenchment, 5 AI team, 6 hex, 7
/// radius, 8 team, 9 alliance, 10 faction, 11 core-only flag, 12 specification count, then kind/id
/// pairs from 13.
/// </summary>
public class TE_UnitStatus : TriggerEffect
{
	public TE_UnitStatus(int id, List<int> ints)
	{
		this.id = id;
		type = 16;
		this.ints = ints;
		ignoreAITurn = true;
	}

	public override TriggerEffect Clone()
	{
		TriggerEffect triggerEffect = new TE_UnitStatus(GetNextId(), new List<int>(ints));
		return triggerEffect;
	}

	public override void Execute(Trigger parent)
	{
		// Padding must happen before any slot above 4 is read, or a shorter list in the older form
		// would be indexed out of range.
		LegacyFix();
		GameState gameState = App.game.actualGameState;
		List<Unit> targets = new List<Unit>();
		Unit unit = null;
		// A unit id that no longer resolves ends the effect with no changes; it does not fall back
		// to the area filters.
		if (ints[0] != -1)
		{
			unit = App.game.scenario.GetUnitById(ints[0], gameState);
			if (unit == null)
			{
				return;
			}
		}
		int aiTeamId = -1;
		// A single unit is the only target, and the area, owner and specification filters are not
		// applied to it.
		if (unit != null)
		{
			targets.Add(unit);
			if (ints[5] != -1 && ints.Count == 6)
			{
				aiTeamId = ints[5];
				unit = null;
			}
		}
		else
		{
			if (ints[5] != -1)
			{
				aiTeamId = ints[5];
			}
			if (ints.Count > 6)
			{
				if (ints[6] != -1)
				{
					// Both unit slots of each hex within radius ints[7] are checked. A matching
					// unit's cargo is added along with it, without a team check of its own.
					Hex hexById = Map.GetHexById(ints[6]);
					List<Hex> hexesInRange = Map.GetHexesInRange(hexById, ints[7]);
					foreach (Hex hex in hexesInRange)
					{
						for (int i = 0; i < 2; i++)
						{
							Unit hexUnit = hex.State(gameState).units[i];
							if (hexUnit != null && (aiTeamId == -1 || (hexUnit.State(gameState).team != null && hexUnit.State(gameState).team.id == aiTeamId)))
							{
								targets.Add(hexUnit);
								if (hexUnit.State(gameState).cargo.Count > 0)
								{
									foreach (Unit cargoUnit in hexUnit.State(gameState).cargo)
									{
										targets.Add(cargoUnit);
									}
								}
							}
						}
					}
				}
				else
				{
					// The scenario unit list is read under its reader lock, waiting with no
					// timeout (-1), and the lock is released in finally even if the loop throws.
					App.game.scenario.State(gameState).rwl.AcquireReaderLock(-1);
					try
					{
						for (int j = 0; j < App.game.scenario.State(gameState).units.Count; j++)
						{
							Unit scenarioUnit = App.game.scenario.State(gameState).units[j];
							if (aiTeamId == -1 || (scenarioUnit.State(gameState).team != null && scenarioUnit.State(gameState).team.id == aiTeamId))
							{
								targets.Add(scenarioUnit);
							}
						}
					}
					finally
					{
						App.game.scenario.State(gameState).rwl.ReleaseReaderLock();
					}
				}
				List<Unit> owned = new List<Unit>();
				// Only the first set slot among team, alliance and faction filters the gathered
				// units; with none set, all of them pass.
				if (ints[8] != -1)
				{
					Team teamById = TeamManager.GetTeamById(App.game, ints[8]);
					foreach (Unit candidate in targets)
					{
						if (candidate.faction.alliance.team.id == teamById.id)
						{
							owned.Add(candidate);
						}
					}
				}
				else if (ints[9] != -1)
				{
					Alliance allianceById = App.game.scenario.GetAllianceById(ints[9]);
					foreach (Unit candidate in targets)
					{
						if (candidate.faction.alliance.id == allianceById.id)
						{
							owned.Add(candidate);
						}
					}
				}
				else if (ints[10] != -1)
				{
					Faction factionById = App.game.scenario.GetFactionById(ints[10]);
					foreach (Unit candidate in targets)
					{
						if (candidate.faction.id == factionById.id)
						{
							owned.Add(candidate);
						}
					}
				}
				else
				{
					foreach (Unit candidate in targets)
					{
						owned.Add(candidate);
					}
				}
				targets.Clear();
				int specificationCount = ints[12];
				if (specificationCount == 0)
				{
					foreach (Unit candidate in owned)
					{
						targets.Add(candidate);
					}
				}
				else
				{
					foreach (Unit candidate in owned)
					{
						// Specification kinds are 0 unit type, 1 class and 2 category, with the id
						// to compare in ints[14+2k].
						for (int k = 0; k < specificationCount; k++)
						{
							if (ints[13 + k * 2] == 0 && candidate.State(gameState).unitType.id == ints[14 + k * 2])
							{
								targets.Add(candidate);
							}
							else if (ints[13 + k * 2] == 1 && candidate.State(gameState).unitType.uClass.id == ints[14 + k * 2])
							{
								targets.Add(candidate);
							}
							else if (ints[13 + k * 2] == 2 && candidate.State(gameState).unitType.category.id == ints[14 + k * 2])
							{
								targets.Add(candidate);
							}
						}
					}
				}
			}
		}
		if (targets.Count <= 0)
		{
			return;
		}
		foreach (Unit target in targets)
		{
			// A core flag of 1 in ints[11] restricts the changes to units whose core is not -1.
			if (ints.Count <= 11 || ints[11] != 1 || target.core != -1)
			{
				if (ints[1] > -1)
				{
					target.SetState(gameState).fuel = ints[1];
				}
				if (ints.Count > 2 && ints[2] > -1)
				{
					// Strength is written directly and then adjusted by
					// ApplyStrengthDifficultyMod. The editor stores it in steps of 10, for example
					// 70.
					target.SetState(gameState).strength = ints[2];
					target.ApplyStrengthDifficultyMod(gameState);
				}
				if (ints.Count > 3 && ints[3] > -1)
				{
					GameExperience.SetExperienceStars(target, ints[3], gameState);
				}
				// Entrenchment is written to the unit's hex, so it needs a deployed unit whose
				// type allows entrenching.
				if (ints.Count > 4 && ints[4] > -1 && target.IsDeployed(gameState) && !target.State(gameState).unitType.noEntrench)
				{
					target.State(gameState).hex.SetState(gameState).entrenchment = ints[4];
				}
				// The UI refresh runs only for the non-simulated state.
				if (!gameState.IsSimulated())
				{
					GeneralUI.gameUI.OnUnitStatsChange(target);
				}
			}
		}
	}

	private void LegacyFix()
	{
		// Trace for a list of 2: three -1 values are added (5 slots), then one -1 for the AI team
		// (6), then seven values. Slots 5–12 end up as -1,-1,0,-1,-1,-1,0,0: no AI team, no hex,
		// radius 0, no owner, core flag off, no specifications.
		if (ints.Count == 2)
		{
			ints.Add(-1);
			ints.Add(-1);
			ints.Add(-1);
		}
		if (ints.Count < 6)
		{
			ints.Add(-1);
		}
		if (ints.Count < 13)
		{
			ints.Add(-1);
			ints.Add(0);
			ints.Add(-1);
			ints.Add(-1);
			ints.Add(-1);
			ints.Add(0);
			ints.Add(0);
		}
	}

	public override void OnAITeamRemoved(AITeam team)
	{
		LegacyFix();
		if (ints[5] == team.id)
		{
			ints[5] = -1;
		}
	}

	public override void EditorUI(int posX, int posY, TriggersPanel panel)
	{
		LegacyFix();
		panel.scrollPosES = GeneralUI.scrollBarDefault.Vertical(posX + 240, posY, 240, 330, 0f, panel.effectContentHeight, panel.scrollPosES, 330f);
		GUI.BeginScrollView(new Rect(posX, posY, 240f, 330f), new Vector2(0f, panel.scrollPosES), new Rect(0f, 0f, 240f, panel.effectContentHeight), GUIStyle.none, GUIStyle.none);
		panel.effectContentHeight = 0;
		panel.UnitSelect(0, panel.effectContentHeight, this, 0);
		panel.effectContentHeight += 60;
		if (ints[0] == -1)
		{
			// The AI team picker is hidden only when the alliance slot names an alliance that is
			// not under AI control.
			Alliance allianceById = App.game.scenario.GetAllianceById(ints[9]);
			if (allianceById == null || allianceById.control == AllianceControl.type.ai)
			{
				panel.AITeamSelect(0, 30, this, 5);
				panel.effectContentHeight += 60;
			}
			panel.HexSelect(0, panel.effectContentHeight, this, 6);
			panel.effectContentHeight += 30;
			GUI.Label(new Rect(0f, panel.effectContentHeight, 120f, 30f), Localisation.GetLocalText("editor_distance"), GeneralUI.editorUI.settingsPanel.textStyle);
			EditBox.EditIntButton(new Rect(120f, panel.effectContentHeight, 120f, 23f), ints[7], delegate(int i)
			{
				ints[7] = i;
			});
			panel.effectContentHeight += 60;
			GUI.Label(new Rect(0f, panel.effectContentHeight, 240f, 30f), Localisation.GetLocalText("editor_owner"), GeneralUI.editorUI.settingsPanel.textStyle);
			panel.effectContentHeight += panel.OwnerSelect(0, panel.effectContentHeight + 30, this, 3, hasInvert: true, 8) + 60;
			panel.CheckBox(0, panel.effectContentHeight, this, 11, Localisation.GetLocalText("editor_core_units"));
			panel.effectContentHeight += 60;
			GUI.Label(new Rect(0f, panel.effectContentHeight, 240f, 30f), Localisation.GetLocalText("editor_unit_definition"), GeneralUI.editorUI.settingsPanel.textStyle);
			ints[12] = panel.UnitSpecificationsList(0, panel.effectContentHeight + 30, this, 13, ints[12]);
			panel.effectContentHeight += ints[12] * 30 + 30;
		}
		bool enabled = ints[1] != -1;
		enabled = GUI.Toggle(new Rect(0f, panel.effectContentHeight, 120f, 30f), enabled, Localisation.GetLocalText("unit_fuel"), GeneralUI.editorUI.settingsPanel.checkBoxStyle);
		if (enabled && ints[1] == -1)
		{
			// Turning fuel on starts from the chosen unit's type fuel stat, or from 10 when no
			// single unit is chosen.
			if (ints[0] != -1)
			{
				ints[1] = App.game.scenario.GetUnitById(ints[0], App.game.actualGameState).state.unitType.stats.fuel;
			}
			else
			{
				ints[1] = 10;
			}
		}
		if (!enabled && ints[1] != -1)
		{
			ints[1] = -1;
		}
		if (ints[1] != -1)
		{
			// Negative input is ignored, since -1 marks the stat as off.
			EditBox.EditIntButton(new Rect(180f, panel.effectContentHeight + 5, 60f, 20f), ints[1], delegate(int i)
			{
				if (i >= 0)
				{
					ints[1] = i;
				}
			});
		}
		enabled = ints[2] != -1;
		enabled = GUI.Toggle(new Rect(0f, panel.effectContentHeight + 30, 120f, 30f), enabled, Localisation.GetLocalText("unit_strength"), GeneralUI.editorUI.settingsPanel.checkBoxStyle);
		if (enabled && ints[2] == -1)
		{
			ints[2] = 100;
		}
		if (!enabled && ints[2] != -1)
		{
			ints[2] = -1;
		}
		if (ints[2] != -1)
		{
			// Strength is edited in tens and clamped to 0..10, so typing 7 stores 70 and typing 15
			// stores 100.
			EditBox.EditIntButton(new Rect(180f, panel.effectContentHeight + 35, 60f, 20f), ints[2] / 10, delegate(int i)
			{
				ints[2] = Mathf.Max(0, Mathf.Min(10, i)) * 10;
			});
		}
		enabled = ints[3] != -1;
		enabled = GUI.Toggle(new Rect(0f, panel.effectContentHeight + 60, 120f, 30f), enabled, Localisation.GetLocalText("unit_experience"), GeneralUI.editorUI.settingsPanel.checkBoxStyle);
		if (enabled && ints[3] == -1)
		{
			ints[3] = 0;
		}
		if (!enabled && ints[3] != -1)
		{
			ints[3] = -1;
		}
		if (ints[3] != -1)
		{
			EditBox.EditIntButton(new Rect(180f, panel.effectContentHeight + 65, 60f, 20f), ints[3], delegate(int i)
			{
				if (i >= 0)
				{
					ints[3] = i;
				}
			});
		}
		enabled = ints[4] != -1;
		enabled = GUI.Toggle(new Rect(0f, panel.effectContentHeight + 90, 120f, 30f), enabled, Localisation.GetLocalText("unit_entrenchment"), GeneralUI.editorUI.settingsPanel.checkBoxStyle);
		if (enabled && ints[4] == -1)
		{
			ints[4] = 0;
		}
		if (!enabled && ints[4] != -1)
		{
			ints[4] = -1;
		}
		if (ints[4] != -1)
		{
			EditBox.EditIntButton(new Rect(180f, panel.effectContentHeight + 95, 60f, 20f), ints[4], delegate(int i)
			{
				// Entrenchment input is clamped to 0..10.
				ints[4] = Mathf.Max(0, Mathf.Min(10, i));
			});
		}
		// The four stat rows take 30 pixels each.
		panel.effectContentHeight += 120;
		GUI.EndScrollView();
	}
}
