/*
 * Trigger condition that passes when the current turn fits a configured turn, read from ints:
 * ints[0] is the target turn (or -1 for the turn after the turn limit), ints[1] is a comparison
 * code and ints[2] is an optional alliance id whose turn it must be. IsValid tests this against a
 * game state. EditorUI pads ints to three entries and edits them in place, so conditions saved
 * with one or two entries still work.
 */
using System.Collections.Generic;
using UnityEngine;

public class TC_CheckTurn : TriggerCondition
{
    public TC_CheckTurn(List<int> ints)
    {
        type = 0;
        this.ints = ints;
    }

    public override TriggerCondition Clone()
    {
        TC_CheckTurn clone = new TC_CheckTurn(new List<int>(ints));
        clone.objective = objective;
        return clone;
    }

    public override bool IsValid(Trigger parent, GameState gameState, bool preCheck)
    {
        int checkedTurn = App.game.scenario.State(gameState).turn;
        // During the deploy phase the turn counts as 0, so a target of 0 matches deployment.
        if (App.game.scenario.state.deployPhase)
        {
            checkedTurn = 0;
        }
        int triggerTurn = ints[0];

        bool triggerFinalTurn = false;
        // -1 marks the final turn: the comparison is forced to equality and the target becomes
        // turnLimit + 1, so a limit of 20 gives 21.
        if (triggerTurn == -1)
        {
            triggerFinalTurn = true;
            ints[1] = 0;
            triggerTurn = App.game.scenario.turnLimit + 1;
        }

        if (ints.Count == 1)
        {
            if (checkedTurn != triggerTurn)
                return false;
        }
        else
        {
            // Comparison codes are 0 equal, 1 before (checked < target), 2 after (checked >
            // target) and 3 any turn except the target; any other code passes.
            if (ints[1] == 0)
            {
                if (checkedTurn != triggerTurn)
                    return false;
            }
            else if (ints[1] == 1)
            {
                if (checkedTurn >= triggerTurn)
                    return false;
            }
            else if (ints[1] == 2)
            {
                if (checkedTurn <= triggerTurn)
                    return false;
            }
            else if (ints[1] == 3)
            {
                if (checkedTurn == triggerTurn)
                    return false;
            }

            // An alliance id of 0 means any alliance, and the alliance filter is ignored for the
            // final turn.
            if (ints.Count > 2 && !triggerFinalTurn && ints[2] != 0 && App.game.scenario.State(gameState).currentAlliance.id != ints[2])
                return false;
        }
        
        return true;
    }

    public override void OnAllianceRemovedFixData(Alliance alliance)
    {
        if (ints[2] == alliance.id)
        {
            ints[2] = 0;
        }
    }

    public override void EditorUI(int posX, int posY, TriggersPanel panel)
    {
        GUI.Label(new Rect(posX, posY, 240, 30), Localisation.GetLocalText("editor_turn"), GeneralUI.editorUI.settingsPanel.textStyle);

        if (ints.Count < 2)
            ints.Add(0);

        if (ints[0] != -1)
        {
            GeneralUI.editorUI.triggersPanel.Comparison(this, posX, posY + 30, 1);

            EditBox.EditIntButton(new Rect(posX + 40, posY + 30, 200, 24), ints[0], delegate (int i)
            {
                ints[0] = i;
            });
        }
        else
        {
            ints[0] = -1;
        }

        bool finalTurnEnabled = ints[0] == -1;
        finalTurnEnabled = GUI.Toggle(new Rect(posX, posY + 60, 120, 30), finalTurnEnabled, Localisation.GetLocalText("editor_final_turn"), GeneralUI.editorUI.settingsPanel.checkBoxStyle);
        // Ticking final turn stores -1; unticking sets turn 1 as a starting value.
        if (ints[0] != -1 && finalTurnEnabled)
        {
            ints[0] = -1;
        }
        else if (ints[0] == -1 && !finalTurnEnabled)
        {
            ints[0] = 1;
        }

        if (ints.Count < 3)
            ints.Add(0);

        // The alliance picker is shown only for a numbered turn, like the comparison above.
        if (ints[0] != -1)
        {
            GUI.Label(new Rect(posX, posY + 120, 90, 30), Localisation.GetLocalText("editor_alliance"), GeneralUI.editorUI.settingsPanel.textStyle);
            GeneralUI.editorUI.triggersPanel.AllianceSelection(posX, posY + 150, this, 2, true);

            if (ints[2] != 0)
            {
                if (GUI.Button(new Rect(posX, posY + 180, 240, 30), Localisation.GetLocalText("remove"), GeneralUI.instance.panelButton))
                    ints[2] = 0;
            }
        }
    }
}
