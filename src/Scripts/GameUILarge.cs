/*
 * Draws and runs the large-layout bottom game panel, a 1280×200 bar that slides up from below the
 * screen and then, on each OnGUI pass, draws turn and date labels, the resource readout and
 * buttons that open child panels. Awake fixes the design sizes and copies them into
 * GeneralUI.gameUI. Start works out the on-screen position, loads the themed texture and builds
 * the faction lists. It then starts the child panels at the resting position and only afterwards
 * moves posY below the screen so OnGUI can animate the slide. The GameUITemplate overrides pass
 * game events on to the child panels, and Show/Hide pick a panel by GeneralUI.gameUI.mode. Two
 * fields drive the resource readout: resourceFaction chooses whose figures fill the main row, and
 * resourcesExtension decides whether rows for other factions are stacked above the panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameUILarge : GameUITemplate
{
    public Texture2D mainPanel;
    public Texture2D sidePanelLeft;
    public Texture2D sidePanelRight;
    public GUIStyle buttonTurn;
    public GUIStyle buttonUndo;
    public GUIStyle buttonNext;
    public GUIStyle buttonPrevious;
    public GUIStyle buttonPurchase;
    public GUIStyle buttonQueue;
    public GUIStyle buttonOptions;
    public GUIStyle buttonChat;
    public GUIStyle textResources;
    public GUIStyle textTurn;
    public GUIStyle blank;
    /// <summary>
    /// Float copy of posY that carries the fractional slide distance between calls; posY itself is
    /// set by truncating this value on each animated call.
    /// </summary>
    public float posYfloat;

    /// <summary>
    /// Faction whose resources and command values fill the main row. Start sets it to the first
    /// faction of the player alliance, and clicking a flag in the stacked rows changes it.
    /// </summary>
    private Faction resourceFaction;
    private bool resourcesExtension;
    public Texture2D resourcesBar;
    /// <summary>
    /// Factions that may get a stacked row, built once in Start. The row for resourceFaction is
    /// skipped when drawing.
    /// </summary>
    private List<Faction> factionResources;
    public ProductionPanel productionPanel;
    public UnitControlPanelLarge unitControlPanel;
    public BriefingPanelLarge briefingPanel;
    public AITabLarge aiTab;
    public ChatOverviewLarge chatOverview;
    public ChatTabLarge chatTab;
    public ReplayControlsLarge replayControls;
    public SelectionPanelLarge selectionPanel;
    public UnitQueueLarge unitQueue;
   
    private bool registeredButtons;
    /// <summary>
    /// Supplies the style for the options button in OnGUI; its own action is also OnOptionsButton.
    /// </summary>
    private GUIButton optionsButton;

    private void Awake()
    {
        // The centre area (730×182) places the child panels: they start (1280 − 730) / 2 = 275 px
        // to the right of posX.
        mainWidth = 1280;
        mainHeight = 200;
        centerWidth = 730;
        centerHeight = 182;
        GeneralUI.gameUI.mainWidth = mainWidth;
        GeneralUI.gameUI.mainHeight = mainHeight;
        GeneralUI.gameUI.centerWidth = centerWidth;
        GeneralUI.gameUI.centerHeight = centerHeight;

        optionsButton = new GUIButton("gameOptions", new GUIButtonSimpleAction(OnOptionsButton), GeneralUI.instance.mainButton, 101);
    }

    private void Start()
    {
        // Integer centring, e.g. a 1920-wide screen gives posX = (1920 − 1280) / 2 = 320; a screen
        // narrower than 1280 makes posX negative. posY here is the resting row, published to
        // gameUI before the child panels read it.
        posX = (Screen.width - mainWidth) / 2;
        posY = Screen.height - mainHeight;
        GeneralUI.gameUI.posX = posX;
        GeneralUI.gameUI.posY = posY;
		// Starts the slide-in handled in OnGUI; the elevator sound starts with it, and elevatorEnd
		// plays when the slide stops.
		enterScreen = true;
        SoundPlayer.Play(SoundPlayer.enums.elevator);

        // Replaces any inspector-assigned mainPanel with a texture chosen by the player alliance's
        // theme ui string.
        mainPanel = LoadAsset.LoadContentTexture("Graphics/UI/Large/ui_" + App.game.scenario.playerAlliance.theme.ui + ".png", false, false);
        // The minimap sits at a fixed offset (1017, 41) inside the panel, and OnGUI reapplies this
        // offset on every animated call.
        GeneralUI.gameUI.minimap.Init(posX + 1017, posY + 41, 136, 151);

        factionResources = new List<Faction>();
        // A single pass picks resourceFaction as the first faction in the player's alliance. It
        // also collects the non-neutral, non-noMansLand factions: all of them in developer mode or
        // in a recording, otherwise only those of the player's alliance.
        foreach (Faction faction in App.game.scenario.factions)
        {
            if (resourceFaction == null && faction.alliance.id == App.game.scenario.playerAlliance.id)
            {
                resourceFaction = faction;            
            }
            if (!faction.alliance.neutral && faction.factionType != App.noMansLand)
            {
                if (App.developer || App.game.fileType == Game.types.recording || faction.alliance == App.game.scenario.playerAlliance)
                {
                    factionResources.Add(faction);
                }
            }
        }

        // The stacked rows start open when the player's alliance has more than one faction.
        if (App.game.scenario.playerAlliance.factions.Count > 1)
        { 
            resourcesExtension = true;
        }

        productionPanel.Init();
        // Replay controls are started at the centre-area origin but hidden until replay mode shows
        // them.
        replayControls.Init(posX + ((mainWidth - centerWidth) / 2), posY);
        replayControls.Hide();
        briefingPanel.Init(
            posX + ((mainWidth - centerWidth) / 2), posY);
        selectionPanel.Init(
            posX + ((mainWidth - centerWidth) / 2), posY);
        productionPanel.GetValidFactions();
        // Moved below the screen only after the child panels have their resting position, so the
        // first OnGUI calls slide the bar up from off-screen.
        posY = Screen.height;       
        posYfloat = posY;
    }

    /// <summary>
    /// Shows only the child panel that matches the current mode; any other mode just sets the
    /// template visible.
    /// </summary>
    public override void Show()
    {
        GeneralUI.gameUI.UItemplate.visible = true;
        if (GeneralUI.gameUI.mode == GameUI.modes.addchat ||
            GeneralUI.gameUI.mode == GameUI.modes.viewchat)
        {
            chatTab.Show();
        }
        else if (GeneralUI.gameUI.mode == GameUI.modes.turnreport)
        {
            briefingPanel.Show();
        }
        else if (GeneralUI.gameUI.mode == GameUI.modes.replay)
        {
            replayControls.Show();
        }
        else if (GeneralUI.gameUI.mode == GameUI.modes.selection)
        {
            selectionPanel.Show();
        }
        else if (GeneralUI.gameUI.mode == GameUI.modes.ai)
        {
            aiTab.Show();
        }
    }

    /// <summary>
    /// Mirrors Show, hiding only the child panel for the current mode.
    /// </summary>
    public override void Hide()
    {
        GeneralUI.gameUI.UItemplate.visible = false;
        if (GeneralUI.gameUI.mode == GameUI.modes.addchat ||
            GeneralUI.gameUI.mode == GameUI.modes.viewchat)
        {
            chatTab.Hide();
        }
        else if (GeneralUI.gameUI.mode == GameUI.modes.turnreport)
        {
            briefingPanel.Hide();
        }
        else if (GeneralUI.gameUI.mode == GameUI.modes.replay)
        {
            replayControls.Hide();
        }
        else if (GeneralUI.gameUI.mode == GameUI.modes.selection)
        {
            selectionPanel.Hide();
        }
        else if (GeneralUI.gameUI.mode == GameUI.modes.ai)
        {
            aiTab.Hide();
        }
    }

    /// <summary>
    /// Every draw and every click on the bar is handled here, so the order of the blocks below is
    /// also their draw order.
    /// </summary>
    private void OnGUI()
    {
        if (visible)
        {
            // Unity draws OnGUI scripts with lower depth on top, so other UI using a lower depth
            // draws over this panel.
            GUI.depth = 100;

            if (enterScreen)
            {
                // Each animated call moves the bar up by 80 × deltaTime. Once it reaches or passes
                // the resting row, posY is snapped to Screen.height − mainHeight so any overshoot
                // from the last step is dropped.
                posYfloat -= Time.deltaTime * 80;
                posY = (int)posYfloat;
                if (posY <= Screen.height - mainHeight)
                {
                    enterScreen = false;
                    posY = Screen.height - mainHeight;
                    SoundPlayer.Play(SoundPlayer.enums.elevatorEnd);
                }
                GeneralUI.gameUI.minimap.SetPosition(posX + 1017, posY + 41);
            }

            GUI.DrawTexture(new Rect(posX, posY, mainWidth, mainHeight), mainPanel, ScaleMode.ScaleToFit, true, 0);

            // Side textures fill the margins only when the screen is wider than the bar: the left
            // one ends at posX and the right one starts at posX + 1280.
            if (Screen.width > mainWidth)
            {
                GUI.DrawTexture(new Rect(posX - sidePanelLeft.width, posY, sidePanelLeft.width, mainHeight), sidePanelLeft, ScaleMode.ScaleToFit, true, 0);
                GUI.DrawTexture(new Rect(posX + mainWidth, posY, sidePanelRight.width, mainHeight), sidePanelRight, ScaleMode.ScaleToFit, true, 0);
            }


            // Queue and Purchase Buttons

            if (App.game.scenario.State(App.game.actualGameState).currentAlliance.id == App.game.scenario.playerAlliance.id && !briefingPanel.visible && !GeneralUI.gameUI.eventPanel.visible)
            {
                if (GUI.Button(new Rect(posX + 11, posY + 19, 110, 22), new GUIContent(Localisation.GetLocalText("queue"), "tooltip_queue"), buttonQueue))
                {
                    unitQueue.Toggle(0, App.game.scenario.playerAlliance);
                    SoundPlayer.Play(SoundPlayer.enums.buttonMain);
                }

                if (GUI.Button(new Rect(posX + 129, posY + 19, 110, 22), new GUIContent(Localisation.GetLocalText("purchase"), "tooltip_production"), buttonPurchase))
                {
                    productionPanel.Toggle();
                    SoundPlayer.Play(SoundPlayer.enums.buttonMain);
                }

                // Select Prev/Next

                if (!GeneralUI.gameUI.noMoreMoves)
                {
                    if (GUI.Button(new Rect(posX + 249, posY + 49, 22, 66), new GUIContent(GeneralUI.emptyString, "tooltip_select_next"), buttonNext))
                    {
                        GeneralUI.gameUI.SelectActiveUnit("next");
                        SoundPlayer.Play(SoundPlayer.enums.buttonMain);
                    }

                    if (GUI.Button(new Rect(posX + 249, posY + 125, 22, 66), new GUIContent(GeneralUI.emptyString, "tooltip_select_previous"), buttonPrevious))
                    {
                        GeneralUI.gameUI.SelectActiveUnit("previous");
                        SoundPlayer.Play(SoundPlayer.enums.buttonMain);
                    }
                }

                // Air/Ground Buttons

                if (GeneralUI.gameUI.hasAirUnits)
                {
                    // fieldView 0 shows the switch-to-air button, and any other value shows
                    // switch-to-ground. Both use fixed screen coordinates rather than posX/posY
                    // and move 290 px right while the unit queue is visible.
                    if (App.map.fieldView == 0)
                    {
                        if (GUI.Button(new Rect(30 + (unitQueue.visible ? 290 : 0), 30, 64, 64), new GUIContent(GeneralUI.emptyString, "tooltip_switch_air_field"), GeneralUI.gameUI.fieldButton0))
                        {
                            SoundPlayer.Play(SoundPlayer.enums.buttonMain);
                            Map.ChangeFieldView();
                        }
                    }
                    else
                    {
                        if (GUI.Button(new Rect(30 + (unitQueue.visible ? 290 : 0), 30, 64, 64), new GUIContent(GeneralUI.emptyString, "tooltip_switch_ground_field"), GeneralUI.gameUI.fieldButton1))
                        {
                            SoundPlayer.Play(SoundPlayer.enums.buttonMain);
                            Map.ChangeFieldView();
                        }
                    }
                }
            }

            // Current Turn Labels

            GUI.Label(new Rect(posX + 1171, posY + 43, 101, 15), App.game.scenario.State(App.game.actualGameState).turn.ToString() + " / " + App.game.scenario.turnLimit, textTurn);
            GUI.Label(new Rect(posX + 1171, posY + 62, 101, 15), App.game.scenario.State(App.game.actualGameState).date.day + " " + Localisation.GetLocalText("month" + App.game.scenario.State(App.game.actualGameState).date.month) + " " + App.game.scenario.State(App.game.actualGameState).date.year, textTurn);

            // Objectives Button
            if (briefingPanel.ready && GUI.Button(new Rect(posX + 1167, posY + 38, 109, 41), new GUIContent(GeneralUI.emptyString, "tooltip_objectives"), blank))
            {
                GeneralUI.gameUI.turnReport.Toggle();
            }

            // End Turn Button
			
			if (GeneralUI.gameUI.myTurn && !App.game.scenario.IsGameOver())
            {
                // End turn is offered only in selection or addchat mode. Single player ends the
                // turn at once; other game types first ask for confirmation, and the dialog's
                // callback calls OnPreEndTurn.
                if (GeneralUI.gameUI.mode == GameUI.modes.selection || GeneralUI.gameUI.mode == GameUI.modes.addchat)
                {
                    if (GUI.Button(new Rect(posX + 1209, posY + 126, 64, 64), new GUIContent(GeneralUI.emptyString, GeneralUI.gameUI.turnTooltip), buttonTurn))
                    {
                        if (App.game.gameType == App.gameTypes.SP)
                        {
                            OnPreEndTurn();
                        }
                        else
                        {
                            GeneralUI.popupDialog.Show("turn_confirm_title", "turn_confirm_text", "icon_info", () =>
                            {
                                OnPreEndTurn();
                            });
                        }
                    }
                }
			}
			

			// Chat Button
            if (GeneralUI.gameUI.CanOpenChat())
            {
                // GUI.Button is evaluated first, so the chat button is always drawn. Either a
                // click or a C key-down event then toggles the chat tab.
                if (GUI.Button(new Rect(posX + 1168, posY + 126, 28, 64), new GUIContent(GeneralUI.emptyString, "tooltip_addchat"), buttonChat) ||
                Event.current.type == EventType.KeyDown && Event.current.keyCode == KeyCode.C)
                {
                    chatTab.Toggle();
                    SoundPlayer.Play(SoundPlayer.enums.buttonMain);
                }
            }

            // Resources Panel
            if (App.game.scenario.playerAlliance.factions.Count > 1 || Application.isEditor)
            {
                if (GUI.Button(new Rect(posX + 1018, posY + 17, 23, 16), new GUIContent(GeneralUI.emptyString, "tooltip_resource_faction"), GeneralUI.gameUI.styleFlag24[resourceFaction.factionType.id]))
                {
                    SoundPlayer.Play(SoundPlayer.enums.buttonMain);
                    if (resourcesExtension)
                    {
                        resourcesExtension = false;
                    }
                    else
                    {
                        resourcesExtension = true;
                    }
                }
            }
            else
            {
                GUI.DrawTexture(new Rect(posX + 1018, posY + 17, 23, 16), resourceFaction.factionType.flag24, ScaleMode.ScaleToFit, false, 0);
            }
            // The funds area is only a tooltip hit box, and its click result is ignored. The
            // supply area beside it switches the map's supply display.
            GUI.Button(new Rect(posX + 1046, posY + 15, 82, 20), new GUIContent(GeneralUI.emptyString, "tooltip_funds"), blank);
            if (GUI.Button(new Rect(posX + 1136, posY + 15, 141, 20), new GUIContent(GeneralUI.emptyString, "tooltip_supply_points"), blank))
            {
                SoundPlayer.Play(SoundPlayer.enums.buttonMain);
                App.map.displayMode.ToggleSupplyMode();
            }

            // The main row reads resourceFaction.State(actualGameState), so a replay or history
            // view shows the values for that state. The stacked rows below read faction.state
            // instead.
            GUI.Label(new Rect(posX + 1032, posY + 16, 104, 16), resourceFaction.State(App.game.actualGameState).resources.ToString(), textResources);
            GUI.Label(new Rect(posX + 1140, posY + 16, 20, 16), resourceFaction.State(App.game.actualGameState).command[0].ToString(), textResources);
            GUI.Label(new Rect(posX + 1188, posY + 16, 20, 16), resourceFaction.State(App.game.actualGameState).command[1].ToString(), textResources);
            GUI.Label(new Rect(posX + 1236, posY + 16, 20, 16), resourceFaction.State(App.game.actualGameState).command[2].ToString(), textResources);

            if (resourcesExtension)
            {
                // Stacked rows appear in recordings, or on the player's turn while the briefing is
                // not in objectiveBriefing mode.
                if (App.game.fileType == Game.types.recording ||
                    (GeneralUI.gameUI.myTurn && briefingPanel.mode != BriefingPanel.modes.objectiveBriefing))
                {
                    // i counts drawn rows, not list positions, so skipping resourceFaction leaves
                    // no gap. Each row is 24 px higher than the last: row 1's bar sits at posY −
                    // 25 and row 2's at posY − 49.
                    int i = 1;
                    foreach (Faction faction in factionResources)
                    {
                        if (faction.id != resourceFaction.id)
                        {
                            GUI.DrawTexture(new Rect(posX + 1046, posY - 1 - (24 * i), 233, 22), resourcesBar, ScaleMode.ScaleToFit, true, 0);
                            if (GUI.Button(new Rect(posX + 1018, posY + 2 - (24 * i), 23, 16), new GUIContent(GeneralUI.emptyString, "tooltip_change_resource_faction"), GeneralUI.gameUI.styleFlag24[faction.factionType.id]))
                            {
                                SoundPlayer.Play(SoundPlayer.enums.buttonMain);
                                // The clicked faction becomes the main row, and the list
                                // collapses.
                                resourceFaction = faction;
                                resourcesExtension = false;

                                // For replay AI factions
                                if (App.game.fileType == Game.types.recording)
                                {
                                    // In a recording, picking a faction also switches the player
                                    // alliance to that faction's alliance.
                                    App.scenarioController.ChangePlayerAlliance(faction.alliance, false);
                                }
                            }
                            GUI.Label(new Rect(posX + 1032, posY + 1 - (24 * i), 104, 16), faction.state.resources.ToString(), textResources);
                            GUI.Label(new Rect(posX + 1140, posY + 1 - (24 * i), 20, 16), faction.state.command[0].ToString(), textResources);
                            GUI.Label(new Rect(posX + 1188, posY + 1 - (24 * i), 20, 16), faction.state.command[1].ToString(), textResources);
                            GUI.Label(new Rect(posX + 1236, posY + 1 - (24 * i), 20, 16), faction.state.command[2].ToString(), textResources);
                            i++;
                        }
                    }
                }
            }

            // Options Button
            if (GeneralUI.optionsPanel.AllowAccess())
            {
                // The button style comes from optionsButton's current style, and a click goes to
                // the same handler as that GUIButton's action.
                if (GUI.Button(new Rect(posX + 1168, posY + 87, 108, 28), new GUIContent(Localisation.GetLocalText("options"), "tooltip_options"), optionsButton.GetCurrentStyle))
                {
                    OnOptionsButton();
                }
            }
  
            // Bottom part of panel
            if (GeneralUI.gameUI.selectedUnit != null)
            {
                // The unit control panel at the bottom of the bar is drawn only while a unit is
                // selected.
                unitControlPanel.CallGUI();
            }

            // Tooltip

            if (GUI.tooltip != GeneralUI.emptyString)
            {
                // A tooltip that parses as an integer is treated as an index into the
                // gameUI.abilities arrays, e.g. "3" shows entry 3's text, resources, strength and
                // experience. Any other tooltip text is passed on as it is.
                int i;
                bool unitAbility = Int32.TryParse(GUI.tooltip, out i);
                if (unitAbility)
                {
                    Tooltip.Set(GeneralUI.gameUI.abilities.tooltip[i], GeneralUI.gameUI.abilities.resources[i], (int)GeneralUI.gameUI.abilities.strength[i], (int)GeneralUI.gameUI.abilities.experience[i]);
                }
                else
                {
                    Tooltip.Set(GUI.tooltip);
                }
            }
        }
    }

    public override void ShowAITab() { aiTab.Show(); }

    public override void ShowChatTab(int page) { chatTab.Show(page); }

    /// <summary>
    /// In this layout the production panel is the only main panel to hide.
    /// </summary>
    public override void HideMainPanels()
    {
        productionPanel.Hide();
    }

    public override void ShowProductionPanel(Unit unit) { productionPanel.Show(unit); }
    public override void HideProductionPanel() { productionPanel.Hide(); }
    public override void ToggleProductionPanel() { productionPanel.Toggle(); }

    public override void OnSelectionChange(Unit unit) { selectionPanel.UpdateSelected(unit); }
    /// <summary>
    /// UpdateSelected takes its arguments by position, so null fills the unused slots ahead of the
    /// one that applies.
    /// </summary>
    public override void OnSelectionChange(UnitType unitType) { selectionPanel.UpdateSelected(null, unitType); }
    public override void OnSelectionChange(Commander commander) { selectionPanel.UpdateSelected(commander); }
    public override void OnSelectionChange(Hex hex) { selectionPanel.UpdateSelected(null, null, null, hex); }
    public override void OnSelectionChange() { selectionPanel.UpdateSelected(); }

    public override void OnHoveringChange(Unit unit) { selectionPanel.UpdateHovered(unit); }
    public override void OnHoveringChange(UnitType unitType) { selectionPanel.UpdateHovered(null, unitType); }

    public override void OnUnitAbilitiesUpdate()
    {
        // Here an abilities update only clears subMode.
        GeneralUI.gameUI.abilities.subMode = false;
    }

    public override bool IsQueueVisible() { return unitQueue.visible; }
    /// <summary>
    /// Does nothing while the queue is hidden. A filter of −1 calls the overload that takes no
    /// filter.
    /// </summary>
    public override void UnitQueueRefresh(int filter, Alliance alliance, bool callFromDeployUI)
    {
        if (unitQueue.visible)
        {
            if (filter != -1)
            {
                unitQueue.Show(filter, alliance, callFromDeployUI);
            }
            else
            {
                unitQueue.Show(alliance, callFromDeployUI);
            }
        }
    }

    /// <summary>
    /// Opening the info panel first hides the main panels through gameUI; closing it does not.
    /// </summary>
    public override void ToggleUnitInfo(Unit unit)
    {
        if (!GeneralUI.gameUI.infoPanel.visible)
        {
            GeneralUI.gameUI.HideMainPanels();
        }
        GeneralUI.gameUI.infoPanel.Toggle(unit);
    }

    public override void OnSupplyDisplay(bool enabled)
    {
        GeneralUI.gameUI.topUI.SetModeSupply(enabled);
    }

    public override void OnObjectiveDisplay(Objective objective) { briefingPanel.Show(objective); }
    public override void CloseBriefing()
    {
        if (briefingPanel.visible)
        {
            briefingPanel.Hide();
        }
    }

    /// <summary>
    /// Turns off deployment mode in the top UI once deployment is over and refreshes the production
    /// units. The AI tab is shown only for a non-neutral AI alliance whose id is not 0 while no
    /// replay runs. Otherwise the tab is hidden, and if the mode is still ai the selection panel is
    /// brought back.
    /// </summary>
    public override void OnPhaseStart(Alliance alliance)
    {
        if (!App.game.scenario.state.deployPhase)
        {
            GeneralUI.gameUI.topUI.SetModeDeployment(false);
        }

        productionPanel.GetAvailableUnits();

        if (alliance.control == AllianceControl.type.ai && !alliance.neutral && alliance.id != 0 && Replay.mode == Replay.modes.inactive)
        {
            aiTab.Show();
        }
        else
        {
            aiTab.Hide();
            if (GeneralUI.gameUI.mode == GameUI.modes.ai)
            {
                selectionPanel.Show();
            }
        }
    }

    /// <summary>
    /// Brings the selection panel back in place of the replay controls.
    /// </summary>
    public override void OnReplayFinished()
    {
        replayControls.Hide();
        selectionPanel.Show();
    }

    public override void OnUploading()
    {
        aiTab.Show(true);
    }

    /// <summary>
    /// Opens the queue with filter 2; ToggleQueue instead keeps the queue's current filter.
    /// </summary>
    public override void ShowQueue() { unitQueue.Show(2, App.game.scenario.playerAlliance); }
    public override void ToggleQueue()
    {
        unitQueue.Toggle(unitQueue.filter, App.game.scenario.playerAlliance);
    }

    public override void OnDeploymentPhase()
    {
        GeneralUI.gameUI.topUI.SetModeDeployment(true);
    }

    /// <summary>
    /// While the pre-turn popup is visible, a call moves that popup on instead of ending the turn.
    /// Otherwise selection, announcements, events, dialogs, the queue, the turn report and options
    /// are all cleared, and the map returns to normal display mode before PreEndTurn.Run starts the
    /// end of turn.
    /// </summary>
    public override void OnPreEndTurn()
    {
        if (!GeneralUI.gameUI.preTurnPopup.visible)
        {
            CursorActions.DeselectUnit();
            CursorActions.DeselectHex();
            GeneralUI.gameUI.announcement.Clear();
            GeneralUI.gameUI.eventPanel.Clear();
            GeneralUI.popupDialog.Hide();
            unitQueue.Hide();
            GeneralUI.gameUI.turnReport.Hide();
            GeneralUI.optionsPanel.Hide();
            App.map.displayMode.SetNormalMode();
            PreEndTurn.Run(GeneralUI.emptyString);
            SoundPlayer.Play(SoundPlayer.enums.endTurn);
        }
        else
        {
            GeneralUI.gameUI.preTurnPopup.RunNext();
        }
    }

    public override void OnExit()
    {
        unitQueue.Clear();
    }

    /// <summary>
    /// Adds the message and sets updateChat so the chat overview knows it has a new message.
    /// </summary>
    public override void OnChatMessageAdded(ChatMessage message)
    {
        chatOverview.updateChat = true;
        chatOverview.messages.Add(message);
    }

    /// <summary>
    /// Called both by the OnGUI options button and by optionsButton's action; it opens the options
    /// panel on the files tab.
    /// </summary>
    private void OnOptionsButton()
    {
        SoundPlayer.Play(SoundPlayer.enums.buttonMain);
        GeneralUI.optionsPanel.Toggle(OptionsPanel.tabs.files);
    }
}
