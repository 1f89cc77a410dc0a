/*
 * Changes a hex's production and rescales its strength to match. ints[0] is the hex id, ints[1]
 * the operand and ints[2] the operation: 0 sets, 1 adds, 2 subtracts, 3 multiplies and 4 divides.
 * Execute applies the operation, clamps the result and updates strength in the current game state.
 * EditorUI edits the operand and cycles the operation with a single button.
 */
using System.Collections.Generic;
using UnityEngine;

public class TE_HexSupply : TriggerEffect
{
    public TE_HexSupply(int id, List<int> ints)
    {
        this.id = id;
        this.type = (int)TriggerEffectType.HexSupply;

        this.ints = ints;
    }

	public override TriggerEffect Clone()
	{
        TriggerEffect effect = new TE_HexSupply(TriggerEffect.GetNextId(), new List<int>(this.ints));
        return effect;
	}

	public override void Execute(Trigger parent)
    {
        GameState state = App.game.actualGameState;

        if (ints[0] != -1 && ints[0] < App.game.scenario.hexes.Length)
        {
            Hex hex = Map.GetHexById(ints[0]);


            int newValue = 0;
            int oldValue = hex.production;

            // Values of ints[2] above 4 leave newValue at 0, so production drops to 0.
            if (ints[2] == 0)
                newValue = ints[1];
            else
                if (ints[2] == 1)
                    newValue = hex.production + ints[1];
                else
                    if (ints[2] == 2)
                        newValue = hex.production - ints[1];
                    else
                        if (ints[2] == 3)
                            newValue = hex.production * ints[1];
                        else
                            if (ints[2] == 4)
                                newValue = hex.production / ints[1];

            // Clamping to 0..200 before the byte cast keeps the value in range. For example,
            // production 150 multiplied by 2 gives 300, which is stored as 200.
            hex.production = (byte)Mathf.Max(0, Mathf.Min(200, newValue));
            
            // Strength scales with the production ratio, and multiplying before dividing keeps
            // integer precision: strength 50, with production raised from 10 to 20, becomes 50 *
            // 20 / 10 = 100. With no old production there is nothing to scale, so strength is set
            // to ten times the new production.
            if (oldValue > 0)
            {
                hex.SetState(state).strength = hex.State(state).strength * hex.production / oldValue;
            }
            else
            {
                hex.SetState(state).strength = hex.production * 10;
            }
        }
    }

    public override void OnMapCropped(int newWidth, int newHeight, int offsetX, int offsetY)
    {
        ints[0] = CropMap.GetHexIdAfterCrops(ints[0], newWidth, newHeight, offsetX, offsetY);
    }

    public override void EditorUI(int posX, int posY, TriggersPanel panel)
    {
        panel.HexSelect(posX, posY, this, 0);
        GUI.Label(new Rect(posX, posY + 60, 240, 30), Localisation.GetLocalText("editor_value"), GeneralUI.editorUI.settingsPanel.textStyle);

        EditBox.EditIntButton(new Rect(posX + 30, posY + 90, 210, 24), ints[1], delegate (int i)
        {
            ints[1] = i;
        });
        // The button shows the current operation, and each click advances it, wrapping from / back
        // to =. The branches exclude each other, so only one button is drawn per frame.
        if (ints[2] == 0)
        {
            if (GUI.Button(new Rect(posX, posY + 90, 24, 24), "=", GeneralUI.instance.panelButton))
            {
                ints[2] = 1;
            }
        }
        else
            if (ints[2] == 1)
            {
                if (GUI.Button(new Rect(posX, posY + 90, 24, 24), "+", GeneralUI.instance.panelButton))
                {
                    ints[2] = 2;
                }
            }
            else
                if (ints[2] == 2)
                {
                    if (GUI.Button(new Rect(posX, posY + 90, 24, 24), "-", GeneralUI.instance.panelButton))
                    {
                        ints[2] = 3;
                    }
                }
                else
                    if (ints[2] == 3)
                    {
                        if (GUI.Button(new Rect(posX, posY + 90, 24, 24), "x", GeneralUI.instance.panelButton))
                        {
                            ints[2] = 4;
                        }
                    }
                    else
                        if (ints[2] == 4)
                        {
                            if (GUI.Button(new Rect(posX, posY + 90, 24, 24), "/", GeneralUI.instance.panelButton))
                            {
                                ints[2] = 0;
                            }
                        }
    }
}
