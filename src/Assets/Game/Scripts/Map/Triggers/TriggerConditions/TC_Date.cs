/*
 * Decides whether the scenario's current date matches a stored target date, using a comparison
 * mode, and provides editor controls to set both. ints[0] holds the target date packed as
 * year*10000 + month*100 + day, and ints[1] holds the comparison mode.
 */
using System.Collections.Generic;
using UnityEngine;

public class TC_Date : TriggerCondition
{
    public TC_Date(List<int> ints)
    {
        type = 10;
        this.ints = ints;
    }

    public override TriggerCondition Clone()
    {
        TC_Date clone = new TC_Date(new List<int>(ints));
        clone.objective = objective;
        return clone;
    }

    public override bool IsValid(Trigger parent, GameState gameState, bool preCheck)
    {
        int checkedDate = ints[0];
        int date = App.game.scenario.State(gameState).date.ToInt();
        // With no previous date the lower bound stays 0, so mode 0 passes for any positive target
        // date up to the current date.
        int prevDate = 0;
        if (App.game.scenario.State(gameState).prevDate != null)
        {
            prevDate = App.game.scenario.State(gameState).prevDate.ToInt();
        }
        // Mode 0 passes only when the target falls in (prevDate, date], meaning the date was
        // reached during the latest step; mode 3 below is its inverse.
        if (ints[1] == 0)
        {
            if (checkedDate > date || checkedDate <= prevDate)
                return false;
        }
        else if (ints[1] == 1)
        {
            if (date >= checkedDate)
                return false;
        }
        else if (ints[1] == 2)
        {
            if (date <= checkedDate)
                return false;
        }
        else if (ints[1] == 3)
        {
            if (checkedDate <= date && checkedDate > prevDate)
                return false;
        }
        // Any mode value other than 0 to 3 passes unconditionally.
        return true;
    }

    public override void EditorUI(int posX, int posY, TriggersPanel panel)
    {
        GUI.Label(new Rect(posX, posY, 240, 30), Localisation.GetLocalText("hotseat_date"), GeneralUI.editorUI.settingsPanel.textStyle);

        panel.Comparison(this, posX, posY + 30, 1);

        // Example: 18150618 splits into year 1815, month 6, day 18.
        int year = ints[0] / 10000;
        int month = (ints[0] - year * 10000) / 100;
        int day = ints[0] % 100;
        EditBox.EditIntButton(new Rect(posX + 40, posY + 30, 40, 24), day, delegate (int i)
        {
            // Replaces only the last two digits. Input is clamped to 1..32, so 40 turns 18150618
            // into 18150632.
            ints[0] = ints[0] / 100 * 100 + Mathf.Max(1, Mathf.Min(i, 32));
        });
        EditBox.EditIntButton(new Rect(posX + 80, posY + 30, 60, 24), month, delegate (int i)
        {
            // Keeps the year and day and swaps the month clamped to 1..12. For example, month 3
            // gives (1815*100+3)*100+18 = 18150318.
            ints[0] = (ints[0] / 10000 * 100 + Mathf.Max(1, Mathf.Min(i, 12))) * 100 + ints[0] % 100;
        });
        EditBox.EditIntButton(new Rect(posX + 140, posY + 30, 100, 24), year, delegate (int i)
        {
            ints[0] = ints[0] % 10000 + i * 10000;
        });
    }
}
