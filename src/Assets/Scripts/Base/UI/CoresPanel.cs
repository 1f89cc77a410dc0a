/*
 * Lists saved core files from the Cores folder of the active mod or of the documents folder, and
 * lets the player either save the current campaign's first core there or pick one to import when a
 * campaign starts. Init scans the folder through GetFiles and GetFilesInPath, which filter the
 * list against the campaign's importable core definitions, and then picks import or export mode.
 * OnGUI draws the list, the sort headers and the buttons each frame. Selecting a row goes through
 * SelectFile, which fills the detail labels. Load rebuilds App.game around the selected entry,
 * while Save and delete write to or remove files and then rescan.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using LitJson;

public class CoresPanel:MonoBehaviour
{
	public GUIStyle fileStyle;
	public GUIStyle editStyle;
	public GUIStyle sectionStyle;
	public GUIStyle brownStyle;
	private float scrollPos = 0;
	public Texture2D background;
	public Texture2D filesBackground;
	public Texture2D selectBar;
	private string filePath;
	private string rootPath;
	private int posY = 100;
	private string fileName = string.Empty;
	/// <summary>
	/// Number of rows drawn at once; the list scrolls when there are more entries.
	/// </summary>
	private int maxFiles = 16;
	private int posX = 100;
	private string campaign = string.Empty;
	private string scenario = string.Empty;
	private string turn = string.Empty;
	/// <summary>
	/// Index into importables of the selected entry, or -1 when nothing is selected.
	/// </summary>
	private int selectedSlot = -1;
	public bool visible = false;
	/// <summary>
	/// True in import mode (Load button shown), false in export mode (Save and Delete buttons
	/// shown).
	/// </summary>
	public bool coresImportable = false;
	private enum sortBy{date,name,faction};
	private sortBy currentSortBy = sortBy.date;
	private bool sortDescending = true;
	private List<ImportableCore> importables = new List<ImportableCore>();
	private bool unavailableContent = false;
	private string tabTitle;
	private string campaignLocalName;
	private string coreValue;
	private string coreUnitCount;
	
	private void Start()
	{
		// Centres the panel horizontally. Vertically it centres the 799-pixel panel together with
		// the campaign UI's main height if both fit. For example, a screen height of 1080 and a
		// mainHeight of 100 give posY = (1080-899)/2 = 90 by integer division. Otherwise only the
		// panel itself is centred.
		posX = (Screen.width-background.width)/2;
		if(Screen.height >= 799+GeneralUI.campaignUI.mainHeight)
		{
			posY = (Screen.height-799-GeneralUI.campaignUI.mainHeight)/2;
		}
		else
		{
			posY = (Screen.height-799)/2;
		}
	}
	
	public void Init()
	{
		// Scans for files when the campaign defines importable cores or is past its starting
		// branch. The tab title then defaults to export.
		if(App.game.campaign.definition.importableCores != null || !App.game.campaign.IsStartingBranch())
		{
			GetFiles();
			tabTitle = Localisation.GetLocalText("campaign_export_core");
		}
		// Switches to import mode only at the starting branch and only when the filtered scan
		// found at least one matching core.
		if(importables.Count != 0 && App.game.campaign.branch == App.game.campaign.definition.startingBranch)
		{
			coresImportable = true;
			tabTitle = Localisation.GetLocalText("campaign_import_core");
		}
	}
	
	public void Show()
	{
		visible = true;
		gameObject.SetActive(true);
		if(coresImportable)
		{
			// In import mode, also opens the unit queue of import type for the player's alliance.
			GeneralUI.campaignUI.unitQueue.Show((int)UnitQueue.Type.import,App.game.campaign.playerAlliance);
		}
	}
	
	public void Hide()
	{
		visible = false;
		gameObject.SetActive(false);
	}
	
	public void Toggle()
	{
		if(visible)
		{
			Hide();
		}
		else
		{
			Show();
		}
	}
	
	private void OnGUI()
	{
		if(visible)
		{
			GUI.depth = -7;
			// Draw background
			GUI.DrawTexture(new Rect(posX,posY,background.width,background.height),background, ScaleMode.ScaleAndCrop,true);
			GUI.DrawTextureWithTexCoords(new Rect(posX+8,posY+81,994,607),filesBackground,new Rect(0,1668.0f/4096.0f,3976.0f/4096.0f,2428.0f/4096.0f));
			// Titel
			GUI.Label(new Rect(posX+19,posY+23,200,40), tabTitle,GeneralUI.instance.tabStyle);
			GUI.DrawTextureWithTexCoords(new Rect(posX+18,posY+20,GeneralUI.instance.tabs[0].width,64),GeneralUI.instance.tabs[0],new Rect(0f,1.0f/2.0f,1f,1.0f/4.0f),false);
			
			
			// Files
			if(GUI.Button(new Rect(posX+74,posY+85,275,20),new GUIContent(Localisation.GetLocalText("files_name"),"tooltip_sort_name"), sectionStyle))
			{
				// Passing whether this column is already the sort key makes a repeated click flip
				// the direction. Clicking a different column keeps the current direction.
				SortFiles(sortBy.name,currentSortBy == sortBy.name);
			}
			
			if(GUI.Button(new Rect(posX+274,posY+85,275,20),new GUIContent(Localisation.GetLocalText("core_factions"),"tooltip_sort_nations"), sectionStyle))
			{
				SortFiles(sortBy.faction,currentSortBy == sortBy.faction);
			}
			
			if(GUI.Button(new Rect(posX+750,posY+85,275,20),new GUIContent(Localisation.GetLocalText("files_date"),"tooltip_sort_date"), sectionStyle))
			{
				SortFiles(sortBy.date,currentSortBy == sortBy.date);
			}
			
			// Scroll bar
			scrollPos = GeneralUI.scrollBarDefault.Vertical(posX+958,posY+107,922,maxFiles*23+9,0,(float)importables.Count,scrollPos,Mathf.Min(maxFiles,(int)importables.Count));
			
			// Converts the selected list index into a row on screen. The bar is drawn only when
			// that row is inside the visible window and the text field still holds the entry's
			// name, so editing the name hides the highlight.
			int visibleSlot = selectedSlot-(int)scrollPos;
			if(selectedSlot != -1 && visibleSlot >= 0 &&  visibleSlot < maxFiles)
			{
				
				if(fileName == importables[selectedSlot].file)
				{
					GUI.DrawTexture(new Rect(posX+36,posY+112+23*visibleSlot,915,22),selectBar,ScaleMode.StretchToFill,true);
				}
			}
				
			for(int i = 0; i < Mathf.Min(maxFiles,importables.Count); i++)
			{
				
				// Rows are laid out 23 pixels apart, and each row shows the entry at its index
				// offset by the scroll position.
				int slotIndex = i+(int)scrollPos;
					
				GUI.Label(new Rect(posX+74,posY+113+23*i,275,20),importables[slotIndex].file,fileStyle);
				
				GUI.Label(new Rect(posX+750,posY+113+23*i,275,20),importables[slotIndex].date.ToString(),fileStyle);
				
				// An invisible button covers the whole row. Clicks are ignored while a popup
				// dialog is open, and a double click loads directly in import mode.
				if(GUI.Button(new Rect(posX+36,posY+111+23*i,940,23),string.Empty, fileStyle) && !GeneralUI.popupDialog.visible)
				{
					SelectFile(slotIndex);
					
					if(GeneralUI.doubleClick && coresImportable)
					{
						Load();
					}
					else
					{
						SoundPlayer.Play(SoundPlayer.enums.uiSelect);
					}
				}

				// Shows one flag per faction of the core, spaced 40 pixels apart, with the
				// localised faction name as tooltip.
				for(int j = 0; j < importables[slotIndex].core.factions.Count; j++)
				{
					GUI.Button(new Rect(posX+274+j*40,posY+113+23*i,32,20),new GUIContent(importables[slotIndex].core.factions[j].factionType.flag32,Localisation.GetLocalText("faction_"+importables[slotIndex].core.factions[j].factionType.name)),GeneralUI.instance.emptyStyle);
				}
			}
			
			GUI.Label(new Rect(posX+74,posY+471,275,20),Localisation.GetLocalText("files_name"), sectionStyle);
			fileName = GUI.TextField(new Rect(posX+74,posY+492,887,22), fileName, GeneralUI.instance.editStyle);
				
			
			if(coresImportable)
			{
				if(GUI.Button(new Rect(posX+762,posY+544,228,40),Localisation.GetLocalText("load"), GeneralUI.instance.mainButton) && !GeneralUI.popupDialog.visible)
				{
					SoundPlayer.Play(SoundPlayer.enums.buttonMain);
					Load();
				}
			}
			else if(fileName != string.Empty)
			{
				// Save button
				if(GUI.Button(new Rect(posX+762,posY+544,228,40),Localisation.GetLocalText("save"), GeneralUI.instance.mainButton) && !GeneralUI.popupDialog.visible)
				{
					bool overwrite = false;
					string path = App.docsFolder + "Cores/";
					if(App.mod != null)
					{
						path = App.mod.folder + "Cores/";
					}
					// Existence is checked with the core extension appended, so an existing file
					// is only replaced after the player confirms in the popup.
					if(File.Exists(path+fileName + App.extensionCore))
					{
						overwrite = true;
					}
					
					if(overwrite)
					{
						GeneralUI.popupDialog.Show("confirm_overwrite_title","confirm_overwrite_text","icon_confirm_overwrite",()=>{Save();});
					}
					else
					{
						Save();
					}
					SoundPlayer.Play(SoundPlayer.enums.buttonMain);
				}
				
				GUI.DrawTexture(new Rect(posX+389,posY+542,232,44),GeneralUI.instance.mainButtonBackground,ScaleMode.ScaleAndCrop,true);
				
				if(GUI.Button(new Rect(posX+391,posY+544,228,40),new GUIContent(Localisation.GetLocalText("delete"),"tooltip_delete_savegame"), GeneralUI.instance.mainButton) && !GeneralUI.popupDialog.visible)
				{
					// The selection is captured now because the deletion runs later in the popup
					// callback. The bounds check in the callback protects against the list having
					// changed in the meantime.
					int index = selectedSlot;
					GeneralUI.popupDialog.Show("delete_core_title", "delete_core_descr", string.Empty, ()=>{
						if(index < 0 || index >= importables.Count)
						{
							return;
						}
						// After deleting, the name and selection are cleared and the folder is
						// rescanned so the list matches the disk.
						File.Delete(importables[index].path+importables[index].file + App.extensionCore);
						fileName = GeneralUI.emptyString;
						selectedSlot = -1;
						GetFiles();
					});
					SoundPlayer.Play(SoundPlayer.enums.buttonMain);
				}
			}
			GUI.Label(new Rect(posX+34,posY+611,275,20),Localisation.GetLocalText("files_campaign"), brownStyle);
			GUI.Label(new Rect(posX+401,posY+611,275,20),Localisation.GetLocalText("core_unit_count"), brownStyle);
			GUI.Label(new Rect(posX+772,posY+611,275,20),Localisation.GetLocalText("core_value"), brownStyle);
			// Shows campaign name, unit count and value of the selected core, filled in by
			// SelectFile, or dashes when nothing is selected.
			if(selectedSlot != -1)
			{
				
				GUI.Label(new Rect(posX+34,posY+626,300,20),campaignLocalName,fileStyle);
				GUI.Label(new Rect(posX+401,posY+626,300,20),coreUnitCount,fileStyle);
				GUI.Label(new Rect(posX+772,posY+626,300,20),coreValue,fileStyle);
			}
			else
			{
				GUI.Label(new Rect(posX+34,posY+626,300,20),"-",fileStyle);
				GUI.Label(new Rect(posX+401,posY+626,300,20),"-",fileStyle);
				GUI.Label(new Rect(posX+772,posY+626,300,20),"-",fileStyle);
			}
			
			if(GUI.Button(new Rect(posX+20,posY+694,228,40),Localisation.GetLocalText("close"), GeneralUI.instance.mainButton))
			{
				SoundPlayer.Play(SoundPlayer.enums.buttonMain);
				Hide();
			}
			Tooltip.Set(GUI.tooltip);
			// Make the background clickable, so that the game area is not clickable (in case the background is smaller)
			GUI.Button(new Rect(posX,posY,background.width,background.height),GeneralUI.emptyString,GeneralUI.instance.emptyStyle);
		}
	}
	
	private void GetFiles()
	{
		// Scans the mod folder when a mod is active, otherwise the documents folder. It then
		// re-applies the current sort without flipping its direction.
		importables.Clear();

		if(App.mod == null)
		{
			GetFilesInPath(App.docsFolder);
			
		}
		else
		{
			GetFilesInPath(App.mod.folder);
		}
		
		SortFiles(currentSortBy,false);
		// GetFilesInPath clears fileName, so this selects the first entry whenever the scan found
		// any files.
		if(fileName == string.Empty && importables.Count > 0)
		{
			SelectFile(0);
		}
	}
	
	private void GetFilesInPath(string folderPath)
	{
		fileName = string.Empty;
		rootPath = folderPath;
		filePath = "Cores/";
		
		// Creates the Cores folder on first use so the directory listing below cannot fail for a
		// missing folder.
		if(!Directory.Exists(rootPath+filePath))
		{
			Directory.CreateDirectory(rootPath+filePath);
		}
		
		DirectoryInfo dir = new DirectoryInfo(rootPath+filePath);
		FileInfo[] fileInfo = dir.GetFiles("*"+App.extensionCore);
		foreach (FileInfo f in fileInfo)
		{
			// Files whose names start with an underscore are skipped.
			if(f.Name.Substring(0,1)!="_")
			{
				Core c = CoreFiles.Load(rootPath+filePath+f.Name,App.game,true);
				ImportableCore newCore = new ImportableCore();
				bool importable = false;
				// At the starting branch with import definitions, a core is kept only if a
				// definition matches its name and its campaign equals that definition's first
				// listed campaign. The matching definition is stored with it. In every other case
				// all cores are listed.
				if(App.game.campaign.IsStartingBranch() && App.game.campaign.definition.importableCores != null)
				{
					foreach(CampaignCoreImport ic in App.game.campaign.definition.importableCores)
					{
						if(ic.coreName == c.name && ic.campaigns[0] == c.campaign)
						{
							importable = true;
							newCore.importDefinition = ic;
							break;
						}
					}
				}
				else
				{
					importable = true;
				}
								
				if(importable)
				{
					// Strips the extension so the entry name can be shown and typed back into the
					// text field.
					string localFile = f.Name.Substring(0,f.Name.Length-App.extensionCore.Length);
					newCore.core = c;
					newCore.file = localFile;
					newCore.path = rootPath+filePath;
					
					newCore.date = f.LastWriteTime;
					importables.Add(newCore);
				}
			}
		}		
	}
	
	
	private void SortFiles(sortBy sorting,bool changeOrder)
	{
		if(changeOrder)
		{
			sortDescending = !sortDescending;
		}
		currentSortBy = sorting;

		switch(sorting)
		{
		case sortBy.date:
		{
			List<ImportableCore> sortedList = new List<ImportableCore>(importables.Count);
			// Selection sort: each pass moves the newest remaining entry to the new list, so it
			// ends up newest first. Ties keep their earlier order because the comparison is
			// strict. For example, dates 3,1,2 give 3, then 2, then 1.
			while(importables.Count > 0)
			{
				int date = 0; 
				for(int i = 0; i < importables.Count; i++)
				{
					if(importables[i].date > importables[date].date)
					{
						date = i;
					}
				}
				sortedList.Add(importables[date]);
				importables.RemoveAt(date);
			}
			importables = sortedList;
			break;
		}
		case sortBy.name:
			{
				

				break;
			}
		case sortBy.faction:
			{

				break;		
			}
		}
		
		// The date pass always yields descending order, so ascending order is produced by
		// reversing afterwards.
		if(!sortDescending)
		{
			importables.Reverse();
		}

		// Sorting moves entries around, so the selection is re-pointed at the entry whose name
		// matches the text field. If none matches, selectedSlot is left as it was.
		if(selectedSlot != -1)
		{
			for(int i = 0; i < importables.Count; i++)
			{
				if(importables[i].file == fileName)
				{
					selectedSlot = i;
					break;
				}
			}
		}
	}
	
	private void Load()
	{
		Hide();
		// The campaign's file name and official flag are read before App.game is replaced, because
		// the new Game no longer holds the old campaign.
		string fileName = App.game.campaign.fileName;
		bool official = App.game.campaign.official;
		App.game = new Game();
		App.game.difficulty = Settings.campaignDifficulty;
		App.game.fileType = Game.types.campaign;
		App.game.campaign = new Campaign(fileName,official);
		// Attaches the selected entry, including its import definition, to the fresh campaign
		// before it is loaded and started.
		App.game.campaign.importedCore = importables[selectedSlot];
		App.game.LoadAndPlay(false);
	}
	
	public void Save()
	{
		// The extension is appended only if missing, so a name typed with the extension is not
		// doubled.
		if(!fileName.EndsWith(App.extensionCore))
		{
			fileName += App.extensionCore;
		}
		string path = App.docsFolder + "Cores/";
		if(App.mod != null)
		{
			path = App.mod.folder + "Cores/";
		}
		CoreFiles.Save(App.game.campaign.cores[0],path+fileName);
		// The rescan clears the text field and selects the first entry again.
		GetFiles();
	}
	
	/// <summary>
	/// Overrides the centred position computed in Start.
	/// </summary>
	public void SetPosition(int x, int y)
	{
		posX = x;
		posY = y;
	}
	
	private void SelectFile(int slot)
	{
		selectedSlot = slot;
		CoreFiles.Load(importables[slot].path+importables[slot].file + App.extensionCore,App.game,true);
		fileName = importables[slot].file;
		
		string folder = App.resourcesFolder;

		// Picks the folder holding the core's campaign texts. Official cores use the content
		// folder, and cores from the currently active mod use the mod folder. All others use the
		// documents folder.
		if(importables[slot].core.official)
		{
			folder = App.contentFolder + "Campaigns/" + importables[slot].core.campaign +"/";
		}
		else if(importables[slot].core.mod != null && App.mod != null && App.mod.name == importables[slot].core.mod)
		{
			folder = App.mod.folder + "Campaigns/" + importables[slot].core.campaign +"/";
		}
		else
		{
			folder = App.docsFolder + "Campaigns/" + importables[slot].core.campaign +"/";
		}
		
		coreValue = importables[slot].core.value.ToString();
		coreUnitCount = "0";

		TextObject campaignLoc = new TextObject();
		// Loads the language-specific text file of that campaign and shows its "name" entry as the
		// campaign label.
		campaignLoc.LoadText(folder+"text_"+App.language+".txt");
		
		campaignLocalName = campaignLoc.Get("name");
	}
	
	
}

/// <summary>
/// One row of the panel: the file name without extension, the Cores folder path and last write
/// time, the loaded core, and the import definition it matched, if any.
/// </summary>
public class ImportableCore
{
	public string file;
	public string path;
	public System.DateTime date;
	public Core core;
	public CampaignCoreImport importDefinition;
}
