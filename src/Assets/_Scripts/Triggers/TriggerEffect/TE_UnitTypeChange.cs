/*
 * Switches a chosen set of units to one unit type when run, and draws the editor controls that
 * configure it. Execute picks either one unit by id or a gathered set, from hexes within range of
 * a hex (occupants and their cargo) or from every scenario unit. The gathered set is then narrowed
 * by owner and by unit specifications stored as pairs after index 8. LegacyFix pads short int
 * lists to the expected layout and runs before Execute or EditorUI reads them.
 */
using UnityEngine;
using System.Collections.Generic;

public class TE_UnitTypeChange : TriggerEffect
{
	// ints[0] = unit
	// ints[1] = factiontype
	// ints[2] = change static type? 0 = no, 1 = yes

	// ints[3] = has hex, -1 = false, hexId = true
	// ints[4] = hexrange
	// ints[5] = team
	// ints[6] = alliance
	// ints[7] = faction
	// ints[8] = unitspec count

	public TE_UnitTypeChange(int id, List<int> ints)
	{
		this.id = id;
		this.type = 25;
		this.ints = ints;
	}

	public override TriggerEffect Clone()
	{
		// The int list is copied, so editing the clone leaves this effect's values unchanged; the
		// clone also gets a fresh id.
		TriggerEffect effect = new TE_UnitTypeChange(TriggerEffect.GetNextId(), new List<int>(this.ints));
		return effect;
	}

	public override void Execute(Trigger parent)
	{
		// Padding comes first because indexes 2 to 8 are read below, and a shorter list would
		// throw.
		this.LegacyFix();
		GameState gs = App.game.actualGameState;
		UnitType ut = null;

		// A value of -1 or an unknown type id leaves ut null, so the effect does nothing.
		if (ints[1] != -1)
			ut = App.GetUnitTypeById(ints[1]);
		if (ut == null)
			return;

		List<Unit> tempUnits = new List<Unit>();
		// A specific unit bypasses the hex, owner and specification filters entirely, and a
		// missing unit ends the effect.
		if (this.ints[0] != -1)
		{
			Unit u = App.game.scenario.GetUnitById(this.ints[0], gs);
			if (u == null)
				return;
			tempUnits.Add(u);
		}
		else
		{
			if (this.ints[3] != -1)
			{
				Hex from = Map.GetHexById(this.ints[3]);
				List<Hex> hexes = Map.GetHexesInRange(from, this.ints[4]);

				foreach (Hex hex in hexes)
				{
					// Each hex state has two unit slots, and both are checked; units carried as
					// cargo by an occupant are switched too.
					for (int i = 0; i < 2; i++)
					{
						if (hex.State(gs).units[i] != null)
						{
							tempUnits.Add(hex.State(gs).units[i]);
							if (hex.State(gs).units[i].State(gs).cargo.Count > 0)
							{
								foreach (Unit u in hex.State(gs).units[i].State(gs).cargo)
								{
									tempUnits.Add(u);
								}
							}
						}
					}
				}
			}
			else
			{
				// The scenario unit list is copied under a reader lock with no timeout, and the
				// finally block releases it even if copying throws.
				App.game.scenario.State(gs).rwl.AcquireReaderLock(-1);
				try
				{
					for (int i = 0; i < App.game.scenario.State(gs).units.Count; i++)
					{
						tempUnits.Add(App.game.scenario.State(gs).units[i]);
					}
				}
				finally
				{
					App.game.scenario.State(gs).rwl.ReleaseReaderLock();
				}
			}

			List<Unit> filteredUnits = new List<Unit>();
			// Only the first owner filter that is not -1 applies, in the order team, alliance,
			// faction; for example, team -1 with alliance 3 keeps alliance 3's units and ignores
			// ints[7].
			if (this.ints[5] != -1)
			{
				Team team = TeamManager.GetTeamById(App.game, this.ints[5]);
				foreach (Unit u in tempUnits)
				{
					if (u.faction.alliance.team.id == team.id)
						filteredUnits.Add(u);
				}
			}
			else if (this.ints[6] != -1)
			{
				Alliance alliance = App.game.scenario.GetAllianceById(this.ints[6]);
				foreach (Unit u in tempUnits)
				{
					if (u.faction.alliance.id == alliance.id)
						filteredUnits.Add(u);
				}
			}
			else if (this.ints[7] != -1)
			{
				Faction faction = App.game.scenario.GetFactionById(this.ints[7]);
				foreach (Unit u in tempUnits)
				{
					if (u.faction.id == faction.id)
						filteredUnits.Add(u);
				}
			}
			else
			{
				foreach (Unit u in tempUnits)
				{
					filteredUnits.Add(u);
				}
			}

			tempUnits.Clear();
			int specCount = this.ints[8];

			// Pair i sits at ints[9+2i] (0 = unit type, 1 = class, 2 = category) and ints[10+2i]
			// (the id), so a count of 2 reads ints[9..12]. A unit is kept if any pair matches, and
			// the break stops it being added twice.
			if (specCount == 0)
			{
				foreach (Unit u in filteredUnits)
				{
					tempUnits.Add(u);
				}
			}
			else
			{
				foreach (Unit unit in filteredUnits)
				{
					for (int i = 0; i < specCount; i++)
					{
						if (ints[9 + i * 2] == 0 && unit.State(gs).unitType.id == ints[10 + i * 2])
						{ 
							tempUnits.Add(unit);
							break;
						}
						if (ints[9 + i * 2] == 1 && unit.State(gs).unitType.uClass.id == ints[10 + i * 2])
						{
							tempUnits.Add(unit);
							break;
						}
						if (ints[9 + i * 2] == 2 && unit.State(gs).unitType.category.id == ints[10 + i * 2])
						{
							tempUnits.Add(unit);
							break;
						}
					}
				}
			}
		}

		if (tempUnits.Count > 0)
		{
			foreach (Unit tu in tempUnits)
			{
				tu.SwitchTo(ut, gs);
				// With ints[2] set to 1, the new type also becomes the unit's original type.
				if (this.ints.Count > 2 && this.ints[2] == 1)
					tu.SetState(gs).originalType = ut;
				if (!gs.IsSimulated())
					GeneralUI.gameUI.OnUnitSwitchType(tu, ut);
			}
		}
	}

	void LegacyFix()
	{
		// A missing change-original flag defaults to 1.
		if (this.ints.Count < 3)
		{
			this.ints.Add(1);
		}
		// The six defaults set no hex, range 0, team 0, alliance -1, faction -1 and no
		// specifications, so a 3-value list becomes 9.
		if (this.ints.Count < 9)
		{
			this.ints.Add(-1);
			this.ints.Add(0);
			this.ints.Add(0);
			this.ints.Add(-1);
			this.ints.Add(-1);
			this.ints.Add(0);
		}
	}

	public override void EditorUI(int posX, int posY, TriggersPanel panel)
	{
		this.LegacyFix();

		panel.scrollPosES = GeneralUI.scrollBarDefault.Vertical(
			posX + 240,
			posY,
			240,
			330,
			0,
			panel.effectContentHeight,
			panel.scrollPosES,
			330f,
			5);

		GUI.BeginScrollView(new Rect(posX, posY, 240, 330), new Vector2(0, panel.scrollPosES), new Rect(0, 0, 240, panel.effectContentHeight), GUIStyle.none, GUIStyle.none);

		// Effect type name
		GUI.Label(new Rect(0, 0, 100, 30), Localisation.GetLocalText("editor_unit_type"), GeneralUI.editorUI.settingsPanel.textStyle);
		panel.UnitTypeSelect(0, 30, this, 1);
		panel.CheckBox(0, 60, this, 2, Localisation.GetLocalText("editor_change_original_unittype"));

		panel.UnitSelect(0, 120, this, 0);
		panel.effectContentHeight = 150;

		// The hex, range, owner and specification controls appear only without a specific unit,
		// matching the selection logic in Execute.
		if (this.ints[0] == -1)
		{
			panel.HexSelect(0, panel.effectContentHeight, this, 3);
			panel.effectContentHeight += 30;
			GUI.Label(new Rect(0, panel.effectContentHeight, 120, 30), Localisation.GetLocalText("editor_distance"), GeneralUI.editorUI.settingsPanel.textStyle);
			EditBox.EditIntButton(new Rect(120, panel.effectContentHeight, 120, 23), this.ints[4], (int i)
				=>
			{
				this.ints[4] = i;
			});

			panel.effectContentHeight += 60;
			GUI.Label(new Rect(0, panel.effectContentHeight, 240, 30), Localisation.GetLocalText("editor_owner"), GeneralUI.editorUI.settingsPanel.textStyle);
			panel.effectContentHeight += panel.OwnerSelect(0, panel.effectContentHeight + 30, this, 5) + 60;

			GUI.Label(new Rect(0, panel.effectContentHeight, 240, 30), Localisation.GetLocalText("editor_unit_definition"), GeneralUI.editorUI.settingsPanel.textStyle);
			// The list control returns the new pair count, and the content height grows 30 per
			// pair plus a heading row.
			this.ints[8] = panel.UnitSpecificationsList(0, panel.effectContentHeight + 30, this, 9, this.ints[8]);
			panel.effectContentHeight += this.ints[8] * 30 + 30;
		}

		GUI.EndScrollView();
	}
}
