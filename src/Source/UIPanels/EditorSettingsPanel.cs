/*
 * Draws a modal scenario-editor window with Unity's immediate-mode GUI and writes each edit
 * straight into App.game.scenario and its state for App.game.actualGameState. Start lays out the
 * window and builds the localized label tables once, Show and Hide bracket each visit, and Hide
 * applies the world rebuilds flagged by allianceChanged and teamChanged. While visible, OnGUI
 * draws the active tab and routes to ContentAlliance, ContentSettings, ContentTriggers or the
 * mission and AI sub-panels. One scrollPos field is shared by the faction list, the specialisation
 * lists and the trigger tree. The trigger tab keeps its selection in mode and the selected*
 * fields, which the triggers sub-panel reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EditorSettingsPanel : MonoBehaviour
{
	/// <summary>
	/// Interaction state for the trigger tab. In normal, clicks select items. In moveToFolder, the
	/// next folder click becomes the destination for the selected trigger or folder. In
	/// selectTrigger, the next trigger click goes to the editor tools instead of selecting the
	/// trigger. Right-click, tab switches and most trigger-tab actions drop back to normal.
	/// </summary>
	public enum modes
	{
		normal,
		moveToFolder,
		selectTrigger
	}

	/// <summary>
	/// Tab order matches the tab buttons and the slices of the tab-strip texture in OnGUI, from
	/// left to right.
	/// </summary>
	private enum tabs
	{
		alliances,
		settings,
		mission,
		triggers,
		ai_setup
	}

	/// <summary>
	/// Public so other editor code can set it; right-click in Update and most trigger-tab actions
	/// reset it to normal.
	/// </summary>
	public modes mode;

	/// <summary>
	/// Gates Update and OnGUI; in this class only Show and Hide change it.
	/// </summary>
	public bool visible;

	public Texture2D background;

	/// <summary>
	/// Replaced in Start by one image that holds all five tab highlights stacked vertically, each a
	/// fifth of its height.
	/// </summary>
	public Texture2D tabImages;

	public Texture2D colourBox;

	public Texture2D check;

	public Texture2D uncheck;

	/// <summary>
	/// Land, naval and air supply icons in that order, drawn above the three command columns of the
	/// faction list.
	/// </summary>
	public Texture2D[] supplyIcons;

	public Texture2D highlight;

	public GUIStyle tabStyle;

	public GUIStyle textStyle;

	public GUIStyle textCenterStyle;

	public GUIStyle checkBoxStyle;

	public GUIStyle radioButtonStyle;

	public GUIStyle addButton;

	public GUIStyle removeButton;

	public GUIStyle cloneButton;

	public GUIStyle folderButton;

	public GUIStyle upButton;

	public GUIStyle downButton;

	public GUIStyle rootButton;

	public GUIStyle intoFolderButton;

	public GUIStyle editStyle;

	public GUIStyle editLargeStyle;

	public GUIStyle prevAvatarButton;

	public GUIStyle nextAvatarButton;

	public GUIStyle factionBarButton;

	/// <summary>
	/// Top-left corner of the window, computed once in Start. Every control rect is an offset from
	/// it, so resizing the screen after Start leaves the window where it was.
	/// </summary>
	private int posX;

	private int posY;

	/// <summary>
	/// Localized alliance names indexed by alliance id. Rebuilt in Show and after an alliance is
	/// added so its length follows alliances.Count; index 0 is skipped when toolbar labels are
	/// built.
	/// </summary>
	private string[] allianceNames;

	public string[] climateTypes;

	public string[] weatherTypes;

	/// <summary>
	/// Radio labels for the date progress grid: index 0 is days per turn and index 1 is turns per
	/// day, matching turnProgressType.
	/// </summary>
	private string[] turnProgressNames;

	private string[] triggerEventTypes;

	/// <summary>
	/// 0 when scenario.daysPerTurn is at least 1, and 1 when it is zero or negative; the settings
	/// tab stores turns per day with a negative sign.
	/// </summary>
	private int turnProgressType;

	/// <summary>
	/// Current tab; starts as alliances, the enum's first value.
	/// </summary>
	private tabs tab;

	private string[] ambients;

	public Trigger selectedTrigger;

	public TriggerCondition selectedCondition;

	public TriggerEffect selectedEffect;

	public TriggerFolder selectedFolder;

	/// <summary>
	/// Trigger whose remove button was clicked during the tree walk. ContentTriggers removes it
	/// after the walk so a folder's trigger list isn't changed while it is being enumerated.
	/// </summary>
	private Trigger killTrigger;

	/// <summary>
	/// Set from scenario.folders[0] in Start. The trigger tree is drawn from it, and it is the
	/// fallback target for new triggers and folders.
	/// </summary>
	private TriggerFolder rootFolder;

	private const int maxFolderLevel = 5;

	private Color folderColor;

	private bool editName;

	/// <summary>
	/// True while the alliance tab shows the faction-type picker in place of the faction list;
	/// picking a type clears it.
	/// </summary>
	private bool factionAddMode;

	/// <summary>
	/// Holds the magnitude of daysPerTurn shown in the date progress edit box. The initial 1
	/// matches the daysPerTurn that a switch to days per turn sets.
	/// </summary>
	private int turnProgressValue = 1;

	/// <summary>
	/// Flat list of every faction's specialisations, gathered in Start. The add and remove actions
	/// in SpecialisationControls keep it in step so the settings tab can list them all in one
	/// scroll view.
	/// </summary>
	private List<Specialisation> specialisations = new List<Specialisation>();

	private bool addSpecMode;

	/// <summary>
	/// Specialisation types that can still be given to specFaction; refilled by
	/// GetAvailableSpecTypes.
	/// </summary>
	private List<SpecialisationType> availableSpecTypes = new List<SpecialisationType>();

	/// <summary>
	/// Set when a faction changes alliance or is moved by an alliance removal.
	/// </summary>
	private bool updateSpecs;

	/// <summary>
	/// Faction picked in the add-specialisation view; Start sets it to the first scenario faction.
	/// </summary>
	private Faction specFaction;

	private SpecialisationType specType;

	private Faction selectedFaction;

	/// <summary>
	/// Index of selectedFaction in scenario.factions, or -1 for none. After a removal it picks the
	/// faction that moved into the same slot.
	/// </summary>
	private int selectedFactionIndex = -1;

	/// <summary>
	/// Number of trigger tree rows shown at once; both the scroll range and the drawn window of
	/// rows depend on it.
	/// </summary>
	private int triggerListLimit = 10;

	public Hex aiHex;

	public bool addCondition;

	public bool addEffect;

	public string[] conditions;

	public string[] effects;

	private Color[] colors = new Color[10]
	{
		new Color(0.8784314f, 0.7490196f, 0.01960784f),
		new Color(0.6078432f, 0.1411765f, 0.09411765f),
		new Color(0.4745098f, 0.4980392f, 0.1215686f),
		new Color(0.8f, 0.8f, 0.8f),
		new Color(0.1171875f, 0.359375f, 0.65625f),
		new Color(0.46875f, 0.19921875f, 0.5703125f),
		new Color(0.7578125f, 0.5f, 0.0078125f),
		new Color(0.72265625f, 0.73828125f, 0.16796875f),
		new Color(0.296875f, 0.60546875f, 0.34765625f),
		new Color(0.51171875f, 0.8671875f, 0.87890625f)
	};

	/// <summary>
	/// Set by the alliance tab when a control type or a faction's alliance changes. Hide then
	/// rebuilds friends, foes, unit plates, territory and the player alliance once, on close, not
	/// on every frame.
	/// </summary>
	private bool allianceChanged;

	/// <summary>
	/// Set by a team button click. It stays true after Hide while teams are non-consecutive, so the
	/// check runs again on the next Hide.
	/// </summary>
	private bool teamChanged;

	/// <summary>
	/// Top row of whichever scroll list is on screen. The faction list, both specialisation views
	/// and the trigger tree all read and write this one value, so an offset set on one tab carries
	/// over to the next.
	/// </summary>
	private float scrollPos;

	/// <summary>
	/// Separate offsets for the selected trigger's conditions and effects lists (C, E) and for the
	/// add-condition and add-effect pickers (CL, EL).
	/// </summary>
	private float scrollPosC;

	private float scrollPosE;

	private float scrollPosCL;

	private float scrollPosEL;

	/// <summary>
	/// Number of factions whose alliance id isn't 0, which is the row count of the faction list's
	/// scroll bar; adding and removing factions keep it in step.
	/// </summary>
	private int listedFactionsCount;

	public MissionPanel missionPanel;

	public TriggersPanel triggersPanel;

	public EditorAIPanel aiPanel;

	public ColourPickerPanel colourPicker;

	/// <summary>
	/// Runs before the first OnGUI because every drawing call depends on posX, posY and the label
	/// arrays set here. It centres the window, loads textures and localized tables, builds the
	/// specialisation list and faction count, and moves the no-man's-land faction to index 0.
	/// </summary>
	private void Start()
	{
		posX = (Screen.width - background.width) / 2;
		// On screens at least 1024 pixels tall the window sits 60 pixels above centre. For
		// example, a 1200-high screen and a 700-high background give (1200-700-120)/2 = 190
		// instead of 250.
		if (Screen.height >= 1024)
		{
			posY = (Screen.height - background.height - 120) / 2;
		}
		else
		{
			posY = (Screen.height - background.height) / 2;
		}
		selectedTrigger = null;
		selectedCondition = null;
		selectedEffect = null;
		// Requires the scenario to have at least one folder, since the root of the trigger tree is
		// folders[0].
		rootFolder = App.game.scenario.folders[0];
		folderColor = new Color(242f / 255f, 210f / 255f, 147f / 255f);
		missionPanel = new MissionPanel();
		missionPanel.Init();
		aiPanel = new EditorAIPanel();
		aiPanel.Init(this);
		tabImages = Memory.LoadUITexture("Graphics/UI/tabs_5.png");
		supplyIcons = new Texture2D[3];
		supplyIcons[0] = Memory.LoadUITexture("Graphics/UI/resource_landsupply.png");
		supplyIcons[1] = Memory.LoadUITexture("Graphics/UI/resource_navalsupply.png");
		supplyIcons[2] = Memory.LoadUITexture("Graphics/UI/resource_airsupply.png");
		// Holds only three names at this point; Show replaces the array with one name per current
		// alliance.
		allianceNames = new string[3]
		{
			Localisation.GetLocalText("alliance_0"),
			Localisation.GetLocalText("alliance_1"),
			Localisation.GetLocalText("alliance_2")
		};
		turnProgressNames = new string[2]
		{
			Localisation.GetLocalText("editor_daysperturn"),
			Localisation.GetLocalText("editor_turnsperday")
		};
		// Indexed by climate id, so ids must run from 0 to climates.Count-1 for the climate radio
		// grid to line up.
		climateTypes = new string[App.climates.Count];
		foreach (Climate climate in App.climates)
		{
			climateTypes[climate.id] = Localisation.GetLocalText("climate_" + climate.name);
		}
		weatherTypes = new string[4]
		{
			Localisation.GetLocalText("weather_calm"),
			Localisation.GetLocalText("weather_rain"),
			Localisation.GetLocalText("weather_snow"),
			Localisation.GetLocalText("weather_sandstorm")
		};
		ambients = new string[3]
		{
			Localisation.GetLocalText("ambient_none"),
			Localisation.GetLocalText("ambient_ground"),
			Localisation.GetLocalText("ambient_naval")
		};
		triggerEventTypes = new string[8]
		{
			Localisation.GetLocalText("trigger_event_0"),
			Localisation.GetLocalText("trigger_event_1"),
			Localisation.GetLocalText("trigger_event_2"),
			Localisation.GetLocalText("trigger_event_3"),
			Localisation.GetLocalText("trigger_event_4"),
			Localisation.GetLocalText("trigger_event_5"),
			Localisation.GetLocalText("trigger_event_6"),
			Localisation.GetLocalText("trigger_event_7")
		};
		// Localized names for condition ids 0 to 24 and, below, effect ids 0 to 31. The add
		// pickers pass the list index straight to AddCondition and AddEffect as the type id.
		conditions = new string[25];
		for (int i = 0; i < conditions.Length; i++)
		{
			conditions[i] = Localisation.GetLocalText("trigger_condition_" + i);
		}
		effects = new string[32];
		for (int j = 0; j < effects.Length; j++)
		{
			effects[j] = Localisation.GetLocalText("trigger_effect_" + j);
		}
		// Copies references only; SpecialisationControls later edits the faction lists and this
		// list together.
		foreach (Faction faction in App.game.scenario.factions)
		{
			foreach (Specialisation specialisation in faction.specialisations)
			{
				specialisations.Add(specialisation);
			}
		}
		// Requires at least one faction.
		specFaction = App.game.scenario.factions[0];
		GetAvailableSpecTypes(specFaction);
		// Counts the factions the alliance tab will list, skipping those in alliance id 0.
		listedFactionsCount = 0;
		foreach (Faction listedFaction in App.game.scenario.factions)
		{
			if (listedFaction.alliance.id != 0)
			{
				listedFactionsCount++;
			}
		}
		// Finds the faction of type App.noMansLand and moves it to index 0, shifting the earlier
		// factions one slot right. For example, if it is found at k=3, slots 3, 2 and 1 take the
		// contents of slots 2, 1 and 0, and then slot 0 receives it.
		for (int k = 0; k < App.game.scenario.factions.Count; k++)
		{
			Faction noMansLandFaction = App.game.scenario.factions[k];
			if (noMansLandFaction.factionType == App.noMansLand)
			{
				for (int shift = k; shift > 0; shift--)
				{
					App.game.scenario.factions[shift] = App.game.scenario.factions[shift - 1];
				}
				App.game.scenario.factions[0] = noMansLandFaction;
				break;
			}
		}
	}

	/// <summary>
	/// Makes the panel visible. It derives the date-progress radio choice from the sign of
	/// daysPerTurn and rebuilds allianceNames with one localized entry per current alliance.
	/// </summary>
	public void Show()
	{
		visible = true;
		if (App.game.scenario.daysPerTurn >= 1)
		{
			turnProgressType = 0;
		}
		else
		{
			turnProgressType = 1;
		}
		allianceNames = new string[App.game.scenario.alliances.Count];
		for (int i = 0; i < allianceNames.Length; i++)
		{
			allianceNames[i] = Localisation.GetLocalText("alliance_" + i);
		}
	}

	/// <summary>
	/// Closes the panel. It applies any pending alliance and team changes first and always resets
	/// mode.
	/// </summary>
	public void Hide()
	{
		mode = modes.normal;
		if (allianceChanged)
		{
			allianceChanged = false;
			// Friend and foe sets and unit plates depend on which alliances are human or AI and
			// which factions belong to each, so they are rebuilt for every alliance.
			foreach (Alliance alliance in App.game.scenario.alliances)
			{
				alliance.SetFriendsAndFoes(App.game);
				alliance.BuildUnitPlates();
			}
			// A deployed land unit standing on a hex held by another alliance takes that hex for
			// its own faction and becomes its original owner, and any capture point there is
			// reset. This makes ownership match the new alliance layout before territory is
			// rebuilt.
			foreach (Unit unit in App.game.scenario.State(App.game.actualGameState).units)
			{
				if (unit.IsDeployed())
				{
					if (unit.State(App.game.actualGameState).unitType.category.IsCategory(App.categories.land) && unit.State(App.game.actualGameState).hex.State(App.game.actualGameState).faction.alliance.id != unit.faction.alliance.id)
					{
						unit.State(App.game.actualGameState).hex.SetState(App.game.actualGameState).faction = unit.faction;
						unit.State(App.game.actualGameState).hex.originalFaction = unit.faction;
						if (unit.State(App.game.actualGameState).hex.capturePoint != null)
						{
							GameCapturePoints.ResetCapturePoint(unit.State(App.game.actualGameState).hex.capturePoint, App.game.actualGameState);
						}
					}
					// Plates of every deployed unit are reinitialised, not only land units, since
					// alliance membership or control may have changed.
					unit.visuals.visualStyle.plate.Init(unit);
				}
			}
			// Runs after hex owners are corrected, so territory is built from the updated
			// factions.
			GameTerritory.Setup();
			// Chooses the player alliance: the first human-controlled one, counting from the
			// starting alliance and wrapping around. With 4 alliances and starting id 2, the ids
			// checked are 2, 3, 0, 1. If none is human, playerAlliance keeps its old value.
			for (int i = 0; i < App.game.scenario.alliances.Count; i++)
			{
				Alliance candidate = App.game.scenario.GetAllianceById((i + App.game.scenario.startingAlliance.id) % App.game.scenario.alliances.Count);
				if (candidate.control == AllianceControl.type.human)
				{
					App.game.scenario.playerAlliance = candidate;
					break;
				}
			}
			GeneralUI.editorUI.minimap.RedoAllianceColours();
			GeneralUI.editorUI.generator.CreateExitPointMaterials();
		}
		// If the check fails, an error is shown and teamChanged stays set. The panel still closes,
		// but friends and foes are rebuilt only once the teams are consecutive.
		if (teamChanged)
		{
			if (TeamManager.HasNonConsecutiveTeamMembers(App.game.scenario))
			{
				GeneralUI.popupDialog.Show("nonconsecutive_teams_title", "nonconsecutive_teams_text", "icon_error");
			}
			else
			{
				foreach (Alliance alliance2 in App.game.scenario.alliances)
				{
					alliance2.SetFriendsAndFoes(App.game);
				}
				teamChanged = false;
			}
		}
		visible = false;
	}

	public void Toggle()
	{
		if (visible)
		{
			Hide();
		}
		else
		{
			Show();
		}
	}

	/// <summary>
	/// While visible, blocks map cursor and camera input every frame so clicks on the window don't
	/// act on the map. A right-click cancels any pending move-to-folder or select-trigger mode.
	/// </summary>
	private void Update()
	{
		if (visible)
		{
			CursorActions.controlsActive = false;
			App.map.cameraControl.controlsActive = false;
			if (Input.GetMouseButtonDown(1))
			{
				mode = modes.normal;
			}
		}
	}

	/// <summary>
	/// Runs for every GUI event. The active tab's highlight and content are drawn first, then the
	/// five tab buttons and the close button on each event.
	/// </summary>
	private void OnGUI()
	{
		if (visible)
		{
			// A negative depth draws this GUI above OnGUI output from scripts with a higher depth.
			GUI.depth = -5;
			GUI.DrawTexture(new Rect(posX, posY, background.width, background.height), background, ScaleMode.ScaleAndCrop, alphaBlend: true, 0f);
			switch (tab)
			{
			case tabs.alliances:
				// Each case draws one fifth of tabImages. The texture rect (0, 0.8, 1, 0.2) is the
				// top fifth in Unity's bottom-up texture coordinates, and each later tab moves 0.2
				// down in the texture and about 202 pixels right on screen.
				GUI.DrawTextureWithTexCoords(new Rect(posX + 14, posY + 37, 175f, 50f), tabImages, new Rect(0f, 0.8f, 1f, 0.2f), alphaBlend: false);
				ContentAlliance();
				break;
			case tabs.settings:
				GUI.DrawTextureWithTexCoords(new Rect(posX + 216, posY + 37, 175f, 50f), tabImages, new Rect(0f, 0.6f, 1f, 0.2f), alphaBlend: false);
				ContentSettings();
				break;
			case tabs.mission:
				GUI.DrawTextureWithTexCoords(new Rect(posX + 419, posY + 37, 175f, 50f), tabImages, new Rect(0f, 0.4f, 1f, 0.2f), alphaBlend: false);
				missionPanel.DisplayContent(posX, posY);
				break;
			case tabs.triggers:
				GUI.DrawTextureWithTexCoords(new Rect(posX + 621, posY + 37, 175f, 50f), tabImages, new Rect(0f, 0.2f, 1f, 0.2f), alphaBlend: false);
				ContentTriggers();
				break;
			case tabs.ai_setup:
				GUI.DrawTextureWithTexCoords(new Rect(posX + 824, posY + 37, 175f, 50f), tabImages, new Rect(0f, 0f, 1f, 0.2f), alphaBlend: false);
				aiPanel.DisplayContent(posX, posY);
				break;
			}
			if (GUI.Button(new Rect(posX + 19, posY + 23, 162f, 40f), Localisation.GetLocalText("editor_alliances"), tabStyle))
			{
				SwitchTab(tabs.alliances);
				SoundPlayer.Play(SoundPlayer.enums.tab);
			}
			if (GUI.Button(new Rect(posX + 221, posY + 23, 162f, 40f), Localisation.GetLocalText("settings"), tabStyle))
			{
				SwitchTab(tabs.settings);
				SoundPlayer.Play(SoundPlayer.enums.tab);
			}
			if (GUI.Button(new Rect(posX + 424, posY + 23, 162f, 40f), Localisation.GetLocalText("editor_mission"), tabStyle))
			{
				SwitchTab(tabs.mission);
				SoundPlayer.Play(SoundPlayer.enums.tab);
			}
			if (GUI.Button(new Rect(posX + 626, posY + 23, 162f, 40f), Localisation.GetLocalText("triggers"), tabStyle))
			{
				SwitchTab(tabs.triggers);
				SoundPlayer.Play(SoundPlayer.enums.tab);
			}
			if (GUI.Button(new Rect(posX + 829, posY + 23, 162f, 40f), Localisation.GetLocalText("editor_ai_setup"), tabStyle))
			{
				SwitchTab(tabs.ai_setup);
				SoundPlayer.Play(SoundPlayer.enums.tab);
			}
			if (GUI.Button(new Rect(posX + 20, posY + 694, 228f, 40f), Localisation.GetLocalText("close"), GeneralUI.instance.mainButton))
			{
				Hide();
			}
			// Read after every control has been drawn, so the hovered control's tooltip key is the
			// one passed on.
			Tooltip.Set(GUI.tooltip);
		}
	}

	/// <summary>
	/// Resets mode so a move or select action started on one tab can't finish on another. The AI
	/// panel's Show runs every time its tab is entered.
	/// </summary>
	private void SwitchTab(tabs newTab)
	{
		mode = modes.normal;
		tab = newTab;
		if (tab == tabs.ai_setup)
		{
			aiPanel.Show();
		}
	}

	/// <summary>
	/// Draws the alliance grid and the faction list and handles adding and removing alliances and
	/// factions. Alliance 0 has no column: toolbars use alliance id minus 1 as their index and add
	/// 1 back, so column i shows scenario.alliances[i+1].
	/// </summary>
	private void ContentAlliance()
	{
		GUI.Label(new Rect(posX + 50, posY + 100, 250f, 30f), Localisation.GetLocalText("editor_starting_alliance"), textStyle);
		GUI.Label(new Rect(posX + 50, posY + 130, 250f, 30f), Localisation.GetLocalText("editor_alliance_control"), textStyle);
		GUI.Label(new Rect(posX + 50, posY + 160, 250f, 30f), Localisation.GetLocalText("editor_alliance_colour"), textStyle);
		GUI.Label(new Rect(posX + 50, posY + 190, 250f, 30f), Localisation.GetLocalText("editor_alliance_team"), textStyle);
		GUI.Label(new Rect(posX + 50, posY + 220, 250f, 30f), Localisation.GetLocalText("facing"), textStyle);
		GUI.Label(new Rect(posX + 50, posY + 250, 250f, 30f), Localisation.GetLocalText("off_map_air_supply"), textStyle);
		// Width of each alliance column across 390 pixels: 4 alliances give 390/3 = 130, and 6
		// give 78. It needs at least two alliances.
		int columnWidth = 390 / (App.game.scenario.alliances.Count - 1);
		string[] allianceLabels = new string[App.game.scenario.alliances.Count - 1];
		// Labels for alliances 1 onward, skipping index 0.
		System.Array.Copy(allianceNames, 1, allianceLabels, 0, allianceLabels.Length);
		// Reassigned on every event, so the starting alliance and the actual game state's current
		// alliance always match the toolbar.
		App.game.scenario.startingAlliance = App.game.scenario.GetAllianceById(GUI.Toolbar(new Rect(posX + 250, posY + 100, 390f, 30f), App.game.scenario.startingAlliance.id - 1, allianceLabels, GeneralUI.instance.panelButton) + 1);
		App.game.scenario.SetState(App.game.actualGameState).currentAlliance = App.game.scenario.startingAlliance;
		// Centres the check mark in the starting alliance's column. With width 130 and starting id
		// 2, x = posX + 250 + 130 + 58.
		GUI.DrawTexture(new Rect(posX + 250 + (App.game.scenario.startingAlliance.id - 1) * columnWidth + (columnWidth - 14) / 2, posY + 105, 19f, 18f), check, ScaleMode.ScaleToFit);
		for (int i = 0; i < App.game.scenario.alliances.Count - 1; i++)
		{
			Alliance alliance = App.game.scenario.alliances[i + 1];
			// Neutral alliances always show AI control and can't be toggled.
			if (!alliance.neutral)
			{
				if (GUI.Button(new Rect(posX + 250 + i * columnWidth, posY + 130, columnWidth, 30f), Localisation.GetLocalText("editor_control_" + alliance.control), GeneralUI.instance.panelButton))
				{
					if (alliance.control == AllianceControl.type.human)
					{
						alliance.control = AllianceControl.type.ai;
					}
					else
					{
						alliance.control = AllianceControl.type.human;
					}
					allianceChanged = true;
				}
			}
			else
			{
				GUI.Label(new Rect(posX + 250 + i * columnWidth, posY + 132, columnWidth, 30f), Localisation.GetLocalText("editor_control_ai"), textCenterStyle);
			}
			// Tints the colour box with the alliance colour through contentColor, which is reset
			// to white right after so later controls aren't tinted.
			GUI.contentColor = alliance.color;
			if (GUI.Button(new Rect(posX + 250 + i * columnWidth, posY + 160, columnWidth, 30f), colourBox, GeneralUI.instance.panelButton))
			{
				colourPicker.Show(alliance);
			}
			GUI.contentColor = Color.white;
			string teamLabel = "-";
			// The first listed alliance (index 1) shows a fixed label instead of a team button.
			if (i != 0)
			{
				if (alliance.team != null)
				{
					teamLabel = (alliance.team.id + 1).ToString();
				}
				// Each click moves the alliance to the next team, and from the last team to no
				// team. The do-while keeps stepping while the new team is shared with a
				// non-adjacent alliance and not with an adjacent one; reaching no team always ends
				// the loop.
				if (GUI.Button(new Rect(posX + 250 + i * columnWidth, posY + 190, columnWidth, 30f), teamLabel, GeneralUI.instance.panelButton))
				{
					teamChanged = true;
					bool teamValid;
					do
					{
						// Team ids run from 0 to App.maxAlliances - 3 because of the modulo
						// App.maxAlliances - 2 below, so this branch catches the last team.
						if (alliance.team != null && alliance.team.id == App.maxAlliances - 2 - 1)
						{
							alliance.team.RemoveAlliance(alliance);
							teamValid = true;
						}
						else
						{
							if (alliance.team == null)
							{
								TeamManager.GetTeamById(App.game, 0).AddAlliance(alliance);
							}
							else
							{
								TeamManager.GetTeamById(App.game, (alliance.team.id + 1) % (App.maxAlliances - 2)).AddAlliance(alliance);
							}
							teamValid = true;
							// Scans alliances from index 2. Ids id-1 and id+1 are neighbours, and
							// the alliance itself is skipped by the range test. A non-adjacent
							// teammate marks the team invalid, but an adjacent teammate marks it
							// valid and stops the scan. So for id 3, a teammate at id 2 ends the
							// scan before id 5 is checked.
							for (int j = 2; j < App.game.scenario.alliances.Count; j++)
							{
								if (App.game.scenario.alliances[j].id != alliance.id - 1 && App.game.scenario.alliances[j].id != alliance.id + 1)
								{
									if (App.game.scenario.alliances[j].id >= alliance.id - 1 && App.game.scenario.alliances[j].id <= alliance.id + 1)
									{
										continue;
									}
									if (App.game.scenario.alliances[j].team != null && alliance.team != null && App.game.scenario.alliances[j].team.id == alliance.team.id)
									{
										teamValid = false;
									}
								}
								else if (App.game.scenario.alliances[j].team != null && alliance.team != null && App.game.scenario.alliances[j].team.id == alliance.team.id)
								{
									teamValid = true;
									break;
								}
							}
						}
					}
					while (!teamValid);
				}
			}
			else
			{
				GUI.Label(new Rect(posX + 250 + i * columnWidth, posY + 192, columnWidth, 30f), Localisation.GetLocalText("editor_neutral"), textCenterStyle);
			}
			string facingKey = "right";
			if (alliance.facing == 1)
			{
				facingKey = "left";
			}
			if (GUI.Button(new Rect(posX + 250 + i * columnWidth, posY + 220, columnWidth, 30f), Localisation.GetLocalText(facingKey), GeneralUI.instance.panelButton))
			{
				// Facing alternates between 0 (shown as right) and 1 (shown as left).
				alliance.facing = (alliance.facing + 1) % 2;
			}
			// Maps the stored integer to a checkbox. Clicks only switch between 0 and 1; any other
			// nonzero value shows as checked and is left as it is when unchecked.
			bool airSupply = true;
			if (alliance.offMapAirSupply == 0)
			{
				airSupply = false;
			}
			GeneralUI.CheckBox(new Rect(posX + 250 + i * columnWidth, posY + 250, columnWidth, 30f), ref airSupply, string.Empty);
			if (alliance.offMapAirSupply == 0 && airSupply)
			{
				alliance.offMapAirSupply = 1;
			}
			else if (alliance.offMapAirSupply == 1 && !airSupply)
			{
				alliance.offMapAirSupply = 0;
			}
		}
		// Normal view: column headers, up to nine faction rows with a scroll bar, and add, remove
		// and reorder buttons.
		if (!factionAddMode)
		{
			GUI.Button(new Rect(posX + 677, posY + 336, 16f, 16f), new GUIContent(GeneralUI.fundsIcon, Localisation.GetLocalText("resource_0")), textCenterStyle);
			GUI.Label(new Rect(posX + 700, posY + 336, 60f, 16f), Localisation.GetLocalText("income"), textCenterStyle);
			GUI.Label(new Rect(posX + 767, posY + 336, 60f, 16f), new GUIContent(GeneralUI.fundsIcon, Localisation.GetLocalText("resource_bonus")), textCenterStyle);
			GUI.DrawTexture(new Rect(posX + 812, posY + 336, 16f, 16f), supplyIcons[0], ScaleMode.ScaleToFit);
			GUI.DrawTexture(new Rect(posX + 812 + 40, posY + 336, 16f, 16f), supplyIcons[1], ScaleMode.ScaleToFit);
			GUI.DrawTexture(new Rect(posX + 812 + 80, posY + 336, 16f, 16f), supplyIcons[2], ScaleMode.ScaleToFit);
			int visibleRows = 9;
			int listIndex = 0;
			int row = 0;
			// listIndex counts only listed factions, so scrollPos is in listed rows. Rows are
			// drawn from that index until nine are shown.
			for (int k = 0; k < App.game.scenario.factions.Count; k++)
			{
				Faction faction = App.game.scenario.factions[k];
				if (faction.alliance.id == 0)
				{
					continue;
				}
				if (listIndex >= scrollPos)
				{
					if (selectedFaction == faction)
					{
						GUI.DrawTexture(new Rect(posX + 48, posY + 358 + 30 * row, 200f, 27f), highlight, ScaleMode.StretchToFill, alphaBlend: true, 0f);
					}
					if (GUI.Button(new Rect(posX + 50, posY + 360 + 30 * row, 200f, 23f), faction.factionType.flag32, GeneralUI.instance.emptyStyle))
					{
						selectedFaction = faction;
						selectedFactionIndex = k;
					}
					GUI.Label(new Rect(posX + 90, posY + 360 + 30 * row, 150f, 30f), Localisation.GetLocalText("faction_" + faction.factionType.name), textStyle);
					// A toolbar click that changes the faction's alliance flags the alliance
					// rebuild in Hide and the specialisation refresh.
					int previousAllianceId = faction.alliance.id;
					faction.alliance = App.game.scenario.GetAllianceById(GUI.Toolbar(new Rect(posX + 250, posY + 360 + 30 * row, 390f, 23f), faction.alliance.id - 1, allianceLabels, GeneralUI.instance.panelButton) + 1);
					if (previousAllianceId != faction.alliance.id)
					{
						allianceChanged = true;
						updateSpecs = true;
					}
					GUI.DrawTexture(new Rect(posX + 250 + (faction.alliance.id - 1) * columnWidth + (columnWidth - 14) / 2, posY + 360 + 30 * row, 19f, 18f), check, ScaleMode.ScaleToFit);
					// Clears any typed character that isn't an ASCII letter or digit from the
					// current event before the edit boxes below read it.
					char character = Event.current.character;
					if (character < 'a' || character > 'z')
					{
						if (character < 'A' || character > 'Z')
						{
							if (character < '0' || character > '9')
							{
								Event.current.character = '\0';
							}
						}
					}
					// Each callback writes through EditBox.faction, not through this row's local
					// faction variable.
					EditBox.EditFactionButton(new Rect(posX + 650, posY + 360 + 30 * row, 50f, 20f), faction.State(App.game.actualGameState).resources, faction, delegate(int val)
					{
						EditBox.faction.SetState(App.game.actualGameState).resources = val;
					});
					EditBox.EditFactionButton(new Rect(posX + 700, posY + 360 + 30 * row, 50f, 20f), faction.State(App.game.actualGameState).income, faction, delegate(int val)
					{
						EditBox.faction.SetState(App.game.actualGameState).income = val;
					});
					// Core funds can be edited only for factions in human-controlled alliances.
					if (faction.alliance.control == AllianceControl.type.human)
					{
						EditBox.EditFactionButton(new Rect(posX + 750, posY + 360 + 30 * row, 50f, 20f), faction.coreFunds, faction, delegate(int val)
						{
							EditBox.faction.coreFunds = val;
						});
					}
					EditBox.EditFactionButton(new Rect(posX + 800, posY + 360 + 30 * row, 40f, 20f), faction.State(App.game.actualGameState).command[0], faction, delegate(int val)
					{
						EditBox.faction.SetState(App.game.actualGameState).command[0] = val;
					});
					EditBox.EditFactionButton(new Rect(posX + 840, posY + 360 + 30 * row, 40f, 20f), faction.State(App.game.actualGameState).command[1], faction, delegate(int val)
					{
						EditBox.faction.SetState(App.game.actualGameState).command[1] = val;
					});
					EditBox.EditFactionButton(new Rect(posX + 880, posY + 360 + 30 * row, 40f, 20f), faction.State(App.game.actualGameState).command[2], faction, delegate(int val)
					{
						EditBox.faction.SetState(App.game.actualGameState).command[2] = val;
					});
					GeneralUI.CheckBox(new Rect(posX + 920, posY + 355 + 30 * row, 30f, 30f), ref faction.canPurchase, new GUIContent(GeneralUI.emptyString, "purchase"));
					row++;
					if (row == visibleRows)
					{
						break;
					}
				}
				listIndex++;
			}
			// The scroll range is listedFactionsCount with a page of up to nine rows. The result
			// is rounded so the listIndex comparison works in whole rows.
			scrollPos = Mathf.RoundToInt(GeneralUI.scrollBarDefault.Vertical(posX + 953, posY + 360, 903, visibleRows * 30, 0f, listedFactionsCount, scrollPos, Mathf.Min(visibleRows, listedFactionsCount)));
			if (GUI.Button(new Rect(posX + 50, posY + 620, 42f, 46f), new GUIContent(GeneralUI.emptyString, "tooltip_add"), addButton))
			{
				factionAddMode = true;
			}
			if (selectedFaction != null)
			{
				// The no-man's-land faction has no remove button.
				if (selectedFaction.factionType != App.noMansLand && GUI.Button(new Rect(posX + 250, posY + 620, 42f, 46f), new GUIContent(GeneralUI.emptyString, "tooltip_remove"), removeButton))
				{
					// The confirm callback reads selectedFaction when the dialog is confirmed, so
					// it acts on whatever faction is selected at that moment. It unlinks the
					// faction, removes its units, hands its hexes to no-man's-land, informs every
					// trigger, and strips the faction from deploy points.
					GeneralUI.popupDialog.Show("remove_faction_title", "remove_faction_text", string.Empty, delegate
					{
						selectedFaction.alliance.factions.Remove(selectedFaction);
						App.game.scenario.factions.Remove(selectedFaction);
						// Each pass removes the first unit, so the loop ends once RemoveUnit has
						// taken every unit out of the list.
						while (selectedFaction.state.units.Count != 0)
						{
							GeneralUI.editorUI.tools.RemoveUnit(selectedFaction.state.units[0]);
						}
						Faction neutralFaction = App.game.scenario.GetFactionByType(App.noMansLand);
						// Original and previous owners are simply relabelled. Hexes the faction
						// currently holds are captured through GameTerritory so territory data
						// updates, and their capture points are reset.
						for (int hexIndex = 0; hexIndex < App.game.scenario.hexes.Length; hexIndex++)
						{
							Hex hex = App.game.scenario.hexes[hexIndex];
							if (hex.originalFaction == selectedFaction)
							{
								hex.originalFaction = neutralFaction;
							}
							if (hex.state.previousFaction == selectedFaction)
							{
								hex.state.previousFaction = neutralFaction;
							}
							if (hex.state.faction == selectedFaction)
							{
								Faction newFaction = neutralFaction;
								List<Hex> hexes = new List<Hex>
								{
									hex
								};
								GameTerritory.CaptureHexes(newFaction, hexes, App.game.actualGameState);
								if (hex.capturePoint != null)
								{
									GameCapturePoints.ResetCapturePoint(hex.capturePoint, App.game.actualGameState);
								}
							}
						}
						foreach (Trigger trigger in App.game.scenario.triggers)
						{
							foreach (TriggerCondition condition in trigger.conditions)
							{
								condition.OnFactionRemoved(selectedFaction);
							}
							foreach (TriggerEffect effect in trigger.effects)
							{
								effect.OnFactionRemoved(selectedFaction);
							}
						}
						// A deploy point left with an empty faction list is deleted, and
						// pointIndex steps back so the entry that shifted into its slot isn't
						// skipped.
						for (int pointIndex = 0; pointIndex < App.game.scenario.deployPoints.Count; pointIndex++)
						{
							if (App.game.scenario.deployPoints[pointIndex].factions != null && App.game.scenario.deployPoints[pointIndex].factions.Contains(selectedFaction))
							{
								App.game.scenario.deployPoints[pointIndex].factions.Remove(selectedFaction);
								if (App.game.scenario.deployPoints[pointIndex].factions.Count == 0)
								{
									App.game.scenario.deployPoints.RemoveAt(pointIndex);
									pointIndex--;
								}
							}
						}
						listedFactionsCount--;
						// Selects the faction now in the removed one's slot, else index 1, else
						// nothing. For example, removing index 4 of 6 leaves 5 factions and
						// selects the new factions[4].
						if (App.game.scenario.factions.Count > selectedFactionIndex)
						{
							selectedFaction = App.game.scenario.factions[selectedFactionIndex];
						}
						else if (App.game.scenario.factions.Count > 1)
						{
							selectedFaction = App.game.scenario.factions[1];
							selectedFactionIndex = 1;
						}
						else
						{
							selectedFaction = null;
							selectedFactionIndex = -1;
						}
					});
				}
				if (GUI.Button(new Rect(posX + 300, posY + 620, 42f, 46f), new GUIContent(GeneralUI.emptyString, "tooltip_move_up"), upButton))
				{
					// Starts at index 2 so the faction at index 1 can't be swapped into slot 0,
					// which Start gives to no-man's-land.
					for (int l = 2; l < App.game.scenario.factions.Count; l++)
					{
						if (App.game.scenario.factions[l] == selectedFaction)
						{
							App.game.scenario.factions[l] = App.game.scenario.factions[l - 1];
							App.game.scenario.factions[l - 1] = selectedFaction;
							break;
						}
					}
				}
				if (GUI.Button(new Rect(posX + 350, posY + 620, 42f, 46f), new GUIContent(GeneralUI.emptyString, "tooltip_move_down"), downButton))
				{
					for (int l = 0; l < App.game.scenario.factions.Count - 1; l++)
					{
						if (App.game.scenario.factions[l] == selectedFaction)
						{
							App.game.scenario.factions[l] = App.game.scenario.factions[l + 1];
							App.game.scenario.factions[l + 1] = selectedFaction;
							break;
						}
					}
				}
			}
		}
		else
		{
			// Picker view: one button for each faction type that is neither noEditor nor
			// no-man's-land, in columns of ten. The 13th shown type (typeIndex 12) goes in column
			// 1, row 2.
			int typeIndex = 0;
			for (int l = 0; l < App.factionTypes.Count; l++)
			{
				if (App.factionTypes[l].noEditor || App.factionTypes[l] == App.noMansLand)
				{
					continue;
				}
				if (GUI.Button(new Rect(posX + 50 + 200 * (typeIndex / 10), posY + 360 + 30 * (typeIndex % 10), 200f, 23f), App.factionTypes[l].flag32, GeneralUI.instance.emptyStyle))
				{
					// A new faction gets the next free id, joins alliance 1 and becomes selected
					// at the end of the list; its unit plate emblem is created at once.
					Faction addedFaction = new Faction(App.game.scenario.AssignNextFactionId(), App.factionTypes[l]);
					addedFaction.SetAlliance(App.game.scenario.alliances[1]);
					App.game.scenario.factions.Add(addedFaction);
					selectedFaction = addedFaction;
					selectedFactionIndex = App.game.scenario.factions.Count - 1;
					listedFactionsCount++;
					App.map.CreateUnitPlateEmblem(addedFaction);
					factionAddMode = false;
				}
				GUI.Label(new Rect(posX + 90 + 200 * (typeIndex / 10), posY + 360 + 30 * (typeIndex % 10), 150f, 30f), Localisation.GetLocalText("faction_" + App.factionTypes[l].name), textStyle);
				typeIndex++;
			}
		}
		// Alliances can be added while there are fewer than six. The new one takes the current
		// count as its id, which equals its list index.
		if (App.game.scenario.alliances.Count < 6 && GUI.Button(new Rect(posX + 250, posY + 280, 42f, 46f), new GUIContent(GeneralUI.emptyString, "tooltip_add"), addButton))
		{
			Alliance newAlliance = new Alliance();
			newAlliance.name = "alliance_" + App.game.scenario.alliances.Count;
			newAlliance.id = App.game.scenario.alliances.Count;
			App.game.scenario.alliances.Add(newAlliance);
			allianceNames = new string[App.game.scenario.alliances.Count];
			for (int l = 0; l < allianceNames.Length; l++)
			{
				allianceNames[l] = Localisation.GetLocalText("alliance_" + l);
			}
			// Per-alliance arrays are reallocated to the new alliance count, which discards their
			// old contents. These are each deployed unit's visible and detected flags and the
			// airfield and carrier supply regions.
			foreach (Unit unit in App.game.scenario.state.units)
			{
				if (unit.IsDeployed())
				{
					unit.SetState(App.game.actualGameState).visible = new bool[App.game.scenario.alliances.Count];
					unit.SetState(App.game.actualGameState).detected = new bool[App.game.scenario.alliances.Count];
				}
			}
			App.game.scenario.SetState(App.game.actualGameState).airfieldSupplyRegion = new SupplyRegion[App.game.scenario.alliances.Count];
			App.game.scenario.SetState(App.game.actualGameState).carrierSupplyRegion = new SupplyRegion[App.game.scenario.alliances.Count];
		}
		// The remove button appears only with more than four alliances and always removes the last
		// one. The early return skips everything below when it isn't clicked.
		if (App.game.scenario.alliances.Count <= 4 || !GUI.Button(new Rect(posX + 300, posY + 280, 42f, 46f), string.Empty, removeButton))
		{
			return;
		}
		Alliance removedAlliance = App.game.scenario.alliances[App.game.scenario.alliances.Count - 1];
		// Cleans up every reference to the removed alliance before it leaves the list: exit point
		// alliances, trigger conditions and effects, deployment, and exit points.
		GeneralUI.editorUI.exitPointAlliances.Clear();
		foreach (Trigger trigger in App.game.scenario.triggers)
		{
			foreach (TriggerCondition condition in trigger.conditions)
			{
				condition.OnAllianceRemoved(removedAlliance);
			}
			foreach (TriggerEffect effect in trigger.effects)
			{
				effect.OnAllianceRemoved(removedAlliance);
			}
		}
		GameDeployment.OnAllianceRemoved(removedAlliance);
		GameExitPoints.OnAllianceRemoved(removedAlliance);
		// If the starting alliance is the one being removed, alliance 2 becomes the starting
		// alliance.
		if (App.game.scenario.startingAlliance.id == App.game.scenario.alliances.Count - 1)
		{
			App.game.scenario.startingAlliance = App.game.scenario.alliances[2];
		}
		if (removedAlliance.team != null)
		{
			removedAlliance.team.RemoveAlliance(removedAlliance);
		}
		// Factions of the removed alliance move to alliance 1.
		foreach (Faction memberFaction in App.game.scenario.factions)
		{
			if (memberFaction.alliance.id == removedAlliance.id)
			{
				updateSpecs = true;
				memberFaction.alliance = App.game.scenario.GetAllianceById(1);
			}
		}
		// Removing by id works because the removed alliance is the last one and ids equal list
		// indexes.
		App.game.scenario.alliances.RemoveAt(removedAlliance.id);
		foreach (Unit unit2 in App.game.scenario.state.units)
		{
			if (unit2.IsDeployed())
			{
				unit2.SetState(App.game.actualGameState).visible = new bool[App.game.scenario.alliances.Count];
				unit2.SetState(App.game.actualGameState).detected = new bool[App.game.scenario.alliances.Count];
			}
		}
		App.game.scenario.SetState(App.game.actualGameState).airfieldSupplyRegion = new SupplyRegion[App.game.scenario.alliances.Count];
		App.game.scenario.SetState(App.game.actualGameState).carrierSupplyRegion = new SupplyRegion[App.game.scenario.alliances.Count];
	}

	/// <summary>
	/// Draws scenario-wide settings and writes each field back on every event. These cover version
	/// info, deployment and flag options, start date, turn limit, date progress, ambient, name and
	/// description, weather and climate, followed by the specialisation controls.
	/// </summary>
	private void ContentSettings()
	{
		GUI.Label(new Rect(posX + 50, posY + 100, 250f, 30f), Localisation.GetLocalText("game_version") + ": " + App.version, textStyle);
		GUI.Label(new Rect(posX + 50, posY + 130, 250f, 30f), Localisation.GetLocalText("scenario_version") + ": " + App.game.version, textStyle);
		if (App.game.content != null)
		{
			GUI.Label(new Rect(posX + 50, posY + 160, 250f, 30f), Localisation.GetLocalText("content") + ": " + App.game.content.name, textStyle);
		}
		else
		{
			GUI.Label(new Rect(posX + 50, posY + 160, 250f, 30f), Localisation.GetLocalText("content") + ": " + Localisation.GetLocalText("default"), textStyle);
		}
		// CheckBox's return value is written straight into the state's deployPhase.
		App.game.scenario.SetState(App.game.actualGameState).deployPhase = GeneralUI.CheckBox(new Rect(posX + 50, posY + 190, 250f, 30f), App.game.scenario.state.deployPhase, Localisation.GetLocalText("deployment_phase"));
		bool airFocused = true;
		if (App.game.scenario.focusedField == 0)
		{
			airFocused = false;
		}
		GeneralUI.CheckBox(new Rect(posX + 50, posY + 220, 250f, 30f), ref airFocused, Localisation.GetLocalText("focused_field_air"));
		if (App.game.scenario.focusedField == 0 && airFocused)
		{
			App.game.scenario.focusedField = 1;
		}
		else if (App.game.scenario.focusedField == 1 && !airFocused)
		{
			App.game.scenario.focusedField = 0;
		}
		GeneralUI.CheckBox(new Rect(posX + 50, posY + 250, 250f, 30f), ref App.game.scenario.allowFreeDeployment, new GUIContent(Localisation.GetLocalText("allow_free_deployment"), "tooltip_free_deployment"));
		App.game.scenario.sharedFlags = GeneralUI.CheckBox(new Rect(posX + 50, posY + 280, 280f, 30f), App.game.scenario.sharedFlags, new GUIContent(Localisation.GetLocalText("editor_shared_flags"), "tooltip_shared_flags"));
		GUI.Label(new Rect(posX + 50, posY + 380, 250f, 30f), Localisation.GetLocalText("editor_scenario_date"), textStyle);
		// The day accepts 1 to 31 and the month 1 to 12, whatever the month's length; other values
		// are ignored and the old value kept. The year accepts any value.
		EditBox.EditIntButton(new Rect(posX + 50, posY + 410, 50f, 20f), (int)App.game.scenario.State(App.game.actualGameState).date.dayFloat, delegate(int val)
		{
			if (val > 0 && val <= 31)
			{
				App.game.scenario.SetState(App.game.actualGameState).date.dayFloat = val;
			}
		});
		EditBox.EditIntButton(new Rect(posX + 50 + 50, posY + 410, 50f, 20f), App.game.scenario.State(App.game.actualGameState).date.month, delegate(int val)
		{
			if (val > 0 && val <= 12)
			{
				App.game.scenario.SetState(App.game.actualGameState).date.month = val;
			}
		});
		EditBox.EditIntButton(new Rect(posX + 50 + 100, posY + 410, 50f, 20f), App.game.scenario.State(App.game.actualGameState).date.year, delegate(int val)
		{
			App.game.scenario.SetState(App.game.actualGameState).date.year = val;
		});
		GUI.Label(new Rect(posX + 50, posY + 440, 250f, 30f), Localisation.GetLocalText("editor_turn_limit"), textStyle);
		// Values of 1 or less are ignored, so a turn limit entered here must be at least 2.
		EditBox.EditIntButton(new Rect(posX + 50, posY + 470, 50f, 20f), App.game.scenario.turnLimit, delegate(int val)
		{
			if (val > 1)
			{
				App.game.scenario.turnLimit = val;
			}
		});
		GUI.Label(new Rect(posX + 50, posY + 500, 250f, 30f), Localisation.GetLocalText("editor_date_progress"), textStyle);
		int previousType = turnProgressType;
		// Switching the radio choice resets daysPerTurn to 1 - 2 * type: 1 for days per turn (type
		// 0), -1 for turns per day (type 1).
		turnProgressType = GUI.SelectionGrid(new Rect(posX + 50, posY + 530, 150f, 70f), turnProgressType, turnProgressNames, 1, radioButtonStyle);
		if (turnProgressType != previousType)
		{
			App.game.scenario.daysPerTurn = 1 - 2 * turnProgressType;
			turnProgressValue = App.game.scenario.daysPerTurn;
		}
		// Days per turn accepts 1 to 30. Turns per day is shown as a positive count and stored
		// negated, so entering 3 sets daysPerTurn to -3. That box sits 41 pixels lower, beside the
		// second radio option.
		if (turnProgressType == 0)
		{
			turnProgressValue = App.game.scenario.daysPerTurn;
			EditBox.EditIntButton(new Rect(posX + 200, posY + 535, 50f, 20f), turnProgressValue, delegate(int val)
			{
				if (val >= 1 && val < 31)
				{
					App.game.scenario.daysPerTurn = val;
				}
			});
		}
		else
		{
			turnProgressValue = -App.game.scenario.daysPerTurn;
			EditBox.EditIntButton(new Rect(posX + 200, posY + 535 + 41, 50f, 20f), turnProgressValue, delegate(int val)
			{
				if (val >= 1)
				{
					App.game.scenario.daysPerTurn = -val;
				}
			});
		}
		// Ambient cycles through the three ambients entries and wraps both ways: from 0, the left
		// button goes to 2, and from 2, the right button goes to 0.
		GUI.Label(new Rect(posX + 80, posY + 630, 180f, 30f), ambients[(int)App.game.scenario.ambient], textCenterStyle);
		if (GUI.Button(new Rect(posX + 50, posY + 630, 30f, 30f), "<", GeneralUI.instance.panelButton))
		{
			if (App.game.scenario.ambient == 0)
			{
				App.game.scenario.ambient = (byte)(ambients.Length - 1);
			}
			else
			{
				App.game.scenario.ambient--;
			}
		}
		if (GUI.Button(new Rect(posX + 50 + 210, posY + 630, 30f, 30f), ">", GeneralUI.instance.panelButton))
		{
			App.game.scenario.ambient = (byte)((App.game.scenario.ambient + 1) % 3);
		}
		GUI.Label(new Rect(posX + 300, posY + 290, 250f, 30f), Localisation.GetLocalText("scenario_name"), textStyle);
		// Name and description are edited through the scenario text table. Each event reads the
		// stored text and passes the edited result back with scenarioDict.Add.
		string scenarioText = GUI.TextField(new Rect(posX + 300, posY + 320, 390f, 30f), Localisation.GetLocalScenarioText("scenario_name"), editLargeStyle);
		Localisation.scenarioDict.Add("scenario_name", scenarioText);
		GUI.Label(new Rect(posX + 300, posY + 370, 250f, 30f), Localisation.GetLocalText("scenario_description"), textStyle);
		scenarioText = GUI.TextArea(new Rect(posX + 300, posY + 400, 390f, 270f), Localisation.GetLocalScenarioText("scenario_descr"), editLargeStyle);
		Localisation.scenarioDict.Add("scenario_descr", scenarioText);
		GUI.Label(new Rect(posX + 300, posY + 100, 200f, 30f), Localisation.GetLocalText("editor_weather"), textStyle);
		App.game.scenario.SetState(App.game.actualGameState).weather = (byte)GUI.SelectionGrid(new Rect(posX + 300, posY + 130, 200f, 110f), App.game.scenario.state.weather, weatherTypes, 1, radioButtonStyle);
		// The climate grid appears only when more than one climate exists; the selected grid index
		// is turned back into a climate by id.
		if (App.climates.Count > 1)
		{
			GUI.Label(new Rect(posX + 500, posY + 100, 200f, 30f), Localisation.GetLocalText("editor_climate"), textStyle);
			App.game.scenario.SetState(App.game.actualGameState).climate = App.GetClimateById(GUI.SelectionGrid(new Rect(posX + 500, posY + 130, 200f, 110f), App.game.scenario.state.climate.id, climateTypes, 1, radioButtonStyle));
		}
		SpecialisationControls();
	}

	/// <summary>
	/// Two views in the right column. The add view picks a faction and one of its available
	/// specialisation types. The default view lists every specialisation with a remove button.
	/// </summary>
	private void SpecialisationControls()
	{
		GUI.Label(new Rect(posX + 705, posY + 100, 250f, 30f), Localisation.GetLocalText("specialisations"), textStyle);
		if (addSpecMode)
		{
			int flagIndex = 0;
			for (int i = 0; i < App.game.scenario.factions.Count; i++)
			{
				Faction faction = App.game.scenario.factions[i];
				// Factions other than specFaction are drawn greyed, and the colour is reset after
				// each button.
				if (specFaction != faction)
				{
					GUI.color = new Color(0.7f, 0.7f, 0.7f, 0.5f);
				}
				// Flags are laid out six per row, so flag 7 goes in column 1, row 1.
				if (GUI.Button(new Rect(posX + 705 + flagIndex % 6 * 40, posY + 134 + flagIndex / 6 * 30, 32f, 23f), string.Empty, GeneralUI.editorUI.styleFlag32[faction.factionType.id]))
				{
					specFaction = faction;
					GetAvailableSpecTypes(specFaction);
				}
				GUI.color = Color.white;
				flagIndex++;
			}
			// Shows up to nine available types, starting at scrollPos.
			scrollPos = GeneralUI.scrollBarDefault.Vertical(posX + 953, posY + 340, 903, 270, 0f, availableSpecTypes.Count, scrollPos, Mathf.Min(9, App.specialisationTypes.Count));
			for (int j = 0; j < Mathf.Min(availableSpecTypes.Count, 9); j++)
			{
				int index = j + (int)scrollPos;
				SpecialisationType specialisationType = availableSpecTypes[index];
				if (specType != specialisationType)
				{
					if (GUI.Button(new Rect(posX + 705, posY + 340 + j * 30, 250f, 30f), Localisation.GetLocalText("spec_" + specialisationType.name + "_title"), GeneralUI.instance.panelButton))
					{
						specType = specialisationType;
					}
				}
				else
				{
					GUI.Button(new Rect(posX + 705, posY + 340 + j * 30, 250f, 30f), Localisation.GetLocalText("spec_" + specialisationType.name + "_title"), GeneralUI.instance.panelButtonActive);
				}
			}
			// Confirm acts only when a type is chosen. The new specialisation gets an id assigned
			// from all factions and joins the flat list, and the available types are recomputed so
			// the chosen type drops out.
			if (GUI.Button(new Rect(posX + 705, posY + 620, 120f, 30f), Localisation.GetLocalText("confirm"), GeneralUI.instance.panelButton) && specType != null)
			{
				Specialisation specialisation = new Specialisation(specFaction, specType);
				specialisation.AssignId(App.game.scenario.factions);
				specialisations.Add(specialisation);
				GetAvailableSpecTypes(specFaction);
				addSpecMode = false;
			}
			if (GUI.Button(new Rect(posX + 835, posY + 620, 120f, 30f), Localisation.GetLocalText("cancel"), GeneralUI.instance.panelButton))
			{
				addSpecMode = false;
			}
			return;
		}
		// The default view shows up to sixteen specialisations, starting at scrollPos.
		scrollPos = GeneralUI.scrollBarDefault.Vertical(posX + 953, posY + 130, 903, 480, 0f, specialisations.Count, scrollPos, Mathf.Min(16, specialisations.Count));
		for (int k = 0; k < Mathf.Min(specialisations.Count, 16); k++)
		{
			int listedIndex = k + (int)scrollPos;
			Specialisation listedSpecialisation = specialisations[listedIndex];
			GUI.DrawTexture(new Rect(posX + 705, posY + 134 + k * 30, 32f, 23f), listedSpecialisation.faction.factionType.flag32, ScaleMode.ScaleToFit, alphaBlend: false);
			GUI.Label(new Rect(posX + 745, posY + 130 + k * 30, 250f, 30f), Localisation.GetLocalText("spec_" + listedSpecialisation.type.name + "_title"), textStyle);
			// Removes the specialisation from both its faction and the flat list, and refreshes
			// the add view's types if that faction is specFaction. The loop then stops because the
			// list has just shifted.
			if (GUI.Button(new Rect(posX + 705 + 205, posY + 130 + k * 30, 30f, 30f), "X", GeneralUI.instance.panelButton))
			{
				listedSpecialisation.faction.specialisations.Remove(listedSpecialisation);
				specialisations.Remove(listedSpecialisation);
				if (listedSpecialisation.faction == specFaction)
				{
					GetAvailableSpecTypes(specFaction);
				}
				break;
			}
		}
		if (GUI.Button(new Rect(posX + 705, posY + 620, 42f, 46f), new GUIContent(GeneralUI.emptyString, "tooltip_add_specialisation"), addButton))
		{
			addSpecMode = true;
		}
	}

	/// <summary>
	/// Refills availableSpecTypes with every type that lists specFaction's faction type and that
	/// the faction doesn't already have, then preselects the first, or null when none remain. The
	/// filter reads the specFaction field, and every call here passes specFaction as the argument.
	/// </summary>
	private void GetAvailableSpecTypes(Faction faction)
	{
		availableSpecTypes.Clear();
		foreach (SpecialisationType specialisationType in App.specialisationTypes)
		{
			if (specialisationType.factionTypes.Contains(specFaction.factionType) && !GameSpecialisations.HasFactionSpecialisationType(specFaction, specialisationType))
			{
				availableSpecTypes.Add(specialisationType);
			}
		}
		if (availableSpecTypes.Count > 0)
		{
			specType = availableSpecTypes[0];
		}
		else
		{
			specType = null;
		}
	}

	/// <summary>
	/// Draws the trigger tree and its folder and trigger buttons, then, if a trigger is selected,
	/// its name, event, conditions and effects. Detailed editing of the selected condition or
	/// effect is handed to triggersPanel.
	/// </summary>
	private void ContentTriggers()
	{
		GUI.Label(new Rect(posX + 50, posY + 100, 250f, 30f), Localisation.GetLocalText("editor_triggers"), textStyle);
		GUI.Label(new Rect(posX + 420, posY + 100, 250f, 30f), Localisation.GetLocalText("editor_conditions"), textStyle);
		GUI.Label(new Rect(posX + 700, posY + 100, 250f, 30f), Localisation.GetLocalText("editor_effects"), textStyle);
		// The tree walk counts every row of open folders, including those scrolled out of view,
		// which gives the scroll bar its total.
		int count = 0;
		TriggerRootFolderDisplay(ref count);
		scrollPos = GeneralUI.scrollBarDefault.Vertical(posX + 380, posY + 130, 330, triggerListLimit * 30, 0f, count, scrollPos, Mathf.Min(triggerListLimit, count));
		// Carries out the removal requested during the tree walk, after the walk has finished, and
		// clears the selection if it was the removed trigger.
		if (killTrigger != null)
		{
			if (selectedTrigger == killTrigger)
			{
				selectedTrigger = null;
			}
			GameTriggers.Remove(killTrigger);
			killTrigger = null;
		}
		// A new folder is allowed only while the selected folder is below nesting level 5.
		if (selectedFolder == null || selectedFolder.GetLevel() < 5)
		{
			if (GUI.Button(new Rect(posX + 90, posY + 430, 42f, 46f), new GUIContent(GeneralUI.emptyString, "tooltip_create_folder"), folderButton))
			{
				// Target folder: the selected folder, else the selected trigger's folder, else the
				// root.
				TriggerFolder folder = selectedFolder;
				if (selectedFolder == null)
				{
					if (selectedTrigger != null)
					{
						folder = selectedTrigger.folder;
					}
					else
					{
						folder = rootFolder;
					}
				}
				// The new folder's name ends with scenario.currentFolderId. DeepOpen keeps it
				// visible, and it becomes the selection while trigger selection is cleared.
				selectedFolder = GameTriggers.CreateFolderUniqueId(Localisation.GetLocalText("editor_new_folder_name") + " " + App.game.scenario.currentFolderId, folder);
				selectedFolder.DeepOpen();
				mode = modes.normal;
				selectedTrigger = null;
				selectedCondition = null;
				selectedEffect = null;
				addCondition = false;
				addEffect = false;
			}
		}
		if (GUI.Button(new Rect(posX + 50, posY + 430, 42f, 46f), new GUIContent(GeneralUI.emptyString, "tooltip_add_trigger"), addButton))
		{
			// A new trigger goes into a folder chosen the same way as for new folders. That folder
			// is opened, and the trigger becomes the selection with folder selection cleared.
			TriggerFolder targetFolder = selectedFolder;
			if (selectedFolder == null)
			{
				if (selectedTrigger != null)
				{
					targetFolder = selectedTrigger.folder;
				}
				else
				{
					targetFolder = rootFolder;
				}
			}
			selectedTrigger = GameTriggers.Add();
			selectedCondition = null;
			selectedEffect = null;
			addCondition = false;
			addEffect = false;
			mode = modes.normal;
			GameTriggers.AddToFolder(selectedTrigger, targetFolder);
			targetFolder.DeepOpen();
			selectedFolder = null;
		}
		// Starts a move: the next folder click, handled in SelectFolder, becomes the destination.
		if ((selectedFolder != null || selectedTrigger != null) && GUI.Button(new Rect(posX + 210, posY + 430, 42f, 46f), new GUIContent(GeneralUI.emptyString, "tooltip_move_to_folder"), intoFolderButton))
		{
			mode = modes.moveToFolder;
		}
		if ((selectedFolder != null || selectedTrigger != null) && GUI.Button(new Rect(posX + 250, posY + 430, 42f, 46f), new GUIContent(GeneralUI.emptyString, "tooltip_move_to_root"), rootButton))
		{
			// A selected trigger is moved in preference to a selected folder.
			if (selectedTrigger != null)
			{
				GameTriggers.AddToFolder(selectedTrigger, rootFolder);
			}
			else if (selectedFolder != null)
			{
				GameTriggers.AddToFolder(selectedFolder, rootFolder);
			}
			mode = modes.normal;
		}
		if (selectedFolder != null)
		{
			GUI.Label(new Rect(posX + 50, posY + 500, 270f, 30f), Localisation.GetLocalText("editor_folder_name"), textStyle);
			selectedFolder.name = GUI.TextField(new Rect(posX + 50, posY + 530, 330f, 20f), selectedFolder.name, GeneralUI.instance.editStyle);
			if (GUI.Button(new Rect(posX + 290, posY + 430, 42f, 46f), new GUIContent(GeneralUI.emptyString, "tooltip_move_up"), upButton))
			{
				// Up and down swap the folder with its neighbour in the parent's list; nothing
				// changes at either end.
				int folderIndex = selectedFolder.parent.folders.IndexOf(selectedFolder);
				if (folderIndex > 0)
				{
					TriggerFolder swapFolder = selectedFolder.parent.folders[folderIndex - 1];
					selectedFolder.parent.folders[folderIndex - 1] = selectedFolder;
					selectedFolder.parent.folders[folderIndex] = swapFolder;
				}
				mode = modes.normal;
			}
			if (GUI.Button(new Rect(posX + 330, posY + 430, 42f, 46f), new GUIContent(GeneralUI.emptyString, "tooltip_move_down"), downButton))
			{
				int folderIndex = selectedFolder.parent.folders.IndexOf(selectedFolder);
				if (folderIndex < selectedFolder.parent.folders.Count - 1)
				{
					TriggerFolder swapFolder = selectedFolder.parent.folders[folderIndex + 1];
					selectedFolder.parent.folders[folderIndex + 1] = selectedFolder;
					selectedFolder.parent.folders[folderIndex] = swapFolder;
				}
				mode = modes.normal;
			}
			if (GUI.Button(new Rect(posX + 130, posY + 430, 42f, 46f), new GUIContent(GeneralUI.emptyString, "tooltip_clone"), cloneButton))
			{
				// The copy becomes the selected folder, and condition and effect selection are
				// cleared.
				selectedFolder = selectedFolder.Clone();
				selectedCondition = null;
				selectedEffect = null;
				addCondition = false;
				addEffect = false;
				mode = modes.normal;
			}
		}
		if (selectedTrigger != null)
		{
			if (GUI.Button(new Rect(posX + 130, posY + 430, 42f, 46f), new GUIContent(GeneralUI.emptyString, "tooltip_clone"), cloneButton))
			{
				// The cloned trigger is added to scenario.triggers and becomes the selection.
				selectedTrigger = selectedTrigger.Clone();
				App.game.scenario.triggers.Add(selectedTrigger);
				selectedCondition = null;
				selectedEffect = null;
				addCondition = false;
				addEffect = false;
				mode = modes.normal;
			}
			if (GUI.Button(new Rect(posX + 290, posY + 430, 42f, 46f), new GUIContent(GeneralUI.emptyString, "tooltip_move_up"), upButton))
			{
				// Up and down swap the trigger with its neighbour in the same folder; nothing
				// changes at either end.
				int triggerIndex = selectedTrigger.folder.triggers.IndexOf(selectedTrigger);
				if (triggerIndex > 0)
				{
					Trigger swapTrigger = selectedTrigger.folder.triggers[triggerIndex - 1];
					selectedTrigger.folder.triggers[triggerIndex - 1] = selectedTrigger;
					selectedTrigger.folder.triggers[triggerIndex] = swapTrigger;
					mode = modes.normal;
				}
			}
			if (GUI.Button(new Rect(posX + 330, posY + 430, 42f, 46f), new GUIContent(GeneralUI.emptyString, "tooltip_move_down"), downButton))
			{
				int triggerIndex = selectedTrigger.folder.triggers.IndexOf(selectedTrigger);
				if (triggerIndex < selectedTrigger.folder.triggers.Count - 1)
				{
					Trigger swapTrigger = selectedTrigger.folder.triggers[triggerIndex + 1];
					selectedTrigger.folder.triggers[triggerIndex + 1] = selectedTrigger;
					selectedTrigger.folder.triggers[triggerIndex] = swapTrigger;
					mode = modes.normal;
				}
			}
			GUI.Label(new Rect(posX + 50, posY + 500, 270f, 30f), Localisation.GetLocalText("editor_trigger_name"), textStyle);
			selectedTrigger.name = GUI.TextField(new Rect(posX + 50, posY + 530, 330f, 20f), selectedTrigger.name, GeneralUI.instance.editStyle);
			GUI.Label(new Rect(posX + 50, posY + 560, 270f, 30f), Localisation.GetLocalText("editor_trigger_event"), textStyle);
			// The event index wraps: below 0 it goes to the last Trigger.events value, and past
			// the last it goes back to 0.
			if (GUI.Button(new Rect(posX + 50, posY + 590, 30f, 30f), "<  ", GeneralUI.instance.panelButton))
			{
				selectedTrigger.triggerEvent--;
				if (selectedTrigger.triggerEvent < 0)
				{
					selectedTrigger.triggerEvent = Enum.GetNames(typeof(Trigger.events)).Length - 1;
				}
			}
			if (GUI.Button(new Rect(posX + 50 + 300, posY + 590, 30f, 30f), ">  ", GeneralUI.instance.panelButton))
			{
				selectedTrigger.triggerEvent++;
				if (selectedTrigger.triggerEvent > Enum.GetNames(typeof(Trigger.events)).Length - 1)
				{
					selectedTrigger.triggerEvent = 0;
				}
			}
			GUI.Label(new Rect(posX + 80, posY + 590, 270f, 30f), triggerEventTypes[selectedTrigger.triggerEvent], textCenterStyle);
			int listSize = 5;
			// Shows five condition rows from scrollPosC. A remove click is only recorded during
			// the loop and carried out after it, so the list isn't changed while being enumerated.
			scrollPosC = GeneralUI.scrollBarDefault.Vertical(posX + 660, posY + 130, 240, listSize * 30, 0f, selectedTrigger.conditions.Count, scrollPosC, Mathf.Min(listSize, selectedTrigger.conditions.Count));
			count = 0;
			TriggerCondition removedCondition = null;
			foreach (TriggerCondition condition in selectedTrigger.conditions)
			{
				if (count >= (int)scrollPosC + listSize)
				{
					break;
				}
				if (count >= (int)scrollPosC)
				{
					int row = count - (int)scrollPosC;
					string label;
					// Type -1 marks a condition with no type yet.
					if (condition.type != -1)
					{
						label = Localisation.GetLocalText("trigger_condition_" + condition.type);
					}
					else
					{
						label = Localisation.GetLocalText("trigger_condition_empty");
					}
					if (selectedCondition != condition)
					{
						if (GUI.Button(new Rect(posX + 420, posY + 130 + row * 30, 210f, 30f), label, GeneralUI.instance.panelButton))
						{
							selectedCondition = condition;
							addCondition = false;
							// Type 12 conditions keep a commander type id in ints[1]. Selecting
							// one loads that commander's portrait and stats into triggersPanel.
							if (selectedCondition.type == 12)
							{
								triggersPanel.commanderImageCondition = Memory.LoadUIPortraitIcon("Graphics/Commanders/commander_" + selectedCondition.ints[1] + ".png", false);
								triggersPanel.commanderStats = App.GetCommanderTypeById(selectedCondition.ints[1]).GetUIStats();
							}
							mode = modes.normal;
						}
					}
					else
					{
						GUI.Button(new Rect(posX + 420, posY + 130 + row * 30, 210f, 30f), label, GeneralUI.instance.panelButtonActive);
					}
					if (GUI.Button(new Rect(posX + 420 + 210, posY + 130 + row * 30, 30f, 30f), new GUIContent("-", "tooltip_remove"), GeneralUI.instance.panelButton))
					{
						removedCondition = condition;
					}
				}
				count++;
			}
			if (removedCondition != null)
			{
				if (selectedCondition == removedCondition)
				{
					selectedCondition = null;
				}
				selectedTrigger.RemoveCondition(removedCondition);
				removedCondition = null;
			}
			if (selectedCondition != null)
			{
				triggersPanel.DisplayConditions(posX + 420, posY + 330);
			}
			// Opening the picker deselects the condition, because the picker takes the detail area
			// below.
			if (GUI.Button(new Rect(posX + 420, posY + 280, 42f, 46f), new GUIContent(GeneralUI.emptyString, "tooltip_add"), addButton))
			{
				addCondition = true;
				selectedCondition = null;
			}
			if (addCondition)
			{
				listSize = 11;
				// Shows eleven condition types from scrollPosCL. The row index plus the offset is
				// the type id passed to AddCondition.
				scrollPosCL = GeneralUI.scrollBarDefault.Vertical(posX + 660, posY + 330, 240, listSize * 30, 0f, conditions.Length, scrollPosCL, Mathf.Min(listSize, conditions.Length));
				for (int i = 0; i < Mathf.Min(conditions.Length, listSize); i++)
				{
					int conditionId = i + (int)scrollPosCL;
					if (GUI.Button(new Rect(posX + 420, posY + 330 + i * 30, 240f, 30f), conditions[conditionId], GeneralUI.instance.panelButton))
					{
						selectedCondition = selectedTrigger.AddCondition(conditionId);
						addCondition = false;
					}
				}
			}
			// The clone is appended to the trigger's conditions and becomes the selection.
			if (selectedCondition != null && GUI.Button(new Rect(posX + 420 + 40, posY + 280, 42f, 46f), new GUIContent(GeneralUI.emptyString, "tooltip_clone"), cloneButton))
			{
				selectedCondition = selectedCondition.Clone();
				selectedTrigger.conditions.Add(selectedCondition);
				mode = modes.normal;
			}
			// The effects list mirrors the conditions list: five rows from scrollPosE, with
			// removal deferred until after the loop.
			listSize = 5;
			scrollPosE = GeneralUI.scrollBarDefault.Vertical(posX + 940, posY + 130, 240, listSize * 30, 0f, selectedTrigger.effects.Count, scrollPosE, Mathf.Min(listSize, selectedTrigger.effects.Count));
			count = 0;
			TriggerEffect removedEffect = null;
			foreach (TriggerEffect effect in selectedTrigger.effects)
			{
				if (count >= (int)scrollPosE + listSize)
				{
					break;
				}
				if (count >= (int)scrollPosE)
				{
					int row = count - (int)scrollPosE;
					string label;
					if (effect.type != -1)
					{
						label = Localisation.GetLocalText("trigger_effect_" + effect.type);
					}
					else
					{
						label = Localisation.GetLocalText("trigger_effect_empty");
					}
					if (selectedEffect != effect)
					{
						if (GUI.Button(new Rect(posX + 700, posY + 130 + row * 30, 210f, 30f), label, GeneralUI.instance.panelButton))
						{
							selectedEffect = effect;
							addEffect = false;
							// Prepares triggersPanel for certain types. Type 6 is cast to
							// TE_AITeamSetup to load its AI task, type 10 loads the commander in
							// ints[0], and type 30 looks up the skin named in strings[0].
							if (selectedEffect.type == 6)
							{
								triggersPanel.triggerTask = ((TE_AITeamSetup)selectedEffect).GetAITaskFromData(triggersPanel.triggerTeam);
							}
							else if (selectedEffect.type == 10)
							{
								triggersPanel.commanderImageEffect = Memory.LoadUIPortraitIcon("Graphics/Commanders/commander_" + selectedEffect.ints[0] + ".png", false);
								triggersPanel.commanderStats = App.GetCommanderTypeById(selectedEffect.ints[0]).GetUIStats();
							}
							else if (selectedEffect.type == 30)
							{
								triggersPanel.unitSkin = SkinSelection.GetSkinByName(selectedEffect.strings[0], true);
							}
							mode = modes.normal;
						}
					}
					else
					{
						GUI.Button(new Rect(posX + 700, posY + 130 + row * 30, 210f, 30f), label, GeneralUI.instance.panelButtonActive);
					}
					if (GUI.Button(new Rect(posX + 700 + 210, posY + 130 + row * 30, 30f, 30f), new GUIContent("-", "tooltip_remove"), GeneralUI.instance.panelButton))
					{
						removedEffect = effect;
					}
				}
				count++;
			}
			if (removedEffect != null)
			{
				if (selectedEffect == removedEffect)
				{
					selectedEffect = null;
				}
				selectedTrigger.RemoveEffect(removedEffect);
				removedEffect = null;
			}
			if (selectedEffect != null)
			{
				triggersPanel.DisplayEffects(posX + 700, posY + 330);
			}
			if (GUI.Button(new Rect(posX + 700, posY + 280, 42f, 46f), new GUIContent(GeneralUI.emptyString, "tooltip_add"), addButton))
			{
				addEffect = true;
				selectedEffect = null;
			}
			if (addEffect)
			{
				listSize = 11;
				scrollPosEL = GeneralUI.scrollBarDefault.Vertical(posX + 940, posY + 330, 240, listSize * 30, 0f, effects.Length, scrollPosEL, Mathf.Min(listSize, effects.Length));
				for (int j = 0; j < Mathf.Min(effects.Length, listSize); j++)
				{
					int effectId = j + (int)scrollPosEL;
					if (GUI.Button(new Rect(posX + 700, posY + 330 + j * 30, 240f, 30f), effects[effectId], GeneralUI.instance.panelButton))
					{
						// Rows in the effect picker map to effect type ids as in the condition
						// picker: row index plus scrollPosEL.
						selectedEffect = selectedTrigger.AddEffect(effectId);
						addEffect = false;
						mode = modes.normal;
					}
				}
			}
			if (selectedEffect != null && GUI.Button(new Rect(posX + 700 + 40, posY + 280, 42f, 46f), new GUIContent(GeneralUI.emptyString, "tooltip_clone"), cloneButton))
			{
				// Type 0 effects keep their title and text as scenario text keyed by trigger id
				// and effect id, so the clone gets copies under its own id. Cloning effect 2 of
				// trigger 4 into effect 5 copies event_trigger_4_2_title to
				// event_trigger_4_5_title, and likewise for the text.
				TriggerEffect clonedEffect = selectedEffect.Clone();
				selectedTrigger.effects.Add(clonedEffect);
				mode = modes.normal;
				if (selectedEffect.type == 0)
				{
					string title = Localisation.GetLocalScenarioText("event_trigger_" + selectedTrigger.id + "_" + selectedEffect.id + "_title");
					Localisation.SetScenarioText("event_trigger_" + selectedTrigger.id + "_" + clonedEffect.id + "_title", title);
					string text = Localisation.GetLocalScenarioText("event_trigger_" + selectedTrigger.id + "_" + selectedEffect.id + "_text");
					Localisation.SetScenarioText("event_trigger_" + selectedTrigger.id + "_" + clonedEffect.id + "_text", text);
				}
				selectedEffect = clonedEffect;
			}
		}
	}

	/// <summary>
	/// Starts the recursive tree walk at level 0 from the root folder; the root's own row isn't
	/// drawn.
	/// </summary>
	private void TriggerRootFolderDisplay(ref int count)
	{
		TriggerFolderDisplay(rootFolder, 0, ref count);
	}

	/// <summary>
	/// Draws a folder's subfolders, each followed by its contents when open, then the folder's
	/// triggers, one 30-pixel row each. count is the running row number across the whole walk, and
	/// a row is drawn only within [scrollPos, scrollPos + triggerListLimit). Each level indents by
	/// 30 and narrows the name button by 30, so level 2 starts 60 pixels right with width 180.
	/// </summary>
	private void TriggerFolderDisplay(TriggerFolder folder, int level, ref int count)
	{
		int x = posX + level * 30;
		int width = 240 - level * 30;
		foreach (TriggerFolder subFolder in folder.folders)
		{
			if (count < (int)scrollPos + triggerListLimit && count >= (int)scrollPos)
			{
				int row = count - (int)scrollPos;
				GeneralUI.CheckBox(new Rect(x + 50, posY + 130 + row * 30, 30f, 30f), ref subFolder.active, new GUIContent(GeneralUI.emptyString, "tooltip_trigger_active"));
				if (subFolder.open)
				{
					if (GUI.Button(new Rect(x + 80, posY + 130 + row * 30, 30f, 30f), new GUIContent("V", "tooltip_close_folder"), GeneralUI.instance.panelButton))
					{
						subFolder.open = false;
					}
				}
				else if (GUI.Button(new Rect(x + 80, posY + 130 + row * 30, 30f, 30f), new GUIContent(">", "tooltip_open_folder"), GeneralUI.instance.panelButton))
				{
					subFolder.open = true;
				}
				GUI.color = folderColor;
				if (selectedFolder != subFolder)
				{
					if (GUI.Button(new Rect(x + 110, posY + 130 + row * 30, width, 30f), subFolder.name, GeneralUI.instance.panelButton))
					{
						SelectFolder(subFolder);
					}
				}
				else
				{
					GUI.Button(new Rect(x + 110, posY + 130 + row * 30, width, 30f), subFolder.name, GeneralUI.instance.panelButtonActive);
				}
				GUI.color = Color.white;
				if (GUI.Button(new Rect(x + 110 + width, posY + 130 + row * 30, 30f, 30f), new GUIContent("-", "tooltip_remove"), GeneralUI.instance.panelButton))
				{
					TriggerFolder removeFolder = subFolder;
					// The folder is held in removeFolder for the confirm callback. On confirm the
					// folder is removed and the whole trigger-tab selection is cleared.
					GeneralUI.popupDialog.Show(Localisation.GetLocalText("remove_folder_title"), Localisation.GetLocalText("remove_folder_descr"), GeneralUI.emptyString, delegate
					{
						GameTriggers.Remove(removeFolder);
						selectedFolder = null;
						selectedTrigger = null;
						selectedEffect = null;
						selectedCondition = null;
					});
				}
			}
			// Counted whether drawn or not, so later rows keep their offset and the scroll total
			// includes this row.
			count++;
			if (subFolder.open)
			{
				TriggerFolderDisplay(subFolder, level + 1, ref count);
			}
		}
		foreach (Trigger trigger in folder.triggers)
		{
			if (count < (int)scrollPos + triggerListLimit && count >= (int)scrollPos)
			{
				int row = count - (int)scrollPos;
				GeneralUI.CheckBox(new Rect(x + 50, posY + 130 + row * 30, 30f, 30f), ref trigger.active, new GUIContent(GeneralUI.emptyString, "tooltip_trigger_active"));
				// The frequency callback writes to this trigger through triggerReference.
				Trigger triggerReference = trigger;
				EditBox.EditIntButton(new Rect(x + 80, posY + 130 + row * 30, 30f, 30f), triggerReference.frequency, delegate(int val)
				{
					triggerReference.frequency = val;
				}, "tooltip_trigger_frequency");
				if (selectedTrigger != trigger)
				{
					if (GUI.Button(new Rect(x + 110, posY + 130 + row * 30, width, 30f), trigger.name, GeneralUI.instance.panelButton))
					{
						// In selectTrigger mode a click hands the trigger to the editor tools
						// instead of changing the selection. The already-selected trigger's button
						// does this only in that mode.
						if (mode != modes.selectTrigger)
						{
							selectedTrigger = trigger;
							selectedCondition = null;
							selectedEffect = null;
							addCondition = false;
							addEffect = false;
							selectedFolder = null;
						}
						else
						{
							GeneralUI.editorUI.tools.ExecuteTriggerSelectFunc(trigger);
						}
					}
				}
				else if (GUI.Button(new Rect(x + 110, posY + 130 + row * 30, width, 30f), trigger.name, GeneralUI.instance.panelButtonActive) && mode == modes.selectTrigger)
				{
					GeneralUI.editorUI.tools.ExecuteTriggerSelectFunc(trigger);
				}
				if (GUI.Button(new Rect(x + 110 + width, posY + 130 + row * 30, 30f, 30f), new GUIContent("-", "tooltip_remove"), GeneralUI.instance.panelButton))
				{
					// Only marks the trigger; ContentTriggers removes it after the walk.
					killTrigger = trigger;
				}
			}
			count++;
		}
	}

	/// <summary>
	/// In normal mode, selects the folder and clears the trigger selection. In moveToFolder mode,
	/// moves the selected trigger, or else the selected folder, into it, opens it and returns to
	/// normal mode. In selectTrigger mode a folder click does nothing.
	/// </summary>
	private void SelectFolder(TriggerFolder folder)
	{
		if (mode == modes.normal)
		{
			selectedTrigger = null;
			selectedCondition = null;
			selectedEffect = null;
			addCondition = false;
			addEffect = false;
			selectedFolder = folder;
		}
		else if (mode == modes.moveToFolder)
		{
			if (selectedTrigger != null)
			{
				GameTriggers.AddToFolder(selectedTrigger, folder);
			}
			else if (selectedFolder != null)
			{
				GameTriggers.AddToFolder(selectedFolder, folder);
			}
			folder.DeepOpen();
			mode = modes.normal;
		}
	}
}
