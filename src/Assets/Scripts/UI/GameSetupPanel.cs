/*
 * Runs the pre-game setup screen, drawn with Unity's immediate-mode GUI, where a map is picked,
 * player slots are filled and settings are chosen for hotseat, TCP or PBEM play. Init places the
 * panel and loads the scenario and random-map lists, Show reloads them and hands off to ShowTCP or
 * ShowPBEM, and OnGUI redraws everything each GUI event while visible. Most state is shared
 * through a few fields: maps points at either scenarios or randomMaps, selectedGame resolves to
 * the skirmish game or the selected scenario's game, and slotPlayer holds the occupant of each
 * slot, where slot i is alliance i + 2. SelectMap is the central step that rebuilds slots and
 * players whenever the selection changes. In TCP mode, Update consumes byte buffers handed in by
 * TCPSetSettings and TCPSetPlayers and, when hosting, broadcasts changed settings and players to
 * the participants.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System;

public class GameSetupPanel : MonoBehaviour
{
	/// <summary>
	/// tab1 switches the left area between players and chat; tab2 switches the right area between
	/// map preview and map list.
	/// </summary>
	enum tabs {list, preview, players, chat};

	public bool visible;
	public Texture2D background;
	public Texture2D avatarFrame;
	public Texture2D selectBar;
	public Texture2D previewFrame;
	public Texture2D emptySlot;
	public Texture2D aiSlot;
	public Texture2D colourBox;
	public Texture2D tabImages;
	public Texture2D emptyAvatar;
	public Texture2D atlas;

	/// <summary>
	/// Index into maps of the current selection; the arrow buttons keep it inside the visible
	/// window of the list.
	/// </summary>
	int selectedSlot = 0;
	/// <summary>
	/// Decides which launch and cancel buttons OnGUI draws and which seating path SelectMap takes;
	/// StartSkirmish also copies it into the skirmish game's type.
	/// </summary>
	public App.gameTypes mode = App.gameTypes.hotseat;
	Texture2D mapPreview;
	public GUIStyle blankStyle;
	public GUIStyle descrStyle;
	public GUIStyle toggleStyle;
	public GUIStyle nameStyle;
	public GUIStyle nameShadowStyle;
	public GUIStyle scenarioStyle;
	public GUIStyle arrowPrev;
	public GUIStyle arrowNext;
	public GUIStyle briefingText;
	public GUIStyle prevAvatarButton;
	public GUIStyle nextAvatarButton;
	public GUIStyle teamButtonDiagonal;
	public GUIStyle teamButtonHorizontal;
	public GUIStyle colourButton;
	public GUIStyle removeButton;
	bool hosting;

	/// <summary>
	/// maps is not filled itself: SetSkirmishMode, or a successful find in GetScenarios or
	/// GetRandomMaps, points it at scenarios or randomMaps.
	/// </summary>
	List <MapSelection> maps = new List<MapSelection> ();
	List <MapSelection> randomMaps = new List<MapSelection> ();
	List <MapSelection> scenarios = new List<MapSelection> ();
	MapSelection selectedMap;
	tabs tab1 = tabs.players;
	tabs tab2 = tabs.preview;
	/// <summary>
	/// Number of list rows shown at once in the list tab, each row being 23 pixels tall.
	/// </summary>
	int maxFiles = 18;
	int posX, posY;
	/// <summary>
	/// Number of player slots; SelectMap sets it to the alliance count minus two, because slots
	/// start at alliance index 2.
	/// </summary>
	int maxPlayers = 4;
	/// <summary>
	/// Count of human-controlled alliances in the selected game, passed to
	/// PBEMFunctions.IssueChallenge.
	/// </summary>
	int maxHumanPlayers = 4;
	public string password = GeneralUI.emptyString;
	/// <summary>
	/// Measured size of the scenario title, used to place the official or custom icon just left of
	/// the centred name.
	/// </summary>
	Vector2 mapNameDimensions;
	string scenarioName = GeneralUI.emptyString;
	string scenarioDescr = GeneralUI.emptyString;
	Vector2 scrollPosition = new Vector2 (0, 0);
	/// <summary>
	/// Float index of the first list row shown; it is truncated to int wherever row positions are
	/// computed.
	/// </summary>
	float scrollPos = 0;
	string chatText = GeneralUI.emptyString;
	bool skirmishMode;
	string toggleText;
	/// <summary>
	/// Local copies of the game settings; the TCP host compares them each update with tcpGame and
	/// broadcasts on any difference, while clients receive them from tcpGame.
	/// </summary>
	byte difficulty = 2;
	bool combatRandomising = true;
	bool quickExperience;
	bool useFreeDeployment;
	/// <summary>
	/// Starts true so the first hosting TCPUpdate sends the player list.
	/// </summary>
	bool playersChanged = true;

	/// <summary>
	/// Occupant of each slot, null for an open or AI slot; SelectMap replaces it with a new
	/// four-entry array.
	/// </summary>
	Player[] slotPlayer;
	/// <summary>
	/// Slot of the local online player; set to -1 when received seating data is rejected.
	/// </summary>
	int currentPlayerSlot;
	string chat_text;
	public ReservedPlayerPanel playerAddPanel;
	/// <summary>
	/// Set by ShowPBEM; when non-null and not hosting, DisplayScenarioSettings shows the
	/// challenge's settings.
	/// </summary>
	PbemGame pbemGame;

	/// <summary>
	/// Steps avatarId with wraparound in either direction, skipping commander types flagged
	/// noAvatar; for example, with 5 commander types and avatarId 0, pressing previous gives 4, and
	/// if type 4 has noAvatar it moves on to 3.
	/// </summary>
	private void ChangeAvatarControls (int x, int y, Player player)
	{
		if (GUI.Button (new Rect (x + 21, y + 80, 25, 32), new GUIContent (GeneralUI.emptyString, "tooltip_previous_avatar"), prevAvatarButton))
		{ 
			do
			{
				player.avatarId--;
				if (player.avatarId < 0)
				{ 
					player.avatarId = App.commanderTypes.Count - 1;
				}
			}
			while (App.commanderTypes [player.avatarId].noAvatar);

			player.LoadAvatar ();
		}
		
		if (GUI.Button (new Rect (x + 152, y + 80, 25, 32), new GUIContent (GeneralUI.emptyString, "tooltip_next_avatar"), nextAvatarButton))
		{ 
			do
			{
				player.avatarId++;
				if (player.avatarId > App.commanderTypes.Count - 1)
				{ 
					player.avatarId = 0;
				}
			}
			while (App.commanderTypes [player.avatarId].noAvatar);
			
			player.LoadAvatar ();
		}
	}

	public bool makeVisible;
	public GUIStyle gameStyle;

	/// <summary>
	/// In skirmish mode the launch uses skirmishMap.game instead of the scenario's game, with the
	/// random map, start date and settings taken from this panel and Settings.
	/// </summary>
	void LaunchButtonHotseat ()
	{
		if (GUI.Button (new Rect (posX + 762, posY + 694, 228, 40), new GUIContent (Localisation.GetLocalText ("launch"), "tooltip_launch_scenario"), GeneralUI.instance.mainButton))
		{
			SoundPlayer.Play (SoundPlayer.enums.uiSelect);

			Game game = selectedMap.game;
			if (skirmishMode)
			{
				game = skirmishMap.game;
				skirmishMap.randomMap = selectedMap.randomMap;
				
				// season 0 to 3 maps to month 1, 4, 7 or 10; for example season 2 and year 1942
				// give the first of month 7, 1942.
				game.scenario.state.date = new Date (1f, season * 3 + 1, year);

				game.difficulty = Settings.scenarioDifficulty;
				game.quickExperience = Settings.quickExperience;
				game.combatRandomising = Settings.combatRandomising;
			}
			else if (game.scenario.allowFreeDeployment)
			{
				game.useFreeDeployment = Settings.useFreeDeployment;
			}

			Launch ();
		}
	}

	void CancelButtonHotseat ()
	{
		if (GUI.Button (new Rect (posX + 20, posY + 694, 228, 40), Localisation.GetLocalText ("cancel"), GeneralUI.instance.mainButton))
		{
			SoundPlayer.Play (SoundPlayer.enums.uiSelect);
			// Cancelling in hotseat mode returns to the hotseat panel before this one hides.
			GeneralUI.menuUI.hotseatPanel.Show ();
			Hide ();
		}
	}

	/// <summary>
	/// season indexes seasonNames; year is kept between minYear and maxYear by the skirmish
	/// settings buttons.
	/// </summary>
	int season;
	int year = 1942;
	int minYear = 1939;
	int maxYear = 1946;
	/// <summary>
	/// Three link toggles set by the team buttons between slots, passed to BuildTeamsFromArray when
	/// a skirmish launches.
	/// </summary>
	public bool[] teamLinks = new bool[3];
	/// <summary>
	/// Team button labels: index 0 for an unlinked button, 1 and 2 for the team number.
	/// </summary>
	string[] teamNumbers = new string[3]{"-", "1", "2"};
	Color blue = new Color (0, 0.2f, 0.8f);

	/// <summary>
	/// On screens at least 1024 pixels tall the panel is lifted 60 pixels above centre; for
	/// example, a 1080-pixel screen and a 768-pixel background give posY 96 instead of 156.
	/// </summary>
	public void Init ()
	{
		posX = (Screen.width - background.width) / 2;
		if (Screen.height >= 1024)
		{
			posY = (Screen.height - background.height - 120) / 2;
		}
		else
		{
			posY = (Screen.height - background.height) / 2;
		}

		if (mode == App.gameTypes.TCP)
		{
			// The chat box exists only in TCP mode, so DisplayChat and the chatBox calls in
			// SelectMap and TCPUpdate rely on that mode.
			chatBox = new ChatBox (App.tcpip.chatGame, posX + 36, posY + 85, 450, 421, 21);
		}

		tabImages = Memory.LoadUITexture ("Graphics/UI/tabs_2.png");

		// Must run before Show, which calls skirmishMap.SetRandomMap and needs the skirmish game
		// that this creates.
		StartSkirmish ();

		GetScenarios (true);
		GetScenarios (false);

		GetRandomMaps (true);
		GetRandomMaps (false);
	}
	
	/// <summary>
	/// All Show overloads end in the three-argument one; the parameterless form means hosting.
	/// </summary>
	public void Show ()
	{
		Show (true);
	}
	
	public void Show (bool hosting)
	{
		Show (hosting, null, null);
	}
	
	public void Show (bool hosting, TCPGame tcpGame)
	{
		Show (hosting, tcpGame, null);
	}
	
	public void Show (bool hosting, PbemGame pbemGame)
	{
		Show (hosting, null, pbemGame);
	}

	public void Show (bool hosting, TCPGame tcpGame, PbemGame pbemGame)
	{
		visible = true;
		this.hosting = hosting;

		// Both lists are cleared and rescanned from disk on each show; since maps aliases one of
		// them, it is empty until the rescan refills it.
		scenarios.Clear ();
		randomMaps.Clear ();
		
		GetScenarios (true);
		GetScenarios (false);

		GetRandomMaps (true);
		GetRandomMaps (false);

		// Needs at least one random map to have been found, because the first entry is indexed
		// directly.
		skirmishMap.SetRandomMap (randomMaps [0].randomMap);

		// Re-points maps for the current mode and, when hosting, selects the first entry, which
		// rebuilds the slots.
		SetSkirmishMode (skirmishMode);

		chat_text = Localisation.GetLocalText ("chat");

		// Mode-specific setup runs after the map selection so it can seat players in the selected
		// game.
		if (mode == App.gameTypes.TCP)
		{
			ShowTCP (tcpGame);
		}
		else if (mode == App.gameTypes.PBEM)
		{
			ShowPBEM (pbemGame);
		}
	}
	
	public void Hide ()
	{
		visible = false;
		// Saving here persists whatever the settings controls wrote into Settings.
		Settings.Save ();
	}

	/// <summary>
	/// toggleText names the mode the button would switch to, not the current one. Only the host
	/// auto-selects the first map; clients get their selection through FindAndSelectMap from
	/// tcpGame or pbemGame.
	/// </summary>
	void SetSkirmishMode (bool skirmishMode)
	{
		this.skirmishMode = skirmishMode;

		if (skirmishMode)
		{
			maps = randomMaps;
			toggleText = Localisation.GetLocalText ("scenario_mode");
		}
		else
		{
			maps = scenarios;
			toggleText = Localisation.GetLocalText ("skirmish_mode");
		}

		if (hosting)
		{
			SelectMap (0);
		}
	}

	void Update ()
	{
		// Only TCP mode needs per-frame work outside OnGUI.
		switch (mode)
		{
		case App.gameTypes.TCP:
			TCPUpdate ();
			break;
		}
	}
	
	/// <summary>
	/// Called once per GUI event, so button handlers run inside the event in which the click
	/// happens.
	/// </summary>
	void OnGUI ()
	{
		if (visible)
		{
			GUI.depth = 1;
			
			GUI.DrawTexture (new Rect (posX, posY, background.width, background.height), background, ScaleMode.ScaleAndCrop, true);

			GUI.skin.verticalScrollbarThumb = GeneralUI.instance.paperScrollBarThumb;
			GUI.skin.verticalScrollbar = GeneralUI.instance.paperScrollBar;
			
			// Scenario name & description
			
			GUI.Label (new Rect (posX + 535, posY + 548, 459, 20), scenarioName, GeneralUI.instance.tabStyle);

			// The icon's x is the title centre minus half the text width minus 25; for a
			// 200-pixel-wide name it sits at posX + 640.
			if (selectedMap.official)
			{
				GUI.DrawTexture (new Rect (posX + 765 - mapNameDimensions.x / 2 - 25, posY + 548, 18, 19), GeneralUI.menuUI.iconOfficial, ScaleMode.ScaleToFit, true);
			}
			else
			{
				GUI.DrawTexture (new Rect (posX + 765 - mapNameDimensions.x / 2 - 25, posY + 548, 18, 19), GeneralUI.menuUI.iconCustom, ScaleMode.ScaleToFit, true);
			}
			
			GUI.BeginGroup (new Rect (posX + 559, posY + 587, 400, 80));

			scrollPosition = GUILayout.BeginScrollView (scrollPosition, GUILayout.Width (400), GUILayout.Height (80));
			GUILayout.Label (scenarioDescr, briefingText);
			GUILayout.EndScrollView ();
			
			GUI.EndGroup ();
			
			// Only the host can step through maps. The arrows wrap around and shift scrollPos so
			// the selection stays among the maxFiles visible rows; for example, with 30 maps and
			// slot 0, previous gives slot 29 and scrollPos 12, showing rows 12 to 29.
			if (hosting)
			{
				if (GUI.Button (new Rect (posX + 547, posY + 534, 42, 46), string.Empty, arrowPrev))
				{
					selectedSlot--;
					if (selectedSlot < 0)
					{
						selectedSlot = maps.Count - 1;
					}
					
					if (selectedSlot > (int)scrollPos + maxFiles - 1)
					{
						scrollPos = selectedSlot - maxFiles + 1;
					}
					
					if (selectedSlot < (int)scrollPos)
					{
						scrollPos = selectedSlot;
					}
					
					SelectMap (selectedSlot);
				}
				
				if (GUI.Button (new Rect (posX + 927, posY + 534, 42, 46), string.Empty, arrowNext))
				{
					selectedSlot++;
					if (selectedSlot > maps.Count - 1)
					{
						selectedSlot = 0;
					}
					
					if (selectedSlot < (int)scrollPos)
					{
						scrollPos = selectedSlot;
					}
					
					if (selectedSlot > (int)scrollPos + maxFiles - 1)
					{
						scrollPos = selectedSlot - maxFiles + 1;
					}
					
					SelectMap (selectedSlot);
				}

				GUI.DrawTexture (new Rect (posX + 369, posY + 692, 232, 44), GeneralUI.instance.mainButtonBackground);
				if (GUI.Button (new Rect (posX + 371, posY + 694, 228, 40), toggleText, GeneralUI.instance.mainButton))
				{
					SoundPlayer.Play (SoundPlayer.enums.uiSelect);
					SetSkirmishMode (!skirmishMode);
				}
			}

			// Preview size is taken relative to 512 pixels and drawn centred in a 394-pixel box,
			// framed by 10-pixel strips cut from previewFrame; a 512 by 256 preview becomes 394 by
			// 197, shifted down by (394 - 197) / 2 = 98.
			if (tab2 == tabs.preview)
			{
				GUI.DrawTextureWithTexCoords (new Rect (posX + 520, posY + 18, 190, 65), tabImages, new Rect (0, 0.5f, 1, 0.5f), true);

				float width = mapPreview.width / 512f;
				float height = mapPreview.height / 512f;

				// The left and right frame strips come first, then the top and bottom strips, then
				// two corner pieces.
				GUI.DrawTextureWithTexCoords (new Rect (posX + 552 + (394 - (int)(394 * width)) / 2, posY + 121 + (394 - (int)(394 * height)) / 2, 10, 10 + 394 * height), previewFrame, new Rect (0f, 0f, 10f / 512, 414 * height / 512));
				GUI.DrawTextureWithTexCoords (new Rect (posX + 562 + (394 - (int)(394 * width)) / 2 + 394 * width, posY + 121 + (394 - (int)(394 * height)) / 2, 10, 10 + 394 * height), previewFrame, new Rect (502f / 512, 0, 10f / 512, 414 * height / 512));
				
				GUI.DrawTextureWithTexCoords (new Rect (posX + 562 + (394 - (int)(394 * width)) / 2, posY + 111 + (394 - (int)(394 * height)) / 2, 394 * width, 10), previewFrame, new Rect (10f / 512, 502f / 512, 414 * width / 512, 10f / 512));
				GUI.DrawTextureWithTexCoords (new Rect (posX + 562 + (394 - (int)(394 * width)) / 2, posY + 121 + 394 * height + (394 - (int)(394 * height)) / 2, 394 * width, 10), previewFrame, new Rect (10f / 512, 0, 414 * width / 512, 10f / 512));
				
				GUI.DrawTextureWithTexCoords (new Rect (posX + 552 + (394 - (int)(394 * width)) / 2, posY + 111 + (394 - (int)(394 * height)) / 2, 10, 10), previewFrame, new Rect (0f, 0f, 10f / 512, 10f / 512));
				GUI.DrawTextureWithTexCoords (new Rect (posX + 562 + (394 - (int)(394 * width)) / 2 + 394 * width, posY + 111 + (394 - (int)(394 * height)) / 2, 10, 10), previewFrame, new Rect (502f / 512, 0, 10f / 512, 10f / 512));

				GUI.DrawTexture (new Rect (posX + 562 + (394 - (int)(394 * width)) / 2, posY + 121 + (394 - (int)(394 * height)) / 2, 394 * width, 394 * height), mapPreview, ScaleMode.ScaleAndCrop, true);
			}
			else
			{
				GUI.DrawTextureWithTexCoords (new Rect (posX + 807, posY + 18, 190, 65), tabImages, new Rect (0, 0, 1, 0.5f), true);

				// Scroll range covers every map while showing at most maxFiles rows at a time.
				scrollPos = GeneralUI.scrollBarDefault.Vertical (posX + 945, posY + 87, 395, 421, 0, maps.Count, scrollPos, Mathf.Min (maxFiles, maps.Count));

				// Select bar
				int i = selectedSlot - (int)scrollPos;
				if (i >= 0 && i < maxFiles)
				{
					GUI.DrawTexture (new Rect (posX + 540, posY + 90 + 23 * i, 400, 22), selectBar, ScaleMode.ScaleAndCrop, true);
				}
				
				for (int i2=0; i2<Mathf.Min (maxFiles, maps.Count); ++i2)
				{
					int s = i2 + (int)scrollPos;
					// The button is evaluated before the hosting check, so clients still see and
					// click rows, but only the host's clicks change the selection.
					if (GUI.Button (new Rect (posX + 579, posY + 90 + 23 * i2, 400, 22), maps [s].name, scenarioStyle) && hosting)
					{
						SelectMap (s);
						SoundPlayer.Play(SoundPlayer.enums.uiSelect);
					}
					
					if (maps [s].official)
					{
						GUI.DrawTexture (new Rect (posX + 550, posY + 90 + 23 * i2, 18, 19), GeneralUI.menuUI.iconOfficial, ScaleMode.ScaleAndCrop);
						// Invisible button over the icon, there only to carry the tooltip.
						GUI.Button (new Rect (posX + 550, posY + 90 + 23 * i2, 18, 19), new GUIContent (GeneralUI.emptyString, "tooltip_official_scenario"), GeneralUI.instance.emptyStyle);
					}
					else
					{
						GUI.DrawTexture (new Rect (posX + 550, posY + 90 + 23 * i2, 18, 19), GeneralUI.menuUI.iconCustom, ScaleMode.ScaleAndCrop);
						GUI.Button (new Rect (posX + 550, posY + 90 + 23 * i2, 18, 19), new GUIContent (GeneralUI.emptyString, "tooltip_custom_scenario"), GeneralUI.instance.emptyStyle);
					}
				}
			}
			
			if (GUI.Button (new Rect (posX + 522, posY + 23, 174, 40), Localisation.GetLocalText ("scenario_preview"), GeneralUI.instance.tabStyle))
			{
				tab2 = tabs.preview;

				SoundPlayer.Play (SoundPlayer.enums.tab);
			}
			
			if (GUI.Button (new Rect (posX + 816, posY + 23, 174, 40), Localisation.GetLocalText ("scenario_list"), GeneralUI.instance.tabStyle))
			{
				tab2 = tabs.list;

				SoundPlayer.Play (SoundPlayer.enums.tab);
			}

			if (tab1 == tabs.players)
			{
				GUI.DrawTextureWithTexCoords (new Rect (posX + 11, posY + 18, 190, 65), tabImages, new Rect (0, 0.5f, 1, 0.5f), true);
				DisplayPlayers ();
			}
			else
			{
				GUI.DrawTextureWithTexCoords (new Rect (posX + 331, posY + 18, 190, 65), tabImages, new Rect (0, 0, 1, 0.5f), true);
				DisplayChat ();
			}
			
			if (GUI.Button (new Rect (posX + 19, posY + 23, 174, 40), Localisation.GetLocalText ("players"), GeneralUI.instance.tabStyle))
			{
				tab1 = tabs.players;

				SoundPlayer.Play (SoundPlayer.enums.tab);
			}

			// The chat tab is selectable only in TCP mode; other modes show a faded label in its
			// place.
			if (mode == App.gameTypes.TCP)
			{		
				if (GUI.Button (new Rect (posX + 339, posY + 23, 174, 40), Localisation.GetLocalText ("chat"), GeneralUI.instance.tabStyle))
				{
					tab1 = tabs.chat;

					SoundPlayer.Play (SoundPlayer.enums.tab);
				}
			}
			else
			{
				GUI.color = new Color (1, 1, 1, 0.3f);
				GUI.Label (new Rect (posX + 339, posY + 23, 174, 40), chat_text, GeneralUI.instance.tabStyle);
				GUI.color = Color.white;
			}

			GUI.Label (new Rect (posX + 35, posY + 545, 485, 30), Localisation.GetLocalText ("scenario_settings"), GeneralUI.menuUI.singleplayerPanel.scenarioPanel.settingsTitle);

			if (skirmishMode)
			{
				DisplaySkirmishSettings ();
			}
			else
			{
				DisplayScenarioSettings ();

			}


			// Each mode draws its own launch and cancel pair at the same positions.
			if (mode == App.gameTypes.TCP)
			{
				LaunchButtonTCP ();
				CancelButtonTCP ();
			}
			else if (mode == App.gameTypes.hotseat)
			{
				LaunchButtonHotseat ();
				CancelButtonHotseat ();
			}
			else if (mode == App.gameTypes.PBEM)
			{
				LaunchButtonPBEM ();
				CancelButtonPBEM ();
			}


			// Set after all controls so GUI.tooltip holds the tooltip of whichever control is
			// hovered. The full-panel empty button comes last so clicks on the panel that no
			// earlier control used are absorbed there.
			Tooltip.Set (GUI.tooltip);
			GUI.Button (new Rect (posX, posY, background.width, background.height), GeneralUI.emptyString, GeneralUI.instance.emptyStyle);
		}
	}

	void DisplayPlayers ()
	{
		if (skirmishMode)
		{
			DisplaySkirmishPlayers (posX, posY);
		}
		else
		{
			DisplayScenarioPlayers (posX, posY);
		}
	}

	/// <summary>
	/// Faction types with skirmish player or AI data, filled once in StartSkirmish and listed in
	/// the faction picker.
	/// </summary>
	List<FactionType> skirmishFactions = new List<FactionType> ();

	void Launch ()
	{
		// Hiding first saves Settings and clears visible, so a launch flag checked in TCPUpdate
		// does not fire again on the next frame.
		Hide ();

		if (mode == App.gameTypes.TCP)
		{
			// TCPLaunch copies the lobby's players and settings into selectedGame, so it has to
			// run before the game is started below.
			TCPLaunch ();
		}

		if (skirmishMode)
		{
			LaunchSkirmish ();
		}
		else
		{
			Debug.Log (selectedGame.scenario.players.Count);

			selectedGame.LoadAndPlay (mode, false);
		}
	}

	bool GetScenarios (bool official)
	{
		return GetScenarios (official, null);
	}

	/// <summary>
	/// Scans each subfolder of Scenarios, skipping names beginning with an underscore and folders
	/// without a scenario file, and keeps only headers whose game type is MP. With a mod that has
	/// uniqueScenarios, both the official and the non-official call scan the mod folder. Returns
	/// true only when find names a folder, in which case maps switches to scenarios and that entry
	/// is selected.
	/// </summary>
	bool GetScenarios (bool official, string find)
	{
		bool found = false;
		string path;
			
		if (App.mod != null && App.mod.uniqueScenarios)
		{
			path = App.mod.folder;
			if (!Directory.Exists (path + "Scenarios/"))
			{
				return false;
			}
		}
		else if (official)
		{
			path = App.contentFolder;
		}
		else
		{
			path = App.docsFolder;
		}

		DirectoryInfo[] folders = new DirectoryInfo (path + "Scenarios/").GetDirectories ();
		foreach (DirectoryInfo folder in folders)
		{
			if (folder.Name.Substring (0, 1) != "_" && File.Exists (path + "Scenarios/" + folder.Name + "/scenario" + App.extensionScenario))
			{
				// Only the header is loaded here; the full game is loaded later by LoadAndPlay.
				Game game = new Game (folder.Name, "Scenarios/", path);
				Files.LoadHeader (game);
				if (game.gameType == App.gameTypes.MP)
				{
					MapSelection mapSelection = new MapSelection ();
					mapSelection.game = game;

					game.official = official;
					game.fileName = folder.Name;
					game.scenario.official = official;
					if (game.scenario != null)
					{
						game.scenario.official = official;
					}

					scenarios.Add (mapSelection);

					mapSelection.official = official;
					mapSelection.fileName = folder.Name;
					// Name and description come from the folder's text file for the current
					// language.
					TextObject textScenario = new TextObject (path + "Scenarios/" + folder.Name + "/text_" + App.language + ".txt");
					mapSelection.name = textScenario.Get ("scenario_name");
					mapSelection.descr = textScenario.Get ("scenario_descr");

					if (find != null && folder.Name == find)
					{
						maps = scenarios;
						// The entry was just added, so it is the last one in the list.
						SelectMap (maps.Count - 1);
						found = true;
					}
				}
			}
		}

		return found;
	}

	bool GetRandomMaps (bool official)
	{
		return GetRandomMaps (official, null);
	}

	/// <summary>
	/// Each folder under the RandomMaps root that holds a script file becomes an entry, and its
	/// script is run once while the list is built. Returns false when the root folder is missing,
	/// and true only when find names a folder, which then becomes the selection.
	/// </summary>
	bool GetRandomMaps (bool official, string find)
	{
		bool found = false;
		string path = RandomMap.GetDefaultRoot (official) + "RandomMaps/";
		if (!Directory.Exists (path))
		{
			return false;
		}

		DirectoryInfo info = new DirectoryInfo (path);
		DirectoryInfo[] folders = info.GetDirectories ();
		foreach (DirectoryInfo folder in folders)
		{
			if (File.Exists (path + folder.Name + "/script" + App.extensionRandomMap))
			{
				MapSelection mapSelection = new MapSelection ();
				RandomMap randomMap = new RandomMap ();
				randomMap.fileName = folder.Name;
				randomMap.official = official;
				mapSelection.official = official;
				mapSelection.fileName = folder.Name;
				randomMap.RunScript (true);
				TextObject textMap = new TextObject (path + folder.Name + "/text_" + App.language + ".txt");
				mapSelection.name = textMap.Get ("name");
				mapSelection.descr = textMap.Get ("descr");
				mapSelection.randomMap = randomMap;
				randomMaps.Add (mapSelection);

				if (find != null && folder.Name == find)
				{
					maps = randomMaps;
					SelectMap (maps.Count - 1);
					found = true;
				}
			}
		}

		return found;
	}

	/// <summary>
	/// Applies a selection: copies name, description and preview, wires the random map into
	/// skirmishMap, loads the preview, recounts slots and human alliances, resets slotPlayer, then
	/// seats players according to the mode.
	/// </summary>
	void SelectMap (int slot)
	{
		selectedMap = maps [slot];
		selectedSlot = slot;
		scenarioName = selectedMap.name;
		scenarioDescr = selectedMap.descr;
		mapPreview = selectedMap.preview;

		// selectedGame is skirmishMap.game in this mode, so the random map has to be set before
		// the slot counts below are read from it.
		if (skirmishMode)
		{
			skirmishMap.SetRandomMap (selectedMap.randomMap);
			skirmishMap.game.fileName = skirmishMap.randomMap.fileName;
			skirmishMap.game.scenario.skirmishMap = skirmishMap;
		}

		// A found preview is cached on the MapSelection; the empty.png fallback is not cached, so
		// it is loaded again on each selection of such a map.
		if (mapPreview == null)
		{
			string file = selectedMap.GetPath () + selectedMap.fileName + "/preview.png";
			if (File.Exists (file))
			{
				mapPreview = LoadAsset.LoadTexture (file);
				selectedMap.preview = mapPreview;
			}
			else
			{
				mapPreview = LoadAsset.LoadTexture (App.contentFolder + "Scenarios/empty.png");
			}
		}
		
		mapNameDimensions = GeneralUI.instance.tabStyle.CalcSize (new GUIContent (scenarioName));
		// Alliances 0 and 1 are not player slots; 6 alliances give 4 slots.
		maxPlayers = selectedGame.scenario.alliances.Count - 2;

		slotPlayer = new Player[4];

		maxHumanPlayers = 0;
		foreach (Alliance alliance in selectedGame.scenario.alliances)
		{
			if (alliance.control == AllianceControl.type.human)
			{
				maxHumanPlayers++;
			}
		}

		// Publishes the selection to tcpGame; for scenarios playerMax becomes the number of human
		// alliances, while for skirmish the existing playerMax is kept. Every lobby player is
		// unseated, then the host reseats itself in the first free human slot and flags settings
		// and players for broadcast.
		if (mode == App.gameTypes.TCP)
		{
			tcpGame.fileName = selectedMap.fileName;
			tcpGame.official = selectedMap.official;
			tcpGame.skirmish = skirmishMode;
			if (!skirmishMode)
			{
				tcpGame.playerMax = 0;
				foreach (Alliance alliance in selectedMap.game.scenario.alliances)
				{
					if (alliance.control == AllianceControl.type.human)
					{
						tcpGame.playerMax++;
					}
				}
			}

			foreach (Player player in tcpGame.players)
			{
				player.allianceId = -1;

			}

			if (hosting)
			{
				// Needs a free human slot; a result of -1 would index outside slotPlayer.
				currentPlayerSlot = FindFirstFreeSlot ();
				slotPlayer [currentPlayerSlot] = App.online.player;
				App.online.player.SetAlliance (selectedGame.scenario.alliances [currentPlayerSlot + 2]);
				selectedGame.scenario.players.Add (App.online.player);

				settingsChanged = true;
				playersChanged = true;
			}

			chatBox.SetGame (selectedGame);
		}
		else if (mode == App.gameTypes.hotseat)
		{
			selectedGame.scenario.players.Clear ();

			for (int i=0; i<maxPlayers; ++i)
			{
				Player player = new Player (i, selectedGame.scenario.alliances [i + 2]);
				player.name = Localisation.GetLocalText ("player") + " " + (i + 1);
				player.LoadAvatar (FindSuitableAvatar (player, selectedGame.scenario.players));
				slotPlayer [i] = player;

				selectedGame.scenario.players.Add (player);
			}
		}
		else if (mode == App.gameTypes.PBEM)
		{
			// The PBEM host seats itself in the first free human slot; a joining player is seated
			// later by ShowPBEM.
			if (hosting)
			{
				currentPlayerSlot = FindFirstFreeSlot ();
				slotPlayer [currentPlayerSlot] = App.online.player;
				App.online.player.SetAlliance (selectedGame.scenario.alliances [currentPlayerSlot + 2]);
				selectedGame.scenario.players.Add (App.online.player);
			}
		}
		

	}

	/// <summary>
	/// A single skirmish map object, built in StartSkirmish and reused for every random map
	/// selected.
	/// </summary>
	SkirmishMap skirmishMap;
	public ColourPickerPanel colourPicker;
	/// <summary>
	/// Makes the next hosting TCPUpdate send the lobby at once instead of waiting for the 10-second
	/// interval.
	/// </summary>
	public bool forceLobbyUpdate;
	/// <summary>
	/// Recomputed on every DisplaySkirmishPlayers; set when a faction without a navy sits on a
	/// naval map.
	/// </summary>
	bool incompatibleFactions;

	DateTime lastLobbyUpdate;

	/// <summary>
	/// Per-slot scroll offset of the faction picker.
	/// </summary>
	float[] scrollPosFactions = new float[4];
	/// <summary>
	/// Alliance whose faction picker is open, or null when none is.
	/// </summary>
	Alliance displayFactionOptions;

	/// <summary>
	/// Builds localised labels and the skirmish map, then assigns skirmish-capable factions to
	/// slots in list order until the alliances run out. Availability is checked as human only for
	/// the first slot (alliance index 2) and as AI for the rest; afterwards the first two slots are
	/// forced to human control.
	/// </summary>
	void StartSkirmish ()
	{
		seasonNames = new string[4]{
			Localisation.GetLocalText ("spring"),
			Localisation.GetLocalText ("summer"),
			Localisation.GetLocalText ("autumn"),
			Localisation.GetLocalText ("winter")};

		mapSizes = new string[4]{
			Localisation.GetLocalText ("size_small"),
			Localisation.GetLocalText ("size_normal"),
			Localisation.GetLocalText ("size_large"),
			Localisation.GetLocalText ("size_huge")};

		teamTooltips = new string[2]{"tooltip_team_alliances", "tooltip_unteam_alliances"};

		skirmishMap = new SkirmishMap (null);
		
		int playerNumber = 2;
		foreach (FactionType factionType in App.factionTypes)
		{
			if (factionType.skirmishPlayer != null || factionType.skirmishAI != null)
			{
				skirmishFactions.Add (factionType);

				if (factionType.IsAvailableInSkirmish (playerNumber == 2))
				{
					if (playerNumber < skirmishMap.game.scenario.alliances.Count)
					{
						SetSlotFactionType (playerNumber - 2, factionType);
						playerNumber++;
					}
				}
			}
		}

		skirmishMap.game.scenario.alliances [2].control = AllianceControl.type.human;
		skirmishMap.game.scenario.alliances [3].control = AllianceControl.type.human;

		skirmishMap.game.gameType = mode;
	}

	/// <summary>
	/// Draws team link buttons between slot pairs, then each slot in a 2 by 2 grid, then applies
	/// any removal chosen this pass. Team buttons appear only for 3 or more slots, the third only
	/// for 4.
	/// </summary>
	void DisplaySkirmishPlayers (int posX, int posY)
	{
		int x;
		int y;
		Alliance oldAlliance = null;
		int teamNumber = 1;
		if (maxPlayers > 2)
		{
			if (!teamLinks [0])
			{
				GUI.color = new Color (1, 1, 1, 0.5f);
				if (GUI.Button (new Rect (posX + 219, posY + 148, 64, 64), new GUIContent (teamNumbers [0], teamTooltips [teamLinks [0] ? 1 : 0]), teamButtonHorizontal))
				{
					teamLinks [0] = true;
				}
			}
			else if (GUI.Button (new Rect (posX + 219, posY + 148, 64, 64), new GUIContent (teamNumbers [1], teamTooltips [teamLinks [0] ? 1 : 0]), teamButtonHorizontal))
			{
				teamLinks [0] = false;
			}
			GUI.color = Color.white;
			
			if (!teamLinks [1])
			{
				GUI.color = new Color (1, 1, 1, 0.5f);
				if (GUI.Button (new Rect (posX + 219, posY + 260, 64, 64), new GUIContent (teamNumbers [0], teamTooltips [teamLinks [1] ? 1 : 0]), teamButtonDiagonal))
				{
					teamLinks [1] = true;
				}
			}
			else if (GUI.Button (new Rect (posX + 219, posY + 260, 64, 64), new GUIContent (teamNumbers [teamNumber], teamTooltips [teamLinks [1] ? 1 : 0]), teamButtonDiagonal))
			{
				teamLinks [1] = false;
			}
			GUI.color = Color.white;
		}
		
		if (maxPlayers > 3)
		{
			if (!teamLinks [2])
			{
				GUI.color = new Color (1, 1, 1, 0.5f);
				if (GUI.Button (new Rect (posX + 219, posY + 376, 64, 64), new GUIContent (teamNumbers [0], teamTooltips [teamLinks [2] ? 1 : 0]), teamButtonHorizontal))
				{
					teamLinks [2] = true;
				}
			}
			else
			{
				// The third button shows team 2 when the first pair is linked but the second is
				// not.
				if (teamLinks [0] && !teamLinks [1])
				{
					teamNumber = 2;
				}
				if (GUI.Button (new Rect (posX + 219, posY + 376, 64, 64), new GUIContent (teamNumbers [teamNumber], teamTooltips [teamLinks [2] ? 1 : 0]), teamButtonHorizontal))
				{
					teamLinks [2] = false;
				}
			}
			GUI.color = Color.white;
		}

		// Slot position: x = posX + 34 + 236 * (i % 2), y = posY + 80 + 228 * (i / 2); slot 3 sits
		// at +270, +308.
		incompatibleFactions = false;
		for (int i=0; i<maxPlayers; ++i)
		{
			x = posX + 34 + 236 * (i % 2);
			y = posY + 80 + 228 * (i / 2);
			Alliance alliance = selectedGame.scenario.alliances [i + 2];
			Player player = slotPlayer [i];
			// Faction picker open: the current flag closes it, and up to five other factions are
			// listed below it.
			if (displayFactionOptions == alliance)
			{
				GUI.DrawTexture (new Rect (x + 14, y + 16, 170, 170), emptySlot, ScaleMode.ScaleAndCrop, false, 0);
				GUI.DrawTexture (new Rect (x, y, 197, 202), avatarFrame, ScaleMode.ScaleAndCrop, true);

				if (GUI.Button (new Rect (x + 18, y + 157, 32, 23), new GUIContent (GetSlotFactionType (i).flag32, Localisation.GetLocalText ("faction_" + GetSlotFactionType (i).name)), GeneralUI.instance.emptyStyle))
				{
					displayFactionOptions = null;
				}
				if (GetSlotFactionType (i).noNavy && skirmishMap.randomMap.navalMap)
				{
					GUI.color = GeneralUI.orange;
					incompatibleFactions = true;
				}
				GUI.Label (new Rect (x + 50, y + 162, 112, 20), Localisation.GetLocalText ("faction_selected_skirmish"), GeneralUI.menuUI.hotseatPanel.nameStyle);
				GUI.color = Color.white;

				scrollPosFactions [i] = GeneralUI.scrollBarDefault.Vertical (x + 156, y + 26, 197, 130, 0, skirmishFactions.Count - 1, scrollPosFactions [i], Mathf.Min (5, skirmishFactions.Count - 1));

				// j counts drawn rows while j2 walks skirmishFactions from the scroll offset,
				// skipping the slot's current faction, so at most count - 1 rows exist; with 7
				// factions, offset 0 and the current one at index 2, rows 0 to 4 show indices 0,
				// 1, 3, 4 and 5.
				for (int j = 0, j2 = 0; j < Mathf.Min (5, skirmishFactions.Count- 1); j2++)
				{
					FactionType factionType = skirmishFactions [j2 + (int)scrollPosFactions [i]];
					if (factionType != GetSlotFactionType (i))
					{
						// An available faction is chosen on click; in hotseat the player's avatar
						// is then re-picked to suit the new faction.
						if (factionType.IsAvailableInSkirmish (alliance.control == AllianceControl.type.human))
						{
							if (GUI.Button (new Rect (x + 18, y + 27 + 26 * j, 32, 23), new GUIContent (factionType.flag32, Localisation.GetLocalText ("faction_" + factionType.name)), GeneralUI.instance.emptyStyle))
							{
								SetSlotFactionType (i, factionType);
								if (mode == App.gameTypes.hotseat)
								{
									player.LoadAvatar (FindSuitableAvatar (player, players));
								}
								displayFactionOptions = null;
							}
							if (factionType.noNavy && skirmishMap.randomMap.navalMap)
							{
								GUI.color = GeneralUI.orange;
							}
							GUI.Label (new Rect (x + 50, y + 32 + 26 * j, 112, 20), Localisation.GetLocalText ("faction_available_skirmish"), GeneralUI.menuUI.hotseatPanel.nameStyle);
							GUI.color = Color.white;
						}
						else
						{
							// An unavailable faction's flag calls GoToShop on the first skirmish
							// player or AI entry, depending on the slot's control.
							if (GUI.Button (new Rect (x + 18, y + 27 + 26 * j, 32, 23), new GUIContent (factionType.flag32, Localisation.GetLocalText ("faction_" + factionType.name)), GeneralUI.instance.emptyStyle))
							{
								if (player.alliance.control == AllianceControl.type.human)
								{
									factionType.skirmishPlayer [0].GoToShop ();
								}
								else
								{
									factionType.skirmishAI [0].GoToShop ();
								}
							}
							GUI.color = GeneralUI.red;
							GUI.Label (new Rect (x + 50, y + 32 + 26 * j, 112, 20), Localisation.GetLocalText ("faction_unavailable_skirmish"), GeneralUI.menuUI.hotseatPanel.nameStyle);
							GUI.color = Color.white;
						}
						j++;
					}
				}
			}
			else
			{
				if (player != null)
				{
					if (alliance.control == AllianceControl.type.human)
					{
						// This is a player
						
						if (player.avatar != null)
						{
							GUI.DrawTexture (new Rect (x + 14, y + 16, 170, 170), player.avatar, ScaleMode.ScaleAndCrop, false, 0);
						}
						else
						{
							GUI.DrawTexture (new Rect (x + 14, y + 16, 170, 170), emptyAvatar, ScaleMode.ScaleAndCrop, false, 0);
							if (player.avatarId != -1)
							{
								player.avatar = LoadAsset.LoadContentTexture ("Graphics/Avatars/avatar_" + player.avatarId + ".png", false, false);
							}
						}
						
						GUI.DrawTexture (new Rect (x, y, 197, 202), avatarFrame, ScaleMode.ScaleAndCrop, true);
						
						GUI.Label (new Rect (x, y + 5, 197, 20), player.name, nameShadowStyle);
						GUI.Label (new Rect (x, y + 5, 197, 20), player.name, nameStyle);
						
						if (mode == App.gameTypes.hotseat)
						{
							ChangeAvatarControls (x, y, player);
						}
					}
					else
					{
						// This is an AI player

						GUI.DrawTexture (new Rect (x + 14, y + 16, 170, 170), aiSlot, ScaleMode.ScaleAndCrop, false, 0);
						GUI.DrawTexture (new Rect (x, y, 197, 202), avatarFrame, ScaleMode.ScaleAndCrop, true);
						GUI.Label (new Rect (x, y + 5, 197, 20), Localisation.GetLocalText ("pbem_ai_slot"), nameShadowStyle);
						GUI.Label (new Rect (x, y + 5, 197, 20), Localisation.GetLocalText ("pbem_ai_slot"), nameStyle);
					}
					
					// Colour
					GUI.color = alliance.color;
					if (GUI.Button (new Rect (x + 147, y + 157, 32, 23), new GUIContent (GeneralUI.emptyString, Localisation.GetLocalText ("tooltip_select_colour")), colourButton))
					{
						colourPicker.Show (alliance, selectedGame.scenario.alliances);
					}
					GUI.color = Color.white;

					if (GUI.Button (new Rect (x + 18, y + 157, 32, 23), new GUIContent (GetSlotFactionType (i).flag32, Localisation.GetLocalText ("faction_" + GetSlotFactionType (i).name)), GeneralUI.instance.emptyStyle))
					{
						displayFactionOptions = alliance;
					}

					if (GetSlotFactionType (i).noNavy && skirmishMap.randomMap.navalMap)
					{
						GUI.color = GeneralUI.orange;
						GUI.Label (new Rect (x + 50, y + 162, 112, 20), Localisation.GetLocalText ("faction_skirmish_incompatible"), GeneralUI.menuUI.hotseatPanel.nameStyle);
						GUI.color = Color.white;
						incompatibleFactions = true;
					}

					// Remove AI or Free Slot button

					if (i > 1)
					{
						if (GUI.Button (new Rect (x + 160, y + 27, 19, 19), new GUIContent (GeneralUI.emptyString, Localisation.GetLocalText ("remove")), removeButton))
						{
							oldAlliance = alliance;
						}
					}
				}
				else if (selectedGame.scenario.alliances [i + 2].control == AllianceControl.type.human)
				{
					GUI.DrawTexture (new Rect (x + 14, y + 16, 170, 170), emptySlot, ScaleMode.ScaleAndCrop, false, 0);
					GUI.DrawTexture (new Rect (x, y, 197, 202), avatarFrame, ScaleMode.ScaleAndCrop, true);
					if (i > 1)
					{
						if (GUI.Button (new Rect (x + 160, y + 27, 19, 19), new GUIContent (GeneralUI.emptyString, Localisation.GetLocalText ("remove")), removeButton))
						{
							oldAlliance = alliance;
						}
					}

					// An empty human slot offers the local online player a move into it.
					MoveToSlotControls (x, y, App.online.player, i);
				}
				else
				{
					GUI.DrawTexture (new Rect (x + 14, y + 16, 170, 170), aiSlot, ScaleMode.ScaleAndCrop, false, 0);
					GUI.DrawTexture (new Rect (x, y, 197, 202), avatarFrame, ScaleMode.ScaleAndCrop, true);
					GUI.Label (new Rect (x, y + 5, 197, 20), Localisation.GetLocalText ("pbem_ai_slot"), nameShadowStyle);
					GUI.Label (new Rect (x, y + 5, 197, 20), Localisation.GetLocalText ("pbem_ai_slot"), nameStyle);
				}

				if (alliance.factions.Count > 0)
				{
					GUI.Button (new Rect (x + 18, y + 157, 32, 23), new GUIContent (alliance.factions [0].factionType.flag32, Localisation.GetLocalText ("faction_" + alliance.factions [0].factionType.name)), GeneralUI.instance.emptyStyle);
				}
			}
		}

		// Removal is deferred until after the loop so slots do not shift while they are being
		// drawn. Team links are cleared according to the alliance count before removal: with 6
		// alliances the third link goes, with 5 the first two.
		if (oldAlliance != null)
		{
			maxPlayers--;
			if (selectedGame.scenario.alliances.Count == 6)
			{
				teamLinks [2] = false;
			}
			else if (selectedGame.scenario.alliances.Count == 5)
			{
				teamLinks [1] = false;
				teamLinks [0] = false;
			}
			skirmishMap.RemoveAlliance (oldAlliance);
			if (mode == App.gameTypes.hotseat)
			{
				// Shifts later players, factions and slots down by one and renumbers them;
				// removing alliance 4 (slot 2) from four players moves player 3 into index 2,
				// renames it "Player 3", then drops the last entry.
				for (int i = oldAlliance.id - 1; i < selectedGame.scenario.players.Count; i++)
				{
					selectedGame.scenario.players [i - 1] = selectedGame.scenario.players [i];
					SetSlotFactionType (i - 1, GetSlotFactionType (i));
					slotPlayer [i - 1] = slotPlayer [i];
					selectedGame.scenario.players [i - 1].id = i - 1;
					selectedGame.scenario.players [i - 1].name = Localisation.GetLocalText ("player") + " " + (i);
				}
				selectedGame.scenario.players.RemoveAt (selectedGame.scenario.players.Count - 1);
			}
			oldAlliance = null;
		}

	}

	public void LaunchSkirmish ()
	{
		// Teams must be built from teamLinks before the launch reads them.
		skirmishMap.BuildTeamsFromArray (teamLinks);
		skirmishMap.Launch ();
	}

	int GetSlotCount ()
	{
		return skirmishMap.game.scenario.alliances.Count - 2;
	}

	/// <summary>
	/// Each slot's faction is the first faction of alliance slot + 2.
	/// </summary>
	FactionType GetSlotFactionType (int slot)
	{
		return skirmishMap.game.scenario.alliances [slot + 2].factions [0].factionType;
	}

	void SetSlotFactionType (int slot, FactionType factionType)
	{
		skirmishMap.game.scenario.alliances [slot + 2].factions [0].factionType = factionType;
	}

	public void SetSeed (int seed)
	{
		skirmishMap.seed = seed;
	}

	/// <summary>
	/// Returns the found slot or -1, leaving the selection unchanged on -1. SelectMap indexes maps,
	/// so maps must already point at the list that matches skirmish.
	/// </summary>
	public int FindAndSelectMap (string fileName, bool skirmish, bool official)
	{
		int slot = FindMap (fileName, skirmish, official);
		if (slot != -1)
		{
			SelectMap (slot);
		}
		return slot;
	}

	/// <summary>
	/// Skirmish entries match on the random map's file name and official flag, scenario entries on
	/// the MapSelection's own.
	/// </summary>
	public int FindMap (string fileName, bool skirmish, bool official)
	{
		if (skirmish)
		{
			for (int i=0; i<randomMaps.Count; ++i)
			{
				MapSelection mapSelection = randomMaps [i];
				if (mapSelection.randomMap.fileName == fileName && mapSelection.randomMap.official == official)
				{
					return i;
				}
			}
		}
		else
		{
			for (int i=0; i<scenarios.Count; ++i)
			{
				MapSelection mapSelection = scenarios [i];
				if (mapSelection.fileName == fileName && mapSelection.official == official)
				{
					return i;
				}
			}
		}
		
		return -1;
	}

	/// <summary>
	/// Host-side flag that makes the next TCPUpdate broadcast settings.
	/// </summary>
	bool settingsChanged;
	/// <summary>
	/// Incoming buffers stored by TCPSetSettings and TCPSetPlayers and consumed in TCPUpdate; a new
	/// buffer is dropped while the previous one is still pending.
	/// </summary>
	byte[] settingsBytes;
	byte[] playerBytes;

	#region TCP
	/// <summary>
	/// When set, TCPUpdate launches on the next update while the panel is visible.
	/// </summary>
	public bool launch;

	int FindFirstFreeSlot ()
	{
		for (int i = 0; i < maxPlayers; ++i)
		{
			if (slotPlayer [i] == null && selectedGame.scenario.alliances [i + 2].control == AllianceControl.type.human)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Returns 0 for alliances below 2. Otherwise picks the first commander type serving any
	/// faction of the player's alliance that no other player uses. Failing that, it tries ids 0 to
	/// 9, returning i at once if the list is empty or as soon as another player's avatarId differs
	/// from i, and 0 if none qualifies.
	/// </summary>
	int FindSuitableAvatar (Player player, List<Player> allPlayers)
	{
		if (player.allianceId < 2)
		{
			return 0;
		}

		foreach (CommanderType commanderType in App.commanderTypes)
		{
			foreach (FactionType factionType in commanderType.factionTypes)
			{
				foreach (Faction faction in player.alliance.factions)
				{
					if (factionType.id == faction.factionType.id)
					{
						bool found = true;
						foreach (Player otherPlayer in allPlayers)
						{
							if (otherPlayer != player && otherPlayer.avatarId == commanderType.id)
							{
								found = false;
								break;
							}
						}
						if (found)
						{
							return commanderType.id;
						}
					}
				}
			}
		}

		for (int i=0; i<10; ++i)
		{
			if (allPlayers.Count == 0)
			{
				return i;
			}
			foreach (Player otherPlayer in allPlayers)
			{
				if (otherPlayer != player && otherPlayer.avatarId != i)
				{
					return i;
				}
			}
		}

		return 0;
	}

	/// <summary>
	/// Slot and alliance id differ by a fixed offset of 2; slot 0 is alliance 2.
	/// </summary>
	int GetPlayerSlotAllianceId (int slot)
	{
		return slot + 2;
	}

	int GetAllianceIdPlayerSlot (int allianceId)
	{
		return allianceId - 2;
	}

	/// <summary>
	/// Depends on skirmishMode, so every use of selectedGame follows the current mode.
	/// </summary>
	public Game selectedGame
	{
		get
		{
			if (skirmishMode)
			{
				return skirmishMap.game;
			}
			return selectedMap.game;
		}
	}

	public List<Player> players
	{
		get
		{
			return selectedGame.scenario.players;
		}
	}

	public void SetSlotPlayer (int slot, Player player)
	{
		slotPlayer [slot] = player;
	}

	/// <summary>
	/// Defers showing: TCPUpdate calls Show on a later update once makeVisible is set and the panel
	/// is hidden.
	/// </summary>
	public void PrepareShow (bool hosting, TCPGame tcpGame)
	{
		Debug.Log (hosting);
		this.hosting = hosting;
		this.tcpGame = tcpGame;
		makeVisible = true;
	}
	
	/// <summary>
	/// The host registers the game, joins it, marks itself ready and copies Settings into tcpGame.
	/// A client adopts the joined game, switches to its mode, resets both tabs and starts not
	/// ready.
	/// </summary>
	public void ShowTCP (TCPGame tcpGame)
	{
		password = GeneralUI.emptyString;

		if (hosting)
		{
			this.tcpGame = tcpGame;
			tcpGame.exists = true;
			tcpGame.players.Add (App.online.player);
			App.online.player.tcp.ready = true;
			tcpGame.difficulty = Settings.scenarioDifficulty;
			tcpGame.quickExperience = Settings.quickExperience;
			tcpGame.combatRandomising = Settings.combatRandomising;
			if (selectedGame.scenario.allowFreeDeployment)
			{
				tcpGame.useFreeDeployment = Settings.useFreeDeployment;
			}
		}
		else
		{
			this.tcpGame = tcpGame = App.tcpip.joinedTcpGame;
			SetSkirmishMode (tcpGame.skirmish);
			tab2 = tabs.preview;
			tab1 = tabs.players;

			App.online.player.tcp.ready = false;
		}
	}

	public void SetTCPGame (TCPGame tcpGame)
	{
		this.tcpGame = tcpGame;
	}
	
	public void TCPSetSettings (byte[] data)
	{
		if (settingsBytes == null)
		{
			settingsBytes = data;
		}
	}
	
	public void TCPSetPlayers (byte[] data)
	{
		if (playerBytes == null)
		{
			playerBytes = data;
		}
	}
	
	/// <summary>
	/// Adds the player only while the lobby is below playerMax, unseated and without duplicates;
	/// the serialized player list is returned either way.
	/// </summary>
	public TCPData AddPlayer (Player player)
	{
		if (tcpGame.players.Count < tcpGame.playerMax)
		{
			player.allianceId = -1;
			
			if (!tcpGame.players.Contains (player))
			{
				tcpGame.players.Add (player);
			}

			GetPlayerAvatarId (player);
		}
		return tcpGame.TCPGetPlayers ();
	}

	void GetPlayerAvatarId (Player player)
	{
		// The avatar comes from custom data stored under the key "avatar", defaulting to "0";
		// int.Parse throws on text that is not a number.
		int avatarId = int.Parse (PBEMFunctions.GetCustomData (player.name, "avatar", "0"));
		player.avatarId = avatarId;
	}
	
	/// <summary>
	/// Frees the player's slot before dropping it from the lobby.
	/// </summary>
	public TCPData RemovePlayer (Player player)
	{
		if (tcpGame.players.Contains (player))
		{
			if (player.allianceId != -1)
			{
				slotPlayer [player.allianceId - 2] = null;
			}
			tcpGame.players.Remove (player);
		}
		return tcpGame.TCPGetPlayers ();
	}
	
	/// <summary>
	/// Fails without changes if the target slot is taken; otherwise frees the player's previous
	/// slot and seats the player, alliance id being slot + 2.
	/// </summary>
	public bool AssignSlot (Player player, int slot)
	{
		if (slotPlayer [slot ] == null)
		{
			if (player.allianceId != -1)
			{
				slotPlayer [player.allianceId - 2 ] = null;
			}
			slotPlayer [slot] = player;
			player.allianceId = slot + 2;
			player.alliance = selectedGame.scenario.GetAllianceById (player.allianceId);
			return true;
		}
		else
		{
			return false;
		}
	}
	
	/// <summary>
	/// Runs in order: pending settings, pending players, then, while visible, launch, chat and host
	/// broadcasts, or a deferred Show when hidden.
	/// </summary>
	void TCPUpdate ()
	{
		if (settingsBytes != null)
		{
			if (hosting)
			{
				Debug.Log ("ERROR: HOST RECEIVED SETTINGS");
			}
			// The old file and official flag are kept so a map change can be detected after the
			// update.
			string fileName = tcpGame.fileName;
			bool official = tcpGame.official;
			// When the update reports a change, the local player is reset to not ready.
			if (tcpGame.UpdateFromData (settingsBytes))
			{
				App.online.player.tcp.ready = false;
			}

			difficulty = tcpGame.difficulty;
			combatRandomising = tcpGame.combatRandomising;
			quickExperience = tcpGame.quickExperience;
			useFreeDeployment = tcpGame.useFreeDeployment;

			if (fileName != tcpGame.fileName || official != tcpGame.official)
			{
				FindAndSelectMap (tcpGame.fileName, tcpGame.skirmish, tcpGame.official);
			}
			if (!tcpGame.exists)
			{
				foreach (Player player in tcpGame.players)
				{
					player.allianceId = -1;
				}
			}
			settingsBytes = null;
		}

		if (playerBytes != null)
		{
			Debug.Log (tcpGame.fileName + " " + tcpGame.skirmish + " " + tcpGame.official);
			// Player data is applied only when the lobby's map exists locally; otherwise the
			// buffer is discarded.
			tcpGame.exists = FindMap (tcpGame.fileName, tcpGame.skirmish, tcpGame.official) != -1;

			if (tcpGame.exists)
			{
				Debug.Log ("found");
				tcpGame.UpdatePlayersFromData (playerBytes);
				bool error = false;
				foreach (Player player in tcpGame.players)
				{
					Debug.Log (player.name + " " + player.allianceId + " " + slotPlayer.Length);
					// Accepts unseated players (-1) or alliance ids that fit slotPlayer; with four
					// slots, ids 2 to 5 pass. Any other id unseats everyone, resets the slots and
					// stops processing.
					if (player.allianceId == -1 || (player.allianceId >= 2 && player.allianceId - 2 < slotPlayer.Length))
					{
						if (player.allianceId != -1)
						{
							slotPlayer [player.allianceId - 2] = player;
						}
					}
					else
					{
						error = true;
						Debug.Log ("ERROR ASSINGING PLAYERS TO SLOTS");
						foreach (Player player2 in tcpGame.players)
						{
							player2.allianceId = -1;
						}
						slotPlayer = new Player[maxPlayers];
						currentPlayerSlot = -1;
						break;
					}
					// Tracks the local player's slot from the received seating.
					if (player == App.online.player)
					{
						currentPlayerSlot = player.allianceId - 2;
					}
				}
			}
			else
			{
				Debug.Log ("IGNORING");
			}
			playerBytes = null;
		}

		if (visible)
		{
			if (launch)
			{
				Launch ();
			}

			if (updateChat)
			{
				updateChat = false;
				chatBox.UpdateChat ();
			}

			// The host diffs the local settings against tcpGame; each broadcast of settings or
			// players resets every player to not ready.
			if (hosting)
			{
				if (difficulty != tcpGame.difficulty)
				{
					tcpGame.difficulty = difficulty;
					settingsChanged = true;
				}
				if (combatRandomising != tcpGame.combatRandomising)
				{
					tcpGame.combatRandomising = combatRandomising;
					settingsChanged = true;
				}
				if (quickExperience != tcpGame.quickExperience)
				{
					tcpGame.quickExperience = quickExperience;
					settingsChanged = true;
				}
				if (useFreeDeployment != tcpGame.useFreeDeployment)
				{
					tcpGame.useFreeDeployment = useFreeDeployment;
					settingsChanged = true;
				}
				if (settingsChanged)
				{
					settingsChanged = false;
					App.tcpip.SetAllPlayersReady (false);
					App.tcpip.SendParticipants (tcpGame.TCPGetSettings ());
				}

				if (playersChanged)
				{
					playersChanged = false;
					App.tcpip.SetAllPlayersReady (false);
					App.tcpip.SendParticipants (tcpGame.TCPGetPlayers ());
				}

				// The lobby entry is resent at least every 10 seconds, or at once when forced.
				if (forceLobbyUpdate || (DateTime.Now - lastLobbyUpdate).TotalSeconds > 10)
				{
					lastLobbyUpdate = DateTime.Now;
					forceLobbyUpdate = false;
					App.tcpip.SendLobby (tcpGame.TCPGetSettings ());
				}
			}
		}
		else if (makeVisible)
		{
			makeVisible = false;
			Show (hosting, tcpGame);
		}
	}
	
	TCPGame tcpGame;
	
	public bool updateChat;

	ChatBox chatBox;

	/// <summary>
	/// The host can launch only when the lobby is full and everyone is ready; otherwise an inert
	/// button shows why, in orange or red. A client must pick a slot first, after which the button
	/// toggles ready and sends the host one byte, 1 or 0.
	/// </summary>
	void LaunchButtonTCP ()
	{
		if (hosting)
		{
			if (tcpGame.players.Count == tcpGame.playerMax)
			{
				if (App.tcpip.AreAllPlayersReady ())
				{
					if (GUI.Button (new Rect (posX + 761, posY + 694, 228, 40), Localisation.GetLocalText ("launch"), GeneralUI.instance.mainButton))
					{
						SoundPlayer.Play (SoundPlayer.enums.buttonMain);
						Launch ();
					}
				}
				else
				{
					GUI.contentColor = GeneralUI.orange;
					GUI.Button (new Rect (posX + 761, posY + 694, 228, 40), new GUIContent (Localisation.GetLocalText ("launch"), "tooltip_tcp_not_all_ready"), GeneralUI.instance.mainButton);
					GUI.contentColor = Color.white;
				}
			}
			else
			{
				GUI.contentColor = GeneralUI.red;
				GUI.Button (new Rect (posX + 761, posY + 694, 228, 40), new GUIContent (Localisation.GetLocalText ("launch"), "tooltip_tcp_not_enough_players"), GeneralUI.instance.mainButton);
				GUI.contentColor = Color.white;
			}
		}
		else
		{
			if (App.online.player.allianceId == -1)
			{
				GUI.contentColor = GeneralUI.orange;
				GUI.Button (new Rect (posX + 761, posY + 694, 228, 40), new GUIContent (Localisation.GetLocalText ("not_ready"), "tooltip_tcp_choose_slot"), GeneralUI.instance.mainButton);
			}
			else
			{
				if (App.online.player.tcp.ready)
				{
					GUI.contentColor = GeneralUI.green;
				}

				if (GUI.Button (new Rect (posX + 761, posY + 694, 228, 40), new GUIContent (Localisation.GetLocalText ("ready"), "tooltip_tcp_ready"), GeneralUI.instance.mainButton))
				{
					SoundPlayer.Play (SoundPlayer.enums.buttonMain);
					App.online.player.tcp.ready = !App.online.player.tcp.ready;
					TCPData data = new TCPData ();
					data.content = TCPData.contents.ready;
					data.data = new byte[1]{(byte)(App.online.player.tcp.ready ? 1 : 0)};
					App.tcpip.SendHost (data);
				}
			}
			GUI.contentColor = Color.white;
		}
	}
	
	void CancelButtonTCP ()
	{
		if (GUI.Button (new Rect (posX + 21, posY + 694, 228, 40), Localisation.GetLocalText ("cancel"), GeneralUI.instance.mainButton))
		{
			// Only the host clears the hosting flag; every player then disconnects.
			if (hosting)
			{
				App.tcpip.hosting = false;
			}
			App.tcpip.DisconnectHost ();
			Hide ();

			SoundPlayer.Play (SoundPlayer.enums.buttonMain);
		}
	}
	#endregion

	#region PBEM
	void ShowPBEM (PbemGame pbemGame)
	{
		this.pbemGame = pbemGame;

		// When joining, the screen copies the challenge: mode, map size and date, then map, seats
		// and, for skirmish, each player's faction and colour indexed by player id minus 2.
		if (!hosting)
		{
			SetSkirmishMode (pbemGame.skirmish);
			if (skirmishMode)
			{
				skirmishMap.SetSize (pbemGame.mapSize);
				skirmishMap.date = pbemGame.mapDate;
				year = skirmishMap.date.year;
				// Month divided by 3 gives the season index; month 7 gives 2 and month 1 gives 0.
				season = skirmishMap.date.month / 3;
			}

			FindAndSelectMap (pbemGame.fileName, pbemGame.skirmish, pbemGame.official);

			selectedGame.scenario.players.Clear ();
			for (int i=0; i<pbemGame.players.Count; ++i)
			{
				Player player = pbemGame.players [i];
				selectedGame.scenario.players.Add (player);
				player.LoadAvatar ();
				Debug.Log (player.name);
				slotPlayer [player.allianceId - 2] = player;
				player.SetAlliance (selectedGame.scenario.alliances [player.allianceId]);
				if (skirmishMode)
				{
					selectedGame.scenario.alliances [player.allianceId].factions [0].factionType = pbemGame.playerFactions [player.id - 2];
					selectedGame.scenario.alliances [player.allianceId].color = pbemGame.playerColors [player.id - 2];
				}
			}

			// The local player takes the invited slot if there is one, otherwise the first free
			// human slot.
			if (pbemGame.invited != -1)
			{
				currentPlayerSlot = pbemGame.invited;
			}
			else
			{
				currentPlayerSlot = FindFirstFreeSlot ();
			}

			selectedGame.scenario.players.Add (App.online.player);
			slotPlayer [currentPlayerSlot] = App.online.player;
			App.online.player.SetAlliance (selectedGame.scenario.alliances [currentPlayerSlot + 2]);

			selectedGame.combatRandomising = pbemGame.combatRandomising;
			selectedGame.quickExperience = pbemGame.quickExperience;
			selectedGame.useFreeDeployment = pbemGame.useFreeDeployment;
		}
	}

	/// <summary>
	/// The host hides the panel, opens the challenges tab and posts the challenge on a background
	/// thread, passing the skirmish map only in skirmish mode. A joining player must enter a
	/// password for a private challenge; otherwise acceptance runs on a background thread and the
	/// PBEM panel opens on matches when the challenge's player count equals playerMax.
	/// </summary>
	void LaunchButtonPBEM ()
	{
		if (hosting)
		{
			if (GUI.Button (new Rect (posX + 761, posY + 694, 228, 40), new GUIContent (Localisation.GetLocalText ("confirm"), "tooltip_confirm_challenge"), GeneralUI.instance.mainButton))
			{
				SoundPlayer.Play (SoundPlayer.enums.buttonMain);
				Hide ();
				GeneralUI.menuUI.pbemPanel.Show (PbemPanel.tabs.challenges, false);

				// The player's id is set to its alliance id before the challenge data is built.
				App.online.player.id = App.online.player.allianceId;

				SkirmishMap passSkirmishMap = null;
				if (skirmishMode)
				{
					passSkirmishMap = skirmishMap;
					passSkirmishMap.date = new Date (1f, season * 3 + 1, year);
				}

				new Thread (new ThreadStart (() =>
				{
					PBEMFunctions.IssueChallenge (selectedMap.fileName, password, selectedGame, maxHumanPlayers, selectedGame.scenario.alliances.Count, App.online.player.allianceId, selectedGame.scenario.players, slotPlayer, selectedMap.official, passSkirmishMap);
				})).Start ();
			}
		}
		else if (GUI.Button (new Rect (posX + 761, posY + 694, 228, 40), new GUIContent (Localisation.GetLocalText ("confirm"), "tooltip_confirm_join"), GeneralUI.instance.mainButton))
		{
			SoundPlayer.Play (SoundPlayer.enums.buttonMain);

			if (pbemGame.password && password == GeneralUI.emptyString)
			{
				GeneralUI.popupDialog.Show ("private_challenge_title", "private_challenge_text", "icon_chat");
			}
			else
			{
				Hide ();

				App.online.player.id = App.online.player.allianceId;

				new Thread (new ThreadStart (() =>
				{
					PBEMFunctions.AcceptChallenge (pbemGame.challengeId, password, pbemGame.miscDataCRC, App.online.player.allianceId, slotPlayer, selectedGame, pbemGame);
				})).Start ();

				if (pbemGame.players.Count == pbemGame.playerMax)
				{
					GeneralUI.menuUI.pbemPanel.Show (PbemPanel.tabs.matches, false);
				}
				else
				{
					GeneralUI.menuUI.pbemPanel.Show (false);
				}
			}
		}
	}

	/// <summary>
	/// Cancelling returns to the PBEM panel.
	/// </summary>
	void CancelButtonPBEM ()
	{
		if (GUI.Button (new Rect (posX + 21, posY + 694, 228, 40), Localisation.GetLocalText ("cancel"), GeneralUI.instance.mainButton))
		{
			SoundPlayer.Play (SoundPlayer.enums.buttonMain);
			Hide ();
			GeneralUI.menuUI.pbemPanel.Show ();
		}
	}
	#endregion
	
	/// <summary>
	/// Draws an open slot with a large invisible button over it. For the host a click swaps seats:
	/// the slot's occupant, if any, takes the player's current alliance and slot, the player takes
	/// this one, and in skirmish the old slot's faction and colour move with the player. A TCP
	/// client only asks the host for the slot.
	/// </summary>
	void MoveToSlotControls (int x, int y, Player player, int slot)
	{
		GUI.Label (new Rect (x, y + 5, 197, 20), Localisation.GetLocalText ("pbem_open_slot"), nameShadowStyle);
		GUI.Label (new Rect (x, y + 5, 197, 20), Localisation.GetLocalText ("pbem_open_slot"), nameStyle);
		
		if (GUI.Button (new Rect (x, y + 20, 197, 182), new GUIContent (GeneralUI.emptyString, "tooltip_move_slot"), blankStyle))
		{
			if (hosting)
			{
				Player replacement = slotPlayer [slot];

				if (replacement != null)
				{
					replacement.SetAlliance (player.alliance);
				}
				// This writes before currentPlayerSlot is updated below, so it still names the
				// player's old slot.
				slotPlayer [currentPlayerSlot] = replacement;

				slotPlayer [slot] = player;
				player.allianceId = slot + 2;
				player.alliance = selectedGame.scenario.GetAllianceById (player.allianceId);

				if (skirmishMode)
				{
					Color aiColour = Color.white;
					if (replacement != null)
					{
						aiColour = replacement.alliance.color;
					}
					SetSlotFactionType (slot, GetSlotFactionType (currentPlayerSlot));
					selectedGame.scenario.alliances [slot + 2].color = selectedGame.scenario.alliances [currentPlayerSlot + 2].color;
				}

				currentPlayerSlot = slot;

				if (mode == App.gameTypes.TCP)
				{
					App.tcpip.SendParticipants (tcpGame.TCPGetPlayers ());
				}
			}
			else if (mode == App.gameTypes.TCP)
			{
				App.tcpip.RequestPlayerSlot (slot);
			}
		}
	}

	private void DisplayChat ()
	{
		chatBox.Display ();
		// Input is cut to 256 characters and sent to everyone on Enter or keypad Enter, then
		// cleared.
		chatText = GUI.TextField (new Rect (posX + 34, posY + 511, 467, 20), chatText, GeneralUI.instance.editStyle);
		if (chatText.Length > 256)
		{
			chatText = chatText.Substring (0, 256);
		}

		if (chatText != string.Empty)
		{
			if (Event.current.keyCode == KeyCode.KeypadEnter || Event.current.keyCode == KeyCode.Return)
			{
				App.tcpip.chatGame.Add (App.online.player, chatText, "#all");
				chatText = string.Empty;
			}
		}
	}

	/// <summary>
	/// The host tells participants to launch; every player then clears ready and the scenario takes
	/// a copy of the lobby's player list and the settings.
	/// </summary>
	private void TCPLaunch ()
	{
		if (hosting)
		{
			Debug.Log ("host launched");
			TCPData tcpData = new TCPData ();
			tcpData.content = TCPData.contents.launch;
			App.tcpip.SendHost (tcpData);
		}

		foreach (Player player in tcpGame.players)
		{
			player.tcp.ready = false;
		}
		selectedGame.scenario.players = new List<Player> (tcpGame.players);
		selectedGame.difficulty = difficulty;
		selectedGame.quickExperience = quickExperience;
		selectedGame.combatRandomising = combatRandomising;
		if (selectedGame.scenario.allowFreeDeployment)
		{
			selectedGame.useFreeDeployment = useFreeDeployment;
		}
	}

	/// <summary>
	/// Same grid as the skirmish slots, with colour and faction buttons that only show values. A
	/// TCP lobby whose map is missing locally draws no slots.
	/// </summary>
	private void DisplayScenarioPlayers (int posX, int posY)
	{
		if (mode == App.gameTypes.TCP && !tcpGame.exists)
		{
			return;
		}

		for (int i=0; i<maxPlayers; ++i)
		{
			int x = posX + 34 + 236 * (i % 2);
			int y = posY + 80 + 228 * (i / 2);
			Alliance alliance = selectedGame.scenario.alliances [i + 2];
			Player player = slotPlayer [i];
			if (player != null)
			{
				if (alliance.control == AllianceControl.type.human)
				{
					// This is a player

					if (player.avatar != null)
					{
						GUI.DrawTexture (new Rect (x + 14, y + 16, 170, 170), player.avatar, ScaleMode.ScaleAndCrop, false, 0);
					}
					else
					{
						GUI.DrawTexture (new Rect (x + 14, y + 16, 170, 170), emptyAvatar, ScaleMode.ScaleAndCrop, false, 0);
						if (player.avatarId != -1)
						{
							player.avatar = LoadAsset.LoadContentTexture ("Graphics/Avatars/avatar_" + player.avatarId + ".png", false, false);
						}
					}
	
					GUI.DrawTexture (new Rect (x, y, 197, 202), avatarFrame, ScaleMode.ScaleAndCrop, true);
					
					GUI.Label (new Rect (x, y + 5, 197, 20), player.name, nameShadowStyle);
					GUI.Label (new Rect (x, y + 5, 197, 20), player.name, nameStyle);
					
					if (mode == App.gameTypes.hotseat)
					{
						ChangeAvatarControls (x, y, player);
					}
				}
				else
				{
					// This is an AI player

					GUI.DrawTexture (new Rect (x + 14, y + 16, 170, 170), aiSlot, ScaleMode.ScaleAndCrop, false, 0);
					GUI.DrawTexture (new Rect (x, y, 197, 202), avatarFrame, ScaleMode.ScaleAndCrop, true);
					GUI.Label (new Rect (x, y + 5, 197, 20), Localisation.GetLocalText ("pbem_ai_slot"), nameShadowStyle);
					GUI.Label (new Rect (x, y + 5, 197, 20), Localisation.GetLocalText ("pbem_ai_slot"), nameStyle);
				}
			}
			else if (selectedGame.scenario.alliances [i + 2].control == AllianceControl.type.human)
			{
				GUI.DrawTexture (new Rect (x + 14, y + 16, 170, 170), emptySlot, ScaleMode.ScaleAndCrop, false, 0);
				GUI.DrawTexture (new Rect (x, y, 197, 202), avatarFrame, ScaleMode.ScaleAndCrop, true);
				GUI.Label (new Rect (x, y + 5, 197, 20), Localisation.GetLocalText ("pbem_open_slot"), nameShadowStyle);
				GUI.Label (new Rect (x, y + 5, 197, 20), Localisation.GetLocalText ("pbem_open_slot"), nameStyle);

				MoveToSlotControls (x, y, App.online.player, i);
			}
			else
			{
				GUI.DrawTexture (new Rect (x + 14, y + 16, 170, 170), aiSlot, ScaleMode.ScaleAndCrop, false, 0);
				GUI.DrawTexture (new Rect (x, y, 197, 202), avatarFrame, ScaleMode.ScaleAndCrop, true);
				GUI.Label (new Rect (x, y + 5, 197, 20), Localisation.GetLocalText ("pbem_ai_slot"), nameShadowStyle);
				GUI.Label (new Rect (x, y + 5, 197, 20), Localisation.GetLocalText ("pbem_ai_slot"), nameStyle);
			}

			// Colour
			GUI.color = alliance.color;
			GUI.Button (new Rect (x + 147, y + 157, 32, 23), new GUIContent (GeneralUI.emptyString, Localisation.GetLocalText ("tooltip_select_colour")), colourButton);
			GUI.color = Color.white;

			if (alliance.factions.Count > 0)
			{
				GUI.Button (new Rect (x + 18, y + 157, 32, 23), new GUIContent (alliance.factions [0].factionType.flag32, Localisation.GetLocalText ("faction_" + alliance.factions [0].factionType.name)), GeneralUI.instance.emptyStyle);
			}
		}
	}

	string[] seasonNames;
	string[] mapSizes;
	string[] teamTooltips;

	/// <summary>
	/// The host edits the selected game and copies the results into the local fields that TCPUpdate
	/// broadcasts; free deployment also goes into Settings. A PBEM joiner sees the challenge's
	/// values through controls whose results are discarded, plus a password field only for private
	/// challenges.
	/// </summary>
	private void DisplayScenarioSettings ()
	{
		GUI.Label (new Rect (posX + 267, posY + 625, 200, 18), Localisation.GetLocalText ("scenario_difficulty") + ":", GeneralUI.instance.paperText);

		if (hosting)
		{
			selectedGame.difficulty = (byte)GUI.Toolbar (new Rect (posX + 267, posY + 640, 220, 60), selectedGame.difficulty, GeneralUI.menuUI.singleplayerPanel.scenarioPanel.difficultyNumbers, GeneralUI.instance.paperRadioButton);

			selectedGame.quickExperience = GUI.Toggle (new Rect (posX + 50, posY + 600, 200, 25), selectedGame.quickExperience, Localisation.GetLocalText ("quick_experience"), GeneralUI.instance.paperCheckBox);
			
			selectedGame.combatRandomising = GUI.Toggle (new Rect (posX + 50, posY + 575, 200, 25), selectedGame.combatRandomising, Localisation.GetLocalText ("combat_randomising"), GeneralUI.instance.paperCheckBox);

			difficulty = (byte)selectedGame.difficulty;
			quickExperience = selectedGame.quickExperience;
			combatRandomising = selectedGame.combatRandomising;

			if (selectedGame.scenario.allowFreeDeployment)
			{
				Settings.useFreeDeployment = GUI.Toggle (new Rect (posX + 50, posY + 625, 200, 25), Settings.useFreeDeployment, new GUIContent (Localisation.GetLocalText ("free_deployment"), "tooltip_free_deployment"), GeneralUI.instance.paperCheckBox);

				selectedGame.useFreeDeployment = Settings.useFreeDeployment;
				useFreeDeployment = Settings.useFreeDeployment;
			}

			GUI.Label (new Rect (posX + 267, posY + 575, 100, 18), Localisation.GetLocalText ("pbem_password") + ":", GeneralUI.instance.paperText);
			
			password = GUI.TextField (new Rect (posX + 367, posY + 575, 120, 20), password, GeneralUI.instance.editStyle);
		}
		else if (pbemGame != null)
		{
			GUI.Toolbar (new Rect (posX + 267, posY + 640, 220, 60), (int)pbemGame.difficulty, GeneralUI.menuUI.singleplayerPanel.scenarioPanel.difficultyNumbers, GeneralUI.instance.paperRadioButton);
			
			GUI.Toggle (new Rect (posX + 50, posY + 600, 200, 25), pbemGame.quickExperience, Localisation.GetLocalText ("quick_experience"), GeneralUI.instance.paperCheckBox);
			
			GUI.Toggle (new Rect (posX + 50, posY + 575, 200, 25), pbemGame.combatRandomising, Localisation.GetLocalText ("combat_randomising"), GeneralUI.instance.paperCheckBox);
			
			if (selectedGame.scenario.allowFreeDeployment)
			{
				GUI.Toggle (new Rect (posX + 50, posY + 625, 200, 25), pbemGame.useFreeDeployment, new GUIContent (Localisation.GetLocalText ("free_deployment"), "tooltip_free_deployment"), GeneralUI.instance.paperCheckBox);

			}

			if (pbemGame.password)
			{
				GUI.Label (new Rect (posX + 267, posY + 575, 100, 18), Localisation.GetLocalText ("pbem_password") + ":", GeneralUI.instance.paperText);
				
				password = GUI.TextField (new Rect (posX + 367, posY + 575, 120, 20), password, GeneralUI.instance.editStyle);
			}
		}
	}

	/// <summary>
	/// Skirmish settings write straight into Settings, which Hide saves and LaunchButtonHotseat
	/// reads; non-hosts see the same values through controls whose results are discarded.
	/// </summary>
	private void DisplaySkirmishSettings ()
	{
		GUI.DrawTextureWithTexCoords (new Rect (posX + 30, posY + 534, 475, 145), GeneralUI.menuUI.singleplayerPanel.scenarioPanel.gameSetup, new Rect (15f / 512, 81f / 760, 475f / 1012, 145f / 760));
		GUI.Label (new Rect (posX + 35, posY + 545, 457, 30), Localisation.GetLocalText ("scenario_settings"), GeneralUI.menuUI.singleplayerPanel.scenarioPanel.settingsTitle);

		if (hosting)
		{
			Settings.combatRandomising = GUI.Toggle (new Rect (posX + 50, posY + 573, 200, 18), Settings.combatRandomising, Localisation.GetLocalText ("combat_randomising"), GeneralUI.instance.paperCheckBox);
			
			Settings.quickExperience = GUI.Toggle (new Rect (posX + 50, posY + 596, 200, 18), Settings.quickExperience, Localisation.GetLocalText ("quick_experience"), GeneralUI.instance.paperCheckBox);

			GUI.Label (new Rect (posX + 50, posY + 621, 200, 30), Localisation.GetLocalText ("year") + ":", GeneralUI.instance.paperText);
			GUI.Label (new Rect (posX + 136, posY + 621, 94, 14), year.ToString (), GeneralUI.instance.paperTextMiddle);
			if (year == minYear)
			{
				GUI.color = new Color (1f, 1f, 1f, 0.5f);
			}
			if (GUI.Button (new Rect (posX + 120, posY + 621, 14, 14), GeneralUI.emptyString, GeneralUI.instance.paperButtonPrev))
			{
				// Year is kept between 1939 and 1946, with each button faded at its limit.
				year = Mathf.Max (year - 1, minYear);
			}
			GUI.color = Color.white;

			if (year == maxYear)
			{
				GUI.color = new Color (1f, 1f, 1f, 0.5f);
			}
			if (GUI.Button (new Rect (posX + 230, posY + 621, 14, 14), GeneralUI.emptyString, GeneralUI.instance.paperButtonNext))
			{
				year = Mathf.Min (year + 1, maxYear);
			}
			GUI.color = Color.white;

			GUI.Label (new Rect (posX + 50, posY + 644, 200, 30), Localisation.GetLocalText ("season") + ":", GeneralUI.instance.paperText);
			GUI.Label (new Rect (posX + 136, posY + 644, 94, 14), seasonNames [season], GeneralUI.instance.paperTextMiddle);
			if (GUI.Button (new Rect (posX + 120, posY + 644, 14, 14), GeneralUI.emptyString, GeneralUI.instance.paperButtonPrev))
			{
				// Adding 3 modulo 4 steps back with wraparound: season 0 goes to 3.
				season = (season + 3) % 4;
			}

			if (GUI.Button (new Rect (posX + 230, posY + 644, 14, 14), GeneralUI.emptyString, GeneralUI.instance.paperButtonNext))
			{
				season = (season + 1) % 4;
			}
			
			GUI.Label (new Rect (posX + 267, posY + 575, 200, 30), Localisation.GetLocalText ("editor_turn_limit") + ":", GeneralUI.instance.paperText);
			GUI.Label (new Rect (posX + 267, posY + 598, 200, 30), Localisation.GetLocalText ("resource_0") + ":", GeneralUI.instance.paperText);
			GUI.Label (new Rect (posX + 267, posY + 621, 100, 80), Localisation.GetLocalText ("map_size") + ":", GeneralUI.instance.paperText);

			int mapSize = skirmishMap.GetSize ();
			GUI.Label (new Rect (posX + 391, posY + 621, 86, 14), mapSizes [mapSize], GeneralUI.instance.paperTextMiddle);
			// Size buttons act only within the four named sizes; at either end they are drawn
			// faded and do nothing.
			if (mapSize > 0)
			{
				if (GUI.Button (new Rect (posX + 377, posY + 621, 14, 14), GeneralUI.emptyString, GeneralUI.instance.paperButtonPrev))
				{
					skirmishMap.SetSize (mapSize - 1);
				}
			}
			else
			{
				GUI.color = new Color (1f, 1f, 1f, 0.5f);
				GUI.Button (new Rect (posX + 377, posY + 621, 14, 14), GeneralUI.emptyString, GeneralUI.instance.paperButtonPrev);
				GUI.color = Color.white;
			}

			if (mapSize < mapSizes.Length - 1)
			{
				if (GUI.Button (new Rect (posX + 477, posY + 621, 14, 14), GeneralUI.emptyString, GeneralUI.instance.paperButtonNext))
				{
					skirmishMap.SetSize (mapSize + 1);
				}
			}
			else
			{
				GUI.color = new Color (1f, 1f, 1f, 0.5f);
				GUI.Button (new Rect (posX + 477, posY + 621, 14, 14), GeneralUI.emptyString, GeneralUI.instance.paperButtonNext);
				GUI.color = Color.white;
			}

			GUI.Label (new Rect (posX + 267, posY + 644, 200, 18), Localisation.GetLocalText ("difficulty") + ":", GeneralUI.instance.paperText);
			GUI.Label (new Rect (posX + 391, posY + 644, 86, 14), GeneralUI.menuUI.singleplayerPanel.scenarioPanel.difficultyNumbers [Settings.scenarioDifficulty], GeneralUI.instance.paperTextMiddle);
			if (Settings.scenarioDifficulty == 0)
			{
				GUI.color = new Color (1f, 1f, 1f, 0.5f);
			}
			if (GUI.Button (new Rect (posX + 377, posY + 644, 14, 14), GeneralUI.emptyString, GeneralUI.instance.paperButtonPrev))
			{
				// Difficulty is kept between 0 and 4, matching the ends at which the buttons fade.
				Settings.scenarioDifficulty = (byte)Mathf.Max (Settings.scenarioDifficulty - 1, 0);
			}
			GUI.color = Color.white;

			if (Settings.scenarioDifficulty == 4)
			{
				GUI.color = new Color (1f, 1f, 1f, 0.5f);
			}
			if (GUI.Button (new Rect (posX + 477, posY + 644, 14, 14), GeneralUI.emptyString, GeneralUI.instance.paperButtonNext))
			{
				Settings.scenarioDifficulty = (byte)Mathf.Min (Settings.scenarioDifficulty + 1, 4);
			}
			GUI.color = Color.white;

			// Mirrored into the local fields so a TCP host broadcasts them.
			difficulty = Settings.scenarioDifficulty;
			quickExperience = Settings.quickExperience;
			combatRandomising = Settings.combatRandomising;
		}
		else
		{
			GUI.Toggle (new Rect (posX + 50, posY + 573, 200, 18), Settings.combatRandomising, Localisation.GetLocalText ("combat_randomising"), GeneralUI.instance.paperCheckBox);
			
			GUI.Toggle (new Rect (posX + 50, posY + 596, 200, 18), Settings.quickExperience, Localisation.GetLocalText ("quick_experience"), GeneralUI.instance.paperCheckBox);

			GUI.Label (new Rect (posX + 50, posY + 621, 200, 30), Localisation.GetLocalText ("year") + ":", GeneralUI.instance.paperText);
			GUI.Label (new Rect (posX + 136, posY + 621, 94, 14), year.ToString (), GeneralUI.instance.paperTextMiddle);
			
			GUI.Label (new Rect (posX + 50, posY + 644, 200, 30), Localisation.GetLocalText ("season") + ":", GeneralUI.instance.paperText);
			GUI.Label (new Rect (posX + 136, posY + 644, 94, 14), seasonNames [season], GeneralUI.instance.paperTextMiddle);

			GUI.Label (new Rect (posX + 267, posY + 575, 200, 30), Localisation.GetLocalText ("editor_turn_limit") + ":", GeneralUI.instance.paperText);
			GUI.Label (new Rect (posX + 267, posY + 598, 200, 30), Localisation.GetLocalText ("resource_0") + ":", GeneralUI.instance.paperText);
			GUI.Label (new Rect (posX + 267, posY + 621, 100, 80), Localisation.GetLocalText ("map_size") + ":", GeneralUI.instance.paperText);

			int mapSize = skirmishMap.GetSize ();
			GUI.Label (new Rect (posX + 391, posY + 621, 86, 14), mapSizes [mapSize], GeneralUI.instance.paperTextMiddle);

			GUI.Label (new Rect (posX + 267, posY + 644, 200, 18), Localisation.GetLocalText ("difficulty") + ":", GeneralUI.instance.paperText);
			GUI.Label (new Rect (posX + 391, posY + 644, 86, 14), GeneralUI.menuUI.singleplayerPanel.scenarioPanel.difficultyNumbers [Settings.scenarioDifficulty], GeneralUI.instance.paperTextMiddle);
		}
	}

}
