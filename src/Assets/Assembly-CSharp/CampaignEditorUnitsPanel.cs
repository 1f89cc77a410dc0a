using UnityEngine;
using System.Collections.Generic;

public class CampaignEditorUnitsPanel : MonoBehaviour {

	public CampaignEditorSettingsPanel parent;
	
	private const int MAXUNITS = 6;	//The maximum number of units per page in the units panel.
	
	//The unit-category faction currently being edited.
	private FactionType selectedFactionType;
	
	private string textAdd;		//The text on the "add" button for adding a new unit type to the black list.
	private string textCancel;	//The text on the "cancel" button for cancelling the addition of a unit type.
	private string textDisabledCategories;	//The string of text for the blacklisted unit categories section.
	private string textDisabledTypes;		//The string of text for the blacklisted individual unit types.
	private string textAddDisabledType;		//The string of text describing that a unit should be added to the blacklist.
	private string textRemoveType;			//The string of text describing that a unit should be removed from the blacklist.
	
	private string[] textCategories;	//The strings of text for the three unit categories. Land, Air, Sea.
	
	public Texture2D barBoxImage;	//The texture of the unit button boxes that make up the unit editor menu.
	
	private bool addUnitTypeMode;	//Active if adding a new unit type to the blacklist.
	
	//The list of available units to the current faction. Pagination applies.
	private List <UnitType> unitTypes;
	
	// Scroll positions and GUI parameters.
	private float scrollPos;
	private float scrollPos2;
	private int unitBoxWidth;
	private int unitBoxHeight;
	private UnitType removeType;


	public void Init () {
	
		// Initialise.
	
		textCategories = new string[3] {Localisation.GetLocalText ("unitcategory_0"), Localisation.GetLocalText ("unitcategory_1"), Localisation.GetLocalText ("unitcategory_2")}; 
		textAdd = Localisation.GetLocalText ("add");
		textCancel = Localisation.GetLocalText ("cancel");
		textDisabledCategories = Localisation.GetLocalText ("editor_disabled_categories");
		textDisabledTypes = Localisation.GetLocalText ("editor_disabled_types");
		textAddDisabledType = Localisation.GetLocalText ("editor_add_disabled_type");
		textRemoveType = Localisation.GetLocalText ("editor_remove_disabled_type");
		
		unitBoxWidth = 111;
		unitBoxHeight = (unitBoxWidth * 133) / 211;
	}
	
	
	public void Display (int posX, int posY) {
		
		if (!addUnitTypeMode) {
			
			// Display a checkbox to enable or disable unit categories.
		
			GUI.Label (new Rect (posX + 50, posY, 250, 30), textDisabledCategories, parent.textStyle);
			
			for (int i = 0; i < 3; i ++) {
				if (GeneralUI.CheckBox (new Rect (posX + 50, posY + 30 + i * 30, 30, 30), ref parent.campaign.disabledCategories [i], textCategories [i])) {
					SelectFactionType (selectedFactionType);
				}
			}
			
			GUI.Label (new Rect (posX + 250, posY, 128, 30), textDisabledTypes, parent.textStyle);
		
			if (parent.campaign.GetPlayerCore () == null || parent.campaign.GetPlayerCore ().factions.Count == 0) {
				return;
			}
			
			// Display the blacklist of unit types.
		
			GUI.DrawTexture (new Rect (posX + 250, posY + 30, unitBoxWidth, unitBoxHeight), barBoxImage, ScaleMode.StretchToFill, true);
			if (GUI.Button (new Rect (posX + 250, posY + 30, unitBoxWidth, unitBoxHeight), textAdd, GeneralUI.instance.textCenterStyle)) {
				addUnitTypeMode = true;
				if (selectedFactionType == null) {
					SelectFactionType (parent.campaign.GetPlayerCore ().factions [0].factionType);
				} else {
					SelectFactionType (selectedFactionType);
				}
			}
			
			if (parent.campaign.disabledUnitTypes == null) {
				return;
			}
	
			// Display the current blacklist of unit types in a paginated bar box.
			
			int index = 0;
	
			foreach (UnitType unitType in parent.campaign.disabledUnitTypes) {
				if (index >= scrollPos2 && index - scrollPos2 < 5) {
					int boxIndex = index - Mathf.RoundToInt (scrollPos2);
					GUI.DrawTexture (new Rect (posX + 250 + unitBoxWidth * (boxIndex + 1), posY + 30, unitBoxWidth, unitBoxHeight), barBoxImage, ScaleMode.StretchToFill, true);
					if (GUI.Button (new Rect (posX + 250 + unitBoxWidth * (boxIndex + 1), posY + 30, unitBoxWidth, unitBoxHeight), new GUIContent (Memory.LoadUIUnit (unitType), textRemoveType + ": " + Localisation.GetLocalText ("unit_"+unitType.id)), GeneralUI.instance.emptyStyle)) {
						removeType = unitType;
					}
				}
				index ++;
			}
			
			scrollPos2 = Mathf.RoundToInt (GeneralUI.scrollBarDefault.Horizontal (posX + 250 + unitBoxWidth - 1, posY + 30 + unitBoxHeight, 5 * unitBoxWidth + 3, unitBoxHeight, 0, index, scrollPos2, Mathf.Min (index, 5)));
			
			if (removeType != null) {
				RemoveDisabledUnitType (removeType);
				removeType = null;
			}
		} else {
			
			// Display the unit editing menu, including the options for adding and removing a unit type to the blacklist, and a faction colour bar at the top for
			// selecting what faction the available units belong to.
			
			GUI.Label (new Rect (posX + 50, posY, 250, 30), textAddDisabledType, parent.textStyle);
			
			GUI.DrawTexture (new Rect (posX + 50, posY + 30, unitBoxWidth, unitBoxHeight), barBoxImage, ScaleMode.StretchToFill, true);
			if (GUI.Button (new Rect (posX + 50, posY + 30, unitBoxWidth, unitBoxHeight), textCancel, GeneralUI.instance.textCenterStyle)) {
				addUnitTypeMode = false;
			}
			
			for (int i = 0; i < parent.campaign.playerAlliance.factions.Count; i ++) {
				Faction faction = parent.campaign.playerAlliance.factions [i];
				if (GUI.Button (new Rect (posX + unitBoxWidth + 60 + 40 * i, posY + 30, 32, 23), new GUIContent (faction.factionType.flag32, Localisation.GetLocalText ("faction_" + faction.factionType.name)), GeneralUI.instance.emptyStyle)) {
					SelectFactionType (faction.factionType);
				}
			}
	
			// Display a paginated bar box of the units available to the selected faction.
			int index = 0;
			foreach (UnitType unitType in unitTypes) {
				if (index >= scrollPos && index - scrollPos < MAXUNITS) {
					GUI.DrawTexture (new Rect (posX + 280 + (index - Mathf.RoundToInt (scrollPos)) * unitBoxWidth, posY + 30, unitBoxWidth, unitBoxHeight), barBoxImage, ScaleMode.StretchToFill, true);
					if (GUI.Button (new Rect (posX + 280 + (index - Mathf.RoundToInt (scrollPos)) * unitBoxWidth, posY + 30, unitBoxWidth, unitBoxHeight), new GUIContent (Memory.LoadUIUnit (unitType), "unit_"+unitType.id), GeneralUI.instance.emptyStyle)) {
						AddDisabledUnitType (unitType);
						SoundPlayer.Play (SoundPlayer.enums.unitSelect);
					}
				}
				index ++;
			}
			
			scrollPos = Mathf.RoundToInt (GeneralUI.scrollBarDefault.Horizontal (posX + 280 - 1, posY + 30 + unitBoxHeight, MAXUNITS * unitBoxWidth + 3, unitBoxHeight, 0, index, scrollPos, Mathf.Min (index, MAXUNITS)));
					
		}

	}
	
	
	private void SelectFactionType (FactionType factionType) {
	
		// Change the faction in consideration, updating the list of available unit types.
	
		selectedFactionType = factionType;
		unitTypes = new List <UnitType> ();
		for (int i = 0; i < App.unitTypes.Count; i ++) {
			UnitType unitType = App.unitTypes [i];
			if (!parent.campaign.disabledCategories [unitType.category.id] && !unitType.noPurchase && unitType.factionTypes.Contains (selectedFactionType)) {
				unitTypes.Add (unitType);
			}
		}
		
	}
	
	
	private void AddDisabledUnitType (UnitType unitType) {
	
		// Add a unit type to the blacklist.
	
		addUnitTypeMode = false;
		if (parent.campaign.disabledUnitTypes == null)  {
			parent.campaign.disabledUnitTypes = new List <UnitType> ();
		}
		if (!parent.campaign.disabledUnitTypes.Contains (unitType)) {
			parent.campaign.disabledUnitTypes.Add (unitType);
		}
	}
	
	private void RemoveDisabledUnitType (UnitType unitType) {
	
		// Remove a unit type from the blacklist.
	
		parent.campaign.disabledUnitTypes.Remove (unitType);
		if (parent.campaign.disabledUnitTypes.Count == 0) {
			parent.campaign.disabledUnitTypes = null;
		}
	}
	
	
	public void OnFactionRemoved (Faction faction) {
	
		// Remove references when a player-faction is removed.
	
		if (selectedFactionType == faction.factionType) {
			selectedFactionType = null;
			addUnitTypeMode = false;
		}
	}


}
