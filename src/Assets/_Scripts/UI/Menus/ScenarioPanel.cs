/*
 * Draws an IMGUI panel that lists single-player scenarios in folders, shows the selected one's
 * preview, name and briefing, and starts it with the chosen settings. UpdateScenarios rebuilds
 * four collections that share indices: games, localNames, folderNames and the folders
 * name-to-index map. Folder 0 is the root and holds custom scenarios, and each registered campaign
 * directory gets the next index. Display runs on every GUI pass while visible and reaches
 * SelectFolder, SelectScenario and Load through its buttons. Display indexes
 * games[selectedFolderId] directly, so UpdateScenarios or CheckScenarioChanges has to run before
 * the first Display.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class ScenarioPanel : MonoBehaviour
{
	public bool visible;
	public Texture2D[] difficultyIcons = new Texture2D[5];
	public Texture2D gameSetup;
	public Texture2D previewFrame;
	public Texture2D selectBar;
	public Texture2D settingsBox;
	public Texture2D iconFolder;
	public Texture2D iconRoot;
	public GUIStyle textStyle;
	public GUIStyle fileStyle;
	public GUIStyle sectionStyle;
	public GUIStyle sectionCenterStyle;
	public GUIStyle arrowPrev;
	public GUIStyle arrowNext;
	public GUIStyle settingsTitle;
	public GUIStyle briefingText;
	private int posX = 100;
	private int posY = 100;
	private Game selectedGame;
	private Texture2D scenarioThumbnail;
	private Texture2D emptyThumbnail;
	/// <summary>
	/// Outer index is the folder id, where 0 is the root or custom folder. Each inner list lines up
	/// item for item with the same list in localNames.
	/// </summary>
	private List<List<Game>> games = new List<List<Game>>();
	/// <summary>
	/// Holds each scenario's list label, taken from Files.scenarioName right after that game's
	/// header is loaded.
	/// </summary>
	private List<List<string>> localNames = new List<List<string>>();
	private int selectedFolderId = 0;
	/// <summary>
	/// Number of visible list rows, each 23 pixels tall, which fits the 18*23+9 scroll bar height.
	/// </summary>
	private int maxFiles = 18;
	/// <summary>
	/// Maps a lowercased campaign directory name to its folder id; "_root" maps to 0.
	/// </summary>
	private Dictionary<string, int> folders = new Dictionary<string, int>();
	private List<string> folderNames = new List<string>();
	/// <summary>
	/// Index of the first visible row, truncated to int wherever it is used; it counts folder rows
	/// as well as scenario rows.
	/// </summary>
	private float scrollPos = 0;
	/// <summary>
	/// Index into games[selectedFolderId], or -1 when nothing is selected.
	/// </summary>
	private int selectedSlot = -1;
	public string[] difficultyNumbers = new string[5] { "I", "II", "III", "IV", "V" };
	public string scenarioName = string.Empty;
	public string scenarioDescr = string.Empty;
	private Vector2 scrollPosition;
	private DirectoryInfo scenarioDirectories;
	/// <summary>
	/// Directory snapshot that CheckScenarioChanges compares against to decide whether to rebuild.
	/// </summary>
	private DirectoryInfo[] scenarioDirectoryList = new DirectoryInfo[0];
	
	void Start()
	{
		for (int d=0; d < 5; d++){ difficultyIcons[d] = Resources.Load("Graphics/UI/Difficulty/difficulty_usa_" + d) as Texture2D; }
		// The empty thumbnail is shared and kept; SelectScenario never destroys it.
		emptyThumbnail = LoadAsset.LoadTexture(App.contentFolder + "Scenarios/empty.png");
		scenarioThumbnail = emptyThumbnail;
	}
	
	public void Show()
	{
		GeneralUI.menuUI.singleplayerPanel.mode = SingleplayerPanel.modes.scenario;
		visible = true;
	}
	
	/// <summary>
	/// Saves the settings that the toggles and toolbar in Display write into Settings.
	/// </summary>
	public void Hide()
	{
		visible = false;
		Settings.Save();
	}
	
	public void SetPosition(int x, int y)
	{
		posX = x;
		posY = y;
	}
	
	public void Display()
	{
		if (visible){
			GUI.skin.verticalScrollbarThumb = GeneralUI.instance.paperScrollBarThumb;
			GUI.skin.verticalScrollbar = GeneralUI.instance.paperScrollBar;
			GUI.DrawTextureWithTexCoords(new Rect(posX+545, posY+574, 430, 105), gameSetup, new Rect(0.53853756f, 0.106578946f, 0.4249012f, 0.13815789f));
			GUI.Label(new Rect(posX+535, posY+548, 459, 20), scenarioName, GeneralUI.menuUI.singleplayerPanel.tabTitle);
			GUI.BeginGroup(new Rect(posX+559, posY+587, 400, 80));
			scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.Width(400), GUILayout.Height(80));
			GUILayout.Label(scenarioDescr, briefingText);
			GUILayout.EndScrollView();
			GUI.EndGroup();
			GUI.Label(new Rect(posX+552, posY+85, 421, 22), Localisation.GetLocalText("scenario_preview"), sectionCenterStyle);
			
			// The preview is scaled relative to 512 pixels and centred in a 394-pixel box. For
			// example, a 512x256 preview gives scales 1 and 0.5, so it draws at 394x197 with a
			// vertical offset of (394-197)/2 = 98.
			float thumbScaleX = scenarioThumbnail.width/512f;
			float thumbScaleY = scenarioThumbnail.height/512f;
			// These calls draw the border strips and top corners around the preview from the
			// previewFrame atlas, using the same scale and centring offsets.
			GUI.DrawTextureWithTexCoords(new Rect(posX+552+(394-(int)(394*thumbScaleX))/2, posY+121+(394-(int)(394*thumbScaleY))/2, 10, 10+394*thumbScaleY), previewFrame, new Rect(0, 0, 10f/512, 414*thumbScaleY/512));
			GUI.DrawTextureWithTexCoords(new Rect(posX+562+(394-(int)(394*thumbScaleX))/2+394*thumbScaleX, posY+121+(394-(int)(394*thumbScaleY))/2, 10, 10+394*thumbScaleY), previewFrame, new Rect(502f/512, 0, 10f/512, 414*thumbScaleY/512));
			GUI.DrawTextureWithTexCoords(new Rect(posX+562+(394-(int)(394*thumbScaleX))/2, posY+111+(394-(int)(394*thumbScaleY))/2, 394*thumbScaleX, 10), previewFrame, new Rect(10f/512, 502f/512, 414*thumbScaleX/512, 10f/512));
			GUI.DrawTextureWithTexCoords(new Rect(posX+562+(394-(int)(394*thumbScaleX))/2, posY+121+394*thumbScaleY+(394-(int)(394*thumbScaleY))/2, 394*thumbScaleX, 10), previewFrame, new Rect(10f/512, 0, 414*thumbScaleX/512, 10f/512));
			GUI.DrawTextureWithTexCoords(new Rect(posX+552+(394-(int)(394*thumbScaleX))/2, posY+111+(394-(int)(394*thumbScaleY))/2, 10, 10), previewFrame, new Rect(0, 0, 10f/512, 10f/512));
			GUI.DrawTextureWithTexCoords(new Rect(posX+562+(394-(int)(394*thumbScaleX))/2+394*thumbScaleX, posY+111+(394-(int)(394*thumbScaleY))/2, 10, 10), previewFrame, new Rect(502f/512, 0, 10f/512, 10f/512));
			GUI.DrawTexture(new Rect(posX+562+(394-(int)(394*thumbScaleX))/2, posY+121+(394-(int)(394*thumbScaleY))/2, 394*thumbScaleX, 394*thumbScaleY), scenarioThumbnail, ScaleMode.ScaleAndCrop, true);
			
			// Counts the rows taken by folder entries above the scenario list, so that scenario
			// rows can be placed below them.
			int injectPos = 0;
			
			if (selectedFolderId == 0){
				for (int g=1; g < games.Count; g++){
					if (games[g].Count > 0){
						// Folder rows above scrollPos are not drawn, but they are still counted so
						// the scenario rows keep their positions.
						if (injectPos >= (int)scrollPos){
							GUI.DrawTexture(new Rect(posX+44, posY+112+23*(injectPos-(int)scrollPos), 20, 19), iconFolder, ScaleMode.ScaleAndCrop);
							if (GUI.Button(new Rect(posX+44, posY+111+23*(injectPos-(int)scrollPos), 450, 22), folderNames[g], fileStyle)){
								SelectFolder(g);
								SoundPlayer.Play(SoundPlayer.enums.uiSelect);
							}
						}
						injectPos++;
					}
				}
			}else{
				// Inside a campaign folder, a single fixed row shows the folder name with the root
				// icon, and clicking it returns to folder 0.
				injectPos = 1;
				GUI.DrawTexture(new Rect(posX+44, posY+112, 20, 20), iconRoot, ScaleMode.ScaleAndCrop);
				if (GUI.Button(new Rect(posX+44, posY+111, 450, 22), folderNames[selectedFolderId], fileStyle)){
					SelectFolder(0);
					SoundPlayer.Play(SoundPlayer.enums.uiSelect);
				}
			}
			
			if (games.Count > selectedFolderId){
				if (games[selectedFolderId].Count > 0){
					

					// The previous arrow does nothing until a scenario is selected. Going back
					// from slot 0 wraps to the last slot and scrolls so that slot is visible. For
					// example, with 30 scenarios and 18 rows, the wrap goes to slot 29 and
					// scrollPos becomes 29-18+1 = 12.
					if (GUI.Button(new Rect(posX+547, posY+534, 42, 46), string.Empty, arrowPrev)){
						if (selectedSlot != -1){
							selectedSlot--;
							if (selectedSlot < 0){
								selectedSlot = games[selectedFolderId].Count-1;
								if (selectedSlot > (int)scrollPos + maxFiles-1){ scrollPos = selectedSlot - maxFiles + 1; }
							}else{
								if (selectedSlot < (int)scrollPos){ scrollPos = selectedSlot; }
							}
							
							SelectScenario(games[selectedFolderId][selectedSlot], selectedSlot);
						}
					}
					// The next arrow wraps from the last slot back to slot 0 and scrolls the list
					// back to the top if needed.
					if (GUI.Button(new Rect(posX+927, posY+534, 42, 46), string.Empty, arrowNext)){
						if (selectedSlot != -1){
							selectedSlot++;
							if (selectedSlot > games[selectedFolderId].Count-1){
								selectedSlot = 0;
								if (selectedSlot < (int)scrollPos){ scrollPos = selectedSlot; }
							}else{
								if (selectedSlot > (int)scrollPos + maxFiles-1){ scrollPos = selectedSlot - maxFiles + 1; }
							}
							
							SelectScenario(games[selectedFolderId][selectedSlot], selectedSlot);
						}
					}
					
					// Converts the slot to a screen row. For example, slot 3 with scroll 0 and 2
					// folder rows gives row 5. The bar is drawn only when that row is within 0 to
					// maxFiles-1.
					int selectedPos = selectedSlot-(int)scrollPos+injectPos;
					if (selectedGame != null && selectedPos >= 0 && selectedPos < maxFiles){ GUI.DrawTexture(new Rect(posX+36, posY+111+23*(selectedPos), 450, 22), selectBar, ScaleMode.StretchToFill, true); }
				
				
				
					if (selectedSlot != -1){
						// Only non-official scenarios get a delete button.
						if (games[selectedFolderId][selectedSlot].official == false){
							GUI.DrawTexture(new Rect(posX+391, posY+692, 232, 44), GeneralUI.instance.mainButtonBackground, ScaleMode.ScaleAndCrop, true);
							if (GUI.Button(new Rect(posX+391, posY+694, 228, 40), new GUIContent(Localisation.GetLocalText("delete"), "tooltip_delete_custom_scenario"), GeneralUI.instance.mainButton)){
								GeneralUI.popupDialog.Show("delete_custom_scenario_title", "delete_custom_scenario_descr", string.Empty, 
									delegate {
										string selectedPath = games[selectedFolderId][selectedSlot].GetPath() + games[selectedFolderId][selectedSlot].fileName;
										File.Delete(selectedPath + "/scenario" + App.extensionScenario);
										File.Delete(selectedPath + "/text_" + App.language + ".txt");
										File.Delete(selectedPath + "/preview.png");
										Directory.Delete(selectedPath, true);
										
										selectedGame = null;
										UpdateScenarios();
									}
								);
							}
						}
					}
				}
			}

			
			// The scroll bar appears only when scenario rows plus folder rows exceed maxFiles, and
			// its range covers both kinds of row.
			if (games[selectedFolderId].Count+injectPos > maxFiles){ scrollPos = GeneralUI.scrollBarDefault.Vertical(posX+495, posY+107, 450, 18*23+9, 0, games[selectedFolderId].Count+injectPos, scrollPos, Mathf.Min(maxFiles, games[selectedFolderId].Count+injectPos)); }
			
			GUI.Label(new Rect(posX+74, posY+85, 275, 22), Localisation.GetLocalText("scenarios_list"), sectionStyle);
			
			// In the root folder, no selection means it has no custom scenarios, because
			// SelectFolder(0) picks the first one when any exist. The message goes below the
			// folder rows.
			if (selectedGame == null && selectedFolderId == 0){
				GUI.Label(new Rect(posX+44, posY+111+injectPos*23, 450, 22), Localisation.GetLocalText("no_scenarios"), fileStyle);
			}
			// Shows at most maxFiles rows minus the folder rows still on screen. The first slot
			// shown is max(0, scroll - injectPos). For example, with 3 folder rows and scroll 1,
			// two folder rows remain, drawing starts at row 2 with slot 0, and 16 slots fit.
			for (int i=0; i < Mathf.Min(games[selectedFolderId].Count, maxFiles-Mathf.Max(0,injectPos-(int)scrollPos)); i++){
				int _slot = i+Mathf.Max(0,(int)scrollPos-injectPos);
				int slotPos = Mathf.Max(0,injectPos-(int)scrollPos)+i;
				// This local shadows the scenarioName field, which holds the selected scenario's
				// title.
				string scenarioName = localNames[selectedFolderId][_slot];
				bool guiClick = false;
				if (games[selectedFolderId][_slot].official){
					GUI.DrawTexture(new Rect(posX+45, posY+112 + 23*slotPos, 18, 19), GeneralUI.menuUI.iconOfficial, ScaleMode.ScaleAndCrop);
					if (GUI.Button(new Rect(posX+45, posY+112 + 23*slotPos, 18, 19), new GUIContent(GeneralUI.emptyString, "tooltip_official_scenario"), GeneralUI.instance.emptyStyle)){ guiClick = true; }
				}else{
					GUI.DrawTexture(new Rect(posX+45, posY+112 + 23*slotPos, 18, 19), GeneralUI.menuUI.iconCustom, ScaleMode.ScaleAndCrop);
					if (GUI.Button(new Rect(posX+45, posY+112 + 23*slotPos, 18, 19), new GUIContent(GeneralUI.emptyString, "tooltip_custom_scenario"), GeneralUI.instance.emptyStyle)){ guiClick = true; }
				}
				if (GUI.Button(new Rect(posX+44, posY+111 + 23*slotPos, 450, 22), scenarioName, fileStyle)){ guiClick = true; }
				// Clicking the icon or the name selects the scenario. If GeneralUI.doubleClick is
				// set, the scenario launches at once.
				if (guiClick){
					SelectScenario(games[selectedFolderId][_slot], _slot);
					if (GeneralUI.doubleClick){ Load(); }else{ SoundPlayer.Play(SoundPlayer.enums.uiSelect); }
				}
			}
			

			GUI.DrawTextureWithTexCoords(new Rect(posX+30, posY+534, 475, 145), gameSetup, new Rect(0.029296875f, 0.106578946f, 0.4693676f, 0.19078948f));
			GUI.Label(new Rect(posX+35, posY+545, 485, 30), Localisation.GetLocalText("scenario_settings"), settingsTitle);
			GUI.Label(new Rect(posX+267, posY+625, 200, 18), Localisation.GetLocalText("scenario_difficulty") + ":", GeneralUI.instance.paperText);
			// The toolbar index 0–4 matches difficultyNumbers and is stored as a byte.
			Settings.scenarioDifficulty = (byte)GUI.Toolbar(new Rect(posX+267, posY+640, 220, 60), Settings.scenarioDifficulty, difficultyNumbers, GeneralUI.instance.paperRadioButton);
			Settings.quickExperience = GUI.Toggle(new Rect(posX+50, posY+600, 200, 25), Settings.quickExperience, new GUIContent(Localisation.GetLocalText("quick_experience"), "tooltip_quick_experience"), GeneralUI.instance.paperCheckBox);
			Settings.combatRandomising = GUI.Toggle(new Rect(posX+50, posY+575, 200, 25), Settings.combatRandomising, new GUIContent(Localisation.GetLocalText("combat_randomising"), "tooltip_combat_randomising"), GeneralUI.instance.paperCheckBox);
			// The free-deployment toggle and the launch button are drawn only when a scenario is
			// selected, and the toggle only when that scenario allows free deployment.
			if (selectedGame != null){
				if (selectedGame.scenario.allowFreeDeployment){ Settings.useFreeDeployment = GUI.Toggle(new Rect(posX+50, posY+625, 200, 25), Settings.useFreeDeployment, new GUIContent(Localisation.GetLocalText("free_deployment"), "tooltip_free_deployment"), GeneralUI.instance.paperCheckBox); }
				
				if (GUI.Button(new Rect(posX+762, posY+694, 228, 40), Localisation.GetLocalText("launch"), GeneralUI.instance.mainButton)){
					SoundPlayer.Play(SoundPlayer.enums.buttonMain);
					Load();
				}
			}
			
		}
	}
	
	/// <summary>
	/// Reads one content-relative scenario path per line from scenarios.txt, resolved through
	/// App.TryModPath.
	/// </summary>
	private void GetOfficialScenarios()
    {
        string rootFolder = App.contentFolder;
        StreamReader stream = new StreamReader(App.TryModPath("Scenarios/scenarios.txt"));
		while (!stream.EndOfStream)
        {
            string path = stream.ReadLine();
			Game game = new Game(path, rootFolder);
			Files.LoadHeader(game);
			// Keeps only single-player games whose path starts with "campaigns" (in any case) and
			// whose second segment is a registered campaign folder. Any other line is skipped.
			if (game.gameType == App.gameTypes.SP){
				game.official = true;
				
				int slot = -1;
				// "/"[0] is the '/' character used as the split separator.
				string[] subpath = path.Split("/"[0]);
				if (subpath[0].ToLower() == "campaigns" && folders.ContainsKey(subpath[1].ToLower())){
					slot = folders[subpath[1].ToLower()];
				}else{ continue; }
				
				games[slot].Add(game);
				localNames[slot].Add(Files.scenarioName);
			}
        }
        stream.Close();
    }
	
	/// <summary>
	/// Each unlocked entry is a path relative to Campaigns/. Its first segment chooses the folder.
	/// </summary>
	private void GetUnlockedScenarios(){
		UnlockScenarios.Load();
		
		string rootFolder = App.contentFolder;
		for (int i=0; i < UnlockScenarios.list.Count; i++){
			if (Directory.Exists(rootFolder + "Campaigns/" + UnlockScenarios.list[i])){
				string relativePath = (string)UnlockScenarios.list[i].Clone();
				if (File.Exists(rootFolder + "Campaigns/" + relativePath + "/scenario" + App.extensionScenario)){
					string[] path = relativePath.Split("/"[0]);
					int slot = -1;
					string splitPath = path[0].ToLower();
					if (folders.ContainsKey(splitPath)){ slot = folders[splitPath]; }else{ continue; }
					
					bool goNext = false;
					// Skips entries already added from scenarios.txt by comparing full relative
					// paths.
					foreach (Game existingGame in games[slot]){
						if ("Campaigns/" + relativePath == existingGame.filePath + existingGame.fileName){ goNext = true; break; }
					}
					if (goNext){ continue; }

					// Splits the entry into its last segment and its parent path. For example,
					// "ww2/intro" gives scenarioPath "intro" and filepath "Campaigns/ww2/".
					string scenarioPath = path[path.Length-1];
					string filepath = "Campaigns/" + relativePath.Substring(0, relativePath.Length - scenarioPath.Length);
					Game game = new Game(scenarioPath, filepath, rootFolder);
					Files.LoadHeader(game);
					
					if (game.gameType == App.gameTypes.SP){
						
						// Unlocked scenarios are marked official too, so they get no delete
						// button.
						game.official = true;
						games[slot].Add(game);
						localNames[slot].Add(Files.scenarioName);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Runs only when the "Default" content is available. A mod with uniqueScenarios reads from the
	/// mod's folder instead of the documents folder.
	/// </summary>
	private void GetCustomScenarios()
    {
		if (ContentManager.IsContentAvailable("Default")){
			string docsFolder = App.docsFolder;
			if (App.mod != null && App.mod.uniqueScenarios){ docsFolder = App.mod.folder; }
			if (!Directory.Exists(docsFolder + "Scenarios/")){ return; }
			DirectoryInfo levelDirectory = new DirectoryInfo(docsFolder + "Scenarios/");
			foreach(DirectoryInfo dir in levelDirectory.GetDirectories()){
				// Directories whose names start with "_" are skipped.
				if (dir.Name.Substring(0, 1) != "_"){
					if (File.Exists(docsFolder + "Scenarios/" + dir.Name + "/scenario" + App.extensionScenario)){
						Game game = new Game(dir.Name, "Scenarios/", docsFolder);
						Files.LoadHeader(game);
						if (game.gameType == App.gameTypes.SP){
							// Custom scenarios always go into root folder 0, and official is not
							// set here, unlike in the other two loaders.
							games[0].Add(game);
							localNames[0].Add(Files.scenarioName);
						}
					}
				}
			}
		}
	}

	
	/// <summary>
	/// Selects the folder's first scenario, or clears the selection and preview when the folder is
	/// empty. In both cases the list scrolls back to the top.
	/// </summary>
	public void SelectFolder(int slot){
		selectedFolderId = slot;
		if (games[slot].Count > 0){
			SelectScenario(games[slot][0], 0);
		}else{
			selectedGame = null;
			selectedSlot = -1;
			scenarioThumbnail = emptyThumbnail;
			scenarioName = string.Empty;
			scenarioDescr = string.Empty;
		}
		scrollPos = 0;
	}
	
	/// <summary>
	/// Takes the title and briefing from Files after LoadStrings.
	/// </summary>
	public void SelectScenario(Game game, int slot){
		selectedGame = game;
		selectedSlot = slot;
		Files.LoadStrings(selectedGame.fileName, selectedGame.GetPath());
		scenarioName = Files.scenarioName;
		scenarioDescr = Files.scenarioDescr;
		// Destroys the previously loaded preview texture before replacing it, but never the shared
		// empty one.
		if (scenarioThumbnail != emptyThumbnail){ Object.Destroy(scenarioThumbnail); }
		string previewPath = game.GetPath() + game.fileName + "/preview.png";
		if (File.Exists(previewPath))
			scenarioThumbnail = LoadAsset.LoadTexture(previewPath);
		else
			scenarioThumbnail = emptyThumbnail;
	}
	
	/// <summary>
	/// The first call records the snapshot and always rebuilds. Later calls rebuild only when the
	/// set of directory names differs, whether by count or by an unmatched name, and they update
	/// the snapshot.
	/// </summary>
	public void CheckScenarioChanges(){
		string path = App.docsFolder + "Scenarios/";
		if (scenarioDirectories == null){
			scenarioDirectories = new DirectoryInfo(path);
			scenarioDirectoryList = scenarioDirectories.Exists ? scenarioDirectories.GetDirectories() : new DirectoryInfo[0];
			UpdateScenarios();
		}else{
			DirectoryInfo directory = new DirectoryInfo(path);
			DirectoryInfo[] directories = directory.GetDirectories();
			
			if (directories.Length != scenarioDirectoryList.Length){ // count changed
				scenarioDirectoryList = directories;
				UpdateScenarios();
				return;
			}
			
			int found = 0;
			foreach (DirectoryInfo foundDir in directories){
				bool goNext = false;
				foreach (DirectoryInfo recDir in scenarioDirectoryList){
					if (recDir.Name == foundDir.Name){
						goNext = true;
						found++;
						break;
					}
				}
				if (goNext == false){
					scenarioDirectoryList = directories;
					UpdateScenarios(); // new directory in scenarios
					return;
				}
			}
			
			if (found != directories.Length){
				scenarioDirectoryList = directories;
				UpdateScenarios(); // wrong count
				return;
			}
		}
	}
	
	/// <summary>
	/// Clears all four collections and re-adds the root first, so each id in folders equals the
	/// position in the lists because it is taken from folders.Count before adding.
	/// </summary>
	public void UpdateScenarios(){
		folders.Clear();
		folderNames.Clear();
		games.Clear();
		localNames.Clear();
		
		folders.Add("_root", folders.Count);
		folderNames.Add("_root");
		games.Add(new List<Game>());
		localNames.Add(new List<string>());
		
		DirectoryInfo levelDirectory = new DirectoryInfo(App.contentFolder + "Campaigns");
		foreach(DirectoryInfo campDir in levelDirectory.GetDirectories()){
			if (!Directory.Exists(App.contentFolder + "Campaigns/" + campDir.Name)){ continue; }
			if (!File.Exists(App.contentFolder + "Campaigns/" + campDir.Name + "/campaign" + App.extensionCampaign)){ continue; }
			
			Campaign campaign = new Campaign(true);
			Content _content = CampaignFiles.LoadHeader(campaign, campDir.Name, App.contentFolder + "Campaigns/");
			// A campaign folder is registered when its header gives no content record or gives one
			// marked available. Its display name is the "name" entry of its language text file.
			if (_content == null || _content.available){
				folders.Add(campDir.Name.ToLower(), folders.Count);
				games.Add(new List<Game>());
				localNames.Add(new List<string>());
				
				TextObject text = new TextObject(App.contentFolder + "Campaigns/" + campDir.Name + "/text_" + App.language + ".txt");
				folderNames.Add(text.Get("name"));
			}
        }
		
		// When a mod has uniqueScenarios, only custom scenarios are listed.
		if (App.mod == null || App.mod.uniqueScenarios == false){
			GetOfficialScenarios();
			GetUnlockedScenarios();
		}
		GetCustomScenarios();
		
		// Resets the selection and scroll, since the old slot indices no longer apply after a
		// rebuild.
		SelectFolder(0);
	}
	
	/// <summary>
	/// Requires selectedGame, which the launch button and the double-click path in Display both
	/// ensure. It copies the current settings onto the game before LoadAndPlay runs.
	/// </summary>
	private void Load(){
		GeneralUI.menuUI.singleplayerPanel.Hide();
		selectedGame.difficulty = Settings.scenarioDifficulty;
		selectedGame.quickExperience = Settings.quickExperience;
		selectedGame.combatRandomising = Settings.combatRandomising;
		// The free-deployment setting is copied only when the scenario allows free deployment.
		if (selectedGame.scenario.allowFreeDeployment){
			selectedGame.useFreeDeployment = Settings.useFreeDeployment;
		}
		selectedGame.LoadAndPlay(true);
	}
}
