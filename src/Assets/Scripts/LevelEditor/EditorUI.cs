/*
 * Runs the scenario editor's bottom bar and its overlays with Unity's immediate-mode GUI. Start
 * loads icons, builds faction flag styles and filters the terrain, decoration and unit types that
 * are not marked noEditor, and sets default selections. OnGUI redraws every frame: mode buttons on
 * the left, a scrolling strip of tiles for the current mode in the center, and New, Files,
 * Options, List, Play and Exit buttons on the right. SetMode is the common switch between modes;
 * it hides or shows units, deselects, rebuilds the unit list and toggles city plates. The current
 * choices (terrain, decoration variation, unit type, special index, brush size, deploy and exit
 * settings) are kept in public fields, and Prepare creates the manager and callback instances,
 * which Start does not.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System.Collections.Generic;
using System.IO;

public class EditorUI:MonoBehaviour{
	/// <summary>
	/// The OnGUI switch has no case for chooseHex or chooseUnit, so the center strip is empty in
	/// those modes; chooseUnitType draws the unit strip, but a click there runs
	/// tools.ExecuteUnitTypeSelectFunc and then returns to units mode.
	/// </summary>
	public enum editModes{units,terrain,objects,special,chooseHex,chooseUnit,chooseUnitType}
	public editModes mode;

	/// <summary>
	/// Static, so it outlives this component; the New button resets it to empty before showing the
	/// new map panel.
	/// </summary>
	public static string fileName = string.Empty;
	//panel dimensions
	int leftPanelWidth = 180;
	/// <summary>
	/// The center strip gets whatever is left: Screen.width - 180 - 210.
	/// </summary>
	int rightPanelWidth = 210;
	/// <summary>
	/// Start overwrites this with the height of the editorBar texture.
	/// </summary>
	public int mainHeight = 164;

	public const bool useRichTiles = false;

	/// <summary>
	/// The minus and plus buttons and the edit box in ContentTerrain all keep it within 1..10.
	/// </summary>
	public int brushSize = 1;//max 10

	/// <summary>
	/// Start resets it; the Exit button reads it only to choose which confirmation text the quit
	/// dialog shows, and both dialogs then exit the same way.
	/// </summary>
	public bool unsavedChanges = false;

	//textures
	public Texture2D editorBar;
	public Texture2D minimapBg;

	/// <summary>
	/// Indexed by the special's position in the specials array (0..10), so it needs at least as
	/// many entries as that array.
	/// </summary>
	public Texture2D[] buttonIcons;
	/// <summary>
	/// Overlay drawn on top of the tile of the current selection in every strip.
	/// </summary>
	public Texture2D boxSelected;
	public Texture2D barBoxImage;

	public GameObject template;

	public GUIStyle buttonUnits;
	public GUIStyle buttonSpecial;
	public GUIStyle buttonDecor;
	public GUIStyle buttonTerrain;
	public GUIStyle buttonExit;
	public GUIStyle buttonNew;
	public GUIStyle buttonFiles;
	public GUIStyle buttonList;
	public GUIStyle buttonPlay;
	public GUIStyle buttonOptions;
	public GUIStyle barBox;
	public GUIStyle subSettingStyle;
	public GUIStyle subSettingLeftStyle;
	public GUIStyle boxTextStyle;
	public GUIStyle boxTextBlackStyle;

	//general setting
	public int selectedBox = 0;
	/// <summary>
	/// Index into the specials array built in Start: 0 dirt road, 1 road, 2 railway, 3 river, 4
	/// escarpments, 5 capture point, 6 deploy hex, 7 hex ownership, 8 supply point, 9 exit hex, 10
	/// hex name. ContentSpecial and SetMode test these numbers directly.
	/// </summary>
	public int selectedSpecial = 0;
	public TerrainType selectedTerrainType;
	public DecorationType selectedDecorationType;
	/// <summary>
	/// Index j within the chosen decoration type's variations; orientated types only ever offer 0.
	/// </summary>
	public int selectedDecorationVariation = 0;
	public UnitType selectedUnitType;

	/// <summary>
	/// Top-left corner of the bar in GUI coordinates. Start sets it once, so a later change of
	/// screen size does not move the bar.
	/// </summary>
	int posX;
	int posY;

	/// <summary>
	/// Start computes this once from the screen width and both side panels.
	/// </summary>
	int centerPanelWidth;
	/// <summary>
	/// Flipped by clicking any availability icon in the unit strip; when true, UpdateUnitsList
	/// keeps only types whose date and expiry bracket the scenario date.
	/// </summary>
	bool filterUnavailableUnits = false;
	/// <summary>
	/// Number of tiles that fit in the strip, using integer division. With a 148-pixel background
	/// on a 1920-wide screen: (1920 - 180 - 210) / 148 = 10.
	/// </summary>
	int buttonCount;
	/// <summary>
	/// Index of the first visible tile. It is shared by every strip and reset to 0 by the four mode
	/// buttons, because each strip has a different length.
	/// </summary>
	public float scrollPos = 0;

	//terrain
	public List<UnityEngine.Texture2D> terrainIcons = new List<UnityEngine.Texture2D>();

	//decoration
	public List<Texture2D> decorationIcons = new List<Texture2D>();

	//units
	string[] uCategoryNames=new string[]{"all","ground","air","naval"};
	/// <summary>
	/// Every unit type without noEditor, in App.unitTypes order; unitIcons holds an entry for each
	/// of them.
	/// </summary>
	public List<UnitType> availableUnitTypes = new List<UnitType>();
	/// <summary>
	/// The subset currently shown, rebuilt by UpdateUnitsList from availableUnitTypes.
	/// </summary>
	public List<UnitType> unitsList = new List<UnitType>();

	//specials
	string[] specials;

	//factions
	public GUIStyle[] styleFlag128;
	public GUIStyle[] styleFlag64;
	public GUIStyle[] styleFlag32;
	public GUIStyle[] styleFlag16;

	/// <summary>
	/// Its faction type filters unitsList, its alliance colour marks the bar, and territory filling
	/// (special 7) assigns hexes to it.
	/// </summary>
	public Faction selectedFaction;
	/// <summary>
	/// True while the faction list drawn above the flag button is open.
	/// </summary>
	public bool flagsMenu;
	public int selectedField;

	//specialUnitmods
	public AITeam team;
	public int editingField = 0;
	/// <summary>
	/// A single flag for the team drop-up, used whether the defaults or a selected unit are being
	/// edited.
	/// </summary>
	bool teamIdDisplay;

	//hexctrl
	public Alliance selectedAlliance;

	//unitctrl
	public UnitCategory selectedCategory;
	/// <summary>
	/// Recomputed on every OnGUI pass from the hex under the cursor; only used for the tooltip.
	/// </summary>
	public Unit hoveredUnit;
	/// <summary>
	/// -1 means not core and 0 means core; the toggle only ever switches between these two values.
	/// </summary>
	public int selectedCore = -1;

	//hexSpecials
	public string selectedString1 = "0";
	/// <summary>
	/// Both deploy turn bounds come straight from edit boxes and are stored unclamped.
	/// </summary>
	public int deployPointAvailableUntil = 0;
	public int deployPointAvailableFrom = 0;
	/// <summary>
	/// Text field buffer; it is copied to the selected hex's customName only on Confirm, Enter or
	/// Delete.
	/// </summary>
	public string hexLocationName;

	string[] victoryPointStrings;
	/// <summary>
	/// Toolbar index into victoryPointStrings: 0 none, 1 primary, 2 secondary.
	/// </summary>
	public int victoryPointType = 0;

	/// <summary>
	/// The supply output edit box clamps this to 0..200.
	/// </summary>
	public int hexProduction = 10;

	/// <summary>
	/// Keyed by UnitType.id and filled only for types without noEditor; ContentUnits can look up
	/// every tile because unitsList is drawn from those same types.
	/// </summary>
	Dictionary<int, UnityEngine.Texture2D> unitIcons;

	//Thumbnails
	public Camera thumbCam;

	/// <summary>
	/// Parallel to terrainIcons: Start adds to both in the same loop, so index i of one matches
	/// index i of the other.
	/// </summary>
	public List<TerrainType> terrainTypes = new List<TerrainType>();
	/// <summary>
	/// Indexed by unit category position; the deploy-hex and exit-hex panels edit the same array.
	/// </summary>
	public bool[] exitPointCategories;
	public bool exitPointRedeploy;
	/// <summary>
	/// Both the deploy-hex and the exit-hex panels edit this list; entries are matched by alliance
	/// id.
	/// </summary>
	public List<Alliance> exitPointAlliances = new List<Alliance>();

	//Map Creation
	public MapGenerator generator;
	public Map2DGenerator generator2D;

	/// <summary>
	/// The Undo button restores terrain from this list by hex index, so it must hold one terrain
	/// per hex in the order of App.game.scenario.hexes. It is cleared after each undo.
	/// </summary>
	public List<TerrainType> undoTerrain = new List<TerrainType>();
	public List<string> customText = new List<string>();

	//Subinstances
	public EditorCallbacks cb;

	public EditorActions actions;
	public EditorFiles filesPanel;
	public EditorSettingsPanel settingsPanel;
	public EditorTools tools;
	public NewMapPanel newMapPanel;
	public TriggersPanel triggersPanel;
	public Minimap minimap;
	public RenamePanel renamePanel;

	public UnitQueueLarge unitQueue;

	public ArrowPointerManager arrowPointers;
	public ForceManager forceManager;

	//Prepare
	public void Prepare(){
		// Only creates the helper instances; none of the UI state below is touched here.
		forceManager=new ForceManager();
		arrowPointers=new ArrowPointerManager ();

		cb = new EditorCallbacks ();
		actions = new EditorActions ();
	}

	// Use this for initialization
	void Start () {
		unsavedChanges = false;

		//general
		posX = 0;
		// GUI y runs downward, so this places the bar flush with the bottom of the screen.
		posY = Screen.height - editorBar.height;

		mainHeight = editorBar.height;

		centerPanelWidth = Screen.width - leftPanelWidth - rightPanelWidth;

		// Depends on barBox's background texture width, not on the 148-pixel tile width used when
		// drawing.
		buttonCount = centerPanelWidth / barBox.normal.background.width;
		// With Clamp, the texcoord width Screen.width / editorBar.width used in OnGUI draws the
		// bar at its natural pixel size and extends its last column to the right, instead of
		// repeating the image.
		editorBar.wrapMode = TextureWrapMode.Clamp;

		App.map.cameraControl.Init ();
		// The 3D view's viewport starts just below the top of the bar, 3 pixels lower. For
		// example, a 164-pixel bar on a 1080-pixel screen gives y = 161 / 1080 ≈ 0.149.
		App.map.cameraControl.SetCameraRect(new Rect(0, (float)(editorBar.height - 3) / (float)Screen.height, 1f, 1f));

		// Places the minimap at the top-right, the same 210 pixels wide as the right panel.
		minimap.Init (Screen.width - 210 - 4, 16, 210, 210);

		// The hex selection is cleared first so that the following refresh starts with nothing
		// selected.
		tools.selectedHex = null;

		tools.UpdateSelectedHex (false);

		Map.ChangeFieldView (App.map.fieldView, true);

		App.map.cityPlateManager.HideCityPlates ();

		//factions
		styleFlag128 = new GUIStyle[App.factionTypes.Count];
		styleFlag64 = new GUIStyle[App.factionTypes.Count];
		styleFlag32 = new GUIStyle[App.factionTypes.Count];
		styleFlag16 = new GUIStyle[App.factionTypes.Count];

		foreach (FactionType type in App.factionTypes) {
			styleFlag128[type.id] = new GUIStyle();
			styleFlag128[type.id].normal.background = type.flag128;

			styleFlag64[type.id] = new GUIStyle();
			styleFlag64[type.id].normal.background = type.flag64;

			styleFlag32[type.id] = new GUIStyle();
			styleFlag32[type.id].normal.background = type.flag32;

			styleFlag16[type.id] = new GUIStyle();
			styleFlag16[type.id].normal.background = type.flag16;
		}

		// Requires the scenario to have at least one faction.
		selectedFaction = App.game.scenario.factions[0];

		// The order of this array defines the special indices used by ContentSpecial, SetMode and
		// buttonIcons; reordering it changes what each index means.
		specials = new string[]{
			Localisation.GetLocalText("terrain_dirt_road"),
			Localisation.GetLocalText("terrain_road"),
			Localisation.GetLocalText("terrain_railway"),
			Localisation.GetLocalText("terrain_river"),
			Localisation.GetLocalText("escarpments"),
			Localisation.GetLocalText("capture_point"),
			Localisation.GetLocalText("deploy_hex"),
			Localisation.GetLocalText("hex_ownership"),
			Localisation.GetLocalText("supply_point"),
			Localisation.GetLocalText("exit_hex"),
			Localisation.GetLocalText("hex_name")
		};

		unitIcons = new Dictionary<int, Texture2D>();

		foreach (UnitType uType in App.unitTypes) {

			// A repeated id is only logged here; if that type is also editable, the Dictionary.Add
			// below throws for the duplicate key.
			if (unitIcons.ContainsKey(uType.id)) {
				Debug.Log ("ERROR: Duplicate unit id: "+uType.id);
			}

			if (!uType.noEditor) {
				availableUnitTypes.Add (uType);
				unitIcons.Add (uType.id, Memory.LoadUIUnit(uType));
			}
		}

		UpdateUnitsList ();

		// unitsList[0] requires at least one editable unit type available to the first faction,
		// since the list was just filtered by selectedFaction.
		selectedUnitType = unitsList [0];


		foreach (TerrainType tType in App.terrainTypes) {
			if(!tType.noEditor){
				// Icons and types are added together so their indices stay aligned for
				// ContentTerrain.
				terrainIcons.Add (Memory.LoadUITerrain(tType));
				terrainTypes.Add (tType);
			}
		}

		foreach (DecorationType tType in App.decorationTypes) {
			if(!tType.noEditor){
				// Orientated decorations get one icon without a suffix, and other types get one
				// icon per variation named "_0", "_1" and so on. ContentObjects walks the types
				// with the same rule so that its tile index matches this list.
				if(tType.terrainType!=null && tType.terrainType.orientated){
					decorationIcons.Add(Resources.Load("Graphics/UI/Editor/Decorations/"+tType.name) as Texture2D);
				} else {
					for(int i=0;i<tType.variations;i++){
						decorationIcons.Add(Resources.Load("Graphics/UI/Editor/Decorations/"+tType.name+"_"+i) as Texture2D);
					}
				}
			}
		}

		//victory points editor
		victoryPointStrings = new string[] {
			Localisation.GetLocalText("none"),
			Localisation.GetLocalText("primary"),
			Localisation.GetLocalText("secondary")
		};

		//exit
		exitPointCategories = new bool[App.unitCategories.Count];
		// The first unit category starts enabled for deploy and exit hexes; the others start off.
		exitPointCategories [0] = true;

		selectedTerrainType = App.terrainTypes [0];

		// Picks the first editable decoration type as the default, with variation 0.
		foreach (DecorationType dType in App.decorationTypes) {
			if(!dType.noEditor){
				selectedDecorationType = dType;
				break;
			}
		}

		// Scenario files are looked up in the active mod's folder when a mod is loaded, and in the
		// documents folder otherwise.
		string gameFolder=App.docsFolder;
		if(App.mod!=null){
			gameFolder=App.mod.folder;
		}

		//Import Template
		if (System.IO.File.Exists(gameFolder + "Scenarios/" + App.game.fileName + "/template.jpg")) {
			template=new GameObject("Template");
			template.AddComponent<MeshRenderer>().material=new UnityEngine.Material(UnityEngine.Shader.Find("Transparent/Diffuse"));
			template.GetComponent<MeshRenderer>().material.mainTexture=LoadAsset.LoadTexture(gameFolder + "Scenarios/" + App.game.fileName + "/template.jpg") as Texture;
			template.GetComponent<MeshRenderer>().material.color=new Color(1f,1f,1f,0.5f);

			template.AddComponent<MeshFilter>();
			// The corners add hex margins around the map extent: 0.75 on the left, 0.25 beyond
			// width + 1 on the right, and 0.86602 (√3/2) below and above.
			template.GetComponent<MeshFilter>().mesh.vertices=new Vector3[4]{
				new Vector3(-0.75f,0f,-0.86602f),
				new Vector3(Map.GetMapWidth() + 1f - 0.25f,0,-0.86602f),
				new Vector3(-0.75f,0f,Map.GetMapHeight() + 0.86602f),
				new Vector3(Map.GetMapWidth() + 1f - 0.25f,0,Map.GetMapHeight() + 0.86602f)
			};
			// Both triangles are wound clockwise when seen from above, so Unity draws their front
			// face toward a camera looking down.
			template.GetComponent<MeshFilter>().mesh.triangles=new int[6]{0,2,1,1,2,3};
			// The UVs stretch the whole image once across the quad.
			template.GetComponent<MeshFilter>().mesh.uv=new Vector2[4]{
				new Vector2(0,0),
				new Vector2(1,0),
				new Vector2(0,1),
				new Vector2(1,1)
			};
			template.GetComponent<MeshFilter>().mesh.RecalculateNormals();
			template.GetComponent<MeshFilter>().mesh.RecalculateBounds();
			template.GetComponent<Renderer>().castShadows=false;
		}

		// Deployed units get their plates, entrenchment and cargo visuals refreshed for the editor
		// view.
		foreach (Unit unit in App.game.scenario.state.units) {
			if(unit.IsDeployed()){
				unit.visuals.UpdatePlates();
				unit.visuals.UpdateEntrenchment();
				unit.visuals.UpdateCargo();
			}
		}
		// Makes sure each alliance has title and text keys for outcomes 0..4 in the scenario
		// dictionary, adding empty strings where they are missing, so lookups for those keys find
		// an entry.
		foreach (Alliance alliance in App.game.scenario.alliances) {
			for(int i=0;i<5;i++){
				string key="outcome_" + alliance.id + "_" + i + "_title";
				if(!Localisation.scenarioDict.ContainsKey(key)){
					Localisation.SetScenarioText(key,string.Empty);
				}
				key="outcome_" + alliance.id + "_" + i + "_text";
				if(!Localisation.scenarioDict.ContainsKey(key)){
					Localisation.SetScenarioText(key,string.Empty);
				}
			}
		}
		MusicPlayer.StopMusic ();
		GeneralUI.CloseLoading ();
	}

	// Update is called once per frame
	void Update () {
		// Done every frame so that the pointer returns to the default unless something else sets
		// it again.
		MousePointer.setBackToDefault = true;
		// Input.mousePosition has its origin at the bottom, so this covers the bottom 150 pixels
		// over the bar; map cursor actions and camera control are turned off there. Nothing in
		// this method turns them back on.
		if (Input.mousePosition.y < 150) {
			CursorActions.controlsActive = false;
			App.map.cameraControl.controlsActive = false;
		}

		if(Input.GetKey(KeyCode.LeftControl)){
			if(Input.GetKeyDown(KeyCode.T)){
				//Toggle template if it exists
				if(template!=null){
					template.SetActive(!template.activeSelf);
				}
			}
		}

		// Pressing J has each deployed unit's plate show its AI display.
		if(Input.GetKeyDown(KeyCode.J)){
			foreach (Unit unit in App.game.scenario.state.units) {
				if(unit.IsDeployed()){
					unit.visuals.models.plate.DisplayAI();
				}
			}
		}
	}

	void OnGUI(){
		// A higher depth draws this GUI behind the GUI of scripts with a lower depth.
		GUI.depth = 100;
		// Minimap bg
		GUI.DrawTexture(new Rect(Screen.width - 220, 10, minimapBg.width, minimapBg.height), minimapBg, ScaleMode.ScaleAndCrop, true);

		//draw leftbar
		GUI.DrawTextureWithTexCoords(new Rect (posX, posY, Screen.width, editorBar.height), editorBar, new Rect (0, 0, (float)Screen.width / (float)editorBar.width, 1),true);

		// #################
		// Left panel
		// #################
		if (GUI.Button (new Rect (posX + 10, posY + 20, 70, 70), new GUIContent (GeneralUI.emptyString, "tooltip_editor_terrain"), buttonTerrain)) {
			// Every mode button also resets the scroll position, clears tool markers and returns
			// the map to normal display mode.
			SetMode (editModes.terrain);
			scrollPos = 0;
			tools.ClearMarkers ();
			App.map.displayMode.SetNormalMode ();
			SoundPlayer.Play (SoundPlayer.enums.buttonMain);
		}

		if (GUI.Button (new Rect (posX + 80, posY + 20, 70, 70), new GUIContent (GeneralUI.emptyString, "tooltip_editor_units"), buttonUnits)) {
			SetMode (editModes.units );
			scrollPos = 0;
			tools.ClearMarkers ();
			App.map.displayMode.SetNormalMode ();

			SoundPlayer.Play (SoundPlayer.enums.buttonMain);
		}

		if (GUI.Button (new Rect (posX + 80, posY + 90, 70, 70), new GUIContent (GeneralUI.emptyString, "tooltip_editor_special"), buttonSpecial)) {
			SetMode (editModes.special);
			scrollPos = 0;
			tools.ClearMarkers ();
			App.map.displayMode.SetNormalMode ();

			SoundPlayer.Play (SoundPlayer.enums.buttonMain);
		}

		if (GUI.Button (new Rect (posX + 10, posY + 90, 70, 70), new GUIContent (GeneralUI.emptyString, "tooltip_editor_decor"), buttonDecor)) {
			SetMode (editModes.objects);
			scrollPos = 0;
			tools.ClearMarkers ();
			App.map.displayMode.SetNormalMode ();
			SoundPlayer.Play (SoundPlayer.enums.buttonMain);
		}


		// #################
		// Center panel
		// #################
		switch (mode) {
			
		// Only the strip for the current mode is drawn; each Content method draws its own tiles
		// and its own row of settings.
		case editModes.terrain: //terrain
			ContentTerrain ();
			break;
		case editModes.units: //units
			ContentUnits ();
			break;
		case editModes.special: { //specials
			ContentSpecial ();
			break;
		}
		case editModes.objects: //decoration
			ContentObjects ();
			break;
		case editModes.chooseUnitType: //unit
			ContentUnits ();
			break;
		}

		//colour indicator
		GUI.color=selectedFaction.alliance.color;
		GUI.DrawTexture (new Rect (posX + leftPanelWidth + 3, posY + 20, 10, 23), settingsPanel.colourBox, ScaleMode.ScaleAndCrop, false);
		GUI.color=Color.white;
		//flag
		if (GUI.Button (new Rect (posX + leftPanelWidth + 15, posY + 20, 32, 23), new GUIContent(GeneralUI.emptyString,"faction_"+selectedFaction.factionType.name), styleFlag32[selectedFaction.factionType.id])) {
			// Clicking the flag toggles the faction list open or closed.
			if (flagsMenu) {
				flagsMenu = false;
			} else {
				flagsMenu = true;
			}
		}

		if (flagsMenu) {
			// The list fills columns of up to 15 buttons, stacked upward from the bar. With 20
			// factions, i = 17 lands in column 17 / 15 = 1 (200 pixels right) and row 17 % 15 = 2,
			// at posY - 30 - 60.
			int perColumn = Mathf.Min (App.game.scenario.factions.Count, 15);
			for (int i = 0; i < App.game.scenario.factions.Count; i++) {
				Faction faction = App.game.scenario.factions [i];
				
				int leftPos = posX + leftPanelWidth + 200 * (i / perColumn);
				int topPos = posY - 30 - 30 * (i % perColumn);
				//faction button
				if(GUI.Button (new Rect (leftPos, topPos, 190, 31), GeneralUI.emptyString, GeneralUI.instance.panelButton)) {
					selectedFaction = faction;
					flagsMenu = false;
					// The unit strip depends on the faction type, so it is rebuilt and keeps the
					// current category filter.
					UpdateUnitsList (selectedCategory);
				}
				//flag
				GUI.DrawTexture (new Rect (leftPos + 15, topPos + 4, 32, 23), faction.factionType.flag32);
				//name
				GUI.Label (new Rect (leftPos + 55, topPos + 4, 140, 23), Localisation.GetLocalText ("faction_" + faction.factionType.name), subSettingLeftStyle);
				//alliance color
				GUI.color=faction.alliance.color;
				GUI.DrawTexture (new Rect (leftPos + 3, topPos + 4, 10, 23), settingsPanel.colourBox, ScaleMode.ScaleAndCrop, false);
				GUI.color=Color.white;

			}
			// The highest button sits at posY - 30 * perColumn, so this box covers every column of
			// the list and turns off map and camera input while the mouse is over it.
			if(GeneralUI.mouseX>=posX + leftPanelWidth + 3 && GeneralUI.mouseX<=posX + leftPanelWidth + 200*Mathf.CeilToInt((float)App.game.scenario.factions.Count/(float)perColumn) && GeneralUI.mouseY>posY - 30*perColumn){
				CursorActions.controlsActive = false;
				App.map.cameraControl.controlsActive = false;
			}
		}

		/////////////////////
		//buttonNew
		if (GUI.Button (new Rect (centerPanelWidth + leftPanelWidth, posY + 20, 70, 70), new GUIContent (GeneralUI.emptyString,"tooltip_editor_new"), buttonNew)) {
			// New closes the settings and files panels and forgets the current file name before
			// the new map panel opens.
			GeneralUI.editorUI.settingsPanel.Hide();
			GeneralUI.editorUI.filesPanel.Hide();

			fileName = string.Empty;
			GeneralUI.editorUI.newMapPanel.Show();
			SoundPlayer.Play (SoundPlayer.enums.buttonMain);
		}

		//buttonExit
		if (GUI.Button (new Rect (centerPanelWidth + leftPanelWidth + 70, posY + 90, 70, 70), new GUIContent (GeneralUI.emptyString, "tooltip_editor_exit"), buttonExit)) {

			// Both dialogs exit the same way and differ only in their texts and icon.
			if (unsavedChanges) {
				GeneralUI.popupDialog.Show ("quit_unsaved", "quit_unsaved_confirm", "icon_confirm_overwrite",
				() => {
					SoundPlayer.Play(0);
					GeneralUI.editorUI.settingsPanel.Hide();
					GeneralUI.editorUI.filesPanel.Hide();
					App.game.Exit ();
				}
				);
			} else {
				GeneralUI.popupDialog.Show ("quit_menu", "quit_menu_confirm", "icon_quit",
				() => {
					SoundPlayer.Play(0);
					GeneralUI.editorUI.settingsPanel.Hide();
					GeneralUI.editorUI.filesPanel.Hide();
					App.game.Exit ();
				}
				);
			}

			SoundPlayer.Play (SoundPlayer.enums.buttonMain);
		}

		//buttonFiles
		if (GUI.Button (new Rect (centerPanelWidth + leftPanelWidth + 70, posY + 20, 70, 70), new GUIContent (GeneralUI.emptyString, "tooltip_editor_files"), buttonFiles)) {
			filesPanel.Toggle ();
			settingsPanel.Hide();
			newMapPanel.Hide();

			SoundPlayer.Play (SoundPlayer.enums.buttonMain);
		}

		//buttonOptions
		if (GUI.Button (new Rect (centerPanelWidth + leftPanelWidth + 140, posY + 20, 70, 70), new GUIContent (GeneralUI.emptyString, "tooltip_editor_options"), buttonOptions)) {

			settingsPanel.Toggle();
			filesPanel.Hide();
			newMapPanel.Hide();

			SoundPlayer.Play (SoundPlayer.enums.buttonMain);
		}

		//buttonPlay
		if (GUI.Button (new Rect (centerPanelWidth + leftPanelWidth + 140, posY + 90, 70, 70), new GUIContent (GeneralUI.emptyString, "tooltip_editor_play"), buttonPlay)) {

			//Check for more than one human player
			int humanCounter = 0;
			// Testing is refused when more than one alliance is controlled by a human.
			foreach (Alliance alliance in App.game.scenario.alliances) {
				if(alliance.control==AllianceControl.type.human){
					humanCounter++;
				}
			}
			if(humanCounter>1){
				GeneralUI.popupDialog.Show(Localisation.GetLocalText("editor_too_many_humans_title"),Localisation.GetLocalText("editor_too_many_humans_text"));
			} else {
				AchievementsSystem.CheckMapEditorLaunch(App.game);
				
				GeneralUI.editorUI.settingsPanel.Hide();
				GeneralUI.editorUI.filesPanel.Hide();
				GeneralUI.editorUI.newMapPanel.Hide();
				
				// The scenario and its texts are saved as "_temp" in the documents Scenarios
				// folder, loaded from there as a new single-player game, and the editor's
				// GameObject is deactivated.
				Files.SaveToDisk ("_temp", App.docsFolder + "Scenarios/", Files.types.scenario);
				SaveScenarioText.Save(App.docsFolder + "Scenarios/_temp/");
				Game newGame = new Game ("_temp", App.docsFolder + "Scenarios/");
				newGame.gameType = App.gameTypes.SP;
				newGame.LoadAndPlay (true);
				gameObject.SetActive (false);
            }

			SoundPlayer.Play (SoundPlayer.enums.buttonMain);
		}

		//buttonList

		if (GUI.Button (new Rect (centerPanelWidth + leftPanelWidth, posY + 90, 70, 70), new GUIContent (GeneralUI.emptyString, "tooltip_editor_list"), buttonList)) {

			GeneralUI.editorUI.settingsPanel.Hide();
			GeneralUI.editorUI.filesPanel.Hide();

			// Opens or closes the unit list; the file and settings panels are closed first.
			unitQueue.Toggle(0,null);
			SoundPlayer.Play (SoundPlayer.enums.buttonMain);
		}

		// #################
		// Right panel
		// #################
		if (tools.hoveredHex != null) {
			// Prefers a unit in the layer matching the current field view, then the other layer (1
			// - fieldView). The tooltip shows a custom name if the unit has one, otherwise the
			// type name; a unit with a non-null transportOrganic shows its original type instead.
			if (tools.hoveredHex.state.units [App.map.fieldView] != null) {
				hoveredUnit = tools.hoveredHex.state.units [App.map.fieldView];
			} else if (tools.hoveredHex.state.units [1 - App.map.fieldView] != null) {
				hoveredUnit=tools.hoveredHex.state.units [1 - App.map.fieldView];
			} else {
				hoveredUnit=null;
			}
			if (hoveredUnit != null) {
				if(hoveredUnit.state.transportOrganic==null){
					if(hoveredUnit.history.customName!=GeneralUI.emptyString){
						Tooltip.SetWithOffset(hoveredUnit.history.customName,30);
					} else {
						Tooltip.SetWithOffset("unit_"+ hoveredUnit.state.unitType.id,30);
					}
				} else {
					Tooltip.SetWithOffset("unit_"+ hoveredUnit.state.originalType.id,30);
				}
			}
		}
		// GUI.tooltip only holds the tooltip of the control under the mouse among the controls
		// drawn so far in this pass, so this call has to stay after every button.
		Tooltip.Set (GUI.tooltip);
	}

	/// <summary>
	/// Order matters: mode is set first because HideShowUnits reads it. After that, unit
	/// deselection, the unit list rebuild and the hex-name special (10) each adjust their part of
	/// the state.
	/// </summary>
	public void SetMode(editModes setMode) {
		mode = setMode;

		HideShowUnits ();

		if (setMode != editModes.units ) {
			tools.DeselectUnit ();
		}

		if (setMode == editModes.units  || setMode == editModes.chooseUnitType ) {
			UpdateUnitsList (selectedCategory);
		}

		// Only the hex-name special shows city plates; it also hides the units container after
		// HideShowUnits has run.
		if (setMode != editModes.special || selectedSpecial != 10) {
			tools.UpdateSelectedHex(false);
			App.map.cityPlateManager.HideCityPlates();
		} else {
			tools.UpdateSelectedHex(true);
			App.scenarioController.unitsContainer.gameObject.SetActive(false);
			App.map.cityPlateManager.ShowCityPlates();
		}

		unitQueue.Refresh ();
	}

	void HideShowUnits() {
		// Units are hidden only when the setting is on and the mode is terrain, objects or
		// special.
		if(Settings.editorHideUnits && (mode==editModes.terrain || mode==editModes.objects || mode==editModes.special) ){
			App.scenarioController.unitsContainer.gameObject.SetActive(false);
		} else {
			App.scenarioController.unitsContainer.gameObject.SetActive(true);
		}
	}

	void ContentTerrain(){
		// The scrollbar range is 0..terrainTypes.Count, with a page of min(count, buttonCount)
		// tiles.
		scrollPos=GeneralUI.scrollBarDefault.Horizontal(posX + leftPanelWidth - 1, posY + 43, buttonCount * 148 + 3, -95, 0, terrainTypes.Count, scrollPos,Mathf.Min(terrainTypes.Count,buttonCount) );

		int i = 0;
		foreach (TerrainType type in terrainTypes) {
			// Tiles before scrollPos are skipped, and the loop stops once buttonCount tiles have
			// been drawn. With scrollPos 3 and buttonCount 10, types 3..12 fill slots 0..9.
			if (i >= (int)scrollPos) {
				if (GUI.Button (new Rect (posX + leftPanelWidth + (i - (int)scrollPos) * 148, posY + 65, 148, 99), string.Empty, barBox)) {
					selectedTerrainType = type;
					SoundPlayer.Play (SoundPlayer.enums.unitSelect);
				}

				GUI.DrawTexture (new Rect (posX + leftPanelWidth + (i - (int)scrollPos) * 148 + 4, posY + 65 + 4, 140, 91), terrainIcons[i], ScaleMode.StretchToFill, false);
				if (selectedTerrainType.id == type.id) {
					GUI.DrawTexture (new Rect (posX + leftPanelWidth + (i - (int)scrollPos) * 148, posY + 65, 148, 99), boxSelected, ScaleMode.ScaleAndCrop, true);
				}

				// Each label is drawn twice, one pixel apart, the dark style first, to give the
				// text a shadow.
				GUI.Label (new Rect (posX + leftPanelWidth + (i - (int)scrollPos) * 148 + 11, posY + 135, 128, 30), Localisation.GetLocalText("terrain_" + type.name), boxTextBlackStyle);
				GUI.Label (new Rect (posX + leftPanelWidth + (i - (int)scrollPos) * 148 + 10, posY + 134, 128, 30), Localisation.GetLocalText("terrain_" + type.name), boxTextStyle);
			}
			i++;
			if (i - (int)scrollPos >= buttonCount) {
				break;
			}
		}
		//terrainFill
		if (GUI.Button (new Rect (posX + leftPanelWidth + 45, posY + 20, 100, 23), Localisation.GetLocalText ("editor_fill_map"),GeneralUI.instance.panelButton)) {
			// After confirmation every hex gets the selected terrain, and the territory setup is
			// rebuilt.
			GeneralUI.popupDialog.Show ("editor_fill_map_title", "editor_fill_map_text", string.Empty,
			() => { 
				// The terrain is read when the dialog is confirmed, not when the button was
				// pressed.
				TerrainType newTerrainType = selectedTerrainType;
				foreach (Hex hex in App.game.scenario.hexes) {
					hex.SetTerrainType (newTerrainType);
					tools.PutTerrain (hex, newTerrainType);
				}
				GameTerritory.Setup ();
			}
			);
		}


		GUI.Label (new Rect (posX + leftPanelWidth + 150, posY + 21, 100, 23), Localisation.GetLocalText ("editor_brush_size"),subSettingStyle);
		if(GUI.Button (new Rect (posX + leftPanelWidth + 260, posY + 20, 23, 23), "-", GeneralUI.instance.panelButton)){
			if(brushSize > 1){
				brushSize--;
			}
		}
		// Typed values are clamped to 1..10 as well, so 0 becomes 1 and 15 becomes 10.
		EditBox.EditIntButton (new Rect (posX + leftPanelWidth + 283, posY + 22, 30, 20), brushSize, (int val) => {
			brushSize = Mathf.Max(1,Mathf.Min(10,val));
		});
		if(GUI.Button (new Rect (posX + leftPanelWidth + 313, posY + 20, 23, 23), "+", GeneralUI.instance.panelButton)){
			if(brushSize < 10){
				brushSize++;
			}
		}

		// Undo appears only while stored terrain exists, and it rewrites every hex from that list.
		if (undoTerrain.Count > 0) {
			if (GUI.Button (new Rect (posX + leftPanelWidth + 360, posY + 20, 100, 23), Localisation.GetLocalText ("undo"),GeneralUI.instance.panelButton)) {
				for (int j = 0; j < App.game.scenario.hexes.Length; j++) {
					tools.PutTerrain (App.game.scenario.hexes [j], undoTerrain [j]);
				}
				undoTerrain.Clear ();
			}
		}

		// Changing the hide-units option updates the select marker and calls SetMode(mode) again
		// so that HideShowUnits applies the new setting.
		bool hideUnitsState = Settings.editorHideUnits;
		hideUnitsState = GUI.Toggle (new Rect (posX + leftPanelWidth + 480, posY + 17, 100, 30), hideUnitsState, Localisation.GetLocalText ("editor_hide_units"),GeneralUI.editorUI.settingsPanel.checkBoxStyle);
		if (hideUnitsState != Settings.editorHideUnits) {
			Settings.editorHideUnits = hideUnitsState;
			if(hideUnitsState){
				tools.instance.selectMarker.SetActive(false);
			} else {
				if(tools.selectedUnit!=null){
					tools.instance.selectMarker.SetActive(true);
				}
			}
			SetMode(mode);
		}

	}

	/// <summary>
	/// The unit strip does not stop the loop early, so i ends at unitsList.Count and sizes the
	/// scrollbar, which is drawn after the tiles.
	/// </summary>
	void ContentUnits(){
		//draw options for unit
		bool resetUnitsList = false;
		int i = 0;
		foreach (UnitType type in unitsList) {
			if (i >= (int)scrollPos && i - (int)scrollPos < buttonCount) {
				GUI.DrawTexture (new Rect (posX + leftPanelWidth + (i - (int)scrollPos) * 148, posY + 65, 148, 99), barBoxImage, ScaleMode.ScaleToFit, true);
				// A green check means the scenario date falls within the type's date and expiry; a
				// null bound counts as open.
				if (type.stats.date == null || type.stats.date <= App.game.scenario.state.date) {
					if (type.stats.expire == null || type.stats.expire > App.game.scenario.state.date) {
						if (GUI.Button (new Rect (posX + leftPanelWidth + (i - (int)scrollPos) * 148 + 9, posY + 72, 19, 18), new GUIContent (GeneralUI.editorUI.settingsPanel.check,"tooltip_unit_available"), boxTextBlackStyle)) {
							resetUnitsList = true;
						}
					} else {
						if (GUI.Button (new Rect (posX + leftPanelWidth + (i - (int)scrollPos) * 148 + 9, posY + 72, 19, 19), new GUIContent (GeneralUI.editorUI.settingsPanel.uncheck,"tooltip_unit_unavailable"), boxTextBlackStyle)) {
							resetUnitsList = true;
						}
					}
				} else {
					if (GUI.Button (new Rect (posX + leftPanelWidth + (i - (int)scrollPos) * 148 + 9, posY + 72, 19, 19), new GUIContent (GeneralUI.editorUI.settingsPanel.uncheck,"tooltip_unit_unavailable"), boxTextBlackStyle)) {
						resetUnitsList = true;
					}
				}

				// Ctrl-click with a unit selected changes that unit to the clicked type, but only
				// when selectedUnitType, the type already chosen in the strip, is not a transport.
				// A plain click chooses the type and switches the map to that type's field layer.
				if (GUI.Button (new Rect (posX + leftPanelWidth + (i - (int)scrollPos) * 148, posY + 65, 148, 99),new GUIContent(unitIcons[type.id],"unit_" + type.id), GeneralUI.instance.emptyStyle)) {
					if(mode==editModes.units ){
						if((Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) && tools.selectedUnit!=null && !selectedUnitType.uClass.transport){
							tools.selectedUnit.SwitchTo(type,App.game.actualGameState);
							tools.selectedUnit.SetState(App.game.actualGameState).originalType=type;
							if(tools.selectedUnit.IsDeployed()){
								tools.selectedUnit.visuals.UpdatePlates();
								tools.selectedUnit.visuals.UpdateViewMode(true);
							}
							if(unitQueue.visible){
								unitQueue.Refresh(null);
							}
						} else {
							//select unit type
							selectedUnitType = type;
							if(App.map.fieldView!=type.category.field){
								Map.ChangeFieldView();
							}
							tools.DeselectUnit ();
						}
					} else {
						tools.ExecuteUnitTypeSelectFunc(type);
						SetMode(editModes.units);
					}

					SoundPlayer.Play (SoundPlayer.enums.unitSelect);
				}
				if (selectedUnitType.id == type.id) {
					GUI.DrawTexture (new Rect (posX + leftPanelWidth + (i - (int)scrollPos) * 148, posY + 65, 148, 99), boxSelected, ScaleMode.ScaleAndCrop, true);
				}

				GUI.Label (new Rect (posX + leftPanelWidth + (i - (int)scrollPos) * 148 + 11, posY + 135, 128, 30), Localisation.GetLocalText ("unit_" + type.id), boxTextBlackStyle);
				GUI.Label (new Rect (posX + leftPanelWidth + (i - (int)scrollPos) * 148 + 10, posY + 134, 128, 30), Localisation.GetLocalText ("unit_" + type.id), boxTextStyle);
			}
			i++;
		}

		// Rounded so that tile offsets stay on whole slots.
		scrollPos = Mathf.RoundToInt(GeneralUI.scrollBarDefault.Horizontal (posX + leftPanelWidth - 1, posY + 43, buttonCount * 148 + 3, -95, 0, i, scrollPos,Mathf.Min(i,buttonCount)));
		// The filter is toggled after the loop because rebuilding unitsList inside the foreach
		// over it would throw an InvalidOperationException.
		if (resetUnitsList) {
			filterUnavailableUnits = !filterUnavailableUnits;
			UpdateUnitsList (selectedCategory);
		}

		// "*" means all categories. A click steps to id 0, each later click asks for id + 1 while
		// the id is below App.unitCategories.Count, and after that the filter returns to null.
		if (selectedCategory == null) {
			if (GUI.Button (new Rect (posX + leftPanelWidth + 52, posY + 17, 29, 29), new GUIContent ("*",Localisation.GetLocalText ("tooltip_unit_category_filter")),GeneralUI.instance.panelButton)) {
				selectedCategory = App.GetUnitCategoryById (0);
				UpdateUnitsList (selectedCategory);
			}
		} else {
			if (GUI.Button (new Rect (posX + leftPanelWidth + 52, posY + 17, 29, 29), new GUIContent (settingsPanel.supplyIcons [selectedCategory.id],Localisation.GetLocalText ("tooltip_unit_category_filter")),GeneralUI.instance.panelButton)) {
				if (selectedCategory.id < App.unitCategories.Count) {
					selectedCategory = App.GetUnitCategoryById (selectedCategory.id + 1);
				} else {
					selectedCategory = null;
				}
				UpdateUnitsList (selectedCategory);
			}
		}

		// With no unit selected, the core and team controls edit defaults stored in selectedCore
		// and team; otherwise they edit the selected unit directly.
		if (tools.selectedUnit == null) {
			//core
			bool coreToggle=!(selectedCore==-1);
			coreToggle=GUI.Toggle (new Rect (posX + leftPanelWidth + 85, posY + 17, 100, 30), coreToggle, Localisation.GetLocalText ("editor_core"),GeneralUI.editorUI.settingsPanel.checkBoxStyle);
			if (selectedCore==-1 && coreToggle) {
				selectedCore=0;
			} else if (selectedCore==0 && !coreToggle) {
				selectedCore=-1;
			}

			//ai team
			GUI.Label (new Rect (posX + leftPanelWidth + 185, posY + 21, 45, 23), Localisation.GetLocalText ("editor_ai_team"), subSettingStyle);
			// Team numbers are shown starting at 1, so id 0 appears as "1".
			string teamText="-";
			if(team!=null){
				teamText=(team.id + 1).ToString();
			}
			if (GUI.Button (new Rect (posX + leftPanelWidth + 235, posY + 20, 50, 23), teamText, GeneralUI.instance.panelButton)) {
				if (teamIdDisplay) {
					teamIdDisplay = false;
				} else if (AI.teams.Count >0) {
					teamIdDisplay = true;
				}
			}

			if (teamIdDisplay) {
				if (GUI.Button (new Rect (posX + leftPanelWidth + 235, posY - 10, 200, 23), "[-] " + Localisation.GetLocalText ("editor_no_team"),GeneralUI.instance.panelButton)) {
					team = null;
					teamIdDisplay = false;
				}
				// This reuses i; after the loop it equals AI.teams.Count, which the bounds check
				// below uses. Team k is drawn at posY - 10 - 30 * (count - k), so team 0 appears
				// highest.
				for (i = 0; i < AI.teams.Count; i++) {
					if (GUI.Button (new Rect (posX + leftPanelWidth + 235, posY - 10 - 30 * (AI.teams.Count - i), 200, 23), "[" + (i + 1) + "] " + AI.teams [i].name,GeneralUI.instance.panelButton)) {
						team = AI.teams [i];
						teamIdDisplay = false;
					}
				}
				float mouseX=Event.current.mousePosition.x;
				float mouseY=Event.current.mousePosition.y;
				// Map and camera input stay off while the mouse is over the open team list.
				if(mouseX>=posX + leftPanelWidth + 235 && mouseX<=posX + leftPanelWidth + 465 && mouseY>posY - 10 - 30*i){
					CursorActions.controlsActive = false;
					App.map.cameraControl.controlsActive = false;
				}
			}

		} else {

			//core
			bool coreToggle=!(tools.selectedUnit.core==-1);
			coreToggle=GUI.Toggle (new Rect (posX + leftPanelWidth + 85, posY + 17, 100, 30), coreToggle, Localisation.GetLocalText ("editor_core"),GeneralUI.editorUI.settingsPanel.checkBoxStyle);
			if (tools.selectedUnit.core==-1 && coreToggle) {
				tools.selectedUnit.core=0; 
				if(tools.selectedUnit.IsDeployed()){
					tools.selectedUnit.visuals.visualStyle.plate.UpdatePlate();
				}
			} else if (tools.selectedUnit.core==0 && !coreToggle) {
				tools.selectedUnit.core=-1;
				if(tools.selectedUnit.IsDeployed()){
					tools.selectedUnit.visuals.visualStyle.plate.UpdatePlate();
				}
			}

			//ai team
			GUI.Label (new Rect (posX + leftPanelWidth + 185, posY + 21, 45, 23), Localisation.GetLocalText ("editor_ai_team"), subSettingStyle);
			string teamText="-";
			if(tools.selectedUnit.State(App.game.actualGameState).team!=null){
				teamText=(tools.selectedUnit.State(App.game.actualGameState).team.id + 1).ToString();
			}
			if (GUI.Button (new Rect (posX + leftPanelWidth + 235, posY + 20, 50, 23), teamText, GeneralUI.instance.panelButton)) {
				if (teamIdDisplay) {
					teamIdDisplay = false;
				} else if (AI.teams.Count >0) {
					teamIdDisplay = true;
				}
			}

			if (teamIdDisplay) {
				if (GUI.Button (new Rect (posX + leftPanelWidth + 235, posY - 10, 200, 23), "[-] " + Localisation.GetLocalText ("editor_no_team"),GeneralUI.instance.panelButton)) {
					// The unit is removed through AI.teams indexed by its team's id, which relies
					// on a team's id matching its index in AI.teams.
					if(tools.selectedUnit.state.team!=null){
						AI.teams[tools.selectedUnit.state.team.id].RemoveUnit(tools.selectedUnit);
					}
					teamIdDisplay = false;
				}
				for (i = 0; i < AI.teams.Count; i++) {
					if (GUI.Button (new Rect (posX + leftPanelWidth + 235, posY - 10 - 30 * (AI.teams.Count - i), 200, 23), "[" + (i + 1) + "] " + AI.teams [i].name,GeneralUI.instance.panelButton)) {
						AI.teams [i].AddUnit(tools.selectedUnit);
						teamIdDisplay = false;
					}
				}
				float mouseX=Event.current.mousePosition.x;
				float mouseY=Event.current.mousePosition.y;
				if(mouseX>=posX + leftPanelWidth + 265 && mouseX<=posX + leftPanelWidth + 450 && mouseY>posY - 10 - 30*i){
					CursorActions.controlsActive = false;
					App.map.cameraControl.controlsActive = false;
				}
			}

			//rename
			if (tools.selectedUnit.history.customName == string.Empty) {
				if (GUI.Button (new Rect (posX + leftPanelWidth + 300, posY + 20, 200, 23), Localisation.GetLocalText ("rename_title"),GeneralUI.instance.panelButton)) {
					renamePanel.Show(tools.selectedUnit);
				}
			} else {
				if (GUI.Button (new Rect (posX + leftPanelWidth + 300, posY + 20, 200, 23), tools.selectedUnit.history.customName,GeneralUI.instance.panelButton)) {
					renamePanel.Show(tools.selectedUnit);
				}
			}
				
			//unit strength
			int oldStrength=tools.selectedUnit.state.strength/10;
			// Strength is stored in tens and edited as 1..10. Typing 7 stores 70, 0 stores 10, and
			// a stored 75 appears as 7. The plate is redrawn when the value differs from the one
			// read before the edit box.
			EditBox.EditIntButton(new Rect(posX + leftPanelWidth + 530,posY + 22,20,20),oldStrength,"unit_strength",(int value)=>{
				tools.selectedUnit.SetState(App.game.actualGameState).strength=Mathf.Max(1,Mathf.Min(10,value))*10;
			});
			if(tools.selectedUnit.IsDeployed() && tools.selectedUnit.state.strength/10!=oldStrength){
				tools.selectedUnit.visuals.UpdatePlates(true,false,false,false,false);
			}
				
			//experience
			int oldExperience=GameExperience.GetExperienceStars(tools.selectedUnit,App.game.actualGameState);
			// Stars are clamped to 0..10, and the plate is redrawn when the star count differs
			// from before the edit.
			EditBox.EditIntButton(new Rect(posX + leftPanelWidth + 550,posY + 22,20,20),oldExperience,"unit_experience",(int value)=>{
				GameExperience.SetExperienceStars(tools.selectedUnit,Mathf.Max(0,Mathf.Min(10,value)),App.game.actualGameState);
			});
			if(tools.selectedUnit.IsDeployed() && GameExperience.GetExperienceStars(tools.selectedUnit,App.game.actualGameState)!=oldExperience){
				tools.selectedUnit.visuals.UpdatePlateExperience();
			}

			// Entrenchment is only offered for deployed units of category id 0; it is set on the
			// unit's hex, clamped to 0..10, and the visuals are refreshed in the same callback.
			if (tools.selectedUnit.state.unitType.category.id == 0 && tools.selectedUnit.IsDeployed()) {
				//entrenchment
				EditBox.EditIntButton(new Rect(posX + leftPanelWidth + 570,posY + 22,20,20),tools.selectedUnit.state.hex.state.entrenchment,"unit_entrenchment",(int value)=>{
					GameEntrenchment.SetEntrenchment(tools.selectedUnit.state.hex,Mathf.Max(0,Mathf.Min(10,value)),App.game.actualGameState);
					tools.selectedUnit.visuals.UpdateEntrenchment();
				});
			}

		}
	}

	

	/// <summary>
	/// Clicking a special tile clears markers and then sets up its map view: deploy markers for 6,
	/// supply display for 8, and the hex selection with city plates for 10.
	/// </summary>
	void ContentSpecial(){
		//draw options for hex
		scrollPos=GeneralUI.scrollBarDefault.Horizontal(posX + leftPanelWidth - 1, posY + 43, buttonCount * 148 + 3, -95, 0, specials.Length, scrollPos,Mathf.Min(specials.Length,buttonCount) );

		int i = 0;
		foreach (string special in specials) {
			if (i >= (int)scrollPos && i - (int)scrollPos < buttonCount) {
				if (GUI.Button (new Rect (posX + leftPanelWidth + (i - (int)scrollPos) * 148, posY + 65, 148, 99), GeneralUI.emptyString, barBox)) {
					selectedSpecial = i;
					tools.ClearMarkers ();
					if (selectedSpecial == 6) {
						tools.DisplayDeployMarkers ();
					}
					if (selectedSpecial == 8) {
						App.map.displayMode.SetSupplyMode ();
					} else {
						App.map.displayMode.SetNormalMode ();
					}
					// Any other special restores the normal hex selection and unit visibility and
					// hides the plates.
					if (selectedSpecial == 10) {
						tools.UpdateSelectedHex(true);
						App.scenarioController.unitsContainer.gameObject.SetActive(false);
						App.map.cityPlateManager.ShowCityPlates();

					} else {
						tools.UpdateSelectedHex(false);
						HideShowUnits();

						App.map.cityPlateManager.HideCityPlates();
					}
					SoundPlayer.Play (SoundPlayer.enums.unitSelect);
				}

				GUI.DrawTexture (new Rect (posX + leftPanelWidth + (i - (int)scrollPos) * 148 + 4, posY + 65 + 4, 140, 91), buttonIcons[i], ScaleMode.StretchToFill, false);
				if (selectedSpecial == i) {
					GUI.DrawTexture (new Rect (posX + leftPanelWidth + (i - (int)scrollPos) * 148, posY + 65, 148, 99), boxSelected, ScaleMode.ScaleAndCrop, true);
				}

				GUI.Label (new Rect (posX + leftPanelWidth + (i - (int)scrollPos) * 148 + 11, posY + 135, 128, 30), specials [i], boxTextBlackStyle);
				GUI.Label (new Rect (posX + leftPanelWidth + (i - (int)scrollPos) * 148 + 10, posY + 134, 128, 30), specials [i], boxTextStyle);
			}
			i++;
		}

		// The clear-all button appears only in developer mode for specials 0..3. Specials 0 and 1
		// both clear roadType and roads, 2 clears rails and 3 clears rivers; -1 means none, and
		// each hex has 6 sides.
		if (App.developer && selectedSpecial >= 0 && selectedSpecial <= 3) {
			if (GUI.Button (new Rect (posX + leftPanelWidth + 45, posY + 20, 150, 23), Localisation.GetLocalText ("editor_clear_all"),GeneralUI.instance.panelButton)) {
				foreach (Hex hex in App.game.scenario.hexes) {
					if (selectedSpecial == 0 || selectedSpecial == 1) {
						if (hex.roadType != -1) {
							hex.roadType = -1;
							for (int side = 0; side < 6; side++) {
								hex.roads [side] = false;
							}
						}
					} else if (selectedSpecial == 2) {
						if (hex.railType != -1) {
							hex.railType = -1;
							for (int side = 0; side < 6; side++) {
								hex.rails [side] = false;
							}
						}
					} else if (selectedSpecial == 3) {
						//river
						if (hex.riverType != -1) {
							hex.riverType = -1;
							for (int side = 0; side < 6; side++) {
								hex.rivers [side] = false;
							}
						}
					}
				}
			}
		} else if (selectedSpecial == 4) {
			
		} else if (selectedSpecial == 5) {
			//victory point
			GUI.Label (new Rect (posX + leftPanelWidth + 45, posY + 20, 150, 23), Localisation.GetLocalText ("editor_victory_point"), subSettingStyle);
			// The chosen type is only stored in this field.
			victoryPointType=GUI.Toolbar (new Rect (posX + leftPanelWidth + 200, posY + 20, 400, 23), victoryPointType,victoryPointStrings,GeneralUI.instance.panelButton);
				
		} else if (selectedSpecial == 6) {
			//2 deploy hex
			
			GUI.Label (new Rect (posX + leftPanelWidth + 435, posY + 21, 50, 23), Localisation.GetLocalText ("editor_available_turns"), subSettingStyle);
			EditBox.EditIntButton (new Rect (posX + leftPanelWidth + 515, posY + 22, 30, 20), deployPointAvailableFrom,(int val) => {deployPointAvailableFrom=val;});
			GUI.Label (new Rect (posX + leftPanelWidth + 545, posY + 21, 10, 23), Localisation.GetLocalText ("-"), subSettingStyle);
			EditBox.EditIntButton (new Rect (posX + leftPanelWidth + 555, posY + 22, 30, 20), deployPointAvailableUntil,(int val) => {deployPointAvailableUntil=val;});

			//deploy alliances
			GUI.Label (new Rect (posX + leftPanelWidth + 45, posY + 21, 70, 23), Localisation.GetLocalText ("editor_alliances"), subSettingStyle);
			// Toggles start at index 1, so the first alliance gets no checkbox. Membership is
			// tested by alliance id against i, which relies on alliance ids matching their
			// indices.
			for (i = 1; i < App.game.scenario.alliances.Count; i++) {
				bool allianceOn = false;
				foreach (Alliance alliance in exitPointAlliances) {
					if (alliance.id == i) {
						allianceOn = true;
					}
				}
				GUI.color=App.game.scenario.alliances [i].color;
				if (allianceOn != GUI.Toggle (new Rect (posX + leftPanelWidth + 125 + 30 * (i - 1), posY + 17, 30, 30), allianceOn, string.Empty,GeneralUI.editorUI.settingsPanel.checkBoxStyle)) {
					if (allianceOn) {
						foreach (Alliance alliance in exitPointAlliances) {
							if (alliance.id == i) {
								exitPointAlliances.Remove (alliance);
								// Stopping right after Remove keeps the foreach from advancing
								// over a list it has just changed, which would throw.
								break;
							}
						}
					} else {
						exitPointAlliances.Add (App.game.scenario.alliances [i]);
					}
				}
				GUI.color=Color.white;
			}

			//deploy categories
			for (i = 0; i < App.unitCategories.Count; i++) {
				bool unitClassOn = exitPointCategories [i];
				// Category 0 is drawn at offset 240, one 60-pixel step left of 300, because the
				// position uses i - 1.
				GUI.DrawTexture (new Rect(posX + leftPanelWidth + 300 + 60 * (i - 1), posY + 24, 16, 16),GeneralUI.commandPointIcons[i]);
				if (unitClassOn != GUI.Toggle (new Rect (posX + leftPanelWidth + 320 + 60 * (i - 1), posY + 17, 60, 30), unitClassOn, string.Empty, GeneralUI.editorUI.settingsPanel.checkBoxStyle)) {
					exitPointCategories [i] = !unitClassOn;
				}
			}
		} else if (selectedSpecial == 7) {
			//4 territory filling
			if (GUI.Button (new Rect (posX + leftPanelWidth + 55, posY + 20, 150, 23), Localisation.GetLocalText ("editor_fill_map"),GeneralUI.instance.panelButton)) {
				GeneralUI.popupDialog.Show("editor_fill_map_title","editor_fill_map_text",string.Empty,
				() => {
					foreach (Hex hex in App.game.scenario.hexes) {
						// Only hexes with no unit in layer 0 change owner; each gets
						// selectedFaction as both original and current faction, and territories
						// are rebuilt afterwards.
						if (hex.State(App.game.actualGameState).units [0] == null) {
							hex.originalFaction = selectedFaction;
							hex.SetState(App.game.actualGameState).faction = selectedFaction;
						}
					}
					GameTerritory.Setup();
				}
				);
			}
			
		} else if (selectedSpecial == 8) {
			//supply point
			GUI.Label (new Rect (posX + leftPanelWidth + 45, posY + 21, 150, 23), Localisation.GetLocalText ("editor_supply_output"), subSettingStyle);
			// Output is clamped to 0..200.
			EditBox.EditIntButton (new Rect (posX + leftPanelWidth + 200, posY + 22, 50, 20), hexProduction,(int val) => {hexProduction=Mathf.Min(200, Mathf.Max(0, val));});
		} else if (selectedSpecial == 9) {

			//E exit point
			GUI.Label (new Rect (posX + leftPanelWidth + 45, posY + 21, 70, 23), Localisation.GetLocalText ("editor_alliances"), subSettingStyle);

			//exit alliances
			for (i = 1; i < App.game.scenario.alliances.Count; i++) {
				bool allianceOn = false;
				foreach (Alliance alliance in exitPointAlliances) {
					if (alliance.id == i) {
						allianceOn = true;
					}
				}
				GUI.color=App.game.scenario.alliances [i].color;
				// Same toggles as the deploy panel, editing the same exitPointAlliances list and
				// exitPointCategories array, so settings carry over between specials 6 and 9.
				if (allianceOn != GUI.Toggle (new Rect (posX + leftPanelWidth + 125 + 30 * (i - 1), posY + 17, 30, 30), allianceOn, string.Empty,GeneralUI.editorUI.settingsPanel.checkBoxStyle)) {
					if (allianceOn) {
						foreach (Alliance alliance in exitPointAlliances) {
							if (alliance.id == i) {
								exitPointAlliances.Remove (alliance);
								break;
							}
						}
					} else {
						exitPointAlliances.Add (App.game.scenario.alliances [i]);
					}
				}
				GUI.color=Color.white;
			}

			//exit categories
			for (i = 0; i < App.unitCategories.Count; i++) {
				GUI.DrawTexture (new Rect(posX + leftPanelWidth + 300 + 60 * (i - 1), posY + 24, 16, 16),GeneralUI.commandPointIcons[i]);
				bool unitClassOn = exitPointCategories [i];
				if (unitClassOn != GUI.Toggle (new Rect (posX + leftPanelWidth + 320 + 60 * (i - 1), posY + 17, 60, 30), unitClassOn, string.Empty, GeneralUI.editorUI.settingsPanel.checkBoxStyle)) {
					exitPointCategories [i] = !unitClassOn;
				}
			}

			//exit redeploy
			exitPointRedeploy = GUI.Toggle (new Rect (posX + leftPanelWidth + 450, posY + 17, 100, 30), exitPointRedeploy, Localisation.GetLocalText ("editor_allow_redeploy"), GeneralUI.editorUI.settingsPanel.checkBoxStyle);

		} else if (selectedSpecial == 10) {

			//hex display name
			GUI.Label (new Rect (posX + leftPanelWidth + 45, posY + 21, 100, 23), Localisation.GetLocalText ("editor_hex_name"), subSettingStyle);
			// The name field is shown only while a hex is selected.
			if (tools.selectedHex != null) {
				hexLocationName = GUI.TextField (new Rect (posX + leftPanelWidth + 150, posY + 22, 200, 20), hexLocationName, GeneralUI.editorUI.settingsPanel.editStyle);
			}

			bool confirm = false;
			if (GUI.Button (new Rect (posX + leftPanelWidth + 350, posY + 20, 100, 23), Localisation.GetLocalText ("confirm"),GeneralUI.instance.panelButton)) {
				confirm = true;
			}
			// Enter or keypad Enter confirms like the button; this checks every key event that
			// reaches OnGUI, both key-down and key-up.
			if (Event.current.isKey) {
				if (Event.current.keyCode == KeyCode.KeypadEnter || Event.current.keyCode == KeyCode.Return) {
					confirm = true;
				}
			}
			if (tools.selectedHex != null) {
				if (confirm) {
					// City plates are rebuilt and shown so the new name appears at once.
					tools.selectedHex.customName = hexLocationName;
					App.map.cityPlateManager.CreateCityPlates();
					App.map.cityPlateManager.ShowCityPlates();
				}

				// Delete stores an empty name on the hex and rebuilds the plates.
				if (GUI.Button (new Rect (posX + leftPanelWidth + 450, posY + 20, 100, 23), Localisation.GetLocalText ("delete"),GeneralUI.instance.panelButton)) {
					hexLocationName = string.Empty;
					tools.selectedHex.customName = hexLocationName;

					App.map.cityPlateManager.CreateCityPlates();
					App.map.cityPlateManager.ShowCityPlates();
				}
			}
		}
	}

	/// <summary>
	/// Walks the decoration types with the same order and orientated break as Start, so tile index
	/// i matches decorationIcons[i]; the scrollbar is sized afterwards from the final count.
	/// </summary>
	void ContentObjects(){
		int i = 0;

		foreach (DecorationType type in App.decorationTypes) {
			if(!type.noEditor){
				for (int j = 0; j < type.variations; j++) {
					if (i >= (int)scrollPos && i - (int)scrollPos < buttonCount) {
						if (GUI.Button (new Rect (posX + leftPanelWidth + (i - (int)scrollPos) * 148, posY + 65, 148, 99), type.name, barBox)) {
							selectedDecorationType = type;
							selectedDecorationVariation = j;
							SoundPlayer.Play (SoundPlayer.enums.unitSelect);
						}
						
						// Resources.Load followed by "as Texture2D" gives null when no such
						// texture exists, and that tile is then drawn without an icon.
						if(decorationIcons[i]!=null){
							GUI.DrawTexture (new Rect (posX + leftPanelWidth + (i - (int)scrollPos) * 148 + 4, posY + 65 + 4, 140, 91), decorationIcons[i], ScaleMode.StretchToFill, false);
						}
						if (selectedDecorationType.id == type.id && selectedDecorationVariation == j) {
							GUI.DrawTexture (new Rect (posX + leftPanelWidth + (i - (int)scrollPos) * 148, posY + 65, 148, 99), boxSelected, ScaleMode.ScaleAndCrop, true);
						}
					}
					i++;
					// Orientated types offer a single tile, matching the single icon Start loaded
					// for them.
					if(type.terrainType!=null && type.terrainType.orientated){
						break;
					}
				}
			}
		}
		scrollPos=GeneralUI.scrollBarDefault.Horizontal(posX + leftPanelWidth - 1, posY + 43, buttonCount * 148 + 3, -95, 0, i, scrollPos,Mathf.Min(i,buttonCount) );

		bool hideUnitsState = Settings.editorHideUnits;
		hideUnitsState = GUI.Toggle (new Rect (posX + leftPanelWidth + 480, posY + 17, 100, 30), hideUnitsState, Localisation.GetLocalText ("editor_hide_units"),GeneralUI.editorUI.settingsPanel.checkBoxStyle);
		if (hideUnitsState != Settings.editorHideUnits) {
			Settings.editorHideUnits = hideUnitsState;
			if(hideUnitsState){
				tools.instance.selectMarker.SetActive(false);
			} else {
				if(tools.selectedUnit!=null){
					tools.instance.selectMarker.SetActive(true);
				}
			}
			SetMode(mode);
		}
	}

	/// <summary>
	/// A null category shows every category; Start uses this overload, while later calls pass
	/// selectedCategory.
	/// </summary>
	public void UpdateUnitsList(){
		UpdateUnitsList(null);
	}

	/// <summary>
	/// Keeps types that match the category and are available to the selected faction's type. When
	/// filterUnavailableUnits is on, it also requires the scenario date to fall between the type's
	/// date and expiry, with null meaning no bound.
	/// </summary>
	public void UpdateUnitsList(UnitCategory category){
		unitsList.Clear();
		foreach (UnitType unitType in availableUnitTypes) {
			if (category == null || category.id == unitType.category.id) {
				if(unitType.factionTypes.Contains(selectedFaction.factionType) && !unitType.noEditor){
					if(filterUnavailableUnits){
						if(unitType.stats.date==null || unitType.stats.date<=App.game.scenario.state.date){
							if(unitType.stats.expire==null || unitType.stats.expire>App.game.scenario.state.date){
								unitsList.Add (unitType);
							}
						}
					} else {
						unitsList.Add (unitType);
					}
				}
			}
		}
	}

	/// <summary>
	/// Clears the unit queue.
	/// </summary>
	public void Exit(){
		unitQueue.Clear ();
	}
}
