/*
 * Tests another trigger, looked up by the id in ints[0], against the active state expected in
 * ints[1]. It can also compare that trigger's frequency with ints[2], using the mode in ints[3].
 * An id of -1, or an id that finds no trigger, makes the condition pass. The editor UI writes the
 * same four slots and stores -1 in ints[3] to switch the frequency comparison off.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

public class TC_TriggerStatus : TriggerCondition
{
    public TC_TriggerStatus(List<int> ints)
    {
        type = 20;
        this.ints = ints;
    }
    public override TriggerCondition Clone()
    {
        TriggerCondition thisClone = new TC_TriggerStatus(new List<int>(ints));
        thisClone.objective = objective;
        return thisClone;
    }
    public override bool IsValid(Trigger parent, GameState gameState, bool preCheck)
    {
        if(ints[0] != -1)
        {
            Trigger trig = GameTriggers.GetTriggerById(ints[0]);
            if(trig != null)
            {
                // Any nonzero ints[1] requires the other trigger to be active in its hierarchy;
                // zero requires it to be inactive.
                if(trig.IsActiveHierarchy() != Convert.ToBoolean(ints[1]))
                    return false;
                int freq = trig.frequency;
                int comparedTo = ints[2];
                // Modes are 0 equal, 1 less than, 2 greater than and 3 not equal. A mode of -1, or
                // any other value, skips the frequency test and leaves only the active check.
                if(ints[3] == 0)
                {
                    if(freq != comparedTo)
                        return false;
                }
                else if(ints[3] == 1)
                {
                    if(freq >= comparedTo)
                        return false;
                }
                else if(ints[3] == 2)
                {
                    if(freq <= comparedTo)
                        return false;
                }
                else if(ints[3] == 3)
                {
                    if(freq == comparedTo)
                        return false;
                }
            }
        }
        return true;
    }
    public override void EditorUI(int posX, int posY, TriggersPanel panel)
    {
        GUI.Label(new Rect(posX, posY, 240, 30), Localisation.GetLocalText("editor_trigger"), GeneralUI.editorUI.settingsPanel.textStyle);
        panel.TriggerSelect(posX, posY + 30, this, 0);
        panel.CheckBox(posX, posY + 60, this, 1, Localisation.GetLocalText("editor_enabled"));
        if(ints[3] != -1)
        {
            panel.Comparison(this, posX, posY + 150, 3);
            EditBox.EditIntButton(new Rect(posX + 40, posY + 150, 200, 24), ints[2], (i) =>
            {
                ints[2] = i;
            });
            // The toggle is drawn checked, so unchecking it returns false. That stores -1, which
            // IsValid reads as no frequency comparison.
            if(!GUI.Toggle(new Rect(posX, posY + 120, 240, 30), true, Localisation.GetLocalText("editor_check_trigger_timer"), GeneralUI.editorUI.settingsPanel.checkBoxStyle))
            {
                ints[3] = -1;
            }
        }
        else
        {
            // Checking the toggle turns the comparison back on with mode 0, equality.
            if(GUI.Toggle(new Rect(posX, posY + 120, 240, 30), false, Localisation.GetLocalText("editor_check_trigger_timer"), GeneralUI.editorUI.settingsPanel.checkBoxStyle))
            {
                ints[3] = 0;
            }
        }
    }
}
