/*
 * Unlocks a commander type when the trigger fires, driven by an int list in which index 0 is the
 * commander type id, index 1 an optional unit id (-1 means none) and index 2 a faction id. Execute
 * uses these to pick the unit or faction that receives the commander. OnFactionRemoved rewrites
 * the stored faction when that faction goes away. EditorUI draws the editor panel, cycles
 * commander types, and fills missing list slots before the unit and faction selectors write into
 * slots 1 and 2.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TE_Commander : TriggerEffect
{
	public TE_Commander(int id, List<int> ints)
	{
		this.id = id;
		type = TriggerEffectType.Commander;
		this.ints = ints;
	}

	public override TriggerEffect Clone()
	{
		// The list is copied so that editing the clone leaves this effect's settings unchanged.
		return new TE_Commander(GetNextId(), new List<int>(ints));
	}

	public override void Execute(Trigger parent)
	{
		GameState state = App.game.actualGameState;
		// The unit path is taken only when slot 1 holds a real unit id; the commander then goes to
		// that unit's faction.
		if (ints.Count > 1 && ints[1] != -1)
		{
			Unit unitById = App.game.scenario.GetUnitById(ints[1], App.game.actualGameState);
			// If the unit id no longer resolves, nothing is unlocked.
			if (unitById != null)
			{
				GameCommanders.UnlockCommander(App.GetCommanderTypeById(ints[0]), unitById.faction, unitById, App.game.actualGameState);
			}
		}
		else if (ints.Count < 3)
		{
			// With one or two entries, for example [5] or [5, -1], no faction is stored, so the
			// faction matching the commander's first allowed faction type is used.
			CommanderType commanderTypeById = App.GetCommanderTypeById(ints[0]);
			GameCommanders.UnlockCommander(commanderTypeById, App.game.scenario.GetFactionByType(commanderTypeById.factionTypes[0]), App.game.actualGameState);
		}
		else
		{
			// Three entries and no unit: the stored faction id in slot 2 is used.
			GameCommanders.UnlockCommander(App.GetCommanderTypeById(ints[0]), App.game.scenario.GetFactionById(ints[2]), App.game.actualGameState);
		}
	}

	public override void OnFactionRemoved(Faction faction)
	{
		// Only lists that have a faction slot are touched; a removed faction is replaced by the
		// faction of type App.noMansLand.
		if (ints.Count > 2 && ints[2] == faction.id)
		{
			ints[2] = App.game.scenario.GetFactionByType(App.noMansLand).id;
		}
	}

	public override void EditorUI(int posX, int posY, TriggersPanel panel)
	{
		// The scroll bar uses the content height left over from the previous draw, which is
		// recomputed further down.
		panel.scrollPosES = GeneralUI.scrollBarDefault.Vertical(posX + 240, posY, 240, 330, 0f, panel.effectContentHeight, panel.scrollPosES, 330f, 5f);
		GUI.BeginScrollView(new Rect(posX, posY, 240f, 330f), new Vector2(0f, panel.scrollPosES), new Rect(0f, 0f, 240f, panel.effectContentHeight), GUIStyle.none, GUIStyle.none);
		GUI.Label(new Rect(0f, 0f, 240f, 30f), Localisation.GetLocalText("editor_commander"), GeneralUI.editorUI.settingsPanel.textStyle);
		GUI.Label(new Rect(30f, 30f, 180f, 30f), Localisation.GetLocalText("commander_" + ints[0]), GeneralUI.editorUI.settingsPanel.textCenterStyle);
		if (GUI.Button(new Rect(0f, 30f, 30f, 30f), "<", GeneralUI.instance.panelButton))
		{
			int num = App.commanderTypes.IndexOf(App.GetCommanderTypeById(ints[0]));
			// Steps backward, wrapping from index 0 to the last type and skipping types marked
			// noEditor.
			do
			{
				num--;
				if (num < 0)
				{
					num = App.commanderTypes.Count - 1;
				}
			}
			while (App.commanderTypes[num].noEditor);
			ints[0] = App.commanderTypes[num].id;
			// Portrait and stats are stored on the panel when the choice changes, so they are not
			// reloaded on every frame.
			panel.commanderImageEffect = Memory.LoadUIPortraitIcon("Graphics/Commanders/commander_" + ints[0] + ".png", false);
			panel.commanderStats = App.GetCommanderTypeById(ints[0]).GetUIStats();
			// With no unit chosen, a faction whose type the new commander does not allow is
			// swapped for the faction of its first allowed type, if the scenario has one.
			if (ints[1] == -1 && !App.GetCommanderTypeById(ints[0]).factionTypes.Contains(App.game.scenario.GetFactionById(ints[2]).factionType))
			{
				Faction factionByType = App.game.scenario.GetFactionByType(App.GetCommanderTypeById(ints[0]).factionTypes[0]);
				if (factionByType != null)
				{
					ints[2] = factionByType.id;
				}
			}
		}
		if (GUI.Button(new Rect(210f, 30f, 30f, 30f), ">", GeneralUI.instance.panelButton))
		{
			int num2 = App.commanderTypes.IndexOf(App.GetCommanderTypeById(ints[0]));
			// Same as the "<" button but stepping forward and wrapping to index 0.
			do
			{
				num2++;
				if (num2 > App.commanderTypes.Count - 1)
				{
					num2 = 0;
				}
			}
			while (App.commanderTypes[num2].noEditor);
			ints[0] = App.commanderTypes[num2].id;
			panel.commanderImageEffect = Memory.LoadUIPortraitIcon("Graphics/Commanders/commander_" + ints[0] + ".png", false);
			panel.commanderStats = App.GetCommanderTypeById(ints[0]).GetUIStats();
			if (ints[1] == -1 && !App.GetCommanderTypeById(ints[0]).factionTypes.Contains(App.game.scenario.GetFactionById(ints[2]).factionType))
			{
				Faction factionByType2 = App.game.scenario.GetFactionByType(App.GetCommanderTypeById(ints[0]).factionTypes[0]);
				if (factionByType2 != null)
				{
					ints[2] = factionByType2.id;
				}
			}
		}
		panel.effectContentHeight = 90;
		GUI.DrawTexture(new Rect(0f, panel.effectContentHeight, 135f, 135f), panel.commanderImageEffect, ScaleMode.ScaleToFit, false);
		for (int i = 0; i < panel.commanderStats.GetLength(0); i++)
		{
			// Stats are laid out two per row: i = 3 gives x = 137 + 52 = 189 and a row offset of
			// 70.
			GUI.Button(new Rect((float)(137 + 52 * (i % 2)), (float)(panel.effectContentHeight + 70 * (i / 2)), 51f, 64f), new GUIContent(GeneralUI.instance.stats[int.Parse(panel.commanderStats[i, 0])], "tooltip_stat_" + GeneralUI.statTooltips[int.Parse(panel.commanderStats[i, 0])]), GeneralUI.instance.emptyStyle);
			GUI.Label(new Rect((float)(137 + 52 * (i % 2)), (float)(panel.effectContentHeight + 39 + 70 * (i / 2)), 51f, 20f), panel.commanderStats[i, 1], GeneralUI.instance.statStyle);
		}
		// Unused stat slots up to four are drawn as empty images.
		for (int i = panel.commanderStats.GetLength(0); i < 4; i++)
		{
			GUI.DrawTexture(new Rect((float)(137 + 52 * (i % 2)), (float)(panel.effectContentHeight + 70 * (i / 2)), 51f, 64f), GeneralUI.instance.emptyStat, ScaleMode.ScaleToFit, true);
		}
		panel.effectContentHeight += 165;
		// Slots 1 and 2 are filled here, before UnitSelect and FactionSelect use them.
		if (ints.Count < 2)
		{
			ints.Add(-1);
		}
		if (ints.Count < 3)
		{
			// Defaults to the faction of the commander's first faction type, or to the
			// App.noMansLand faction when that one is absent.
			ints.Add((App.game.scenario.GetFactionByType(App.GetCommanderTypeById(ints[0]).factionTypes[0]) ?? App.game.scenario.GetFactionByType(App.noMansLand)).id);
		}
		panel.UnitSelect(0, panel.effectContentHeight, this, 1);
		if (ints[1] != -1)
		{
			panel.effectContentHeight += 30;
		}
		else
		{
			panel.effectContentHeight += 30;
			List<Faction> list = new List<Faction>();
			foreach (FactionType factionType in App.GetCommanderTypeById(ints[0]).factionTypes)
			{
				Faction factionByType = App.game.scenario.GetFactionByType(factionType);
				if (factionByType != null)
				{
					list.Add(factionByType);
				}
			}
			// Choices are limited to scenario factions whose type the commander allows; the
			// returned height extends the scroll content.
			panel.effectContentHeight += panel.FactionSelect(0, panel.effectContentHeight, this, 2, list);
		}
		GUI.EndScrollView();
	}
}
