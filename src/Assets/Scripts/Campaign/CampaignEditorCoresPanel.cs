/*
 * Draws the campaign editor's cores tab: each core shows its icon, an editable name and the flags
 * of its factions, with buttons to remove the core or a faction. addFactionMode holds the id of
 * the core whose faction row has been swapped for a picker, or -1 when no picker is open.
 * GetAddableFactions fills that picker with the factions that no core holds yet.
 * DisplayImportables lays out the definition's experience-import percentage and, for each
 * importable core, its name and per-faction resource values.
 */
using UnityEngine;
using System.Collections.Generic;

public class CampaignEditorCoresPanel : MonoBehaviour
{
    public CampaignEditorSettingsPanel parent;

    /// <summary>
    /// Holds a core id rather than a list index, so the picker stays with the right core when
    /// earlier cores are removed.
    /// </summary>
    int addFactionMode = -1;

    private GUIContent tooltipAddCore;
    private GUIContent tooltipRemoveCore;
    private GUIContent tooltipRemoveCoreFaction;
    private GUIContent tooltipAddCoreFaction;

    string textCoreName;
    string textImportExerience;
    string textPercent;
    string textImportableCores;
    string textCoreDefinitions;

    /// <summary>
    /// Filled by GetAddableFactions when a picker opens; it is not rebuilt while that picker stays
    /// open.
    /// </summary>
    Faction[] addableFactions;

    public void Init()
    {
        tooltipAddCore = new GUIContent(GeneralUI.emptyString, Localisation.GetLocalText("tooltip_add_core"));
        tooltipRemoveCore = new GUIContent(GeneralUI.campaignEditorUI.uncheck, Localisation.GetLocalText("tooltip_remove_core"));
        tooltipRemoveCoreFaction = new GUIContent(GeneralUI.campaignEditorUI.uncheck, Localisation.GetLocalText("tooltip_remove_core_faction"));
        tooltipAddCoreFaction = new GUIContent(Localisation.GetLocalText("add"), Localisation.GetLocalText("add_core_faction"));
        textCoreName = Localisation.GetLocalText("core_name"); ;
        textImportExerience = Localisation.GetLocalText("editor_import_experience_perfect");
        textPercent = "%";
        textImportableCores = Localisation.GetLocalText("editor_importable_cores");
        textCoreDefinitions = Localisation.GetLocalText("editor_core_definitions");
    }

    public void Display(int posX, int posY)
    {
        GUI.Label(new Rect(posX + 50, posY + 100, 100, 20), textCoreDefinitions, parent.titleStyle);

        for (int i = 0; i < parent.campaign.cores.Count; ++i)
        {
            Core core = parent.campaign.cores[i];
            int optionPosX = posX + 50;
            int optionPosY = posY + 120 + (i * 64);

            GUI.DrawTexture(new Rect(optionPosX, optionPosY, 64, 64), core.icon);
            if (GUI.Button(new Rect(optionPosX + 39, optionPosY + 5, 20, 20), tooltipRemoveCore, GeneralUI.instance.emptyStyle))
            {
                parent.campaign.cores.RemoveAt(i);
                // Stepping back lets the core that moved up be drawn in this row during the same
                // frame.
                i--;
            }
            else
            {
                GUI.Label(new Rect(optionPosX + 80, optionPosY + 2, 150, 20), textCoreName, parent.textCenterStyle);
                core.name = GUI.TextArea(new Rect(optionPosX + 80, optionPosY + 32, 150, 20), core.name, GeneralUI.instance.editCenterStyle);
                
                // Only the core whose id matches shows the picker; every other core keeps its flag
                // row.
                if (addFactionMode != core.id)
                {
                    for (int r = 0; r < core.factions.Count; r++)
                    {
                        GUI.DrawTexture(new Rect(optionPosX + 250 + (74 * r), optionPosY + 9, 64, 46), core.factions[r].factionType.flag64);
                        if (GUI.Button(new Rect(optionPosX + 250 + (74 * r) + 39, optionPosY + 14, 20, 20), tooltipRemoveCoreFaction, GeneralUI.instance.emptyStyle))
                        {
                            // Removes the faction from this core only; r steps back so the next
                            // flag shifts into the freed slot.
                            core.factions.RemoveAt(r);
                            r--;
                        }
                        else
                        {
                        }
                    }
                    // Placed right after the last flag, at 74 px spacing, so with 3 factions it
                    // sits at optionPosX + 472.
                    if (GUI.Button(new Rect(optionPosX + 250 + (74 * core.factions.Count), optionPosY + 9, 64, 46), tooltipAddCoreFaction, GeneralUI.instance.panelButton))
                    {
                        this.addFactionMode = core.id;
                        this.GetAddableFactions();
                    }
                }
                else
                {
                    for (int f = 0; f < addableFactions.Length; f++)
                    {
                        if (GUI.Button(new Rect(optionPosX + 250 + (74 * f), optionPosY + 9, 64, 46), addableFactions[f].factionType.flag64, GeneralUI.instance.emptyStyle))
                        {
                            // Adding a faction closes the picker at once, so each opening adds at
                            // most one faction.
                            core.factions.Add(addableFactions[f]);
                            addFactionMode = -1;
                        }
                    }
                }
            }
        }

        // The add-core button is drawn only while the campaign has no cores at all.
        if (parent.campaign.cores.Count == 0 && GUI.Button(new Rect(posX + 50, posY + 500, 42, 46), tooltipAddCore, parent.addButton))
        {
            Core core = App.campaignController.actions.AddCore();
            // A new core starts with the unclaimed flag as its icon.
            core.icon = LoadAsset.LoadContentTexture("Graphics/Campaign/Flags/CampaignFlag_unclaimed.png", false, false);
        }
    }

    private void DisplayImportables(int posX, int posY)
    {
        GUI.Label(new Rect(posX + 50, posY + 500, 100, 20), textImportableCores, parent.titleStyle);

        GUI.Label(new Rect(posX + 50, posY + 100, 100, 20), textImportExerience, parent.textStyle);
        // The value is stored as typed, with no clamping, and the percent sign is drawn just after
        // the field.
        EditBox.EditIntButton(new Rect(posX + 250, posY + 100, 50, 20), parent.definition.importExperiencePercent, delegate(int i) {parent.definition.importExperiencePercent = i;});

        GUI.Label(new Rect(posX + 300, posY + 101, 10, 20), textPercent, parent.textCenterStyle);

        if (parent.definition.importableCores != null)
        {
            for (int i = 0; i < parent.definition.importableCores.Count; ++i)
            {
                CampaignCoreImport importable = parent.definition.importableCores[i];
                int optionPosX = posX + 50;
                int optionPosY = posY + 520 + (i * 64);

                GUI.Button(new Rect(optionPosX, optionPosY, 64, 64), importable.core.icon, GeneralUI.instance.emptyStyle);
                importable.coreName = GUI.TextArea(new Rect(optionPosX + 80, optionPosY + 32, 150, 20), importable.coreName, GeneralUI.instance.editCenterStyle);

                if (importable.resources != null)
                {
                    int f = 0;

                    foreach (KeyValuePair<Faction, int> resources in importable.resources)
                    {
                        Faction faction = resources.Key;

                        // Resource entries fill two columns: f = 3 lands in column 1, row 1, at x
                        // + 74 and y + 100.
                        int x = optionPosX + 250 + (74 * (f % 2));
                        int y = optionPosY + 9 + (100 * (f / 2));
                        GUI.Button(new Rect(x, y, 32, 23), faction.factionType.flag32, GeneralUI.instance.emptyStyle);

                        // Writes back through the dictionary key captured for this entry.
                        EditBox.EditIntButton(new Rect(x + 40, y + 1, 50, 30), resources.Value, delegate(int i) { importable.resources[resources.Key] = i;});

                        f++;
                    }
                }
            }
        }
    }

    /**
     * Gets an array of factions that are not already in a core.
     */
    private void GetAddableFactions()
    {
        // The array size is the number of campaign factions minus the faction memberships in every
        // core: 6 factions with 2 held gives 4 slots.
        int len = parent.campaign.factions.Count;
        foreach (Core core in parent.campaign.cores)
        {
            len -= core.factions.Count;
        }
        addableFactions = new Faction[len];
        int count = 0;
        foreach (Faction faction in parent.campaign.factions)
        {
            bool add = true;
            // A faction is left out as soon as any core is found that holds it.
            foreach (Core core in parent.campaign.cores)
            {
                if (core.factions.Contains(faction))
                {
                    add = false;
                    break;
                }
            }

            if (add)
            {
                addableFactions[count] = faction;
                count++;
            }
        }
    }
}
