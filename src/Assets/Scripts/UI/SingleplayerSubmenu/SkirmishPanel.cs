/*
 * Sets up and launches a singleplayer skirmish on a generated map, drawn with Unity's
 * immediate-mode GUI. Start collects the available random maps into randomMaps and four parallel
 * lists. It wraps the chosen map in skirmishMap, whose game and scenario the game and scenario
 * properties read through. Player slots are the scenario's alliances from index 2 onward; each
 * slot has a faction, a colour and optional links to its neighbour, held in teamLinks. While the
 * panel is visible, Display redraws the map list, the slots and the options each GUI pass. Launch
 * turns the team links into Team objects and hands over to skirmishMap. Settings are restored in
 * Start and saved on Hide and on launch, except while a mod is active.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class SkirmishPanel : MonoBehaviour {
    /// <summary>
    /// Gates Display; Show and Hide always set it together with the component's enabled flag.
    /// </summary>
    public bool visible = false;

	private int posX, posY;
    /// <summary>
    /// Index into randomMaps and into the parallel lists official, naval, localNames and
    /// localDescrs, which GetRandomMaps appends to in lockstep.
    /// </summary>
    private int selectedSlot = 0;

    public Texture2D background;
    public Texture2D avatarFrame;
    public Texture2D selectBar;
    public Texture2D previewFrame;
    public Texture2D emptySlot;
    public Texture2D aiSlot;
    public Texture2D tabImages;
    public Texture2D atlas;
    public Texture2D emptyAvatar;

    public GUIStyle removeButton;
    public GUIStyle teamButtonDiagonal;
    public GUIStyle teamButtonHorizontal;
    public GUIStyle colourButton;
    public GUIStyle scenarioStyle;
    private Vector2 dimensions;
    private Vector2 scrollPosition;
    /// <summary>
    /// First visible row of the map list; it is truncated to int wherever it is used as an index.
    /// </summary>
    private float scrollPos;
	/// <summary>
	/// Scroll offset of the faction picker for each slot, indexed by slot number.
	/// </summary>
	private float[] scrollPosFactions = new float[4];
    /// <summary>
    /// Number of map rows shown at once in the list.
    /// </summary>
    private int maxFiles = 6;
    List<Player> players;
    List<RandomMap> randomMaps = new List<RandomMap>();
    private List<bool> official = new List<bool>();
    private List<string> localNames = new List<string>();
    private List<string> localDescrs = new List<string>();
    private List<bool> naval = new List<bool>();
    /// <summary>
    /// Alliance whose slot currently shows the faction list instead of its avatar, or null when no
    /// slot does.
    /// </summary>
    private Alliance displayFactionOptions;
    private Texture2D previewImage;
    /// <summary>
    /// Index 0 to 3 into seasonNames; Display turns it into month season*3+1, so seasons 0, 1, 2
    /// and 3 give 1, 4, 7 and 10.
    /// </summary>
    private int season = 0;
    private string[] seasonNames;
    private string[] mapSizes;
    /// <summary>
    /// DisplaySettings keeps this within minYear..maxYear.
    /// </summary>
    private int year = 1940;
    private int minYear = 1939;
    private int maxYear = 1946;

    /// <summary>
    /// Entry k joins slot k's alliance to slot k+1's alliance (ids k+2 and k+3) when Launch builds
    /// teams; Display uses the links to block a launch with everyone on one team.
    /// </summary>
    bool[] teamLinks = new bool[3];
    string[] teamNumbers = { "-", "1", "2" };
    string[] teamTooltips;

    Color blue = new Color(0.0f, 0.2f, 0.8f);
    /// <summary>
    /// Recomputed by DisplayPlayers on every pass, before Display reads it.
    /// </summary>
    bool incompatibleFactions;
    /// <summary>
    /// Factions that have a skirmish player or AI definition, in App.factionTypes order; the picker
    /// lists these.
    /// </summary>
    private List<FactionType> skirmishFactions = new List<FactionType>();
    /// <summary>
    /// Owns the game and scenario, so it must exist before the game or scenario properties are
    /// read.
    /// </summary>
    SkirmishMap skirmishMap;
    public ColourPickerPanel colourPicker;
    
    void Start() {
        // The call order fixes the list order: official maps first, then mod maps, then maps from
        // the documents folder.
        GetRandomMaps(true, false);
        GetRandomMaps(false, true);
        GetRandomMaps(false, false);

        // Must come before any use of game or scenario, because both dereference skirmishMap; it
        // also needs at least one map in randomMaps.
        skirmishMap = new SkirmishMap(randomMaps[selectedSlot]);

        SelectRandomMap(0);

        game.scenario.players = new List<Player>();
        players = game.scenario.players;
        // Only one Player is created, and it belongs to the first slot, alliance index 2.
        players.Add(new Player(0, game.scenario.alliances[2]));

        seasonNames = new string[] { Localisation.GetLocalText("spring"), Localisation.GetLocalText("summer"), Localisation.GetLocalText("autumn"), Localisation.GetLocalText("winter") };
        mapSizes = new string[] { Localisation.GetLocalText("size_small"), Localisation.GetLocalText("size_normal"), Localisation.GetLocalText("size_large"), Localisation.GetLocalText("size_huge") };
        teamTooltips = new string[] { "tooltip_team_alliances", "tooltip_unteam_alliances" };

        // index is the alliance being filled, starting at the first slot. Only that first slot
        // asks IsAvailableInSkirmish with true. Each available faction goes to the next slot until
        // the existing alliances run out. Factions not placed in a slot are still added to
        // skirmishFactions.
        int index = 2;
        foreach (FactionType factionType in App.factionTypes) {
            if (factionType.skirmishPlayer != null || factionType.skirmishAI != null) {
                skirmishFactions.Add(factionType);

                if (factionType.IsAvailableInSkirmish(index == 2)) {
                    if (index < skirmishMap.game.scenario.alliances.Count) {
                        SetSlotFactionType(index - 2, factionType);
                        index++;
                    }
                }
            }
        }

        // Runs after the factions are assigned, so the avatar matches slot 0's faction.
        players[0].LoadAvatar(FindSuitableAvatar(GetSlotFactionType(0)));

        // skip this in mod mode
        if (App.mod == null)
            LoadSettings();

        // The component stays disabled until Show.
        enabled = false;
    }

    public void Show() {
		GeneralUI.menuUI.singleplayerPanel.mode = SingleplayerPanel.modes.skirmish;
        
        visible = true;
        enabled = true;
    }

    public void Hide() {
        // Saving only when the panel was visible means a repeated Hide writes no settings.
        if (visible && App.mod == null) // skip this in mod mode
            SaveSettings();
        visible = false;
        enabled = false;
    }

    public void SetPosition(int x, int y) {
        posX = x;
        posY = y;
    }

    /// <summary>
    /// DisplayPlayers runs before the launch check below, so incompatibleFactions reflects this
    /// frame's slots.
    /// </summary>
    public void Display() {
        if (visible) {
            GUI.depth = 1;

            ListContent();
            DisplayPlayers();
            DisplaySettings();

            // Every link that exists for the current alliance count must be set. For example, with
            // 5 alliances (three slots), links 0 and 1 set means a single team, and link 2 is
            // ignored because the count is under 6.
            if (teamLinks[0] && (skirmishMap.game.scenario.alliances.Count < 5 || teamLinks[1]) && (skirmishMap.game.scenario.alliances.Count < 6 || teamLinks[2])) {
                GUI.contentColor = GeneralUI.red;
                // The click result is ignored, so this button only shows its tooltip.
                GUI.Button(new Rect(posX + 762, posY + 694, 228, 40), new GUIContent(Localisation.GetLocalText("launch"), "tooltip_no_single_team"), GeneralUI.instance.mainButton);
                GUI.contentColor = Color.white;
            } else if (incompatibleFactions) {
                GUI.contentColor = GeneralUI.red;
                GUI.Button(new Rect(posX + 762, posY + 694, 228, 40), new GUIContent(Localisation.GetLocalText("launch"), "tooltip_incompatible_factions"), GeneralUI.instance.mainButton);
                GUI.contentColor = Color.white;
            } else {
                if (GUI.Button(new Rect(posX + 762, posY + 694, 228, 40), new GUIContent(Localisation.GetLocalText("launch"), "tooltip_launch_scenario"), GeneralUI.instance.mainButton)) {
					SoundPlayer.Play(SoundPlayer.enums.uiSelect);
                    // Hide clears visible and, outside mod mode, saves settings before the date
                    // and options are copied into the game.
                    Hide();

                    // The second argument is season*3+1; for example, autumn (2) gives 7.
                    scenario.state.date = new Date(1, season*3 + 1, year);
                    game.difficulty = Settings.scenarioDifficulty;
                    game.quickExperience = Settings.quickExperience;
                    game.combatRandomising = Settings.combatRandomising;
                    Launch();
                }
            }
            Tooltip.Set(GUI.tooltip);
        }
    }

    void DisplayMapSelection() {
        // 394*0.83984375 is about 330.9, which truncates to 330, and (394-330)/2 = 32 centres the
        // scaled square in a 394-pixel area. The strips are 10 pixels wide on each side and are
        // cut from the edges of the 512-pixel previewFrame texture.
        GUI.DrawTextureWithTexCoords(new Rect(posX + 552 + (394 - (int)(394 * 0.83984375f)) / 2, posY + 190 + 10 + (394 - (int)(394 * 0.83984375f)) / 2, 10, 10 + 394 * 0.83984375f), previewFrame, new Rect(0, 0, 10F/512, 414 * 0.83984375f/512));
        GUI.DrawTextureWithTexCoords(new Rect(posX + 552 + 10 + (394 - (int)(394 * 0.83984375f)) / 2 + 394* 0.83984375f, posY + 190 + 10 + (394 - (int)(394 * 0.83984375f)) / 2, 10, 10 + 394 * 0.83984375f), previewFrame, new Rect(502F / 512, 0, 10F / 512, 414 * 0.83984375f / 512));
        GUI.DrawTextureWithTexCoords(new Rect(posX + 552 + 10 + (394 - (int)(394 * 0.83984375f)) / 2, posY + 190 + (394 - (int)(394 * 0.83984375f)) / 2, 394 * 0.83984375f, 10), previewFrame, new Rect(10F / 512, 502F / 512, 414 * 0.83984375f / 512, 10F / 512));
        GUI.DrawTextureWithTexCoords(new Rect(posX + 552 + 10 + (394 - (int)(394 * 0.83984375f)) / 2, posY + 190 + 10 + 394 * 0.83984375f + (394 - (int)(394 * 0.83984375f)) / 2, 394 * 0.83984375f, 10), previewFrame, new Rect(10F / 512, 0, 414 * 0.83984375f / 512, 10F / 512));

        // Corner pieces for the top-left and top-right of the frame.
        GUI.DrawTextureWithTexCoords(new Rect(posX + 552 + (394 - (int)(394 * 0.83984375f)) / 2, posY + 190 + (394 - (int)(394 * 0.83984375f)) / 2, 10, 10), previewFrame, new Rect(0, 0, 10F / 512, 10F / 512));
        GUI.DrawTextureWithTexCoords(new Rect(posX + 552 + 10 + (394 - (int)(394 * 0.83984375f)) / 2 + 394 * 0.83984375f, posY + 190 +(394 - (int)(394 * 0.83984375f)) / 2, 10, 10), previewFrame, new Rect(502F / 512, 0, 10F / 512, 10F / 512));
        
        // The preview sits inside the frame, offset by the 10-pixel border.
        GUI.DrawTexture(new Rect((int)(posX + 552 + 10 + (394 - (int)(394 * 0.83984375f)) / 2), (int)(posY + 190 + 10 + (394 - (int)(394 * 0.83984375f)) / 2), 394 * 0.83984375f, 394 * 0.83984375f), previewImage, ScaleMode.ScaleAndCrop, true, 0);

        GUI.DrawTextureWithTexCoords(new Rect(posX + 545, posY + 574, 430, 105), GeneralUI.menuUI.singleplayerPanel.scenarioPanel.gameSetup, new Rect(0.53853756f, 0.106578946f, 0.4249012f, 0.13815789f));
        GUI.Label(new Rect(posX + 559, posY + 587, 400, 80), localDescrs[selectedSlot], GeneralUI.instance.paperText);
    }

    void ListContent() {
        DisplayMapSelection();
        // The scrollbar covers all maps, shows min(maxFiles, count) rows, and is sized at 23
        // pixels per row plus 5.
        scrollPos = GeneralUI.scrollBarDefault.Vertical(posX + 945, posY + 78, 395, (Mathf.Min(maxFiles, randomMaps.Count)) * 23+5, 0, randomMaps.Count, scrollPos, Mathf.Min(maxFiles, randomMaps.Count));

        // The highlight is drawn only when the selected map is in the visible window; for example,
        // selectedSlot 7 with scrollPos 3 lights row 4.
        int selectIndex = selectedSlot - (int)scrollPos;
        if (selectIndex >= 0 && selectIndex < maxFiles) {
            GUI.DrawTexture(new Rect(posX + 540, posY + 81 + 23 * (selectIndex), 400, 22), selectBar, ScaleMode.ScaleAndCrop, true, 0);
        }
        for (int x = 0; x < Mathf.Min(randomMaps.Count, maxFiles); x++) {
            // Row x shows map i, and the same i indexes every parallel list.
            int i = x + (int)(scrollPos);
            if (naval[i])
                GUI.color = blue;
            else
                GUI.color = Color.black;
            if (GUI.Button(new Rect(posX + 579, posY + 81 + 23 * x, 400, 22), localNames[i], scenarioStyle)) {
                SelectRandomMap(i);

				SoundPlayer.Play(SoundPlayer.enums.uiSelect);
            }
            GUI.color = Color.white;
            if (official[i]) {
                // The icon is drawn first; the invisible button on top of it only carries the
                // tooltip.
                GUI.DrawTexture(new Rect(posX + 550, posY + 81 + 23 * x, 18, 19), GeneralUI.menuUI.iconOfficial, ScaleMode.ScaleAndCrop);
                GUI.Button(new Rect(posX + 550, posY + 81 + 23 * x, 18, 19), new GUIContent(GeneralUI.emptyString, "tooltip_official_scenario"), GeneralUI.instance.emptyStyle);
            } else {
                GUI.DrawTexture(new Rect(posX + 550, posY + 81 + 23 * x, 18, 19), GeneralUI.menuUI.iconCustom , ScaleMode.ScaleAndCrop);
                GUI.Button(new Rect(posX + 550, posY + 81 + 23 * x, 18, 19), new GUIContent(GeneralUI.emptyString, "tooltip_custom_scenario"), GeneralUI.instance.emptyStyle);
            }
        }
    }

    void DisplayPlayers() {
        // These locals shadow the fields; this.posX and this.posY are the panel origin.
        int posX, posY;
        Alliance deleteAlliance = null;
        int localTeamNumber = 1;
        // Links 0 and 1 show only with three or more slots, and link 2 only with four or more.
        if (GetSlotCount() > 2) {
            if (!teamLinks[0]) {
                // An unlinked pair shows "-" at half opacity; clicking toggles the link.
                GUI.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
                if (GUI.Button(new Rect(this.posX + 219, this.posY + 148, 64, 64), new GUIContent(teamNumbers[0], teamTooltips[teamLinks[0] ? 1 : 0]), teamButtonHorizontal)) {
                    teamLinks[0] = true;
                }
            } else {
                if (GUI.Button(new Rect(this.posX + 219, this.posY + 148, 64, 64), new GUIContent(teamNumbers[1], teamTooltips[teamLinks[0] ? 1 : 0]), teamButtonHorizontal)) {
                    teamLinks[0] = false;
                }
            }
            GUI.color = Color.white;
            if (!teamLinks[1]) {
                GUI.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
                if (GUI.Button(new Rect(this.posX + 219, this.posY + 260, 64, 64), new GUIContent(teamNumbers[0], teamTooltips[teamLinks[1] ? 1 : 0]), teamButtonDiagonal)) {
                    teamLinks[1] = true;
                }
            } else {
                if (GUI.Button(new Rect(this.posX + 219, this.posY + 260, 64, 64), new GUIContent(teamNumbers[localTeamNumber], teamTooltips[teamLinks[1] ? 1 : 0]), teamButtonDiagonal)) {
                    teamLinks[1] = false;
                }
            }
            GUI.color = Color.white;
        }

        if (GetSlotCount() > 3) {
            if (!teamLinks[2]) {
                GUI.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
                if (GUI.Button(new Rect(this.posX + 219, this.posY + 376, 64, 64), new GUIContent(teamNumbers[0], teamTooltips[teamLinks[2] ? 1 : 0]), teamButtonHorizontal)) {
                    teamLinks[2] = true;
                }
            } else {
                // When the first pair is linked but the middle is not, the last pair forms the
                // second team, so it is labelled "2". With links [true, false, true], slots 0-1
                // are team 1 and slots 2-3 are team 2.
                if (teamLinks[0] && !(teamLinks[1])) {
                    localTeamNumber = 2;
                }
                if (GUI.Button(new Rect(this.posX + 219, this.posY + 376, 64, 64), new GUIContent(teamNumbers[localTeamNumber], teamTooltips[teamLinks[2] ? 1 : 0]), teamButtonHorizontal)) {
                    teamLinks[2] = false;
                }
            }

            GUI.color = Color.white;
        }

        // Reset here and set again below whenever a slot holds a faction without a navy on a naval
        // map.
        incompatibleFactions = false;
        for (int i = 0; i < GetSlotCount(); i++) {
            // Two columns of slots; slot 3 sits in column 1, row 1, at offsets 270 and 308.
            posX = this.posX + 34 + 236 * (i % 2);
            posY = this.posY + 80 + 228 * (i / 2);

            // Slot i is alliance i+2.
            Alliance alliance = game.scenario.alliances[i + 2];

            if (displayFactionOptions == alliance) {
                GUI.DrawTexture(new Rect(posX + 14, posY + 16, 170, 170), emptySlot, ScaleMode.ScaleAndCrop, false, 0);
                if (GUI.Button(new Rect(posX + 18, posY + 157, 32, 23), new GUIContent(GetSlotFactionType(i).flag32, Localisation.GetLocalText("faction_" + GetSlotFactionType(i).name)), GeneralUI.instance.emptyStyle)) {
                    displayFactionOptions = null;
                }
                
                if (GetSlotFactionType(i).noNavy && skirmishMap.randomMap.navalMap) {
                    GUI.color = GeneralUI.orange;
                    incompatibleFactions = true;
                }
                GUI.Label(new Rect(posX + 50, posY + 162, 112, 20), Localisation.GetLocalText("faction_selected_skirmish"), GeneralUI.menuUI.hotseatPanel.nameStyle);
                GUI.color = Color.white;

				// The range is Count-1 because the slot's own faction is left out of its list.
				scrollPosFactions[i] = GeneralUI.scrollBarDefault.Vertical(posX + 156, posY + 26, 197, 130, 0, skirmishFactions.Count - 1, scrollPosFactions[i], Mathf.Min(5, skirmishFactions.Count-1));

				// p counts drawn rows, and j walks skirmishFactions from the scroll offset. When
				// the slot's own faction is met, p-- reuses that row, so up to five other factions
				// are shown.
				for (int p = 0, j=0; p < Mathf.Min(5, skirmishFactions.Count-1); p++, j++) {
					FactionType factionType = skirmishFactions[j + (int)scrollPosFactions[i]];
					if (factionType != GetSlotFactionType(i)) {
						// Availability depends on whether this slot is human-controlled.
						if (factionType.IsAvailableInSkirmish(alliance.control == AllianceControl.type.human)) {
							if (GUI.Button(new Rect(posX + 18, posY + 27 + 26 * (p), 32, 23), new GUIContent(factionType.flag32, Localisation.GetLocalText("faction_" + factionType.name)), GeneralUI.instance.emptyStyle)) {
								SetSlotFactionType(i, factionType);
								// Only slot 0 has a Player, so only its avatar follows a faction
								// change.
								if (i == 0) {
									players[i].LoadAvatar(FindSuitableAvatar(factionType));
								}
								displayFactionOptions = null;
							}
							if (factionType.noNavy && skirmishMap.randomMap.navalMap) {
								GUI.color = GeneralUI.orange;
							}
							GUI.Label(new Rect(posX + 50, posY + 32 + 26 * (p), 112, 20), Localisation.GetLocalText("faction_available_skirmish"), GeneralUI.menuUI.hotseatPanel.nameStyle);
							GUI.color = Color.white;
						} else {
							if (GUI.Button(new Rect(posX + 18, posY + 27 + 26 * (p), 32, 23), new GUIContent(factionType.flag32, Localisation.GetLocalText("faction_" + factionType.name)), GeneralUI.instance.emptyStyle)) {
								// Clicking an unavailable faction calls GoToShop on its first
								// skirmish player entry.
								factionType.skirmishPlayer[0].GoToShop();
							}
							GUI.color = GeneralUI.red;
							GUI.Label(new Rect(posX + 50, posY + 32 + 26 * (p), 112, 20), Localisation.GetLocalText("faction_unavailable_skirmish"), GeneralUI.menuUI.hotseatPanel.nameStyle);
							GUI.color = Color.white;
						}
					} else
						p--;
				}
            } else {//normal mode
                if (alliance.control == AllianceControl.type.human) {
                    GUI.DrawTexture(new Rect(posX + 14, posY + 16, 170, 170), players[i].avatar, ScaleMode.ScaleAndCrop, false, 0);
                } else {
                    GUI.DrawTexture(new Rect(posX + 14, posY + 16, 170, 170), aiSlot, ScaleMode.ScaleAndCrop, false, 0);
                }
                GUI.color = alliance.color;
                if (GUI.Button(new Rect(posX + 18, posY + 28, 32, 23), new GUIContent(GeneralUI.emptyString, Localisation.GetLocalText("tooltip_select_colour")), colourButton)) {
                    // The colour picker receives this alliance and the full alliance list.
                    colourPicker.Show(alliance, scenario.alliances);
                }
                GUI.color = Color.white;

                if (GUI.Button(new Rect(posX + 18, posY + 157, 32, 23), new GUIContent(GetSlotFactionType(i).flag32, Localisation.GetLocalText("faction_" + GetSlotFactionType(i).name)), GeneralUI.instance.emptyStyle)) {
                    displayFactionOptions = alliance;
                }

                if (GetSlotFactionType(i).noNavy && skirmishMap.randomMap.navalMap) {
                    GUI.color = GeneralUI.orange;
                    GUI.Label(new Rect(posX + 50, posY + 162, 112, 20), Localisation.GetLocalText("faction_skirmish_incompatible"), GeneralUI.menuUI.hotseatPanel.nameStyle);
                    GUI.color = Color.white;
                    incompatibleFactions = true;
                }

                // Slots 0 and 1 have no remove button, so at least two slots always remain.
                if (i > 1 && GUI.Button(new Rect(posX + 160, posY + 27, 19, 19), new GUIContent(GeneralUI.emptyString, Localisation.GetLocalText("remove")), removeButton)) {
                    // Removal waits until after the loop, which reads alliances by index.
                    deleteAlliance = alliance;
                }
            }
            
            GUI.DrawTexture(new Rect(posX, posY, 197, 202), avatarFrame, ScaleMode.ScaleAndCrop, true, 0);

            if (alliance.control == AllianceControl.type.human) {
                GUI.Label(new Rect(posX, posY + 5, 197, 20), Localisation.GetLocalText("player"), GeneralUI.menuUI.hotseatPanel.nameShadowStyle);
                GUI.Label(new Rect(posX, posY + 5, 197, 20), Localisation.GetLocalText("player"), GeneralUI.menuUI.hotseatPanel.nameStyle);
            } else {
                GUI.Label(new Rect(posX, posY + 5, 197, 20), Localisation.GetLocalText("pbem_ai_slot"), GeneralUI.menuUI.hotseatPanel.nameShadowStyle);
                GUI.Label(new Rect(posX, posY + 5, 197, 20), Localisation.GetLocalText("pbem_ai_slot"), GeneralUI.menuUI.hotseatPanel.nameStyle);
            }
        }

        // Clears links whose buttons vanish. Going down from six alliances drops the fourth slot,
        // so link 2 is cleared. Going down from five leaves two slots with no link buttons, so
        // links 0 and 1 are cleared.
        if (deleteAlliance != null) {
            if (skirmishMap.game.scenario.alliances.Count == 6) {
                teamLinks[2] = false;
            } else if (skirmishMap.game.scenario.alliances.Count == 5) {
                teamLinks[1] = false;
                teamLinks[0] = false;
            }
            skirmishMap.RemoveAlliance(deleteAlliance);
            deleteAlliance = null;
        }
    }

	/// <summary>
	/// Switches the map inside the existing skirmishMap. It frees the previous preview texture and
	/// loads preview.png, falling back to Scenarios/empty.png. It then reruns the map script and
	/// reapplies the current size to the new map.
	/// </summary>
	void SelectRandomMap(int index) {
        selectedSlot = index;
        skirmishMap.randomMap = randomMaps[selectedSlot];

        Destroy(previewImage);
        string mapTexturePath = randomMaps[index].GetFullPath() + "preview.png";
        if (File.Exists(mapTexturePath)) {
            previewImage = LoadAsset.LoadTexture(mapTexturePath);
        } else {
            previewImage = LoadAsset.LoadTexture(App.contentFolder + "Scenarios/empty.png");
        }
        randomMaps[selectedSlot].RunScript(true);
        skirmishMap.SetSize(skirmishMap.GetSize());
    }

    /// <summary>
    /// Returns the id of the first commander type in App.commanderTypes whose faction list contains
    /// factionType, or 0 when none does.
    /// </summary>
    int FindSuitableAvatar(FactionType factionType) {
        foreach (CommanderType commanderType in App.commanderTypes) {
            foreach (FactionType factionType2 in commanderType.factionTypes) {
                if (factionType2 == factionType) {
                    return commanderType.id;
                }
            }
        }
        return 0;
    }

    void DisplaySettings() {
		GUI.DrawTextureWithTexCoords(new Rect(posX + 30, posY + 534, 475, 145), GeneralUI.menuUI.singleplayerPanel.scenarioPanel.gameSetup, new Rect(0.029296875f, 0.10657895f, 0.4693676f, 0.19078948f));
		GUI.Label(new Rect(posX + 35, posY + 545, 457, 30), Localisation.GetLocalText("scenario_settings"), GeneralUI.menuUI.singleplayerPanel.scenarioPanel.settingsTitle);

		// The toggles write Settings directly, so Display copies them into the game at launch.
		Settings.combatRandomising = GUI.Toggle(new Rect(posX + 50, posY + 573, 200, 18), Settings.combatRandomising, Localisation.GetLocalText("combat_randomising"), GeneralUI.instance.paperCheckBox);
		Settings.quickExperience = GUI.Toggle(new Rect(posX + 50, posY + 596, 200, 18), Settings.quickExperience, Localisation.GetLocalText("quick_experience"), GeneralUI.instance.paperCheckBox);

        GUI.Label(new Rect(posX + 50, posY + 621, 200, 30), Localisation.GetLocalText("year") + ":", GeneralUI.instance.paperText);
        GUI.Label(new Rect(posX + 136, posY + 621, 94, 14), year.ToString(), GeneralUI.instance.paperTextMiddle);
        // The arrow is dimmed at the limit but stays clickable; the clamp keeps the year within
        // 1939..1946.
        if (year == minYear) {
            GUI.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
        }
        if (GUI.Button(new Rect(posX + 120, posY + 621, 14, 14), GeneralUI.emptyString, GeneralUI.instance.paperButtonPrev)) {
            year = Mathf.Max(year - 1, minYear);
        }
        GUI.color = Color.white;
        if (year == maxYear) {
            GUI.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
        }
        if (GUI.Button(new Rect(posX + 230, posY + 621, 14, 14), GeneralUI.emptyString, GeneralUI.instance.paperButtonNext)) {
            year = Mathf.Min(year + 1, maxYear);
        }
        GUI.color = Color.white;

        GUI.Label(new Rect(posX + 50, posY + 644, 200, 30), Localisation.GetLocalText("season") + ":", GeneralUI.instance.paperText);
        GUI.Label(new Rect(posX + 136, posY + 644, 94, 14), seasonNames[season], GeneralUI.instance.paperTextMiddle);
        if (GUI.Button(new Rect(posX + 120, posY + 644, 14, 14), GeneralUI.emptyString, GeneralUI.instance.paperButtonPrev)) {
            // Adding 3 modulo 4 steps back without going negative, so season 0 becomes 3.
            season = (season + 3) % 4;
        }
        if (GUI.Button(new Rect(posX + 230, posY + 644, 14, 14), GeneralUI.emptyString, GeneralUI.instance.paperButtonNext)) {
            season = (season + 1) % 4;
        }

        GUI.Label(new Rect(posX + 267, posY + 575, 200, 30), Localisation.GetLocalText("editor_turn_limit") + ":", GeneralUI.instance.paperText);
        GUI.Label(new Rect(posX + 267, posY + 598, 200, 30), Localisation.GetLocalText("resource_0") + ":", GeneralUI.instance.paperText);
        GUI.Label(new Rect(posX + 267, posY + 621, 100, 80), Localisation.GetLocalText("map_size") + ":", GeneralUI.instance.paperText);
        // mapSize indexes mapSizes, 0 to 3. At either end the arrow is drawn dimmed and its click
        // is ignored.
        int mapSize = skirmishMap.GetSize();

		GUI.Label(new Rect(posX + 391, posY + 621, 86, 14), mapSizes[mapSize], GeneralUI.instance.paperTextMiddle);
        if (mapSize > 0) {
            if (GUI.Button(new Rect(posX + 377, posY + 621, 14, 14), GeneralUI.emptyString, GeneralUI.instance.paperButtonPrev)) {
                skirmishMap.SetSize(mapSize - 1);
            }
        } else {
			GUI.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
            GUI.Button(new Rect(posX + 377, posY + 621, 14, 14), GeneralUI.emptyString, GeneralUI.instance.paperButtonPrev);
            GUI.color = Color.white;
        }
		if (mapSize < mapSizes.Length-1) {
            if (GUI.Button(new Rect(posX + 477, posY + 621, 14, 14), GeneralUI.emptyString, GeneralUI.instance.paperButtonNext)) {
                skirmishMap.SetSize(mapSize + 1);
            }
        } else {
			GUI.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
            GUI.Button(new Rect(posX + 477, posY + 621, 14, 14), GeneralUI.emptyString, GeneralUI.instance.paperButtonNext);
            GUI.color = Color.white;
        }

        GUI.Label(new Rect(posX + 267, posY + 644, 200, 18), Localisation.GetLocalText("difficulty") + ":", GeneralUI.instance.paperText);
        GUI.Label(new Rect(posX + 391, posY + 644, 86, 14), GeneralUI.menuUI.singleplayerPanel.scenarioPanel.difficultyNumbers[Settings.scenarioDifficulty], GeneralUI.instance.paperTextMiddle);
        if (Settings.scenarioDifficulty == 0) {
			GUI.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
        }
        if (GUI.Button(new Rect(posX + 377, posY + 644, 14, 14), GeneralUI.emptyString, GeneralUI.instance.paperButtonPrev)) {
            // The subtraction happens in int before the byte cast, so 0-1 gives -1, which clamps
            // to 0 instead of wrapping. The range 0..4 also indexes difficultyNumbers.
            Settings.scenarioDifficulty = (byte)Mathf.Max(Settings.scenarioDifficulty - 1, 0);
        }
        GUI.color = Color.white;
        if (Settings.scenarioDifficulty == 4) {
            GUI.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
        }
        if (GUI.Button(new Rect(posX + 477, posY + 644, 14, 14), GeneralUI.emptyString, GeneralUI.instance.paperButtonNext)) {
            Settings.scenarioDifficulty = (byte)Mathf.Min(Settings.scenarioDifficulty + 1, 4);
        }
        GUI.color = Color.white;
    }

    /// <summary>
    /// officialContent reads the content folder. Otherwise mod reads the active mod's folder, or
    /// returns at once when no mod is loaded, and a non-mod call reads the documents folder.
    /// </summary>
    void GetRandomMaps(bool officialContent, bool mod) {
        string folder = App.contentFolder + "RandomMaps/";
        if (!officialContent) {
			if (mod) {
				if (App.mod != null)
					folder = App.mod.folder + "RandomMaps/";
				else
					return;
			} else
            	folder = App.docsFolder + "RandomMaps/";
        }

        if (!Directory.Exists(folder)) {
            return;
        }

        DirectoryInfo dir = new DirectoryInfo(folder);

        DirectoryInfo[] directories = dir.GetDirectories();

        foreach (DirectoryInfo d in directories) {
            // A subfolder counts as a map only if it contains the script file.
            if (File.Exists(folder + d.Name + "/script" + App.extensionRandomMap)) {
                RandomMap map = new RandomMap();
                map.fileName = d.Name;
                map.official = officialContent;
                map.mod = mod;

                // The script runs first so that MPOnly and navalMap are set before the map is kept
                // or skipped.
                map.RunScript(true);
                // Multiplayer-only maps are skipped before any list is appended, which keeps the
                // parallel lists aligned.
                if (map.MPOnly) {
                    continue;
                }

                official.Add(officialContent);
                naval.Add(map.navalMap);

                TextObject txtObject = new TextObject();
                // Name and description come from the text file for the current language.
                txtObject.LoadText(folder + d.Name + "/text_" + App.language + ".txt");
                localNames.Add(txtObject.Get("name"));
                localDescrs.Add(txtObject.Get("descr"));

                randomMaps.Add(map);
            }
        }
    }
    /// <summary>
    /// Stores the slot count and, per slot, the colour and faction, plus the team links;
    /// LoadSettings reads back the same shape.
    /// </summary>
    public void SaveSettings() {
        Settings.skirmishPlayers = scenario.alliances.Count - 2;
        Settings.skirmishColours = new Color[Settings.skirmishPlayers];
        for (int i = 0; i < Settings.skirmishColours.Length; i++) {
            Settings.skirmishColours[i] = scenario.alliances[i + 2].color;
        }
        Settings.skirmishFactions = new FactionType[Settings.skirmishPlayers];
        for (int i = 0; i < Settings.skirmishFactions.Length; i++) {
            Settings.skirmishFactions[i] = GetSlotFactionType(i);
        }
        for (int i = 0; i < teamLinks.Length; i++) {
            Settings.skirmishTeams[i] = teamLinks[i];
        }

        Settings.Save();
    }
    public void LoadSettings() {
        // A saved count of 0 means nothing to restore. Alliances are added until the saved number
        // of slots exists; extra alliances are not removed.
        if (Settings.skirmishPlayers != 0) {
            while (scenario.alliances.Count < Settings.skirmishPlayers + 2) {
                skirmishMap.AddAlliance();
            }
            // After the growth above, GetSlotCount is at least the saved count.
            for (int i = 0; i < GetSlotCount(); i++) {
                scenario.alliances[i + 2].color = Settings.skirmishColours[i];
            }
            for (int i = 0; i < GetSlotCount(); i++) {
                SetSlotFactionType(i, Settings.skirmishFactions[i]);
            }
            for (int i = 0; i < teamLinks.Length; i++) {
                teamLinks[i] = Settings.skirmishTeams[i];
            }

        }
    }
    void Launch() {
        // skip this in mod mode
        if (App.mod == null)
            SaveSettings();

        // Alliance 2 always starts team 0.
        Team team = new Team(0);
        team.AddAlliance(skirmishMap.game.scenario.GetAllianceById(2));
        game.scenario.teams.Add(team);

        // teamId advances only when a new team is made, so team ids stay contiguous. With three
        // slots and links [false, true, false], team 0 is {2} and team 1 is {3, 4}.
        int teamId = 1;
        if (teamLinks[0]) { 
            skirmishMap.game.scenario.teams[0].AddAlliance(skirmishMap.game.scenario.GetAllianceById(3));
        } else {
            team = new Team(teamId);
            team.AddAlliance(skirmishMap.game.scenario.GetAllianceById(3));
            game.scenario.teams.Add(team);
            teamId++;
        }

        if (teamLinks[1]) {
            // Alliance 4 joins whatever team alliance 3 is in, which is team 0 if link 0 was also
            // set, so links chain.
            skirmishMap.game.scenario.GetAllianceById(3).team.AddAlliance(skirmishMap.game.scenario.GetAllianceById(4));
        } else {
            if (skirmishMap.game.scenario.alliances.Count > 4) {
                team = new Team(teamId);
                team.AddAlliance(skirmishMap.game.scenario.GetAllianceById(4));
                game.scenario.teams.Add(team);
                teamId++;
            }
        }

        if (teamLinks[2]) {
            skirmishMap.game.scenario.GetAllianceById(4).team.AddAlliance(skirmishMap.game.scenario.GetAllianceById(5));
        } else {
            // New teams are made only for alliances that exist in the current count.
            if (skirmishMap.game.scenario.alliances.Count > 5) {
                team = new Team(teamId);
                team.AddAlliance(skirmishMap.game.scenario.GetAllianceById(5));
                game.scenario.teams.Add(team);
                teamId++;
            }
        }

        skirmishMap.Launch();
    }
    int GetSlotCount() {
        // Slots are the alliances from index 2 onward.
        return game.scenario.alliances.Count - 2;
    }
    FactionType GetSlotFactionType(int slot) {
        // A slot's faction type is the first faction of its alliance.
        return game.scenario.alliances[slot + 2].factions[0].factionType;
    }
    void SetSlotFactionType(int slot, FactionType factionType) {
        game.scenario.alliances[slot + 2].factions[0].factionType = factionType;
    }
    public void SetSeed(int seed) {
        // Passes the seed straight to skirmishMap.
        skirmishMap.seed = seed;
    }
    /// <summary>
    /// Reads through skirmishMap, so it is valid only after Start has created it.
    /// </summary>
    public Game game {
        get {
            return skirmishMap.game;
        }
    }
    public Scenario scenario {
        get {
            return skirmishMap.game.scenario;
        }
    }
}
