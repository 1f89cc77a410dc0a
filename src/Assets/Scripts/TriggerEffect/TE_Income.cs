/*
 * Changes a faction's income in the current game state when the trigger fires. ints[0] is the
 * faction id, ints[1] the operation and ints[2] the amount. The operation codes match the hex
 * supply effect: 0 set, 1 add, 2 subtract, 3 multiply and 4 divide, and any other code leaves
 * income unchanged. The faction-removal hook and the scrolling editor work on the same three
 * slots.
 */
using System.Collections.Generic;
using UnityEngine;

public class TE_Income : TriggerEffect
{
    public TE_Income(int id, List<int> ints)
    {
        this.id = id;
        this.type = (int)TriggerEffectType.Income;

        this.ints = ints;
    }

	public override TriggerEffect Clone()
	{
        TriggerEffect effect = new TE_Income(TriggerEffect.GetNextId(), new List<int>(this.ints));

        return effect;
	}

	public override void Execute(Trigger parent)
    {
        GameState state = App.game.actualGameState;

        Faction faction = App.game.scenario.GetFactionById(ints[0]);

        // Each arithmetic branch reads the current income and writes the result back. With income
        // 100, subtracting 30 gives 70, and dividing by 3 truncates to 33.
        if (ints[1] == 0)
            faction.SetState(state).income = ints[2];
        else
            if (ints[1] == 1)
                faction.SetState(state).income = faction.State(state).income + ints[2];
            else
                if (ints[1] == 2)
                    faction.SetState(state).income = faction.State(state).income - ints[2];
                else
                    if (ints[1] == 3)
                        faction.SetState(state).income = faction.State(state).income * ints[2];
                    else
                        if (ints[1] == 4)
                            faction.SetState(state).income = faction.State(state).income / ints[2];
    }

    /// <summary>
    /// This function is called when a faction is removed
    /// </summary>
    public override void OnFactionRemoved(Faction faction)
    {
        if (ints[0] == faction.id)
        {
            // Points the effect at the faction whose type is App.noMansLand, so Execute does not
            // look up a deleted faction id.
            ints[0] = App.game.scenario.GetFactionByType(App.noMansLand).id;
        }
    }

    public override void EditorUI(int posX, int posY, TriggersPanel panel)
    {

        // The scroll bar and scroll view use panel.effectContentHeight from the previous frame,
        // because the value is only recomputed further down while drawing.
        panel.scrollPosES = GeneralUI.scrollBarDefault.Vertical(posX + 240, posY, 240, 330, 0, panel.effectContentHeight, panel.scrollPosES, 330, 5);
        GUI.BeginScrollView(new Rect(posX, posY, 240, 330), new Vector2(0, panel.scrollPosES), new Rect(0, 0, 240, panel.effectContentHeight), GUIStyle.none, GUIStyle.none);

        // Inside the scroll view, coordinates are relative to its top-left corner, which is why
        // these rects start at 0 or 120 rather than posX.
        GUI.Label(new Rect(0, 0, 240, 30), Localisation.GetLocalText("editor_faction"), GeneralUI.editorUI.settingsPanel.textStyle);
        // FactionSelect's returned offset plus 60 becomes both the y position of the amount row
        // and the content height used for scrolling on the next frame.
        panel.effectContentHeight = panel.FactionSelect(0, 30, this, 0) + 60;

        GUI.Label(new Rect(0, panel.effectContentHeight, 120, 30), Localisation.GetLocalText("amount"), GeneralUI.editorUI.settingsPanel.textStyle);

        // This is the same cycling button as in the hex supply editor: each click advances = + - x
        // / and wraps back to =.
        if (ints[1] == 0)
        {
            if (GUI.Button(new Rect(120, panel.effectContentHeight, 24, 24), "=", GeneralUI.instance.panelButton))
            {
                ints[1] = 1;
            }
        }
        else
            if (ints[1] == 1)
            {
                if (GUI.Button(new Rect(120, panel.effectContentHeight, 24, 24), "+", GeneralUI.instance.panelButton))
                {
                    ints[1] = 2;
                }
            }
            else
                if (ints[1] == 2)
                {
                    if (GUI.Button(new Rect(120, panel.effectContentHeight, 24, 24), "-", GeneralUI.instance.panelButton))
                    {
                        ints[1] = 3;
                    }
                }
                else
                    if (ints[1] == 3)
                    {
                        if (GUI.Button(new Rect(120, panel.effectContentHeight, 24, 24), "x", GeneralUI.instance.panelButton))
                        {
                            ints[1] = 4;
                        }
                    }
                    else
                        if (ints[1] == 4)
                        {
                            if (GUI.Button(new Rect(120, panel.effectContentHeight, 24, 24), "/", GeneralUI.instance.panelButton))
                            {
                                ints[1] = 0;
                            }
                        }

        EditBox.EditIntButton(new Rect(150, panel.effectContentHeight, 90, 24), ints[2], delegate (int i)
        {
            ints[2] = i;
        });

        GUI.EndScrollView();
    }
}
