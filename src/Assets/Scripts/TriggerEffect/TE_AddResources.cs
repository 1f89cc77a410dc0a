/*
 * Trigger effect that grants an amount of resources to a team, an alliance or a single faction,
 * and can float a "+N" text on the map. All settings live in the integer list ints: [2] amount,
 * [3] hex, [4] unit, [5] team, [6] alliance, [7] faction. Execute, EditorUI and the removal and
 * crop handlers all index into this layout. Execute and EditorUI first call LegacyFix, which
 * rewrites older shorter lists into this eight-slot form.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TE_AddResources : TriggerEffect
{
	public TE_AddResources(int id, List<int> ints)
	{
		this.id = id;
		this.type = 7;
		this.ints = ints;
	}

	public override TriggerEffect Clone()
	{
		// The settings list is copied so that editing the clone does not change this effect.
		TriggerEffect result = new TE_AddResources(TriggerEffect.GetNextId(), new List<int>(this.ints));
		return result;
	}

	public override void Execute(Trigger parent)
	{
		this.LegacyFix();
		GameState actualGameState = App.game.actualGameState;
		bool flag = false;
		// LegacyFix has just run, so ints[0] holds -9999 at this point and the team, alliance and
		// faction branches decide who receives the resources.
		if (this.ints[0] != -9999)
		{
			Faction factionById = App.game.scenario.GetFactionById(this.ints[0]);
			int num = this.ints[1];
			int num2 = this.ints[2];
			factionById.AddResources(num2, App.game.actualGameState);
		}
		else if (this.ints[5] != -1)
		{
			Team teamById = TeamManager.GetTeamById(App.game, this.ints[5]);
			if (teamById != null)
			{
				foreach (Alliance alliance in teamById.alliances)
				{
					foreach (Faction faction in alliance.factions)
					{
						faction.AddResources(this.ints[2], App.game.actualGameState);
						if (faction.alliance.id == App.game.scenario.playerAlliance.id)
						{
							flag = true;
						}
					}
				}
			}
		}
		else if (this.ints[6] != -1)
		{
			Alliance allianceById = App.game.scenario.GetAllianceById(this.ints[6]);
			foreach (Faction faction2 in allianceById.factions)
			{
				faction2.AddResources(this.ints[2], App.game.actualGameState);
				if (faction2.alliance.id == App.game.scenario.playerAlliance.id)
				{
					flag = true;
				}
			}
		}
		else if (this.ints[7] != -1)
		{
			Faction factionById2 = App.game.scenario.GetFactionById(this.ints[7]);
			factionById2.AddResources(this.ints[2], App.game.actualGameState);
			if (factionById2.alliance.id == App.game.scenario.playerAlliance.id)
			{
				flag = true;
			}
		}
		// The floating text is shown only when at least one receiving faction is in the player's
		// alliance.
		if (flag)
		{
			int num2 = this.ints[3];
			if (num2 != -1)
			{
				Hex hexById = Map.GetHexById(num2);
				// Text is raised 0.7 units above the hex, e.g. "+50a" for an amount of 50.
				App.map.effectManager.PlayValueText(2, hexById.position + new Vector3(0f, 0.7f, 0f), Quaternion.identity, "+" + this.ints[2] + "a");
			}
			// Older lists may lack the unit slot, so the count is checked before reading it.
			if (this.ints.Count > 4)
			{
				int num3 = this.ints[4];
				if (num3 != -1)
				{
					Unit unitById = App.game.scenario.GetUnitById(num3, actualGameState);
					if (unitById != null)
					{
						if (unitById.IsDeployed(actualGameState))
						{
							App.map.effectManager.PlayValueText(2, unitById.State(actualGameState).hex.position + new Vector3(0f, 0.7f, 0f), Quaternion.identity, "+" + this.ints[2] + "a");
						}
						else if (unitById.IsDead(actualGameState))
						{
							App.map.effectManager.PlayValueText(2, unitById.State(actualGameState).prevHex.position + new Vector3(0f, 0.7f, 0f), Quaternion.identity, "+" + this.ints[2] + "a");
						}
					}
				}
			}
		}
	}

	public override void OnMapCropped(int newWidth, int newHeight, int offsetX, int offsetY)
	{
		this.ints[3] = CropMap.GetHexIdAfterCrops(this.ints[3], newWidth, newHeight, offsetX, offsetY);
	}

	public override void OnFactionRemoved(Faction faction)
	{
		if (this.ints[0] != -9999)
		{
			if (this.ints[0] == faction.id)
			{
				// The target moves to the no-man's-land faction so the effect keeps a valid
				// faction.
				this.ints[0] = App.game.scenario.GetFactionByType(App.noMansLand).id;
			}
		}
		else if (this.ints[7] == faction.id)
		{
			this.ints[7] = App.game.scenario.GetFactionByType(App.noMansLand).id;
		}
	}

	public override void OnAllianceRemoved(Alliance alliance)
	{
		if (this.ints[0] == -9999 && this.ints[6] == alliance.id)
		{
			// The target falls back to the scenario's first alliance.
			this.ints[6] = App.game.scenario.alliances[0].id;
		}
	}

	/// <summary>
	/// Converts a list to the eight-slot layout. For example [3, 0, 50, -1] is padded to five, gets
	/// -1, -1, 3 appended and has slot 0 replaced, giving [-9999, 0, 50, -1, -1, -1, -1, 3].
	/// </summary>
	private void LegacyFix()
	{
		if (this.ints[0] != -9999)
		{
			while (this.ints.Count < 5)
			{
				this.ints.Add(-1);
			}
			this.ints.Add(-1);
			this.ints.Add(-1);
			this.ints.Add(this.ints[0]);
			this.ints[0] = -9999;
		}
		else if (this.ints.Count < 8)
		{
			int value = this.ints[this.ints.Count - 3];
			int value2 = this.ints[this.ints.Count - 2];
			int value3 = this.ints[this.ints.Count - 1];
			this.ints[this.ints.Count - 3] = -1;
			this.ints[this.ints.Count - 2] = -1;
			this.ints[this.ints.Count - 1] = -1;
			while (this.ints.Count < 8)
			{
				this.ints.Add(-1);
			}
			this.ints[this.ints.Count - 3] = value;
			this.ints[this.ints.Count - 2] = value2;
			this.ints[this.ints.Count - 1] = value3;
		}
	}

	public override void EditorUI(int posX, int posY, TriggersPanel panel)
	{
		this.LegacyFix();
		// The content height from the previous draw sizes the scrollbar, and the code below
		// recomputes it.
		panel.scrollPosES = GeneralUI.scrollBarDefault.Vertical(posX + 240, posY, 240, 330, 0f, (float)panel.effectContentHeight, panel.scrollPosES, 330f, 5f);
		GUI.BeginScrollView(new Rect((float)posX, (float)posY, 240f, 330f), new Vector2(0f, panel.scrollPosES), new Rect(0f, 0f, 240f, (float)panel.effectContentHeight), GUIStyle.none, GUIStyle.none);
		GUI.Label(new Rect(0f, 0f, 240f, 30f), Localisation.GetLocalText("editor_owner"), GeneralUI.editorUI.settingsPanel.textStyle);
		// The owner picker is passed index 5, and the rows that follow start 60 pixels below where
		// it ends.
		panel.effectContentHeight = panel.OwnerSelect(0, 30, this, 5) + 60;
		this.ints[1] = 0;
		GUI.Label(new Rect(0f, (float)panel.effectContentHeight, 120f, 30f), Localisation.GetLocalText("editor_value"), GeneralUI.editorUI.settingsPanel.textStyle);
		EditBox.EditIntButton(new Rect(120f, (float)panel.effectContentHeight, 120f, 20f), this.ints[2], delegate(int i)
		{
			this.ints[2] = i;
		});
		panel.effectContentHeight += 60;
		GUI.Label(new Rect(0f, (float)panel.effectContentHeight, 240f, 30f), Localisation.GetLocalText("editor_optional"), GeneralUI.editorUI.settingsPanel.textStyle);
		if (GUI.Button(new Rect(0f, (float)(panel.effectContentHeight + 30), 120f, 30f), Localisation.GetLocalText("target_hex"), GeneralUI.instance.panelButton))
		{
			GeneralUI.editorUI.settingsPanel.Hide();
			List<Hex> list = new List<Hex>();
			if (this.ints[3] != -1)
			{
				list.Add(Map.GetHexById(this.ints[3]));
			}
			GeneralUI.editorUI.tools.SetHexSelectFunc(delegate(Hex hex)
			{
				this.ints[3] = hex.id;
				// Choosing a hex clears any chosen unit, so a new selection replaces the earlier
				// unit choice.
				this.ints[4] = -1;
				GeneralUI.editorUI.settingsPanel.Show();
			}, list);
		}
		if (this.ints[3] != -1 && GUI.Button(new Rect(120f, (float)(panel.effectContentHeight + 30), 120f, 30f), Localisation.GetLocalText("remove_hex"), GeneralUI.instance.panelButton))
		{
			this.ints[3] = -1;
		}
		panel.effectContentHeight += 60;
		// The unit picker writes to index 4, so a four-entry list is extended first.
		if (this.ints.Count == 4)
		{
			this.ints.Add(-1);
		}
		panel.UnitSelect(0, panel.effectContentHeight, this, 4);
		panel.effectContentHeight += 30;
		GUI.EndScrollView();
	}
}
