/*
 * Stores a branch name in strings[0]; running the effect sets the scenario's next branch to that
 * name, and the editor UI edits it in place. Clone gives the copy its own list and a fresh id.
 */
using System.Collections.Generic;
using UnityEngine;

public class TE_BranchSet : TriggerEffect {


    public TE_BranchSet(int id, List<string> strings)
    {
        this.id = id;
        type = TriggerEffectType.BranchSet;
        this.strings = strings;
    }

    public override TriggerEffect Clone()
    {
        TriggerEffect clone = new TE_BranchSet(GetNextId(), new List<string>(strings));
        return clone;
    }

    public override void Execute(Trigger parent)
    {
        GameState state = App.game.actualGameState;
        // The list needs at least one string, or this line throws.
        App.game.scenario.nextBranch = strings[0];
    }
    public override void EditorUI(int posX, int posY, TriggersPanel panel)
    {

        GUI.Label(new Rect(posX, posY, 240, 30), Localisation.GetLocalText("editor_branch_name"), GeneralUI.editorUI.settingsPanel.textStyle);
        // The typed text goes straight back into strings[0].
        strings[0] = GUI.TextField(new Rect(posX + 0, posY + 30, 240, 20), strings[0], GeneralUI.instance.editStyle);
    }

}
