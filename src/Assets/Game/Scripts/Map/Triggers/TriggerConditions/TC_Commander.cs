/*
 * Evaluates a scenario trigger condition about commanders from four integers: ints[0] is a unit id
 * or -1, ints[1] a commander type id, ints[2] an alliance id where 0 matches any alliance, and
 * ints[3] a mode index into the panel's status labels. With a unit id, IsValid checks that unit's
 * commander type; with -1 it finds the first matching commander in the scenario and tests its
 * time, status and unit against the mode. EditorUI edits the same ints in place.
 */
using System.Collections.Generic;
using UnityEngine;

public class TC_Commander : TriggerCondition
{
    public TC_Commander(List<int> ints)
    {
        type = 12;
        this.ints = ints;
    }

    public override TriggerCondition Clone()
    {
        // The ints list is copied, so editing the clone's values leaves this condition unchanged.
        TC_Commander clone = new TC_Commander(new List<int>(ints));
        clone.objective = objective;
        return clone;
    }

    public override bool IsValid(Trigger parent, GameState gameState, bool preCheck)
    {
        // The unit branch ignores ints[2] and ints[3]; it fails when the unit is missing or has no
        // commander.
        if (ints[0] != -1)
        {
            Unit unit = App.game.scenario.GetUnitById(ints[0], gameState);
            if (unit != null && unit.State(gameState).commander != null && unit.State(gameState).commander.type.id == ints[1])
                return true;
        }
        else
        {
            bool commanderFound = false;
            Alliance alliance = App.game.scenario.GetAllianceById(ints[2]);
            foreach (Commander commander in App.game.scenario.State(gameState).commanders)
            {
                // When ints[2] is 0 the short-circuit skips the alliance comparison, so the
                // alliance lookup result goes unused.
                if (commander.type.id == ints[1] && (ints[2] == 0 || commander.faction.alliance == alliance))
                {
                    commanderFound = true;
                    if (ints[3] == 0 && commander.State(gameState).time == 0)
                    {
                        return true;
                    }
                    if (ints[3] == 1 && commander.State(gameState).unit != null)
                    {
                        return true;
                    }
                    // Mode 2 excludes status 3, while modes 3 and 4 require status 1 or 2; all
                    // three need time above 0.
                    if (ints[3] == 2 && commander.State(gameState).time > 0 && commander.State(gameState).status != 3)
                    {
                        return true;
                    }
                    if (ints[3] == 3 && commander.State(gameState).time > 0 && commander.State(gameState).status == 1)
                    {
                        return true;
                    }
                    if (ints[3] == 4 && commander.State(gameState).time > 0 && commander.State(gameState).status == 2)
                    {
                        return true;
                    }
                    if (ints[3] == 5 && commander.State(gameState).time == 0 && commander.State(gameState).unit == null)
                    {
                        return true;
                    }
                    // Only the first matching commander is tested, so a later match that would
                    // satisfy the mode is never seen.
                    break;
                }
            }
            // Mode 6 holds only when no commander of this type exists in the alliance; finding one
            // sets the flag and the loop breaks.
            if (ints[3] == 6 && !commanderFound)
            {
                return true;
            }
        }
        return false;
    }

    public override void OnAllianceRemovedFixData(Alliance alliance)
    {
        // Resetting to 0 makes the condition match commanders of any alliance instead of the
        // removed alliance's id.
        if (ints[2] == alliance.id)
        {
            ints[2] = 0;
        }
    }

    public override void EditorUI(int posX, int posY, TriggersPanel panel)
    {
        panel.UnitSelect(posX, posY, this, 0);

        // The alliance selector is drawn only without a unit, because the unit branch never reads
        // ints[2].
        if (ints[0] == -1)
        {
            GUI.Label(new Rect(posX, posY + 30, 240, 30), Localisation.GetLocalText("editor_alliance"), GeneralUI.editorUI.settingsPanel.textStyle);
            GeneralUI.editorUI.triggersPanel.AllianceSelection(posX, posY + 60, this, 2, true);
        }

        GUI.Label(new Rect(posX, posY + 120, 240, 30), Localisation.GetLocalText("editor_commander"), GeneralUI.editorUI.settingsPanel.textStyle);

        GUI.Label(new Rect(posX + 30, posY + 150, 180, 30), Localisation.GetLocalText("commander_" + ints[1]), GeneralUI.editorUI.settingsPanel.textCenterStyle);
        if (GUI.Button(new Rect(posX, posY + 150, 30, 30), "<", GeneralUI.instance.panelButton))
        {
            // Steps back through commanderTypes with wraparound, skipping noEditor entries; with
            // five types at index 0, "<" lands on 4, or on 3 if 4 is noEditor.
            int id = App.commanderTypes.IndexOf(App.GetCommanderTypeById(ints[1]));
            do
            {
                id--;
                if (id < 0)
                    id = App.commanderTypes.Count - 1;
            } while (App.commanderTypes[id].noEditor);
            ints[1] = App.commanderTypes[id].id;
            // The cached portrait is reloaded so the drawn image follows the new type id.
            GeneralUI.editorUI.triggersPanel.commanderImageCondition = Memory.LoadUIPortraitIcon("Graphics/Commanders/commander_" + ints[1] + ".png", false);
        }
        if (GUI.Button(new Rect(posX + 210, posY + 150, 30, 30), ">", GeneralUI.instance.panelButton))
        {
            // If the current type is not in the list, IndexOf gives -1 and ">" starts at index 0.
            int id = App.commanderTypes.IndexOf(App.GetCommanderTypeById(ints[1]));
            do
            {
                id++;
                if (id > App.commanderTypes.Count - 1)
                    id = 0;
            } while (App.commanderTypes[id].noEditor);
            ints[1] = App.commanderTypes[id].id;
            GeneralUI.editorUI.triggersPanel.commanderImageCondition = Memory.LoadUIPortraitIcon("Graphics/Commanders/commander_" + ints[1] + ".png", false);
        }

        GUI.DrawTexture(new Rect(posX + 35, posY + 180, 140, 140), GeneralUI.editorUI.triggersPanel.commanderImageCondition, ScaleMode.ScaleToFit, false);

        GUI.Label(new Rect(posX + 30, posY + 320, 180, 30), panel.commanderStatusTypes[ints[3]], GeneralUI.editorUI.settingsPanel.textCenterStyle);
        if (GUI.Button(new Rect(posX, posY + 320, 30, 30), "<", GeneralUI.instance.panelButton))
        {
            // The mode index wraps, so "<" at 0 goes to the last status label.
            ints[3]--;
            if (ints[3] < 0)
                ints[3] = panel.commanderStatusTypes.Length - 1;
        }
        if (GUI.Button(new Rect(posX + 210, posY + 320, 30, 30), ">", GeneralUI.instance.panelButton))
        {
            ints[3]++;
            if (ints[3] == panel.commanderStatusTypes.Length)
                ints[3] = 0;
        }
    }
}
