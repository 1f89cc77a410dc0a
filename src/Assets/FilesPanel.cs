/*
 * A Unity immediate-mode GUI panel that lists save games, scenarios, replays or custom campaigns
 * found in the documents folder, or in the active mod's folder when a mod is set, and lets the
 * user select, sort, load, save and delete them. Show sets the mode and filter and rebuilds three
 * index-aligned lists (names, dates, Game objects) through GetFiles and GetFilesInPath, which then
 * sort them with SortFiles. OnGUI redraws the visible rows every frame from scrollPos and
 * selectedSlot, and SelectFile fills the campaign, scenario and turn strings shown in the footer.
 * Every add, remove, sort and reverse touches all three lists together so one index refers to the
 * same entry in each. Saving goes through OnSaveButton's overwrite check and loading through
 * LoadWithCheck's recording version check.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class FilesPanel : MonoBehaviour
{
/// <summary>
/// Mirrors the GameObject's active state; OnGUI draws nothing while it is false.
/// </summary>
public bool visible;
public Texture2D background;
public Texture2D selectBar;
public GUIStyle fileStyle;
public GUIStyle tabTitle;
public GUIStyle editStyle;
public GUIStyle sectionStyle;
public GUIStyle brownStyle;
/// <summary>
/// Picks which subfolder GetFilesInPath scans and which kind of file Save writes and the delete
/// button removes.
/// </summary>
public enum modes {saveGames, scenarios, replays, campaigns};
/// <summary>
/// Top-left corner of the panel; every Rect in OnGUI is an offset from posX and posY, which
/// SetPosition changes.
/// </summary>
int posX = 100;
int posY = 100;
/// <summary>
/// Index of the first visible row, as returned by the scrollbar; OnGUI truncates it to an int when
/// indexing the lists.
/// </summary>
float scrollPos;
/// <summary>
/// Doubles as the text-field contents and the current selection's name; the selection bar is drawn
/// only while it still equals files[selectedSlot].
/// </summary>
string fileName = GeneralUI.emptyString;
/// <summary>
/// Assigned only by the save-game and replay scans; Save and the "MP" Select button read these two
/// paths.
/// </summary>
string filePath;
string rootPath;
/// <summary>
/// "MP" keeps save games that are not single-player and replaces the bottom buttons with a single
/// Select button; "SP" keeps save games that are not multiplayer; "none" keeps every save.
/// </summary>
string filter = "none";
/// <summary>
/// Number of rows shown at once; Show sets it to 15 in game modes and 18 in the menu.
/// </summary>
int maxFiles = 16;
/// <summary>
/// Index into files, dates and games; -1 means nothing is selected.
/// </summary>
int selectedSlot = -1;
modes mode;
/// <summary>
/// Display strings for the footer, filled by SelectFile from the selected entry.
/// </summary>
string campaign;
string scenario;
string turn;
/// <summary>
/// These three lists are parallel: entry i of each describes the same file.
/// </summary>
List <string> files = new List <string>();
List <DateTime> dates = new List <DateTime>();
List <Game> games = new List <Game>();
/// <summary>
/// Flipped when the header of the column already in use is clicked; when false, SortFiles reverses
/// all three lists after sorting.
/// </summary>
bool sortDescending = true;
enum sortBy {date, name};
sortBy currentSortBy;
/// <summary>
/// Set by SelectFile in the editor when the selected entry's content is not available; OnGUI then
/// shows the Load button in red with a tooltip naming the required content.
/// </summary>
bool unavailableContent;
/// <summary>
/// Created once on the first Show and reused; they provide button styles and are linked to each
/// other for navigation.
/// </summary>
GUIButton saveButton;
GUIButton loadButton;
	/// <summary>
	/// Opens the panel in a mode, rescans files and, in either editor, selects the file currently
	/// open. selectedSlot is reset before GetFiles so SortFiles does not remap an index left from
	/// the previous listing.
	/// </summary>
	public void Show (modes newMode, string newFilter)
	{
		visible = true;
		gameObject.SetActive (true);
		mode = newMode;
		filter = newFilter;
		if (App.mode != App.modes.menu)
		{
			maxFiles = 15;
		}
		else
		{
			maxFiles = 18;
		}
		selectedSlot = -1;
		GetFiles ();
		// In the editors the current file name is looked up again, because the scan cleared
		// fileName.
		if (App.mode == App.modes.editor)
		{
			fileName = App.game.fileName;
			for (int i = 0; i < files.Count; i ++)
			{
				if (files[i] == fileName)
				{
					SelectFile (i);
					// Centres the found row: with maxFiles 15 and the file at index 20, scrollPos
					// becomes 20 - 7 = 13, so rows 13 to 27 are shown with row 20 in the middle.
					if (scrollPos < (i + maxFiles))
					{
						scrollPos  = Mathf.Min (files.Count, i - maxFiles/2);
					}
					if (scrollPos > i)
					{
						scrollPos = i;
					}
					break;
				}
			}
		}
		else if (App.mode == App.modes.campaignEditor)
		{
			fileName = App.game.campaign.fileName;
			for (int i = 0; i < files.Count; i ++)
			{
				if (files[i] == fileName)
				{
					SelectFile (i);
					if (scrollPos < (i + maxFiles))
					{
						scrollPos  = Mathf.Min (files.Count, i - maxFiles/2);
					}
					if (scrollPos > i)
					{
						scrollPos = i;
					}
					break;
				}
			}
		}
		if (saveButton == null)
		{
			saveButton = new GUIButton ("saveGame", new GUIButtonSimpleAction (OnSaveButton), GeneralUI.instance.mainButton, -7);
		}
		if (loadButton == null)
		{
			loadButton = new GUIButton ("loadButton", new GUIButtonSimpleAction (OnLoadButton), GeneralUI.instance.mainButton, -7);
		}
		// Links the save and load buttons to each other for navigation between them.
		saveButton.SetNeighbors (null, loadButton, null, null);
		loadButton.SetNeighbors (saveButton, null, null, null);
	}
	public void Hide ()
	{
		visible = false;
		gameObject.SetActive (false);
	}
	/// <summary>
	/// Reopens with the last mode and filter, which rescans the folder.
	/// </summary>
	public void Toggle ()
	{
		if (visible)
		{
			Hide ();
		}
		else
		{
			Show (mode, filter);
		}
	}
	void OnGUI ()
	{
		if (!visible)
		{
			return;
		}
		// Lower depth values draw on top, so the panel sits above GUI drawn at higher depths.
		GUI.depth = -7;
		// Draws only the part of the background texture given by the normalised texture
		// coordinates.
		GUI.DrawTextureWithTexCoords (new Rect (posX, posY, 994, 607), background, new Rect (0f, 0.40722656f, 0.9707031f, 0.59277344f));
		// Clicking the column already sorted by flips the direction; clicking the other column
		// switches the key and keeps the direction.
		if (GUI.Button (new Rect (posX + 66, posY + 4, 275, 20), new GUIContent (Localisation.GetLocalText ("files_name"), "tooltip_sort_name"), sectionStyle))
		{
			SortFiles (sortBy.name, currentSortBy == sortBy.name);
		}
		if (GUI.Button (new Rect (posX + 742, posY + 4, 275, 20), new GUIContent (Localisation.GetLocalText ("files_date"), "tooltip_sort_date"), sectionStyle))
		{
			SortFiles (sortBy.date, currentSortBy == sortBy.date);
		}
		// The scrollbar ranges from 0 to files.Count with a visible size of at most maxFiles rows
		// and returns the new first row.
		scrollPos = GeneralUI.scrollBarDefault.Vertical (posX + 950, posY + 26, 922, maxFiles * 23 + 9, 0f, files.Count, scrollPos, Mathf.Min (maxFiles, files.Count));
		// Screen row of the selection: with selectedSlot 20 and scrollPos 13, n is 7 and the bar
		// is drawn at posY + 30 + 161; if n falls outside 0 to maxFiles - 1 the selection is
		// scrolled away and no bar is drawn.
		int n = selectedSlot - (int)scrollPos;
		if (selectedSlot != -1 && fileName == files[selectedSlot] && n >= 0 && n < maxFiles)
		{
			GUI.DrawTexture (new Rect (posX + 28, posY + 30 + 23 * n, 915, 22), selectBar);
		}
		for (int i = 0; i < Mathf.Min (maxFiles, files.Count); i ++)
		{
			// Maps the on-screen row i to the list index j.
			int j = i + (int)scrollPos;

			GUI.Label (new Rect (posX + 66, posY + 32 + 23 * i, 275, 20), files[j], fileStyle);
			GUI.Label (new Rect (posX + 742, posY + 32 + 23 * i, 275, 20), dates[j].ToString(), fileStyle);
			// An empty, full-width button laid over each row catches clicks; clicks are ignored
			// while a popup dialog is open.
			if (GUI.Button (new Rect (posX + 28, posY + 30 + 23 * i, 940, 23), GeneralUI.emptyString, fileStyle))
			{
				if (!GeneralUI.popupDialog.visible)
				{
					SelectFile (j);
					// In the menu a double click loads at once; elsewhere a click only selects.
					if (App.mode == App.modes.menu && GeneralUI.doubleClick)
					{
						LoadWithCheck ();
					}
					else
					{
						SoundPlayer.Play (SoundPlayer.enums.uiSelect);
					}
				}
			}
		}
		if (filter != "MP")
		{
			// The name field appears only outside the menu, so in the menu fileName changes only
			// by selecting a row.
			if (App.mode != App.modes.menu)
			{
				GUI.Label (new Rect (posX + 66, posY + 390, 275, 20), Localisation.GetLocalText ("files_name"), sectionStyle);
				fileName = GUI.TextField (new Rect (posX + 66, posY + 411, 887, 22), fileName, GeneralUI.instance.editStyle);
			}
			// saveFinalReplayMode hides the Load button and the saves/replays switch, leaving only
			// Save.
			if (!GeneralUI.optionsPanel.saveFinalReplayMode)
			{
				if (unavailableContent)
				{
					GUI.contentColor = GeneralUI.red;
					if (GUI.Button (new Rect (posX + 754, posY + 463, 228, 40), new GUIContent (Localisation.GetLocalText ("load"), Localisation.GetLocalText ("editor_content_required") + " " + Localisation.GetLocalText ("content_" + games[selectedSlot].content.name.ToLower ())), GeneralUI.instance.mainButton))
					{
						if (!GeneralUI.popupDialog.visible)
						{

						}
					}
					GUI.contentColor = Color.white;
				}
				else if (GUI.Button (new Rect (posX + 754, posY + 463, 228, 40), Localisation.GetLocalText ("load"), loadButton.GetCurrentStyle))
				{
					if (!GeneralUI.popupDialog.visible)
					{
						OnLoadButton ();
					}
				}
			}
			// Drawn unconditionally, so the middle two button slots keep their backdrop even when
			// no button is shown in them.
			GUI.DrawTexture (new Rect (posX + 257, posY + 461, 232, 44), GeneralUI.instance.mainButtonBackground, ScaleMode.ScaleAndCrop);
			GUI.DrawTexture (new Rect (posX + 505, posY + 461, 232, 44), GeneralUI.instance.mainButtonBackground, ScaleMode.ScaleAndCrop);
			// Switches the list between replays and save games by calling Show again, which
			// rescans with the same filter.
			if (App.mode != App.modes.editor && !GeneralUI.optionsPanel.saveFinalReplayMode)
			{
				if (mode == modes.replays)
				{
					if (GUI.Button (new Rect (posX + 259, posY + 463, 228, 40), new GUIContent (Localisation.GetLocalText ("saved_games"), "tooltip_display_saved_games"), GeneralUI.instance.mainButton))
					{
						if (!GeneralUI.popupDialog.visible)
						{
							Show (modes.saveGames, filter);
							SoundPlayer.Play (SoundPlayer.enums.buttonMain);
						}
					}
				}
				else
				{
					if (GUI.Button (new Rect (posX + 259, posY + 463, 228, 40), new GUIContent (Localisation.GetLocalText ("replays"), "tooltip_display_saved_replays"), GeneralUI.instance.mainButton))
					{
						if (!GeneralUI.popupDialog.visible)
						{
							Show (modes.replays, filter);
							SoundPlayer.Play (SoundPlayer.enums.buttonMain);
						}
					}
				}
			}
			if (fileName != GeneralUI.emptyString)
			{
				if (App.mode != App.modes.menu)
				{
					// Saving is offered in either editor, in single-player games, and in
					// final-replay mode.
					if (App.mode == App.modes.editor || App.mode == App.modes.campaignEditor || App.game.gameType == App.gameTypes.SP || GeneralUI.optionsPanel.saveFinalReplayMode)
					{
						if (GUI.Button (new Rect (posX + 12, posY + 463, 228, 40), Localisation.GetLocalText ("save"), saveButton.GetCurrentStyle))
						{
							if (!GeneralUI.popupDialog.visible)
							{
								OnSaveButton ();
							}
						}
					}
				}
				if (mode == modes.scenarios)
				{
					if (GUI.Button (new Rect (posX + 507, posY + 463, 228, 40), new GUIContent (Localisation.GetLocalText ("delete"), "tooltip_delete_custom_scenario"), GeneralUI.instance.mainButton))
					{
						if (!GeneralUI.popupDialog.visible)
						{
							// The deletion runs only if the user confirms in the dialog;
							// afterwards the selection is cleared and GetFiles rescans the folder.
							GeneralUI.popupDialog.Show ("delete_custom_scenario_title", "delete_custom_scenario_descr", GeneralUI.emptyString, delegate ()
							{
								string folder = App.docsFolder + "Scenarios/";
								if (App.mod != null)
								{
									folder = App.mod.folder + "Scenarios/";
								}
								// Only these four files are removed before the non-recursive
								// Directory.Delete, so the scenario folder must hold nothing else
								// for that call to succeed.
								File.Delete (folder + fileName + "/scenario.scn");
								File.Delete (folder + fileName + "/scenario" + App.extensionScenario);
								File.Delete (folder + fileName + "/text_" + App.language + ".txt");
								File.Delete (folder + fileName + "/preview.png");
								Directory.Delete (folder + fileName);
								fileName = GeneralUI.emptyString;
								selectedSlot = -1;
								GetFiles ();
							});
							SoundPlayer.Play (SoundPlayer.enums.buttonMain);
						}
					}
				}
				else if (mode == modes.saveGames)
				{
					if (GUI.Button (new Rect (posX + 507, posY + 463, 228, 40), new GUIContent (Localisation.GetLocalText ("delete"), "tooltip_delete_savegame"), GeneralUI.instance.mainButton))
					{
						if (!GeneralUI.popupDialog.visible)
						{	
							GeneralUI.popupDialog.Show ("delete_savegame_title", "delete_savegame_descr", GeneralUI.emptyString, delegate ()
							{
								string folder = App.docsFolder + "SaveGames/";
								if (App.mod != null)
								{
									folder = App.mod.folder + "SaveGames/";
								}
								// List names have had their extension removed, so it is appended
								// again to find the file on disk.
								File.Delete (folder + fileName + App.extensionSave);
								fileName = GeneralUI.emptyString;
								selectedSlot = -1;
								GetFiles ();
							});
							SoundPlayer.Play (SoundPlayer.enums.buttonMain);
						}
					}
				}
				else if (mode == modes.replays)
				{
					if (GUI.Button (new Rect (posX + 507, posY + 463, 228, 40), new GUIContent (Localisation.GetLocalText ("delete"), "tooltip_delete_replay"), GeneralUI.instance.mainButton))
					{
						if (!GeneralUI.popupDialog.visible)
						{	
							GeneralUI.popupDialog.Show ("delete_replay_title", "delete_replay_descr", GeneralUI.emptyString, delegate ()
							{
								string folder = App.docsFolder + "Replays/";
								if (App.mod != null)
								{
									folder = App.mod.folder + "Replays/";
								}
								File.Delete (folder + fileName + App.extensionRecording);
								fileName = GeneralUI.emptyString;
								selectedSlot = -1;
								GetFiles ();
							});
							SoundPlayer.Play (SoundPlayer.enums.buttonMain);
						}
					}
				}
				else if (mode == modes.campaigns)
				{
					if (GUI.Button (new Rect (posX + 507, posY + 463, 228, 40), new GUIContent (Localisation.GetLocalText ("delete"), "tooltip_delete_custom_campaign"), GeneralUI.instance.mainButton))
					{
						if (!GeneralUI.popupDialog.visible)
						{
							GeneralUI.popupDialog.Show ("delete_custom_campaign_title", "delete_custom_campaign_descr", GeneralUI.emptyString, delegate ()
							{
								string folder = App.docsFolder + "Campaigns/";
								if (App.mod != null)
								{
									folder = App.mod.folder + "Campaigns/";
								}
								// Campaign folders are deleted recursively with everything inside
								// them.
								Directory.Delete (folder + fileName, true);
								fileName = GeneralUI.emptyString;
								selectedSlot = -1;
								GetFiles ();
							});
							SoundPlayer.Play (SoundPlayer.enums.buttonMain);
						}
					}
				}
			}
		}
		else
		{
			// MP selection hands the chosen name and the paths from the save-game scan to App.game
			// instead of loading.
			if (GUI.Button (new Rect (posX + 210, posY + 500, 150, 30), Localisation.GetLocalText ("select")) && !GeneralUI.popupDialog.visible)
			{
				App.game.fileName = fileName;
				App.game.filePath = filePath;
				App.game.rootPath = rootPath;
				Hide ();
			}
		}

		GUI.Label (new Rect (posX + 26, posY + 530, 275, 20), Localisation.GetLocalText ("files_campaign"), brownStyle);
		GUI.Label (new Rect (posX + 393, posY + 530, 275, 20), Localisation.GetLocalText ("files_scenario"), brownStyle);
		GUI.Label (new Rect (posX + 764, posY + 530, 275, 20), Localisation.GetLocalText ("files_turn"), brownStyle);
		// Footer details come from the strings SelectFile computed for the selected entry.
		if (selectedSlot != -1)
		{
			if (games[selectedSlot].campaign != null)
			{
				GUI.Label (new Rect (posX + 26, posY + 545, 300, 20), campaign, fileStyle);
			}
			else
			{
				GUI.Label (new Rect (posX + 26, posY + 545, 300, 20), Localisation.GetLocalText ("no_campaign"), fileStyle);
			}
			if (scenario != GeneralUI.emptyString)
			{
				GUI.Label (new Rect (posX + 393, posY + 545, 300, 20), scenario, fileStyle);
				GUI.Label (new Rect (posX + 764, posY + 545, 300, 20), turn, fileStyle);
			}
			else
			{
				GUI.Label (new Rect (posX + 393, posY + 545, 300, 20), Localisation.GetLocalText ("no_scenario"), fileStyle);
				GUI.Label (new Rect (posX + 764, posY + 545, 300, 20), Localisation.GetLocalText ("-"), fileStyle);
			}
		}
		else
		{
			GUI.Label (new Rect (posX + 26, posY + 545, 300, 20), "-", fileStyle);
			GUI.Label (new Rect (posX + 393, posY + 545, 300, 20), "-", fileStyle);
			GUI.Label (new Rect (posX + 764, posY + 545, 300, 20), "-", fileStyle);
		}
		Tooltip.Set (GUI.tooltip);
	}
	/// <summary>
	/// Rebuilds all three lists from the mod folder when a mod is active, otherwise from the
	/// documents folder, then sorts them by the current key without flipping the direction.
	/// </summary>
	void GetFiles ()
	{
		files.Clear ();
		dates.Clear ();
		games.Clear ();
		if (App.mod == null)
		{
			GetFilesInPath (App.docsFolder);
		}
		else
		{
			GetFilesInPath (App.mod.folder);
		}
		SortFiles (currentSortBy, false);
		// Falls back to the first entry when no name is set after the scan.
		if (fileName == GeneralUI.emptyString && files.Count > 0)
		{
			SelectFile (0);
		}
	}
	/// <summary>
	/// Appends entries for the current mode from folderPath, creating the subfolder if it is
	/// missing. fileName is cleared first, which is why Show looks up the editor's file again
	/// afterwards.
	/// </summary>
	void GetFilesInPath (string folderPath)
	{
		fileName = string.Empty;
		if (mode == modes.scenarios)
		{
			string folder = folderPath + "Scenarios/";
			if (!Directory.Exists (folder))
			{
				Directory.CreateDirectory (folder);
			}
			DirectoryInfo info = new DirectoryInfo (folder);
			DirectoryInfo [] dirInfo = info.GetDirectories ();
			for (int i = 0; i < dirInfo.Length; i ++)
			{
				// Skips folders whose name starts with an underscore and folders without a
				// scenario file.
				if (dirInfo[i].Name.Substring (0, 1) != "_" && File.Exists (folder + dirInfo[i].Name + "/scenario" + App.extensionScenario))
				{
					Game game = new Game (dirInfo[i].Name, "Scenarios/", folderPath);
					games.Add (game);
					files.Add (dirInfo[i].Name);
					dates.Add (dirInfo[i].LastWriteTime);
				}
			}
		}
		else if (mode == modes.saveGames)
		{
			// Stored in the fields so Save and the MP Select button build the same path later.
			rootPath = folderPath;
			filePath = "SaveGames/";
			if (!Directory.Exists (rootPath + filePath))
			{
				Directory.CreateDirectory (rootPath + filePath);
			}
			DirectoryInfo info = new DirectoryInfo (rootPath + filePath);
			FileInfo [] fileInfo = info.GetFiles ("*" + App.extensionSave);
			for (int i = 0; i < fileInfo.Length; i ++)
			{
				if (fileInfo[i].Name.Substring (0, 1) != "_")
				{
					Game game = null;
					// A save that cannot be read is skipped; the exception is logged only when
					// running in the Unity editor.
					try
					{
						game = new Game (fileInfo[i].Name, filePath, rootPath);
					}
					catch (Exception e)
					{
						if (Application.isEditor)
						{
							Debug.Log (e);
						}
						continue;
					}
					App.gameTypes gameType = game.gameType;
					// Example: with filter "SP" a multiplayer save is dropped, while a save of any
					// other type is kept; a filter value other than the three shown keeps nothing.
					if ((filter == "MP" && gameType != App.gameTypes.SP) || (filter == "SP" && gameType != App.gameTypes.MP) || filter == "none")
					{
						// Drops the last four characters of the file name, the length the code
						// takes for the extension, so a 9-character name keeps its first 5.
						string name = fileInfo[i].Name.Substring (0, fileInfo[i].Name.Length - 4);
						games.Add (game);
						files.Add (name);
						dates.Add (fileInfo[i].LastWriteTime);
					}
				}
			}
		}
		else if (mode == modes.replays)
		{
			rootPath = folderPath;
			filePath = "Replays/";
			if (!Directory.Exists (rootPath + filePath))
			{
				Directory.CreateDirectory (rootPath + filePath);
			}
			DirectoryInfo info = new DirectoryInfo (rootPath + filePath);
			FileInfo [] fileInfo = info.GetFiles ("*" + App.extensionRecording);
			// Replays have no underscore check and no game-type filter.
			for (int i = 0; i < fileInfo.Length; i ++)
			{
				Game game = null;
				try
				{
					game = new Game (fileInfo[i].Name, filePath, rootPath);
				}
				catch (Exception e)
				{
					if (Application.isEditor)
					{
						Debug.Log (e);
					}
					continue;
				}
				string name = fileInfo[i].Name.Substring (0, fileInfo[i].Name.Length - 4);
				games.Add (game);
				files.Add (name);
				dates.Add (fileInfo[i].LastWriteTime);
			}
		}
		else if (mode == modes.campaigns)
		{
			string folder = folderPath + "Campaigns/";
			if (!Directory.Exists (folder))
			{
				Directory.CreateDirectory (folder);
			}
			DirectoryInfo info = new DirectoryInfo (folder);
			DirectoryInfo [] dirInfo = info.GetDirectories ();
			for (int i = 0; i < dirInfo.Length; i ++)
			{
				if (File.Exists (folder + dirInfo[i].Name + "/campaign" + App.extensionCampaign))
				{
					// Campaign entries get a bare Game holding only the campaign and its type;
					// SelectFile skips header loading for this mode.
					Game game = new Game ();
					game.campaign = new Campaign (dirInfo[i].Name, false);
					game.fileType = Game.types.campaign;
					games.Add (game);
					files.Add (dirInfo[i].Name);
					dates.Add (dirInfo[i].LastWriteTime);
				}
				else if (File.Exists (folder + dirInfo[i].Name + "/data.cmp"))
				{
					// Folders holding only data.cmp are handed to CampaignFilesCMP; when it
					// reports succes, i is decremented so the same folder is checked again on the
					// next pass, where the first branch can pick it up.
					CampaignFilesCMP file = new CampaignFilesCMP (dirInfo[i].Name, folder);
					if (file.succes)
					{
						i --;
					}
				}
			}
		}
	}
	/// <summary>
	/// Reorders all three lists together by date or name and then remaps selectedSlot to the entry
	/// whose name matches fileName.
	/// </summary>
	void SortFiles (sortBy sorting, bool changeOrder)
	{
		if (changeOrder)
		{
			sortDescending = !sortDescending;
		}
		currentSortBy = sorting;
		if (sorting == sortBy.date)
		{
			List <string> newFiles = new List <string> ();
			List <DateTime> newDates = new List <DateTime> ();
			List <Game> newGames = new List <Game> ();
			// Selection sort: each round moves the latest remaining date to the new lists. Dates
			// Mar, Jan, May come out as May, Mar, Jan, and the strict comparison keeps the
			// earliest index among equal dates.
			while (games.Count > 0)
			{
				int latest = 0;
				for (int i = 0; i < dates.Count; i ++)
				{
					if (dates[i] > dates[latest])
					{
						latest = i;
					}
				}
				newGames.Add (games[latest]);
				newFiles.Add (files[latest]);
				newDates.Add (dates[latest]);
				games.RemoveAt (latest);
				files.RemoveAt (latest);
				dates.RemoveAt (latest);
			}
			games = newGames;
			files = newFiles;
			dates = newDates;
		}
		else if (sorting == sortBy.name)
		{
			List <string> newFiles = new List <string> (files);
			List <DateTime> newDates = new List <DateTime> (dates);
			List <Game> newGames = new List <Game> (games);
			// Names are sorted with the default string comparer; each date and game is then copied
			// from the original index with the same name, so with duplicate names the last match
			// wins for every copy.
			newFiles.Sort ();
			for (int i = 0; i < files.Count; i ++)
			{
				for (int j = 0; j < files.Count; j ++)
				{
					if (newFiles[i] == files[j])
					{
						newDates[i] = dates[j];
						newGames[i] = games[j];
					}
				}
			}
			games = newGames;
			files = newFiles;
			dates = newDates;
		}
		// Both keys build newest-first or alphabetical order, which counts as descending here;
		// ascending reverses it.
		if (!sortDescending)
		{
			games.Reverse ();
			files.Reverse ();
			dates.Reverse ();
		}
		// If no entry matches fileName, selectedSlot keeps its old number, which may now point at
		// a different file.
		if (selectedSlot != -1)
		{
			for (int i = 0; i < files.Count; i ++)
			{
				if (files[i] == fileName)
				{
					selectedSlot = i;
					break;
				}
			}
		}
	}
	public void SetPosition (int x, int y)
	{
		posX = x;
		posY = y;
	}
	/// <summary>
	/// Makes slot the selection and prepares the footer text. For non-campaign entries the header
	/// is loaded first, and scenario starts from Files.scenarioName before being replaced when the
	/// entry has a scenario.
	/// </summary>
	void SelectFile (int slot)
	{
		selectedSlot = slot;
		fileName = files[slot];
		if (mode != modes.campaigns)
		{
			Files.LoadHeader (games[slot]);
		}
		if (App.mode == App.modes.editor && games[slot].content != null && !games[slot].content.available)
		{
			unavailableContent = true;
		}
		else
		{
			unavailableContent = false;
		}

		scenario = Files.scenarioName;
		if (games[slot].campaign != null)
		{
			campaign = games[slot].campaign.fileName;

			// The campaign's display name is read from its localised text file, looked up in the
			// content folder, then the mod folder, then the documents folder, with the resources
			// folder used if none of them has the campaign.
			string folder = App.resourcesFolder;
			if (System.IO.Directory.Exists (App.contentFolder + "Campaigns/" + campaign))
			{
				folder = App.contentFolder + "Campaigns/" + campaign + "/";
			}
			else if (App.mod != null && System.IO.Directory.Exists (App.mod.folder + "Campaigns/" + campaign))
			{
				folder = App.mod.folder + "Campaigns/" + campaign + "/";
			}
			else if (System.IO.Directory.Exists (App.docsFolder + "Campaigns/" + campaign))
			{
				folder = App.docsFolder + "Campaigns/" + campaign + "/";
			}
			TextObject text = new TextObject ();
			text.LoadText (folder + "text_" + App.language +".txt");
			campaign = text.Get ("name");
		}
		if (games[slot].scenario != null)
		{
			TextObject textObject = new TextObject ();
			if (games[slot].fileType == Game.types.savegame)
			{
				// Saves whose version compares as newer than the one in the code take the scenario
				// text from the scenario's own path; older saves rebuild the path from the
				// campaign or from the default root.
				if (Files.CompareVersions (games[slot].version, "2.4.5") == "newer")
				{
					textObject.LoadText (games[slot].scenario.GetFullPath () + games[slot].scenario.fileName + "/text_" + App.language +".txt");
				}
				else
				{
					if (games[slot].campaign != null && games[slot].scenario.mod == null)
					{
						textObject.LoadText (games[slot].campaign.GetFullPath () + "Scenarios/" + games[slot].scenario.fileName + "/text_" + App.language +".txt");
					}
					else
					{
						textObject.LoadText (Scenario.GetDefaultRoot (games[slot].official) + "Scenarios/" + games[slot].scenario.fileName + "/text_" + App.language +".txt");
					}
				}
			}
			else
			{
				textObject.LoadText (games[slot].scenario.GetFullPath () + games[slot].scenario.fileName + "/text_" + App.language +".txt");
			}
			scenario = textObject.Get ("scenario_name");
			// Shown as current turn over limit, e.g. turn 3 of a 20-turn scenario gives "3/20".
			turn = games [slot].scenario.state.turn + "/" + games[slot].scenario.turnLimit;
		}
		else
		{
			scenario = "-";
			turn = "-";
		}
	}
	/// <summary>
	/// Loads the selection, but first asks for confirmation when it is a recording whose version
	/// does not compare as newer than App.skipVersion; the dialog text has %0 replaced with that
	/// version.
	/// </summary>
	void LoadWithCheck ()
	{
		if (selectedSlot == -1)
		{
			return;
		}
		if (games[selectedSlot].fileType == Game.types.recording && Files.CompareVersions (games [selectedSlot].version, App.skipVersion) != "newer")
		{
			string descr = (Localisation.GetLocalText ("incompatible_recording_text")).Replace ("%0", (games [selectedSlot].version));
			Dialog dialog = new Dialog ("incompatible_recording_title", descr, "icon_confirm_overwrite", delegate ()
			{
				Load ();
			}, null, 2);
			GeneralUI.popupDialog.Show (dialog);
		}
		else
		{
			Load ();
		}
	}
	/// <summary>
	/// Hides this panel and the options panel before loading. Any exception is shown in a popup and
	/// then rethrown so it still propagates.
	/// </summary>
	void Load ()
	{
		Hide ();
		GeneralUI.optionsPanel.Hide ();
		if (App.mode == App.modes.editor)
		{
			EditorUI.fileName = games[selectedSlot].fileName;
		}
		try
		{
			// The first argument tells LoadAndPlay whether either editor is active.
			games[selectedSlot].LoadAndPlay (App.mode == App.modes.editor || App.mode == App.modes.campaignEditor, true);
		}
		catch (Exception e)
		{
			GeneralUI.popupDialog.Show ("An error occurred loading the file", e.Message, "icon_error");
			throw;
		}
	}
	/// <summary>
	/// Writes the current scenario, save game, replay or campaign under fileName and closes the
	/// panel.
	/// </summary>
	public void Save ()
	{
		if (mode == modes.scenarios)
		{
			GeneralUI.editorUI.unsavedChanges = false;
			bool start = false;
			Alliance ai = null;
			int links = 0;
			// The player alliance becomes the first human alliance, in list order, whose id is at
			// least the starting alliance's id; failing that, the first human alliance. With human
			// ids 1 and 3 and starting id 2, alliance 3 is chosen and, with two humans, the game
			// type becomes MP. With no human alliance, playerAlliance is set to null.
			foreach (Alliance a in App.game.scenario.alliances)
			{
				if (a.control == AllianceControl.type.human)
				{
					links ++;
					if (!start && a.id >= App.game.scenario.startingAlliance.id)
					{
						App.game.scenario.playerAlliance = a;
						start = true;
					}
					if (ai == null)
					{
						ai = a;
					}
				}
			}
			if (!start)
			{
				App.game.scenario.playerAlliance = ai;
			}
			if (links > 1)
			{
				App.game.gameType = App.gameTypes.MP;
			}
			else
			{
				App.game.gameType = App.gameTypes.SP;
			}
			EditorUI.fileName = fileName;
			App.game.scenario.fileName = string.Empty;
			App.game.fileName = fileName;
			string path = App.docsFolder + "Scenarios/";
			if (App.mod != null)
			{
				path = App.mod.folder + "Scenarios/";
			}
			Files.SaveToDisk (fileName, path, Files.types.scenario);

			SaveScenarioText.Save (path + fileName);
			// After writing, the user is offered a 512 by 512 preview image saved as preview.png
			// in the scenario's folder.
			GeneralUI.popupDialog.Show (
					new Dialog ("generate_preview_title",
					"generate_preview_text",
					"icon_confirm_overwrite", delegate ()
					{
						MapOverviewGenerator.Create (GeneralUI.editorUI.thumbCam, 512, 512, false, false, true, false, path + fileName + "/preview.png");
					}, null, 2));
		}
		else if (mode == modes.saveGames)
		{
			// Appends the extension only if the typed name lacks it, so the name is not extended
			// twice.
			if (!fileName.EndsWith (App.extensionSave))
			{
				fileName += App.extensionSave;
			}
			Files.SaveToDisk (fileName, rootPath + filePath, Files.types.savegame);
		}
		else if (mode == modes.replays)
		{
			if (!fileName.EndsWith (App.extensionRecording))
			{
				fileName += App.extensionRecording;
			}
			Recording.Save (rootPath + filePath + fileName);
		}
		// Campaign texts are set from the campaign editor's title and description before the files
		// are written.
		if (mode == modes.campaigns)
		{
			GeneralUI.campaignEditorUI.unsavedChanges = false;
			EditorUI.fileName = fileName;
			App.game.fileName = fileName;

			Localisation.SetCampaignText ("name", GeneralUI.campaignEditorUI.title);
			Localisation.SetCampaignText ("description", GeneralUI.campaignEditorUI.descr);
			string path = App.docsFolder + "Campaigns/";
			if (App.mod != null)
			{
				path = App.mod.folder + "Campaigns/";
			}
			CampaignFiles.SaveToDisk (fileName, path);
			SaveCampaignText.Save (path + fileName);
		}
		Hide ();
	}
	/// <summary>
	/// Checks whether the target already exists and, if so, calls Save only after the user confirms
	/// overwriting. The editor modes are checked before the panel mode; the final branch covers
	/// save games and any other mode outside the editors. The button sound plays in either case.
	/// </summary>
	void OnSaveButton ()
	{
		bool overwrite = false;
		if (App.mode == App.modes.editor)
		{
			string folder = App.docsFolder + "Scenarios/";
			if (App.mod != null)
			{
				folder = App.mod.folder + "Scenarios/";
			}
			if (System.IO.Directory.Exists (folder + fileName))
			{
				overwrite = true;
			}
		}
		else if (App.mode == App.modes.campaignEditor)
		{
			string folder = App.docsFolder + "Campaigns/";
			if (App.mod != null)
			{
				folder = App.mod.folder + "Campaigns/";
			}
			if (System.IO.Directory.Exists (folder + fileName))
			{
				overwrite = true;
			}
		}
		else if (mode == modes.replays)
		{
			string folder = App.docsFolder + "Replays/";
			if (App.mod != null)
			{
				folder = App.mod.folder + "Replays/";
			}
			if (File.Exists (folder + fileName + App.extensionRecording))
			{
				overwrite = true;
			}
		}
		else
		{
			string folder = App.docsFolder + "SaveGames/";
			if (App.mod != null)
			{
				folder = App.mod.folder + "SaveGames/";
			}
			if (System.IO.File.Exists (folder + fileName + App.extensionSave))
			{
				overwrite = true;
			}
		}
		if (overwrite)
		{
			GeneralUI.popupDialog.Show (
				"confirm_overwrite_title", "confirm_overwrite_text",
				"icon_confirm_overwrite", delegate ()
				{
					Save ();
				});
		}
		else
		{
			Save ();
		}
		SoundPlayer.Play (SoundPlayer.enums.buttonMain);
	}
	/// <summary>
	/// Plays the button sound, then loads through the recording version check.
	/// </summary>
	void OnLoadButton ()
	{
		SoundPlayer.Play (SoundPlayer.enums.buttonMain);
		LoadWithCheck ();
	}
}
