/*
 * Trigger condition on who owns one hex, read from ints in one of two layouts. The short form is
 * [hex id, alliance id]. The full form is [hex id, team, alliance, faction, mode], where unset
 * owner fields are -1 and mode 1 means owned by, 0 not owned by. IsValid handles both forms,
 * EditorUI upgrades the short form to the full one, and the removal and map crop hooks keep stored
 * ids current.
 */
using System.Collections.Generic;
using UnityEngine;

public class TC_HexOwnership : TriggerCondition
{
    public TC_HexOwnership(List<int> ints)
    {
        type = 2;
        this.ints = ints;
    }

    public override TriggerCondition Clone()
    {
        TC_HexOwnership clone = new TC_HexOwnership(new List<int>(ints));
        clone.objective = objective;
        return clone;
    }

    public override bool IsValid(Trigger parent, GameState gameState, bool preCheck)
    {
        // With no hex chosen the condition never passes.
        if (ints[0] == -1)
            return false;
        
        Hex hex = Map.GetHexById(ints[0]);
        // valid is the result when the owner matches, and its negation is returned on a mismatch;
        // four-entry lists default to owned by. For example, mode 0 with a hex held by another
        // alliance returns true.
        bool valid = true;
        if (ints.Count == 5)
        {
            valid = ints[4] == 1;
        }
        if (ints.Count == 2)
        {
            if (hex.State(gameState).faction.alliance.id != ints[1])
                return !valid;
        }
        else
        {
            // Only the first set field among team, alliance and faction is checked; if none is
            // set, the owner check is skipped and the mode alone decides.
            if (ints[1] != -1)
            {
                Team team = TeamManager.GetTeamById(App.game, ints[1]);
                // A hex whose alliance has no team, or a team id that resolves to nothing, counts
                // as a mismatch.
                if (team == null || hex.State(gameState).faction.alliance.team == null || hex.State(gameState).faction.alliance.team.id != ints[1])
                    return !valid;
            }
            else if (ints[2] != -1)
            {
                if (hex.State(gameState).faction.alliance.id != ints[2])
                    return !valid;
            }
            else if (ints[3] != -1)
            {
                if (hex.State(gameState).faction.id != ints[3])
                    return !valid;
            }
        }
        return valid;
    }

    public override void OnMapCropped(int newWidth, int newHeight, int offsetX, int offsetY)
    {
        // Cropping shifts hex ids, so the stored id is remapped using the new size and offsets.
        ints[0] = CropMap.GetHexIdAfterCrops(ints[0], newWidth, newHeight, offsetX, offsetY);
    }

    public override void OnAllianceRemovedFixData(Alliance alliance)
    {
        if (ints.Count == 2)
        {
            if (ints[1] == alliance.id)
            {
                ints[1] = -1;
            }
        }
        else if (ints[2] == alliance.id)
        {
            ints[2] = -1;
        }
    }

    public override void OnFactionRemoved(Faction faction)
    {
        if (ints.Count == 2)
        {
            if (ints[1] == faction.id)
            {
                // In the short form the value is replaced by the id of the faction looked up for
                // App.noMansLand.
                ints[1] = App.game.scenario.GetFactionByType(App.noMansLand).id;
            }
        }
        else
        {
            if (ints[3] == faction.id)
            {
                ints[3] = -1;
            }
        }
    }

    public override void EditorUI(int posX, int posY, TriggersPanel panel)
    {
        panel.scrollPosCS = GeneralUI.scrollBarDefault.Vertical(posX + 240, posY, 240, 330, 0, panel.conditionContentHeight, panel.scrollPosCS, 330, 5);
        GUI.BeginScrollView(new Rect(posX, posY, 240, 330), new Vector2(0, panel.scrollPosCS), new Rect(0, 0, 240, panel.conditionContentHeight), GUIStyle.none, GUIStyle.none);

        // The short form is rewritten in place: the alliance id moves to ints[2], faction -1 is
        // appended and team becomes -1. A four-entry list then gets mode 1.
        if (ints.Count == 2)
        {
            ints.Add(ints[1]);
            ints.Add(-1);
            ints[1] = -1;
        }
        if (ints.Count == 4)
            ints.Add(1);

        if (GUI.Button(new Rect(0, 0, 240, 30), Localisation.GetLocalText("target_hex"), GeneralUI.instance.panelButton))
        {
            GeneralUI.editorUI.settingsPanel.Hide();
            List<Hex> selectedHexes = new List<Hex>();
            // The current hex is passed as preselected; the settings panel is hidden while picking
            // and shown again once a hex is chosen.
            if (ints[0] != -1)
            {
                selectedHexes.Add(Map.GetHexById(ints[0]));
            }
            GeneralUI.editorUI.tools.SetHexSelectFunc(delegate (Hex hex)
            {
                ints[0] = hex.id;
                GeneralUI.editorUI.settingsPanel.Show();
            }, selectedHexes);
        }

        panel.conditionContentHeight = 60;

        GUI.Label(new Rect(0, panel.conditionContentHeight, 240, 30), Localisation.GetLocalText("editor_owner"), GeneralUI.editorUI.settingsPanel.textStyle);
        panel.conditionContentHeight += 30;
        // The active mode's button is drawn with the active style and does nothing when pressed;
        // only the other button changes ints[4].
        if (ints[4] == 1)
        {
            GUI.Button(new Rect(0, panel.conditionContentHeight, 120, 30), Localisation.GetLocalText("owned_by"), GeneralUI.instance.panelButtonActive);
            if (GUI.Button(new Rect(120, panel.conditionContentHeight, 120, 30), Localisation.GetLocalText("not_owned_by"), GeneralUI.instance.panelButton))
            {
                ints[4] = 0;
            }
        }
        else
        {
            if (GUI.Button(new Rect(0, panel.conditionContentHeight, 120, 30), Localisation.GetLocalText("owned_by"), GeneralUI.instance.panelButton))
            {
                ints[4] = 1;
            }
            GUI.Button(new Rect(120, panel.conditionContentHeight, 120, 30), Localisation.GetLocalText("not_owned_by"), GeneralUI.instance.panelButtonActive);
        }
        panel.conditionContentHeight += 30;

        panel.conditionContentHeight += panel.OwnerSelect(0, panel.conditionContentHeight, this, 1);

        GUI.EndScrollView();
    }
}
