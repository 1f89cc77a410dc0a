/*
 * Switches a trigger folder on or off: ints[0] names the folder and ints[1] the wanted state.
 * Execute looks the folder up and sets active only when it exists, and EditorUI edits both slots.
 */
using System.Collections.Generic;
using UnityEngine;

public class TE_FolderStatus : TriggerEffect
{
    public TE_FolderStatus(int id, List<int> ints)
    {
        this.id = id;
        this.type = (int)TriggerEffectType.FolderStatus;

        this.ints = ints;
    }

	public override TriggerEffect Clone()
	{
        TriggerEffect effect = new TE_FolderStatus(TriggerEffect.GetNextId(), new List<int>(this.ints));
        return effect;
	}

	public override void Execute(Trigger parent)
    {
        GameState state = App.game.actualGameState;

        TriggerFolder folder = GameTriggers.GetFolderById(ints[0]);

        if (folder != null)
        {
            // Only exactly 1 enables the folder; any other value, such as 2 or -1, disables it.
            if (ints[1] == 1)
            {
                folder.active = true;
            }
            else
            {
                folder.active = false;
            }
        }
    }

    public override void EditorUI(int posX, int posY, TriggersPanel panel)
    {
        GUI.Label(new Rect(posX, posY, 240, 30), Localisation.GetLocalText("editor_folder"), GeneralUI.editorUI.settingsPanel.textStyle);
        panel.FolderSelect(posX, posY + 30, this, 0);

        // Any nonzero value shows as checked. The write-back below stores 1 or 0, so a stray value
        // such as 5 becomes 1 once the editor draws.
        bool enabled = true;
        if (ints[1] == 0)
        {
            enabled = false;
        }

        enabled = GUI.Toggle(new Rect(posX, posY + 60, 240, 30), enabled, Localisation.GetLocalText("editor_enabled"), GeneralUI.editorUI.settingsPanel.checkBoxStyle);

        if (enabled == true)
        {
            ints[1] = 1;
        }
        else
        {
            ints[1] = 0;
        }
    }
}
