/*
 * A trigger condition that passes when a chosen unit has left the field, dead or alive as
 * configured, and optionally only when its killer matches one of several unit specifications. All
 * parameters live in the ints list: unit id, removal kind, then pairs of match kind and id.
 * EditorUI draws scrollable controls that write into that same list.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

#region TC_UnitRemoved
public class TC_UnitRemoved : TriggerCondition
{
    public TC_UnitRemoved(List<int> ints)
    {
        type = 14;
        this.ints = ints;
    }
    public override TriggerCondition Clone()
    {
        // The list is copied so editing the clone's parameters leaves this condition unchanged.
        TriggerCondition thisClone = new TC_UnitRemoved(new List<int>(ints));
        thisClone.objective = objective;
        return thisClone;
    }
    public override bool IsValid(Trigger parent, GameState gameState, bool preCheck)
    {
        // An id of -1 means no unit was chosen, so the condition passes.
        if(ints[0] != -1)
        {
            Unit targetUnit = App.game.scenario.GetUnitById(ints[0], gameState);
            if(targetUnit == null)
                return false;
            // A unit still deployed fails whatever the removal kind.
            if(targetUnit.IsDeployed(gameState))
                return false;
            // A removal kind of 0 requires the unit to be dead, and 1 requires it to be alive.
            if(targetUnit.IsDead(gameState) && ints[1] != 0)
                return false;
            if(targetUnit.IsAlive(gameState) && ints[1] != 1)
                return false;
            if(ints.Count > 2)
            {
                bool killedBy = false;
                // Pairs start at index 2: kind 0 matches unit type, 1 matches class, 2 matches
                // category. For ints {5, 0, 1, 3} there is one pair, so the killer's class id must
                // be 3.
                for(int i = 0; i < (ints.Count - 2) / 2; i++)
                {
                    // Without a recorded murderer no pair can match, so the condition fails.
                    if(targetUnit.history.murderer == null)
                        continue;
                    if(ints[2 + i * 2] == 0 && targetUnit.history.murderer.State(gameState).unitType.id == ints[3 + i * 2])
                    {
                        killedBy = true;
                        break;
                    }
                    if(ints[2 + i * 2] == 1 && targetUnit.history.murderer.State(gameState).unitType.uClass.id == ints[3 + i * 2])
                    {
                        killedBy = true;
                        break;
                    }
                    if(ints[2 + i * 2] == 2 && targetUnit.history.murderer.State(gameState).unitType.category.id == ints[3 + i * 2])
                    {
                        killedBy = true;
                        break;
                    }
                }
                if(!killedBy)
                    return false;
            }
        }
        return true;
    }
    public override void EditorUI(int posX, int posY, TriggersPanel panel)
    {
        panel.scrollPosCS = GeneralUI.scrollBarDefault.Vertical(posX + 240, posY, 240, 330, 0, panel.conditionContentHeight, panel.scrollPosCS, 330, 5);
        GUI.BeginScrollView(new Rect(posX, posY, 240, 330), new Vector2(0, panel.scrollPosCS), new Rect(0, 0, 240, panel.conditionContentHeight), GUIStyle.none, GUIStyle.none);
        
        panel.UnitSelect(0, 0, this, 0);
        GUI.Label(new Rect(0, 60, 240, 30), Localisation.GetLocalText("editor_remove_type"), GeneralUI.editorUI.settingsPanel.textStyle);
        ints[1] = GUI.SelectionGrid(new Rect(0, 90, 240, 30), ints[1], panel.killTypes, 2, GeneralUI.instance.panelButton);
        // The height is reset on each draw, then grows by 30 per specification row plus 30 for the
        // label.
        panel.conditionContentHeight = 150;
        GUI.Label(new Rect(0, panel.conditionContentHeight, 240, 30), Localisation.GetLocalText("editor_killer"), GeneralUI.editorUI.settingsPanel.textStyle);
        panel.conditionContentHeight += panel.UnitSpecificationsList(0, panel.conditionContentHeight + 30, this, 2, (ints.Count - 2) / 2) * 30 + 30;

        GUI.EndScrollView();
    }
}
#endregion
