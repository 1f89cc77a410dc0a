/*
 * Moves units from one AI team to another when a trigger fires, using the ints list as its
 * settings: source team id, destination team id, strength threshold and comparison mode. Execute
 * collects matching units while holding the scenario state's reader lock, then hands them to the
 * destination team after releasing it. OnAITeamRemoved and EditorUI edit the same slots that
 * Execute reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TE_AITeamSplit : TriggerEffect {


    public TE_AITeamSplit(int id, List<int> ints)
    {
        this.id = id;
        type = TriggerEffectType.AITeamSplit;
        this.ints = ints;
        ignoreAITurn = true;
    }

    public override TriggerEffect Clone()
    {
        // Copies the ints list, so editing the clone's settings leaves this effect unchanged.
        TriggerEffect clone = new TE_AITeamSplit(GetNextId(),new List<int>(ints));
        return clone;
    }

    public override void Execute(Trigger parent)
    {
        GameState state = App.game.actualGameState;
        AITeam fromTeam = AI.GetAiTeamById(ints[0]);
        AITeam toTeam = AI.GetAiTeamById(ints[1]);
        // Without a destination nothing moves, but a missing source team widens the match below.
        if (toTeam == null)
            return;
        List<Unit> units = new List<Unit>();
        App.game.scenario.State(state).rwl.AcquireReaderLock(-1);
        try
        {
            IList<Unit> allUnits = App.game.scenario.State(state).units;
            for (int i = 0; i < allUnits.Count; i++)
            {
                // A null source team matches every unit that has any team, and skips units with no
                // team.
                if (allUnits[i].State(state).team == fromTeam || (fromTeam == null && allUnits[i].State(state).team != null))
                {
                    // A threshold of -1 turns the strength filter off. Otherwise ints[3] picks the
                    // test: 0 equal, 1 less, 2 greater, 3 not equal. With threshold 5 and mode 1,
                    // units of strength 0 to 4 move.
                    if (ints[2] == -1 || (ints[3] == 0 && allUnits[i].GetVisualStrength(state) == ints[2]))
                    {
                        units.Add(allUnits[i]);
                    }
                    else if (ints[3] == 1 && allUnits[i].GetVisualStrength(state) < ints[2])
                    {
                        units.Add(allUnits[i]);
                    }
                    else if (ints[3] == 2 && allUnits[i].GetVisualStrength(state) > ints[2])
                    {
                        units.Add(allUnits[i]);
                    }
                    else if (ints[3] == 3 && allUnits[i].GetVisualStrength(state) != ints[2])
                    {
                        units.Add(allUnits[i]);
                    }
                }
            }
        }
        finally
        {
            App.game.scenario.State(state).rwl.ReleaseReaderLock();
        }
        // Units are reassigned only after the lock is released and the list walk has ended.
        for (int i = 0; i < units.Count; i++)
        {
            toTeam.AddUnit(units[i]);
        }
    }

    public override void OnAITeamRemoved(AITeam team)
    {
        if(ints[0] == team.id)
        {
            ints[0] = -1;
        }
        if (ints[1] == team.id)
        {
            ints[1] = -1;
        }
    }
    public override void EditorUI(int posX, int posY, TriggersPanel panel)
    {

        GUI.Label(new Rect(posX, posY, 240, 30), Localisation.GetLocalText("editor_source_team"), GeneralUI.editorUI.settingsPanel.textCenterStyle);
        panel.AITeamSelect(posX,posY+30,this,0);
        GUI.Label(new Rect(posX, posY + 90, 240, 30), Localisation.GetLocalText("editor_dest_team"), GeneralUI.editorUI.settingsPanel.textCenterStyle);
        panel.AITeamSelect(posX,posY + 120,this,1);
        bool use = ints[2] != -1;
        use = GUI.Toggle(new Rect(posX, posY + 180, 120, 30), use, Localisation.GetLocalText("unit_strength"),GeneralUI.editorUI.settingsPanel.checkBoxStyle);
        // Turning the filter on starts the threshold at 10, and turning it off stores -1.
        if (use && ints[2] == -1)
            ints[2] = 10;
        if (!use && ints[2] != -1)
            ints[2] = -1;
        if (ints[2] != -1)
        {
            panel.Comparison(this, posX + 125, posY + 180, 3);
            // Typed values are clamped to 0..10, so 15 becomes 10 and -3 becomes 0.
            EditBox.EditIntButton(new Rect(posX + 160, posY + 180, 80, 30), ints[2], i => { ints[2] = Mathf.Max(0, Mathf.Min(10, i)); });
        }

    }

}
