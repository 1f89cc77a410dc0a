/*
 * Draws an immediate-mode editor panel where, for each faction of the player alliance, the
 * campaign designer sets whether it can specialise, its starting specialisation points, which
 * specialisation types are hidden from it and which types it starts with. Display is called on
 * every GUI pass and keeps a selected faction. Through SelectFaction it rebuilds two cached lists:
 * every type that matches the faction's type, and those types that are neither hidden nor
 * acquired. Edits go straight into the parent's definition dictionaries, which are created on
 * first use and set back to null once they empty. Any change to the hidden or acquired types
 * rebuilds the available list.
 */
using UnityEngine;
using System.Collections.Generic;

public class CampaignEditorSpecialisationsPanel : MonoBehaviour
{
    /// <summary>
    /// Starts empty; Init replaces it with the award map of the first branch's first scenario when
    /// that map exists.
    /// </summary>
    private Dictionary <Faction,int> pointsPerBranch = new Dictionary<Faction,int>();

	private GUIContent tooltipSetSpecAvailability;
	private GUIContent tooltipCanFactionSpecialise;
	private string tooltipSetStartingSP;

	/// <summary>
	/// When true, the right column shows the picker of available types with confirm and cancel
	/// buttons; when false, it lists the acquired types with remove buttons and an add button.
	/// </summary>
	private bool addSpecMode;

	private Faction selectedFaction;
	/// <summary>
	/// Types matching the selected faction's type that are neither hidden nor acquired; rebuilt by
	/// GetAvailableSpecTypes.
	/// </summary>
	private List<SpecialisationType> availableSpecTypes = new List<SpecialisationType>();
	/// <summary>
	/// Every type matching the selected faction's type; it feeds the hidden-toggle column and is
	/// rebuilt only when a faction is selected.
	/// </summary>
	private List<SpecialisationType> allSpecTypes = new List<SpecialisationType>();
	/// <summary>
	/// The type highlighted in the picker; GetAvailableSpecTypes resets it to the first available
	/// type, or to null when none remain.
	/// </summary>
	private SpecialisationType selectedSpecType;

	/// <summary>
	/// Scroll offsets of the hidden-toggle column and of the right column; the picker and the
	/// acquired list share scrollPosA.
	/// </summary>
	private float scrollPosH;
	private float scrollPosA;
	/// <summary>
	/// Half-transparent grey tint for the flags of unselected factions.
	/// </summary>
	private Color unselectedColor = new Color(0.7f, 0.7f, 0.7f, 0.5f);

	/// <summary>
	/// Supplies the campaign, the definition being edited and the text and button styles.
	/// </summary>
	public CampaignEditorSettingsPanel parent;

    /// <summary>
    /// Must run after parent is set, since it reads the campaign through it; it also builds the
    /// tooltip contents that are reused every frame.
    /// </summary>
    public void Init()
    {
        tooltipSetSpecAvailability = new GUIContent(GeneralUI.emptyString, Localisation.GetLocalText("editor_toggle_spec_availability"));
        tooltipCanFactionSpecialise = new GUIContent(GeneralUI.emptyString, Localisation.GetLocalText("tooltip_specialisations_switch"));
        tooltipSetStartingSP = Localisation.GetLocalText("editor_set_starting_spec_points");

        // get the points per branch from the first branch first scenario award
        if (parent.campaign.definition.branches[0].scenarios != null && parent.campaign.definition.branches[0].scenarios[0].specPointsAward != null)
            pointsPerBranch = parent.campaign.definition.branches[0].scenarios[0].specPointsAward;
    }

    public void Display(int posX, int posY)
    {
        // With no selection, the first player faction is picked; a selected faction that has left
        // the player alliance is dropped, and the first faction is picked on the next pass.
        if (selectedFaction == null)
        {
            if (parent.campaign.playerAlliance.factions.Count > 0)
                SelectFaction(parent.campaign.playerAlliance.factions[0]);
        }
        else if (!selectedFaction.alliance.IsPlayerAlliance())
            selectedFaction = null;


        // One row per player faction, 30 pixels apart: a flag button, a can-specialise checkbox
        // and, when enabled, a starting-points field. For example, the third faction (i = 2) has
        // its button at posY + 205.
        for (int i = 0; i < parent.campaign.playerAlliance.factions.Count; i++)
        {
            Faction fac = parent.campaign.playerAlliance.factions[i];
            if (selectedFaction != fac)
            {
                // Unselected factions get a plain button with the flag drawn over it in the grey
                // tint; the selected faction shows its flag on the active style, and a click on it
                // is ignored.
                if (GUI.Button(new Rect(posX + 50, posY + 145 + 30 * i, 42, 33), GeneralUI.emptyString, GeneralUI.instance.panelButton))
                {
                    SelectFaction(fac);
                }
                GUI.color = unselectedColor;
                GUI.DrawTexture(new Rect(posX + 55, posY + 150 + 30 * i, 32, 23), parent.campaign.playerAlliance.factions[i].factionType.flag32);
                GUI.color = Color.white;

            }
            else
            {
                GUI.Button(new Rect(posX + 50, posY + 145 + 30 * i, 42, 33), parent.campaign.playerAlliance.factions[i].factionType.flag32, GeneralUI.instance.panelButtonActive);
            }

            // The checkbox writes straight into the faction's canSpecialise field through ref.
            GeneralUI.CheckBox(new Rect(posX + 100, posY + 146 + 30 * i, 32, 23), ref fac.canSpecialise, tooltipCanFactionSpecialise);

            // if the faction can specialise, display starting spec points
            if (fac.canSpecialise)
            {
                // A faction with no entry, or a null map, shows 0.
                int points = 0;
                if (parent.definition.startingSpecPoints != null && parent.definition.startingSpecPoints.ContainsKey(fac))
                    points = parent.definition.startingSpecPoints[fac];

				// The map is created on demand, a value of 0 removes an existing entry, and an
				// emptied map is set back to null, so readers see null rather than an empty map.
				EditBox.EditIntButton(new Rect(posX + 140, posY + 150 + 30 * i, 32, 23), points, tooltipSetStartingSP, delegate(int value) {
                    if (parent.definition.startingSpecPoints == null)
                        parent.definition.startingSpecPoints = new Dictionary<Faction, int>();
                    if (!parent.definition.startingSpecPoints.ContainsKey(fac))
                        parent.definition.startingSpecPoints.Add(fac, value);
                    else if (value == 0)
                    {
                        parent.definition.startingSpecPoints.Remove(fac);
                        if (parent.definition.startingSpecPoints.Count == 0)
                            parent.definition.startingSpecPoints = null;
                    }
                    else
                        parent.definition.startingSpecPoints[fac] = value;
                });
            }
        }

        // Both specialisation columns appear only when the selected faction can specialise.
        if (selectedFaction != null && selectedFaction.canSpecialise)
        {
            DisplayHidden(posX, posY);
            DisplayAcquired(posX, posY);
        }
    }

    private void DisplayHidden(int posX, int posY)
    {
        GUI.Label(new Rect(posX + 305, posY + 100, 250, 30), Localisation.GetLocalText("specialisations"), parent.textStyle);

        // Up to 16 rows of 30 pixels are shown, and row i shows entry i plus the scroll offset;
        // with 20 types scrolled to 4, the rows show entries 4 to 19.
        scrollPosH = GeneralUI.scrollBarDefault.Vertical(posX + 553, posY + 130, 903, 480, 0f, allSpecTypes.Count, scrollPosH, Mathf.Min(16, allSpecTypes.Count));
        for (int i = 0; i < Mathf.Min(allSpecTypes.Count, 16); i++)
        {
            int num = i + (int)scrollPosH;

            SpecialisationType specType = allSpecTypes[num];

            GUI.Label(new Rect(posX + 305, posY + 130 + i * 30, 250, 30), Localisation.GetLocalText("spec_" + specType.name + "_title"), parent.textStyle);

			GUI.Label(new Rect(posX + 480, posY + 130 + i * 30, 30, 30), specType.cost.ToString(), parent.textCenterStyle);

            // A type counts as available unless it is in the selected faction's hidden list.
            bool available = true;
            if (parent.definition.hiddenSpecTypes != null && parent.definition.hiddenSpecTypes.ContainsKey(selectedFaction) && parent.definition.hiddenSpecTypes[selectedFaction].Contains(specType))
                available = false;

			// Unhiding removes the type, then prunes the emptied faction list and the emptied map
			// to null; hiding creates the map and list on demand. Either way the available list is
			// rebuilt so the picker matches.
			if (GeneralUI.CheckBox(new Rect(posX + 510, posY + 130 + i * 30, 30, 30), ref available, tooltipSetSpecAvailability))
            {
                if (available)
                {
                    parent.definition.hiddenSpecTypes[selectedFaction].Remove(specType);
                    if (parent.definition.hiddenSpecTypes[selectedFaction].Count == 0)
                        parent.definition.hiddenSpecTypes.Remove(selectedFaction);
                    if (parent.definition.hiddenSpecTypes.Count == 0)
                        parent.definition.hiddenSpecTypes = null;
                }
                else
                {
                    if (parent.definition.hiddenSpecTypes == null)
                        parent.definition.hiddenSpecTypes = new Dictionary<Faction, List<SpecialisationType>>();
                    if (!parent.definition.hiddenSpecTypes.ContainsKey(selectedFaction))
                        parent.definition.hiddenSpecTypes.Add(selectedFaction, new List<SpecialisationType>());
                    parent.definition.hiddenSpecTypes[selectedFaction].Add(specType);
                }

                GetAvailableSpecTypes(selectedFaction);
            }
        }
    }

    private void GetAllSpecTypes(Faction faction)
    {
        // Cleared before refilling, so switching factions leaves no types from the previous
        // faction.
        allSpecTypes.Clear();
        foreach (SpecialisationType specType in App.specialisationTypes)
        {
            if (specType.factionTypes.Contains(faction.factionType))
                allSpecTypes.Add(specType);
        }
    }

    private void DisplayAcquired(int posX, int posY)
    {
        GUI.Label(new Rect(posX + 705, posY + 100, 250, 30), Localisation.GetLocalText("specialisations"), parent.textStyle);

        // display for specialisation selection
        if (addSpecMode)
        {
            // The picker lists the available types in the same 16-row window, scrolled by
            // scrollPosA.
            scrollPosA = GeneralUI.scrollBarDefault.Vertical(posX + 953, posY + 130, 903, 480, 0f, availableSpecTypes.Count, scrollPosA, Mathf.Min(16, availableSpecTypes.Count));
            for (int i = 0; i < Mathf.Min(availableSpecTypes.Count, 16); i++)
            {
                int num = i + (int)scrollPosA;

                SpecialisationType specType = availableSpecTypes[num];
                // Clicking an unhighlighted row highlights it; the highlighted row is drawn with
                // the active style.
                if (selectedSpecType != specType)
                {
                    if (GUI.Button(new Rect(posX + 705, posY + 130 + i * 30, 250, 30), Localisation.GetLocalText("spec_" + specType.name + "_title"), GeneralUI.instance.panelButton))
                        selectedSpecType = specType;
                }
                else
                    GUI.Button(new Rect(posX + 705, posY + 130 + i * 30, 250, 30), Localisation.GetLocalText("spec_" + specType.name + "_title"), GeneralUI.instance.panelButtonActive);
            }

            // Confirm does nothing while no type is highlighted. Otherwise it appends the type to
            // the faction's acquired list, creating the map and list as needed; the rebuild then
            // drops that type from the picker and moves the highlight to the first remaining type.
            if (GUI.Button(new Rect(posX + 705, posY + 620, 120, 30), Localisation.GetLocalText("confirm"), GeneralUI.instance.panelButton) && selectedSpecType != null)
            {
                if (parent.definition.acquiredSpecTypes == null)
                    parent.definition.acquiredSpecTypes = new Dictionary<Faction, List<SpecialisationType>>();
                if (!parent.definition.acquiredSpecTypes.ContainsKey(selectedFaction))
                    parent.definition.acquiredSpecTypes.Add(selectedFaction, new List<SpecialisationType>());
                parent.definition.acquiredSpecTypes[selectedFaction].Add(selectedSpecType);

                GetAvailableSpecTypes(selectedFaction);

                addSpecMode = false;
            }
            // Cancel leaves the definition untouched and only resets the picker.
            if (GUI.Button(new Rect(posX + 835, posY + 620, 120, 30), Localisation.GetLocalText("cancel"), GeneralUI.instance.panelButton))
            {
                addSpecMode = false;
                GetAvailableSpecTypes(selectedFaction);
            }
        }
        // display for specialisation list and not adding a specialisation
        else
        {
            // display existing specialisations
            if (parent.definition.acquiredSpecTypes != null)
            {
                // The scrollbar is sized to the selected faction's acquired count, or 0 when it
                // has none.
                int acquiredCount = parent.definition.acquiredSpecTypes.ContainsKey(selectedFaction) ? parent.definition.acquiredSpecTypes[selectedFaction].Count : 0;
                scrollPosA = GeneralUI.scrollBarDefault.Vertical(posX + 953, posY + 130, 903, 480, 0f, acquiredCount, scrollPosA, Mathf.Min(16, acquiredCount));

                // Removal is deferred until after the foreach, since removing the faction's key
                // while enumerating the dictionary would throw.
                SpecialisationType specTypeToRemove = null;
                int cnt = 0;
                // Only the selected faction's pair is drawn; cnt caps the rows at 16, and the row
                // loop also stops at the end of the list.
                foreach (KeyValuePair<Faction, List<SpecialisationType>> pair in parent.definition.acquiredSpecTypes)
                {
                    if (pair.Key == selectedFaction)
                    {
                        for (int i = 0; i + (int)scrollPosA < pair.Value.Count && cnt < 16; i++, cnt++)
                        {
                            int num = i + (int)scrollPosA;


                            SpecialisationType specType = pair.Value[num];

                            GUI.Label(new Rect(posX + 705, posY + 130 + i * 30, 250, 30), Localisation.GetLocalText("spec_" + specType.name + "_title"), parent.textStyle);

							GUI.Label(new Rect(posX + 880, posY + 130 + i * 30, 30, 30), specType.cost.ToString(), parent.textCenterStyle);

							if (GUI.Button(new Rect(posX + 910, posY + 130 + i * 30, 30, 30), "X", GeneralUI.instance.panelButton))
                            {
                                specTypeToRemove = specType;
                                // Leaves only the row loop; the outer foreach moves on to the
                                // remaining pairs without drawing them.
                                break;
                            }
                        }
                    }
                }

                // Same pruning as for hidden types, then the rebuild returns the removed type to
                // the picker.
                if (specTypeToRemove != null)
                {
                    parent.definition.acquiredSpecTypes[selectedFaction].Remove(specTypeToRemove);
                    if (parent.definition.acquiredSpecTypes[selectedFaction].Count == 0)
                        parent.definition.acquiredSpecTypes.Remove(selectedFaction);
                    if (parent.definition.acquiredSpecTypes.Count == 0)
                        parent.definition.acquiredSpecTypes = null;

                    GetAvailableSpecTypes(selectedFaction);
                }
            }

            // Switches to picker mode; the available list is already current because every edit
            // rebuilt it.
            if (GUI.Button(new Rect(posX + 705, posY + 620, 42, 46), new GUIContent(GeneralUI.emptyString, Localisation.GetLocalText("tooltip_add_specialisation")), parent.addButton))
                addSpecMode = true;
        }
    }

    /// <summary>
    /// Filters the global type list, keeping its order, to types that match the faction's type and
    /// appear in neither its acquired list nor its hidden list; a faction with neither list gets
    /// every matching type.
    /// </summary>
    private void GetAvailableSpecTypes(Faction faction)
    {
        availableSpecTypes.Clear();
        foreach (SpecialisationType specType in App.specialisationTypes)
        {
            if (specType.factionTypes.Contains(faction.factionType))
            {
                bool available = true;
                if (parent.definition.acquiredSpecTypes != null && parent.definition.acquiredSpecTypes.ContainsKey(faction) && parent.definition.acquiredSpecTypes[faction].Contains(specType))
                    available = false;
                if (parent.definition.hiddenSpecTypes != null && parent.definition.hiddenSpecTypes.ContainsKey(faction) && parent.definition.hiddenSpecTypes[faction].Contains(specType))
                    available = false;
                if (available)
                    availableSpecTypes.Add(specType);
            }
        }

        if (availableSpecTypes.Count > 0)
            selectedSpecType = availableSpecTypes[0];
        else
            selectedSpecType = null;
    }

    /// <summary>
    /// selectedFaction is set first, and both lists are rebuilt together so that both columns
    /// reflect the new faction.
    /// </summary>
    private void SelectFaction(Faction faction)
    {
        selectedFaction = faction;
        GetAllSpecTypes(faction);
        GetAvailableSpecTypes(faction);
    }
}
