/*
 * Shows a scenario event popup in the game UI when its trigger fires, and lets the scenario editor
 * configure that popup. The settings live in two parallel lists, with -1 meaning unset. strings
 * holds the event type, an optional text key prefix and an image name. ints holds a hex id, a team
 * id, an alliance id and a unit id. Execute reads these to pick the localisation keys, decide
 * whether the local player alliance sees the popup and choose which hex to attach, while EditorUI
 * writes them and pads ints so later indexes exist. OnMapCropped and OnAllianceRemoved keep the
 * stored hex and alliance ids valid after the scenario is edited.
 */
using System.Collections.Generic;
using UnityEngine;

public class TE_EventPopup : TriggerEffect
{
    public TE_EventPopup(int id, List<int> ints, List<string> strings)
    {
        this.id = id;
        this.type = (int)TriggerEffectType.EventPopup;

        this.ints = ints;
        this.strings = strings;
    }

	public override TriggerEffect Clone()
	{
        // Gives the copy a fresh id and its own copies of both lists, so editing the clone's
        // settings leaves this effect unchanged.
        TriggerEffect effect = new TE_EventPopup(TriggerEffect.GetNextId(), new List<int>(this.ints), new List<string>(this.strings));
        return effect;
	}

	public override void Execute(Trigger parent)
    {
        GameState state = App.game.actualGameState;

        // The default keys are built from the parent trigger id and this effect id, which match
        // the keys EditorUI stores the title and text under.
        string name = "event_trigger_" + parent.id + "_" + this.id + "_title";
        string text = "event_trigger_" + parent.id + "_" + this.id + "_text";

        // A non-empty strings[1] replaces the keys with a shared prefix, but only while a skirmish
        // map is loaded; for example, prefix "x" gives "x_title" and "x_text".
        if (strings[1] != GeneralUI.emptyString && App.game.scenario.skirmishMap != null)
        {
            name = strings[1] + "_title";
            text = strings[1] + "_text";
        }

        // With no ints, the popup shows only when the player alliance is human controlled.
        if (ints.Count > 0)
        {
            // With a single int, the popup shows to a human player. With three or more, team and
            // alliance both at -1 also shows it to a human player; otherwise a team match on
            // ints[1] or an alliance match on ints[2] shows it whatever the control type. A list
            // of exactly two ints matches neither branch. For example, ints [12, -1, 3] shows the
            // popup to alliance 3 only, at hex 12.
            if ((ints.Count == 1 && App.game.scenario.playerAlliance.control == AllianceControl.type.human) || (ints.Count > 2 && ((ints[1] == -1 && ints[2] == -1 && App.game.scenario.playerAlliance.control == AllianceControl.type.human) ||
                ((ints[1] != -1 && App.game.scenario.playerAlliance.team != null && App.game.scenario.playerAlliance.team.id == ints[1]) || (ints[2] != -1 && App.game.scenario.playerAlliance.id == ints[2])))))
            {
                Hex hex = null;
                if (ints[0] != -1)
                {
                    hex = Map.GetHexById(ints[0]);
                }

                // A unit in ints[3] overrides the fixed hex with its current hex while deployed,
                // or the hex it last held if dead; in any other unit state the hex from ints[0]
                // stays.
                if (ints.Count == 4 && ints[3] != -1)
                {
                    Unit unit = App.game.scenario.GetUnitById(this.ints[3], state);
                    if (unit != null)
                    {
                        if (unit.IsDeployed(state))
                        {
                            hex = unit.State(state).hex;
                        }
                        else if (unit.IsDead(state))
                        {
                            hex = unit.State(state).prevHex;
                        }
                    }
                }

                // Without a hex, the panel gets the overload that takes no location.
                if (hex != null)
                {
                    GeneralUI.gameUI.eventPanel.Add(strings[0], name, text, strings[2], hex);
                }
                else
                {
                    GeneralUI.gameUI.eventPanel.Add(strings[0], name, text, strings[2]);
                }
            }
        }
        else
        {
            if (App.game.scenario.playerAlliance.control == AllianceControl.type.human)
                GeneralUI.gameUI.eventPanel.Add(strings[0], name, text, strings[2]);
        }
    }

    public override void OnMapCropped(int newWidth, int newHeight, int offsetX, int offsetY)
    {
        // Only the hex id is remapped; the unit reference at ints[3] is not touched by cropping.
        ints[0] = CropMap.GetHexIdAfterCrops(ints[0], newWidth, newHeight, offsetX, offsetY);
    }

    /// <summary>
    /// This function is called when an alliance is removed
    /// </summary>
    public override void OnAllianceRemoved(Alliance alliance)
    {
        // Once the alliance target is cleared, if the team is also -1 the popup falls back to
        // showing for any human player.
        if (ints[2] == alliance.id)
        {
            ints[2] = -1;
        }
    }


    public override void EditorUI(int posX, int posY, TriggersPanel panel)
    {

        // The scroll bar uses the content height left from the previous frame, because the height
        // is rebuilt below as the controls are drawn.
        panel.scrollPosES = GeneralUI.scrollBarDefault.Vertical(posX + 240, posY, 240, 330, 0, panel.effectContentHeight, panel.scrollPosES, 330, 5);
        GUI.BeginScrollView(new Rect(posX, posY, 240, 330), new Vector2(0, panel.scrollPosES), new Rect(0, 0, 240, panel.effectContentHeight), GUIStyle.none, GUIStyle.none);

        GUI.Label(new Rect(0, 0, 240, 30), Localisation.GetLocalText("editor_event_type"), GeneralUI.editorUI.settingsPanel.textStyle);
        // Maps the stored type to a grid index; any other value keeps the panel's previous index,
        // and after the grid anything other than 0 is written back as historical.
        if (strings[0] == "special")
            panel.eventTypeId = 0;
        else
            if (strings[0] == "historical")
                panel.eventTypeId = 1;

        panel.eventTypeId = GUI.SelectionGrid(new Rect(0, 30, 240, 30), panel.eventTypeId, panel.eventTypes, 2, GeneralUI.instance.panelButton);

        if (panel.eventTypeId == 0)
            strings[0] = "special";
        else
            strings[0] = "historical";


        panel.effectContentHeight = 90;

        GUI.Label(new Rect(0, panel.effectContentHeight, 240, 30), Localisation.GetLocalText("editor_event_title"), GeneralUI.editorUI.settingsPanel.textStyle);

        // Title and text are edited directly in the scenario localisation, under keys built from
        // the selected trigger id and this id, the same keys Execute uses by default.
        string title = GUI.TextField(new Rect(0, panel.effectContentHeight + 30, 240, 20), Localisation.GetLocalScenarioText("event_trigger_" + GeneralUI.editorUI.settingsPanel.selectedTrigger.id + "_" + id + "_title"), GeneralUI.instance.editStyle);
        Localisation.SetScenarioText("event_trigger_" + GeneralUI.editorUI.settingsPanel.selectedTrigger.id + "_" + this.id + "_title", title);

        GUI.Label(new Rect(0, panel.effectContentHeight + 60, 240, 30), Localisation.GetLocalText("editor_event_image_name"), GeneralUI.editorUI.settingsPanel.textStyle);

        this.strings[2] = GUI.TextField(new Rect(0, panel.effectContentHeight + 90, 240, 20), this.strings[2], GeneralUI.instance.editStyle);
        

        GUI.Label(new Rect(0, panel.effectContentHeight + 120, 240, 30), Localisation.GetLocalText("editor_event_text"), GeneralUI.editorUI.settingsPanel.textStyle);
        string text = GUI.TextArea(new Rect(0, panel.effectContentHeight + 150, 240, 130), Localisation.GetLocalScenarioText("event_trigger_" + GeneralUI.editorUI.settingsPanel.selectedTrigger.id + "_" + id + "_text"), GeneralUI.editorUI.settingsPanel.editLargeStyle);
        Localisation.SetScenarioText("event_trigger_" + GeneralUI.editorUI.settingsPanel.selectedTrigger.id + "_" + this.id + "_text", text);

        panel.effectContentHeight += 300;

        // Pads the list to three entries so that ints[0] and ints[2] exist for the hex buttons and
        // the owner selector.
        while (ints.Count < 3)
        {
            ints.Add(-1);
        }

        if (GUI.Button(new Rect(0, panel.effectContentHeight, 120, 30), Localisation.GetLocalText("target_hex"), GeneralUI.instance.panelButton))
        {
            GeneralUI.editorUI.settingsPanel.Hide();

            List<Hex> selectedHex = new List<Hex>();
            if (ints[0] != -1)
            {
                selectedHex.Add(Map.GetHexById(ints[0]));
            }

            // The callback runs after a later click, by which time ints has been padded to four
            // entries below. Picking a hex clears the unit at ints[3], so the chosen hex is not
            // overridden in Execute.
            GeneralUI.editorUI.tools.SetHexSelectFunc(delegate (Hex hex)
            {
                ints[0] = hex.id;
                ints[3] = -1;
                GeneralUI.editorUI.settingsPanel.Show();
            }, selectedHex);
        }
        if (ints[0] != -1)
        {
            if (GUI.Button(new Rect(120, panel.effectContentHeight, 120, 30), Localisation.GetLocalText("remove_hex"), GeneralUI.instance.panelButton))
            {
                ints[0] = -1;
            }
        }

        panel.effectContentHeight += 30;

        // Adds the unit slot at index 3 that UnitSelect edits.
        if (ints.Count < 4)
        {
            ints.Add(-1);
        }

        panel.UnitSelect(0, panel.effectContentHeight, this, 3);

        panel.effectContentHeight += 60;

        GUI.Label(new Rect(0, panel.effectContentHeight, 240, 30), Localisation.GetLocalText("send_to"), GeneralUI.editorUI.settingsPanel.textStyle);

        panel.OwnerSelect(0, panel.effectContentHeight + 30, this, 2, true, 1);

        panel.effectContentHeight += 90;


        GUI.EndScrollView();
    }
}
