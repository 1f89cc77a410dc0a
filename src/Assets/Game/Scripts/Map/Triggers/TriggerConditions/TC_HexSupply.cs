/*
 * Trigger condition that compares the supply output of one hex, or of the region it belongs to,
 * against a threshold, either as a raw amount or as a percentage of production. ints[0] is the hex
 * id, ints[1] the threshold, ints[2] is 1 for percentage, ints[3] is the comparison code and
 * ints[4] is 1 for the hex's own output. EditorUI edits these slots directly.
 */
using System.Collections.Generic;
using UnityEngine;

public class TC_HexSupply : TriggerCondition
{
    public TC_HexSupply(List<int> ints)
    {
        type = 23;
        this.ints = ints;
    }

    public override TriggerCondition Clone()
    {
        TC_HexSupply clone = new TC_HexSupply(new List<int>(ints));
        clone.objective = objective;
        return clone;
    }

    public override bool IsValid(Trigger parent, GameState gameState, bool preCheck)
    {
        if (ints[0] != -1)
        {
            Hex hex = Map.GetHexById(ints[0]);
            if (hex != null)
            {
                int supplyOutput = 0;
                // In percentage mode the output is scaled by the hex's production with integer
                // division, so 3 of 4 gives 75; zero production yields 0.
                if (ints[4] == 1)
                {
                    supplyOutput = hex.GetProductionOutput(gameState);
                    if (ints[2] == 1)
                    {
                        supplyOutput = hex.production != 0 ? supplyOutput * 100 / hex.production : 0;
                    }
                }
                else
                {
                    supplyOutput = hex.State(gameState).region.output;

                    if (ints[2] == 1)
                    {
                        // Region production is the sum of production over every scenario hex whose
                        // state places it in the same region.
                        int regionProduction = 0;
                        for (int index = 0; index < App.game.scenario.hexes.Length; index++)
                        {
                            if (App.game.scenario.hexes[index].State(gameState).region == hex.State(gameState).region)
                            {
                                regionProduction += App.game.scenario.hexes[index].production;
                            }
                        }
                        supplyOutput = regionProduction != 0 ? supplyOutput * 100 / regionProduction : 0;
                    }
                }
                // Codes are 0 equal, 1 less, 2 greater and 3 not equal; an unset or missing hex,
                // or any other code, falls through to false.
                if (ints[3] == 0 && supplyOutput == ints[1])
                {
                    return true;
                }
                else if (ints[3] == 1 && supplyOutput < ints[1])
                {
                    return true;
                }
                else if (ints[3] == 2 && supplyOutput > ints[1])
                {
                    return true;
                }
                else if (ints[3] == 3 && supplyOutput != ints[1])
                {
                    return true;
                }
            }
        }
        return false;
    }

    public override void EditorUI(int posX, int posY, TriggersPanel panel)
    {
        panel.HexSelect(posX, posY, this, 0);

        GUI.Label(new Rect(posX, posY + 60, 240, 30), Localisation.GetLocalText("amount"), GeneralUI.editorUI.settingsPanel.textStyle);
        panel.Comparison(this, posX + 120, posY + 60, 3);
        EditBox.EditIntButton(new Rect(posX + 150, posY + 60, 90, 30), ints[1], delegate (int i)
            {
                ints[1] = i;
            });

        // The selection grid index is stored directly, so its option order must match the values
        // IsValid reads, with 1 meaning percentage.
        ints[2] = GUI.SelectionGrid(new Rect(posX, posY + 90, 240, 30), ints[2], panel.supplyOutputTypes, 2, GeneralUI.instance.panelButton);

        GUI.Label(new Rect(posX, posY + 150, 240, 30), Localisation.GetLocalText("editor_supply_source"), GeneralUI.editorUI.settingsPanel.textStyle);
        // Likewise, index 1 here selects the hex's own production output and any other index
        // selects the region output.
        ints[4] = GUI.SelectionGrid(new Rect(posX, posY + 180, 240, 30), ints[4], panel.supplySourceTypes, 2, GeneralUI.instance.panelButton);

        panel.ObjectiveLinkUI(posX, posY + 240, this);
    }
}
