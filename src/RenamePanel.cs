/*
 * Shows a popup for giving a unit a custom name. Show refuses units whose custom name starts with
 * "#". Otherwise it fills the edit field with the unit's custom name, or with its localised type
 * name if it has none. While the panel is visible, Update turns off cursor and camera controls in
 * scenario and editor modes, and OnGUI draws the panel at the position fixed in Start. Confirm
 * writes a changed name to the unit's history and, outside the editor, logs a "renamed" entry;
 * both buttons hide the panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class RenamePanel : MonoBehaviour
{	
	public bool visible = false;
	
	public Texture2D atlas;
	public Texture2D icon;
	public Texture2D buttonBg;
	
	private int posX;
	private int posY;
	
	private Unit selectedUnit;
	private string newName;
	
	public GUIStyle titleStyle;
	public GUIStyle textStyle;
	public GUIStyle editStyle;
	
	void Start ()
	{
		// Centres the fixed 715×240 panel; on a 1920-wide screen posX = (1920-715)/2 = 602. The
		// vertical centring also subtracts the shared popup offset, and both values are computed
		// only once.
		posX = (Screen.width-715)/2;
		posY = (Screen.height-240-GeneralUI.popupHeightOffset)/2;
		gameObject.SetActive(false);
	}

	public void Show (Unit unit)
	{
		// The empty check runs first so that indexing [0] never touches an empty name; a leading
		// "#" makes Show return before the panel becomes visible.
		if(unit.history.customName != GeneralUI.emptyString)
		{
			if(unit.history.customName[0].ToString() == "#")
			{
				return;
			}
		}

		visible = true;
		gameObject.SetActive(visible);
		
		selectedUnit = unit;
		// Prefilling with the localised type name lets the confirm check treat that untouched text
		// as "no change".
		if(selectedUnit.history.customName == GeneralUI.emptyString)
		{
			newName = Localisation.GetLocalText("unit_"+selectedUnit.State(App.game.actualGameState).unitType.id);
		}
		else
		{
			newName = selectedUnit.history.customName;
		}
	}
	
	public void Hide ()
	{
		visible = false;
		gameObject.SetActive(false);
	}
	
	public void Toggle (Unit unit)
	{
		if(visible)
		{
			Hide();
		}
		else
		{
			Show(unit);
		}
	}
	
	void Update ()
	{
		if(visible)
		{
			if(App.mode == App.modes.scenario || App.mode == App.modes.editor)
			{
				// These controls are switched off every frame while the panel is visible, and
				// nothing here switches them back on.
				CursorActions.controlsActive = false;
				App.map.cameraControl.controlsActive = false;
			}
		}
	}
	
	void OnGUI ()
	{
		if(visible)
		{
			GUI.depth = -10;
			GUI.DrawTextureWithTexCoords(new Rect(posX, posY, 715, 240),atlas,new Rect(0.19238281f, 0f, 0.6982422f, 0.234375f));
			GUI.Label(new Rect(posX+236, posY+32, 444, 20), Localisation.GetLocalText("rename_title"), titleStyle);
			GUI.Label(new Rect(posX+236, posY+60, 444, 100), Localisation.GetLocalText("rename_text"), textStyle);
			GUI.DrawTexture(new Rect(posX+28, posY+34, 170, 170), icon, ScaleMode.ScaleAndCrop, false, 0);
			GUI.DrawTextureWithTexCoords(new Rect(posX+14, posY+19, 197, 202),atlas,new Rect(0f, 0f, 0.19238281f, 0.19726562f));
			
			newName = GUI.TextField(new Rect(posX+236, posY+127, 444, 24), newName, editStyle);

			GUI.DrawTexture(new Rect(posX+223, posY+172, 232, 44), buttonBg, ScaleMode.ScaleAndCrop, true, 0);
			if(GUI.Button(new Rect(posX+465, posY+174, 228, 40), Localisation.GetLocalText("confirm"), GeneralUI.instance.mainButton))
			{
				SoundPlayer.Play(0);
				// Saves only on a real change: text that differs from the existing custom name,
				// or, with no custom name, text that differs from the localised type name.
				if((selectedUnit.history.customName != GeneralUI.emptyString && selectedUnit.history.customName != newName) ||
					(selectedUnit.history.customName == GeneralUI.emptyString && newName != Localisation.GetLocalText("unit_"+selectedUnit.state.unitType.id)))
				{
					// Clearing the field removes the custom name and resets newName to the
					// default, so the history entry logs that default.
					if(newName.Length == 0 && selectedUnit.history.customName != GeneralUI.emptyString)
					{
						selectedUnit.history.customName = GeneralUI.emptyString;
						newName = Localisation.GetLocalText("unit_"+selectedUnit.state.unitType.id);
					}
					else
					{
						selectedUnit.history.customName = newName;
					}

					if(App.mode != App.modes.editor)
					{					
						// An empty name adds no history entry.
						if(newName.Length > 0)
						{
							// Entries hold kind, name, scenario name and date; a rename on the
							// same scenario date replaces the previous one, so each date keeps one
							// rename.
							if(selectedUnit.history.history.Count > 0 && selectedUnit.history.history[selectedUnit.history.history.Count-1][0] == "renamed" && 
								App.game.scenario != null && selectedUnit.history.history[selectedUnit.history.history.Count-1][3] == App.game.scenario.state.date.ToString())
							{
								// remove any previous renames from the same scenario date
								selectedUnit.history.history.RemoveAt(selectedUnit.history.history.Count-1);
							}

							if(App.game.scenario != null)
							{								
								selectedUnit.history.AddHistory(new List<string>{"renamed", newName, Localisation.GetLocalScenarioText("scenario_name"), App.game.scenario.state.date.ToString()});
							}
							else
							{
								// The campaign date is written as day/month/year with the day
								// floored, so a day of 12.6 gives 12.
								selectedUnit.history.AddHistory(new List<string>{"renamed", newName, GeneralUI.emptyString, Mathf.Floor(App.game.campaign.currentDate.day)+"/"+App.game.campaign.currentDate.month+"/"+App.game.campaign.currentDate.year});
							}
						}
					}
				}
								
				// The panel hides after confirm even when nothing changed.
				Hide();
			}
			if(GUI.Button(new Rect(posX+225, posY+174, 228, 40), Localisation.GetLocalText("cancel"), GeneralUI.instance.mainButton))
			{
				SoundPlayer.Play(0);
				Hide();
			}
		}
	}
}
