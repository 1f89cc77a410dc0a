/*
 * Picks trigger rules or folders at random and switches them on, and lets a scenario editor set up
 * which ones take part. The parameters sit in one flat integer list. Execute reads two layouts of
 * that list: a current one marked by -1 in the first slot, and an older one that starts with the
 * amount. EditorUI rewrites the older layout into the current one the first time it is shown, so
 * Execute only sees both layouts on effects that were never opened in the editor.
 */
using System;
using System.Collections.Generic;
using LitJson;
using Ionic.Zip;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TE_RandomTrigger : TriggerEffect
{
    public TE_RandomTrigger(int id, List<int> ints)
    {
        this.id = id;
        type = 17;
        this.ints = ints;
        ignoreAITurn = true;
    }

    public override TriggerEffect Clone()
    {
        TriggerEffect triggerEffect = new TE_RandomTrigger(GetNextId(), new List<int>(ints));
        return triggerEffect;
    }

    public override void Execute(Trigger parent)
    {
        GameState currentState = App.game.actualGameState;

        // Current layout: [-1, folder flag, amount to activate, id count, id0, id1, ...].
        if (ints[0] == -1)
        {
            bool isFolder = ints[1] == 1 ? true : false;
            int amount = ints[2];
            int count = ints[3];

            // An empty pool activates nothing. A single id gets a coin flip, and amount is
            // ignored.
            if (count == 0)
            {
                return;
            }
            else if (count == 1)
            {
                if (UnityEngine.Random.Range(0, 2) == 0)
                {
                    if (isFolder)
                    {
                        TriggerFolder folder = GameTriggers.GetFolderById(ints[4]);
                        folder.active = true;
                    }
                    else
                    {
                        Trigger trigger = GameTriggers.GetTriggerById(ints[4]);
                        trigger.active = true;
                    }
                }
            }
            else
            {
                List<int> triggerPool = new List<int>(count);
                for (int i = 0; i < count; i++)
                {
                    triggerPool.Add(ints[4 + i]);
                }

                // Sampling without replacement: each pick is removed, so no id is activated twice.
                // The loop stops after amount picks or when the pool runs dry. For example, amount
                // 5 with 3 ids activates all 3.
                for (; amount > 0 && triggerPool.Count > 0; amount--)
                {
                    int index = UnityEngine.Random.Range(0, triggerPool.Count);

                    if (isFolder)
                    {
                        TriggerFolder folder = GameTriggers.GetFolderById(triggerPool[index]);
                        folder.active = true;
                    }
                    else
                    {
                        Trigger trigger = GameTriggers.GetTriggerById(triggerPool[index]);
                        trigger.active = true;
                    }
                    triggerPool.RemoveAt(index);
                }
            }
        }
        else
        {
            // legacy trigger
            int amount = ints[0];

            // Older layout: [amount, trigger id, ...], which only ever names triggers. A single id
            // with amount 1 gets a 50% chance.
            if (ints.Count - 1 == 1 && amount == 1)
            {
                if (UnityEngine.Random.Range(0, 2) == 0)
                {
                    Trigger trigger = GameTriggers.GetTriggerById(ints[1]);
                    trigger.active = true;
                }
            }
            else
            {
                // The pool copies the amount at slot 0 too. Picks are drawn from index 1 upward
                // and the loop needs more than one entry, so slot 0 is never chosen.
                List<int> triggerPool = new List<int>(ints.Count);
                for (int i = 0; i < ints.Count; i++)
                {
                    triggerPool.Add(ints[i]);
                }

                for (; amount > 0 && triggerPool.Count > 1; amount--)
                {
                    int index = UnityEngine.Random.Range(1, triggerPool.Count);

                    Trigger trigger = GameTriggers.GetTriggerById(triggerPool[index]);
                    trigger.active = true;

                    triggerPool.RemoveAt(index);
                }
            }
        }

    }

    public override void EditorUI(int posX, int posY, TriggersPanel panel)
    {
        // Converts the older layout in place. For example, [2,10,11] is padded to [2,10,11,0,0,0].
        // The downward copy gives [2,10,11,0,10,11], so the ids are moved before their old slots
        // are overwritten. The header then becomes [-1,0,2,2,10,11].
        if (ints[0] != -1)
        {
            // legacy trigger, modify
            ints.Add(0);
            ints.Add(0);
            ints.Add(0);

            for (int i = ints.Count - 1; i > 3; i--)
            {
                ints[i] = ints[i - 3];
            }
            ints[2] = ints[0];
            ints[0] = -1;
            ints[1] = 0;
            ints[3] = ints.Count - 4;
        }



        ints[1] = GUI.SelectionGrid(new Rect(posX, posY, 240, 30), ints[1], panel.triggerOrFolderStrings, 2, GeneralUI.instance.panelButton);
        GUI.Label(new Rect(posX, posY + 30, 120, 30), Localisation.GetLocalText("amount"), GeneralUI.editorUI.settingsPanel.textStyle);
        EditBox.EditIntButton(new Rect(posX + 120, posY + 30, 120, 24), ints[2], delegate (int i) {
            ints[2] = i;
        });

        if (ints[1] == 0)
        {
            GUI.Label(new Rect(posX, posY + 90, 240, 30), Localisation.GetLocalText("triggers"), GeneralUI.editorUI.settingsPanel.textStyle);
        }
        else
        {
            GUI.Label(new Rect(posX, posY + 90, 240, 30), Localisation.GetLocalText("folders"), GeneralUI.editorUI.settingsPanel.textStyle);
        }

        // A new entry starts as -1 until a trigger or folder is chosen, and the count in slot 3 is
        // kept equal to the number of ids that follow.
        if (GUI.Button(new Rect(posX + 210, posY + 90, 30, 30), new GUIContent("+", "tooltip_add"), GeneralUI.instance.panelButton))
        {
            ints[3]++;
            ints.Add(-1);
        }

        for (int i = 0; i < ints[3]; i++)
        {
            int index = i + 4;
            if (ints[1] == 0)
            {
                panel.TriggerSelect(posX, posY + 120 + 30 * i, this, index);
            }
            else
            {
                panel.FolderSelect(posX, posY + 120 + 30 * i, this, index);
            }

            if (GUI.Button(new Rect(posX + 210, posY + 120 + 30 * i, 30, 30), new GUIContent("-", "tooltip_remove"), GeneralUI.instance.panelButton))
            {
                ints[3]--;
                ints.RemoveAt(index);
                index--;
            }
        }
    }
}
