/*
 * Compares the game's difficulty with a stored level using a comparison mode, and provides an
 * editor toolbar to choose that level. ints[0] is the level and ints[1] is the mode.
 */
using System.Collections.Generic;
using UnityEngine;

public class TC_Difficulty : TriggerCondition
{
    public TC_Difficulty(List<int> ints)
    {
        type = 8;
        this.ints = ints;
    }

    public override TriggerCondition Clone()
    {
        TC_Difficulty clone = new TC_Difficulty(new List<int>(ints));
        clone.objective = objective;
        return clone;
    }

    public override bool IsValid(Trigger parent, GameState gameState, bool preCheck)
    {
        int checkedNo = ints[0];
        // Modes are 0 equal, 1 less than, 2 greater than and 3 not equal. The condition fails
        // whenever the chosen relation does not hold.
        if (ints[1] == 0)
        {
            if (App.game.difficulty != checkedNo)
                return false;
        }
        else if (ints[1] == 1)
        {
            if (App.game.difficulty >= checkedNo)
                return false;
        }
        else if (ints[1] == 2)
        {
            if (App.game.difficulty <= checkedNo)
                return false;
        }
        else if (ints[1] == 3)
        {
            if (App.game.difficulty == checkedNo)
                return false;
        }
        // A mode value outside 0 to 3 makes the condition always pass.
        return true;
    }

    public override void EditorUI(int posX, int posY, TriggersPanel panel)
    {
        panel.Comparison(this, posX, posY + 30, 1);
        GUI.Label(new Rect(posX, posY, 240, 30), Localisation.GetLocalText("scenario_difficulty") + ":", GeneralUI.editorUI.settingsPanel.textStyle);
        // The toolbar's selected index is written straight back as the level, so levels follow the
        // order of panel.difficultyLevels.
        ints[0] = GUI.Toolbar(new Rect(posX + 40, posY + 30, 200, 23), ints[0], panel.difficultyLevels, GeneralUI.instance.panelButton);
    }
}
