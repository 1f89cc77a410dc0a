/*
 * Counts evaluations of its parent trigger in ints[0] and passes only once that count has reached
 * the target in ints[1], then starts again from zero. The count lives in the ints list, so every
 * evaluation changes the condition, and Clone copies the list so that a clone counts separately.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class TC_TriggerCounter : TriggerCondition
{
    public TC_TriggerCounter(List<int> ints)
    {
        type = 11;
        this.ints = ints;
    }
    public override TriggerCondition Clone()
    {
        TriggerCondition thisClone = new TC_TriggerCounter(new List<int>(ints));
        thisClone.objective = objective;
        return thisClone;
    }
    public override bool IsValid(Trigger parent, GameState gameState, bool preCheck)
    {
        // Pre-checks, and parents whose checkd flag is set, neither advance the counter nor pass.
        if(preCheck || parent.checkd)
            return false;
        // With a start of 0 and a target of 2, successive calls return false (counter 1), false
        // (counter 2), then true with the counter back at 0. The condition therefore passes on
        // every third counted evaluation.
        if(ints[0] < ints[1])
        {
            Debug.Log(parent.name + " increment trigger counter to " + (ints[0] + 1));
            ints[0]++;//increment counter and consider false
            return false;
        }
        ints[0] = 0;//reset counter and consider true
        return true;
    }
    public override void EditorUI(int posX, int posY, TriggersPanel panel)
    {
        GUI.Label(new Rect(posX, posY, 210, 30), Localisation.GetLocalText("editor_starting_value"), GeneralUI.editorUI.settingsPanel.textStyle);
        EditBox.EditIntButton(new Rect(posX + 212, posY, 30, 24), ints[0], (i) =>
        {
            ints[0] = i;
        }); 
        GUI.Label(new Rect(posX, posY + 30, 240, 30), Localisation.GetLocalText("editor_target_value"), GeneralUI.editorUI.settingsPanel.textStyle);
        EditBox.EditIntButton(new Rect(posX + 210, posY + 30 + 2, 30, 24), ints[1], (i) =>
        {
            ints[1] = i;
            if(ints[0] > ints[1])
                ints[0] = ints[1];
        });
    }
}
