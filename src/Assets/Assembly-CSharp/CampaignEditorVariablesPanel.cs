using UnityEngine;
using System.Collections.Generic;

public class CampaignEditorVariablesPanel : MonoBehaviour {

	public CampaignVariable selectedVariable;  //The variable currently being edited.

	public CampaignEditorSettingsPanel parent;
	
	
	private const int MAXVARIABLES = 20;  //The maximum number of variables per page.
	
	private string textActiveInBranch;  //The text describing that a variable must be active in a branch.
	private string textEditorValue;		//The text describing the value of a variable.
	private string textSetLocation;		//The text denoting setting the position of a variable.
	
	private GUIContent tooltipAddNew;	//The action for adding a new variable.
	private GUIContent tooltipRemove;	//The action for removing the variable currently in consideration.
	
	
	public void Init () {
	
		// Initialise.
	
		if (parent.definition.variables.Count > 0) {
			selectedVariable = parent.definition.variables [0];
		}
		
		textActiveInBranch = Localisation.GetLocalText ("active_in_branch");
		textEditorValue = Localisation.GetLocalText ("editor_value");
		textSetLocation = Localisation.GetLocalText ("set_location");
		
		tooltipAddNew = new GUIContent (GeneralUI.emptyString, Localisation.GetLocalText ("tooltip_add_variable"));
		tooltipRemove = new GUIContent (GeneralUI.campaignEditorUI.uncheck, Localisation.GetLocalText ("tooltip_remove_variable"));
	}
	
	
	public void Display (int posX, int posY) {
		
		// Display the selectable variable list in the left panel.
		
		CampaignVariable removeItem = null;
		for (int i = 0; i < parent.definition.variables.Count; i ++) {
			if (selectedVariable != parent.definition.variables [i])  {
				if (GUI.Button (new Rect (posX + 50, posY + 100 + i * 30, 170, 30), parent.definition.variables [i].name, GeneralUI.instance.panelButton)) {	// Select the variable from the list.
					selectedVariable = parent.definition.variables [i];
				}
			} else {
				GUI.Button (new Rect (posX + 50, posY + 100 + i * 30, 170, 30), parent.definition.variables [i].name, GeneralUI.instance.panelButtonActive);
			}
			//Remove the variable.
			if (GUI.Button (new Rect (posX + 50 + 170, posY + 100 + i * 30, 30, 30), tooltipRemove, GeneralUI.instance.panelButton)) {
				removeItem = parent.definition.variables [i];
			}
		}
		
		if (removeItem != null) {
			parent.definition.variables.Remove (removeItem);
			if (selectedVariable == removeItem) {
				selectedVariable = null;
			}
		}
		
		if (GUI.Button (new Rect (posX + 50, posY + 620, 42, 46), tooltipAddNew, parent.addButton)) {  // Add a new variable.
			selectedVariable = App.campaignController.actions.AddVariable ();
		}
		
		// Edit the variable currently in consideration. Display its name, designer-level value, tooltip, location in the Campaign Summary, colour-coded alliance association, 
		// and branch associations.
		// Items include a text area, variable integers, checkboxes, buttons of various kinds, and dynamic text.
		
		if (selectedVariable != null) {
			selectedVariable.name = GUI.TextField (new Rect (posX + 300, posY + 100, 200, 30), selectedVariable.name, GeneralUI.instance.editCenterStyle);
			
			GUI.Label (new Rect (posX + 550, posY + 100, 100, 30), textEditorValue, parent.textStyle);
			EditBox.EditIntButton (new Rect (posX + 650, posY + 100, 30, 30), selectedVariable.value, delegate (int i) {
				selectedVariable.value = i;
			});
			
			selectedVariable.tooltip = GUI.TextArea (new Rect (posX + 300, posY + 160, 500, 60), selectedVariable.tooltip, GeneralUI.instance.editLargeStyle);
			
			if (GUI.Button (new Rect (posX + 600, posY + 250, 200, 30), textSetLocation, GeneralUI.instance.panelButton)) {
				parent.Hide ();
				parent.mode = CampaignEditorSettingsPanel.modes.setVariablePosition;
				App.campaignController.actions.RemoveAllVariableMarkers ();
				App.campaignController.actions.PlaceVariableMarker (selectedVariable, 30f);
			}
			
			for (int i = 0; i < parent.campaign.alliances.Count; i ++) {
				GUI.color = parent.campaign.alliances [i].color;
				if (selectedVariable.alliance != parent.campaign.alliances [i]) {
					if (GUI.Button (new Rect (posX + 300 + 50 * i, posY + 250, 50, 30), GeneralUI.campaignEditorUI.colourBox, GeneralUI.instance.panelButton)) {
						selectedVariable.alliance = parent.campaign.alliances [i];
					}
				} else {
					GUI.Button (new Rect (posX + 300 + 50 * i, posY + 250, 50, 30), GeneralUI.campaignEditorUI.colourBox, GeneralUI.instance.panelButtonActive);
				}
			}
			GUI.color = Color.white;
			
			GUI.Label (new Rect (posX + 800, posY + 100, 200, 30), textActiveInBranch, parent.textStyle);
			for (int i = 0; i < parent.definition.branches.Count; i ++) {
				int index = i;
				bool value = false;
				bool original = false;
				if (selectedVariable.branches.Contains (parent.definition.branches [index])) {
					value = true;
					original = true;
				}
				GeneralUI.CheckBox (new Rect (posX + 800, posY + 130 + i * 30, 200, 30), ref value, parent.definition.branches [index].name);
				if (value != original) {
					if (value) {
						selectedVariable.branches.Add (parent.definition.branches [index]);
					} else {
						selectedVariable.branches.Remove (parent.definition.branches [index]);
					}
				}
			}
		}

	}


}
