/*
 * Draws an immediate-mode editor panel for a campaign's alliances and for the factions assigned to
 * them. Init counts the factions that the list will show, and Display uses that count to size the
 * scroll bar. Display redraws every frame and edits the campaign owned by parent in place. It
 * swaps between a faction list and a picker of faction types to add. OnFactionRemoved is meant to
 * run after a faction is deleted so that the count and selection stay consistent.
 */
using UnityEngine;

public class CampaignEditorAlliancesPanel:MonoBehaviour
{
	public CampaignEditorSettingsPanel parent;
	
	// Selection of the faction to edit
	private bool factionAddMode = false;
	/// <summary>
	/// Index among listed factions, not among all factions, of the first row drawn.
	/// </summary>
	private int scrollPos = 0;
	private Faction selectedFaction;
	private int selectedFactionIndex;
	/// <summary>
	/// Number of factions the list can show; it sets the scroll bar's range and is kept in step by
	/// adding and removing.
	/// </summary>
	private int listedFactionsCount;
	private bool teamChanged;
	private bool allianceChanged;
	private bool updateSpecs;
	private const int AVAILABLE_WIDTH = 650;

	/// <summary>
	/// Must run before Display so that the scroll bar has the right range; it uses the same filter
	/// as the list in Display.
	/// </summary>
	public void Init()
	{
		listedFactionsCount = 0;
		foreach(Faction f in parent.campaign.factions)
		{
			// Factions in alliance id 0 are listed only for developers or in the Unity editor.
			if(f.alliance.id != 0 || App.developer || Application.isEditor)
			{
				listedFactionsCount++;
			}
		}
	}
	
	public void Display(int posX, int posY)
	{
		GUI.Label(new Rect(posX+50,posY+130,250,30),Localisation.GetLocalText("editor_alliance_control"),parent.textStyle);
		GUI.Label(new Rect(posX+50,posY+160,250,30),Localisation.GetLocalText("editor_alliance_colour"),parent.textStyle);
		
		// Outside developer or editor mode, the alliance at position 0 is hidden and every column
		// index is shifted by one.
		int offset = 0;
		if(!App.developer && !Application.isEditor)
		{
			offset = 1;
		}

			
		// Splits the width evenly between the visible alliances. For example, 5 alliances with
		// offset 1 give 650/4 = 162 pixels per column.
		int sizeX = (AVAILABLE_WIDTH)/(parent.campaign.alliances.Count-offset);
		string[] aiNames = new string[parent.campaign.alliances.Count-offset];
		for(int i = 0; i < parent.campaign.alliances.Count-offset; i++)
		{
			Alliance a = parent.campaign.alliances[i+offset];
			if(!a.neutral)
			{
				// A click on the control button has no effect here.
				if(GUI.Button(new Rect(posX+250+i*sizeX,posY+130,sizeX,30),Localisation.GetLocalText("editor_control_"+a.control), GeneralUI.instance.panelButton))
				{
				}
			}
			else
			{
				GUI.Label(new Rect(posX+250+i*sizeX,posY+132,sizeX,30),Localisation.GetLocalText("editor_control_ai"),parent.textCenterStyle);
			}
			// Tints only this colour swatch, and it is reset to white straight after.
			GUI.contentColor = a.color;
			if(GUI.Button(new Rect(posX+250+i*sizeX,posY+160,sizeX,30), GeneralUI.campaignEditorUI.colourBox, GeneralUI.instance.panelButton))
			{
				parent.colourPicker.Show(a);
			}
			GUI.contentColor = Color.white;
		}

		// Factions
		if(!factionAddMode)
		{
			// At most 9 faction rows are drawn per frame.
			int rowCount = 9;
			int index = 0;
			int factionRowNumber = 0;
			for(int i = 0; i < parent.campaign.factions.Count; i++)
			{
				Faction f = parent.campaign.factions[i];
				if(f.alliance.id != 0 || App.developer || Application.isEditor)
				{
					// index counts only listed factions, so rows before scrollPos are skipped but
					// still counted.
					if(index >= scrollPos)
					{
						if(selectedFaction == f)
			    		{
							GUI.DrawTexture(new Rect(posX+48,posY+358+factionRowNumber*30,200,27),parent.highlight,ScaleMode.StretchToFill,true);
						}
						if(GUI.Button(new Rect(posX+50,posY+360+factionRowNumber*30,200,23),f.factionType.flag32, GeneralUI.instance.emptyStyle))
						{
							selectedFaction = f;
							selectedFactionIndex = i;
						}
						GUI.Label(new Rect(posX+90,posY+360+factionRowNumber*30,150,30),Localisation.GetLocalText("faction_"+f.factionType.name),parent.textStyle);
						
						if(offset == 0)
						{
							int current = f.alliance.id;
							int allianceIndex = current;
							// Toolbar positions map straight onto alliance ids because ids are
							// assigned from the list count.
							allianceIndex = GUI.Toolbar(new Rect(posX+250,posY+360+factionRowNumber*30,AVAILABLE_WIDTH,23),allianceIndex,aiNames, GeneralUI.instance.panelButton);
							if(allianceIndex != current)
							{
								f.SetAlliance(parent.campaign.GetAllianceById(allianceIndex));
								allianceChanged = true;
								updateSpecs = true;
							}
						}
						else
						{
							int current = f.alliance.id;
							// With offset 1, a faction in alliance 2 shows at toolbar position 1,
							// and a click on position 2 sets alliance 3.
							int allianceIndex = current-1;
							allianceIndex = GUI.Toolbar(new Rect(posX+250,posY+360+factionRowNumber*30,AVAILABLE_WIDTH,23),allianceIndex,aiNames, GeneralUI.instance.panelButton);
							if(allianceIndex+1 != current)
							{
								f.SetAlliance(parent.campaign.GetAllianceById(allianceIndex+1));
								allianceChanged = true;
								updateSpecs = true;
							}
						}
						// Places the check mark roughly centred in the column of the faction's
						// current alliance.
						GUI.DrawTexture(new Rect(posX+250+(f.alliance.id-offset)*sizeX+(sizeX-14)/2,posY+360+factionRowNumber*30,19,18), GeneralUI.campaignEditorUI.check, ScaleMode.ScaleToFit);
						factionRowNumber++;
						if(factionRowNumber == rowCount)
						{
							break;
						}
					}
					index++;
				}
			}
			scrollPos = Mathf.RoundToInt(GeneralUI.scrollBarDefault.Vertical(posX+953,posY+360,903,rowCount*30,0f,(float)listedFactionsCount,(int)scrollPos,Mathf.Min(rowCount,listedFactionsCount)));
			

			// Add the rest
			if(GUI.Button(new Rect(posX+50,posY+620,42,46),new GUIContent(GeneralUI.emptyString,"tooltip_add"), parent.addButton))
			{
				factionAddMode = true;
			}
			if(selectedFaction != null)
			{
				if(selectedFaction.factionType != App.noMansLand)
				{
					if(GUI.Button(new Rect(posX+250,posY+620,42,46),new GUIContent(GeneralUI.emptyString,"tooltip_remove"), parent.removeButton))
					{
						// The callback reads selectedFaction when the removal is confirmed, not
						// when the button is clicked.
						GeneralUI.popupDialog.Show("remove_faction_title","remove_faction_text",string.Empty,()=>
						                           {
							                           App.campaignController.actions.RemoveFaction(selectedFaction);
						                           });
					}
				}
				
				// Move up
				if(GUI.Button(new Rect(posX+300,posY+620,42,46),new GUIContent(GeneralUI.emptyString,"tooltip_move_up"), parent.upButton))
				{
					// Starts at 2, so a faction at position 0 or 1 is never moved up.
					for(int j = 2; j < parent.campaign.factions.Count; j++)
					{
						if(parent.campaign.factions[j] == selectedFaction)
						{
							// The faction's index field, the list order and the flag textures in
							// flagTextures are swapped together so that they stay aligned by
							// position.
							parent.campaign.factions[j].index--;
							parent.campaign.factions[j-1].index++;
							parent.campaign.factions[j] = parent.campaign.factions[j-1];
							parent.campaign.factions[j-1] = selectedFaction;
							Texture2D swap = App.campaignController.flagTextures[j];
							App.campaignController.flagTextures[j] = App.campaignController.flagTextures[j-1];
							App.campaignController.flagTextures[j-1] = swap;
							break;
						}
					}
				}
				// Move down
				if(GUI.Button(new Rect(posX+350,posY+620,42,46),new GUIContent(GeneralUI.emptyString,"tooltip_move_down"), parent.downButton))
				{
					// Factions are moved down by the same three-way swap.
					for(int j = 0; j < parent.campaign.factions.Count-1; j++)
					{
						if(parent.campaign.factions[j] == selectedFaction)
						{
							parent.campaign.factions[j].index++;
							parent.campaign.factions[j+1].index--;
							parent.campaign.factions[j] = parent.campaign.factions[j+1];
							parent.campaign.factions[j+1] = selectedFaction;
							Texture2D swap = App.campaignController.flagTextures[j];
							App.campaignController.flagTextures[j] = App.campaignController.flagTextures[j+1];
							App.campaignController.flagTextures[j+1] = swap;
							break;
						}
					}
				}
			}
		}
		else
		{
			int index = 0;
			for(int i = 0; i < App.factionTypes.Count; i++)
			{
				FactionType f = App.factionTypes[i];
				if(!f.noEditor && f != App.noMansLand)
				{
					// Lays the types out in columns of 10. For example, the 24th entry (index 23)
					// goes in column 2 at x+400 and row 3.
					if(GUI.Button(new Rect(posX+50+200*(index/10),posY+360+30*(index%10),200,23),f.flag32, GeneralUI.instance.emptyStyle))
					{
						// New factions join the neutral alliance, and the list leaves add mode
						// after one pick.
						selectedFaction = App.campaignController.actions.AddFaction(f,parent.campaign.neutralAlliance);
						selectedFactionIndex = selectedFaction.index;
						listedFactionsCount++;
						factionAddMode = false;
					}
					GUI.Label(new Rect(posX+90+200*(index/10),posY+360+30*(index%10),150,30),Localisation.GetLocalText("faction_"+f.name),parent.textStyle);
					index++;
				}
			}
		}
		// Alliances
		if(parent.campaign.alliances.Count < 6)
		{
			if(GUI.Button(new Rect(posX+250,posY+280,42,46),new GUIContent(GeneralUI.emptyString,"tooltip_add"), parent.addButton))
			{
				Alliance newAlliance = new Alliance();
				newAlliance.name = "alliance_"+parent.campaign.alliances.Count;
				// The id equals the alliance's position in the list when it is created.
				newAlliance.id = parent.campaign.alliances.Count;
				parent.campaign.alliances.Add(newAlliance);
			}
		}
		// Removal is offered only while more than 4 alliances exist, and it removes the last one.
		if(parent.campaign.alliances.Count > 4)
		{
			if(GUI.Button(new Rect(posX+300,posY+280,42,46), string.Empty, parent.removeButton))
			{
				Alliance last = parent.campaign.alliances[parent.campaign.alliances.Count-1];
				if(last == GeneralUI.campaignEditorUI.selectedAlliance)
				{
					GeneralUI.campaignEditorUI.selectedAlliance = parent.campaign.alliances[0];
				}
				if(last.team != null)
				{
					last.team.RemoveAlliance(last);
				}
				foreach(Faction f in parent.campaign.factions)
				{
					if(f.alliance.id == last.id)
					{
						updateSpecs = true;
						// Factions of the removed alliance move to alliance id 1.
						f.alliance = parent.campaign.GetAllianceById(1);
					}
				}
				parent.campaign.alliances.RemoveAt(last.id);
			}
		}
	}
	
	/// <summary>
	/// Keeps the same selected position, so the faction that moved into the deleted slot becomes
	/// selected. If that position is past the end, it falls back to position 1, or to no selection
	/// when one faction or none remains.
	/// </summary>
	public void OnFactionRemoved(Faction faction)
	{
		listedFactionsCount--;
		if(parent.campaign.factions.Count > selectedFactionIndex)
		{
			selectedFaction = parent.campaign.factions[selectedFactionIndex];
		}
		else if(parent.campaign.factions.Count > 1)
		{
			selectedFaction = parent.campaign.factions[1];
			selectedFactionIndex = 1;
		}
		else
		{
			selectedFaction = null;
			selectedFactionIndex = -1;
		}
	}
}
