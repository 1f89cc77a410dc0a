/*
 * Draws an immediate-mode turn report for the player alliance: each faction's flag and income, the
 * first faction's specialisation icons, primary and secondary objectives with status counters, and
 * end-of-turn buttons. Start caches the faction array and icon contents, sizes the counter arrays,
 * then deactivates the object. Show rebuilds the counter strings and activates it, and OnGUI
 * redraws it every GUI pass while visible. Hide deactivates it again. newTurn and wasNewTurn
 * record whether the report was opened for a new turn, so that closing it can open the event
 * panel. Once the scenario has an outcome, the panel becomes a final report with restart and exit
 * buttons instead of save, resign and close.
 */
using UnityEngine;

public class TurnReportPanel : MonoBehaviour
{
    public GUIStyle specStyle;
    public bool visible;
    public Texture2D background;
    public Texture2D factionTab;
    public Texture2D factionLastTab;
    public Texture2D check;
    public Texture2D uncheck;
    public Texture2D link;
    public Texture2D specBox;
    /// <summary>
    /// Top-left corner of the panel in screen pixels, computed in Start and shifted right in Show
    /// for a final report.
    /// </summary>
    int posX;
    int posY;
    public GUIStyle mainTitle;
    public GUIStyle title;
    public GUIStyle textStyle;
    public GUIStyle objectiveStyle;
    public GUIStyle objectiveCounter;
    public GUIStyle saveButton;
    public GUIStyle checkboxStyle;
    public GUIStyle specsLeftButton;
    public GUIStyle specsRightButton;
    /// <summary>
    /// Set by Show(bool) and cleared by Hide; wasNewTurn survives Hide, so a new-turn report hidden
    /// to show objective details and later reopened with Show(false) still opens the event panel
    /// when closed.
    /// </summary>
    bool newTurn;
    bool wasNewTurn;
    bool finalReport;
    bool autoSaveTurn;
    GUIContent[] specIcons;
    /// <summary>
    /// Index of the first specialisation icon shown when there are more than five; the arrow
    /// buttons keep it between 0 and specIcons.Length - 5.
    /// </summary>
    int specScroll;
    Faction[] factions;
    /// <summary>
    /// Parallel to the alliance objectives list by index and filled in Show; a null entry means no
    /// counter is drawn for that objective.
    /// </summary>
    string[] objectiveCounters = null;
    string[] objective2Counters = null;

    void Start()
    {
        // Centres the background; on screens 1024 px or taller the panel is lifted by 90 px, e.g.
        // height 1080 with a 650 px background gives posY 125 instead of 215.
        posX = (Screen.width - background.width) / 2;
        if (Screen.height >= 1024)
            posY = (Screen.height - background.height - 180) / 2;
        else
            posY = (Screen.height - background.height) / 2;
        
        // Inactive until Show, so Update and OnGUI do not run before the report is first opened.
        gameObject.SetActive(false);

        //icons
        specIcons = new GUIContent[App.game.scenario.playerAlliance.factions[0].specialisations.Count];
        // Icons come from the first faction's specialisations only; each icon texture and its
        // two-line tooltip (title, then effect) are looked up by the specialisation type name.
        for (int i = 0; i < specIcons.Length; i++)
        {
            Specialisation specialisation = App.game.scenario.playerAlliance.factions[0].specialisations[i];
            Texture2D texture = Memory.LoadUITexture("Graphics/UI/Specialisations/" + specialisation.type.name + ".png");
            string tooltip = Localisation.GetLocalText("spec_" + specialisation.type.name + "_title");
            tooltip = tooltip + "\n" + Localisation.GetLocalText("spec_" + specialisation.type.name + "_effect");
            specIcons[i] = new GUIContent(texture, tooltip);
        }

        // Snapshot of the alliance's faction list taken once here; OnGUI draws from this array.
        factions = new Faction[App.game.scenario.playerAlliance.factions.Count];
        for (int i = 0; i < App.game.scenario.playerAlliance.factions.Count; i++)
        {
            factions[i] = App.game.scenario.playerAlliance.factions[i];
        }
        // Counter arrays are sized once here from the objective counts and refilled by index on
        // every Show.
        objectiveCounters = new string[App.game.scenario.playerAlliance.objectives.Count];
        objective2Counters = new string[App.game.scenario.playerAlliance.objectives2.Count];
    }

    /// <summary>
    /// Reopens the panel keeping the current newTurn value, which Hide has reset to false.
    /// </summary>
    public void Show()
    {
        Show(newTurn);
    }
    public void Show(bool isNewTurn)
    {
        // When recording has the turn report disabled, the panel is forced hidden and no counters
        // are refreshed.
        if(Recording.TurnReportDisabled())
        {
            visible = false;
            gameObject.SetActive(visible);
            return;
        }

        GeneralUI.gameUI.HideMainPanels();

        newTurn = isNewTurn;
        // Any outcome other than -1 marks the scenario as finished; the panel is moved right by
        // half its width minus 20 px.
        if (App.game.scenario.outcome != -1) //final turn report
        {
            finalReport = true;
            posX = (Screen.width - background.width) / 2 + (background.width/2 - 20);
        }
        visible = true;
        gameObject.SetActive(visible);
        autoSaveTurn = Settings.autoSaveTurn;

        // Tutorial advice about objectives only appears when the report is opened outside a new
        // turn.
        if (!isNewTurn)
        {
            if (Tutorial.AdviceValid("objectives", 0))
            {
                GeneralUI.instance.tutorialPopup.Show("objectives", 0);
                GeneralUI.instance.tutorialPopup.Show("secondary_objectives", 0);
            }
            else
                GeneralUI.instance.tutorialPopup.Show("objective_details", 0);
        }

        Alliance a = App.game.scenario.playerAlliance;
        // Counter text per objective: null requirement gives no counter, an empty requirement
        // shows the status alone, a numeric one gives "status/requirement" (status 2, requirement
        // "5" gives "2/5"), and any other text is appended after a space.
        for (int i = 0; i < a.objectives.Count; i++)
        {
            Objective objective = a.objectives[i];
            if (objective.requirement != null)
            {
                if (objective.requirement == GeneralUI.emptyString)
                    objectiveCounters[i] = objective.status.ToString();
                else
                {
                    int n = 0;
                    if (int.TryParse(objective.requirement, out n))
                        objectiveCounters[i] = objective.status + "/" + objective.requirement;
                    else
                        objectiveCounters[i] = objective.status + " " + objective.requirement;
                }
            }
            else
                objectiveCounters[i] = null;
        }
        // Same formatting rules as for primary objectives, written into objective2Counters.
        for (int i = 0; i < a.objectives2.Count; i++)
        {
            Objective objective = a.objectives2[i];
            if (objective.requirement != null)
            {
                if (objective.requirement == GeneralUI.emptyString)
                    objective2Counters[i] = objective.status.ToString();
                else
                {
                    int n = 0;
                    if (int.TryParse(objective.requirement, out n))
                        objective2Counters[i] = objective.status + "/" + objective.requirement;
                    else
                        objective2Counters[i] = objective.status + " " + objective.requirement;
                }
            }
            else
                objective2Counters[i] = null;
        }
    }

    /// <summary>
    /// Deactivating the object stops Update and OnGUI; the production queue opens only after a
    /// new-turn report and only when the openQueue setting is on.
    /// </summary>
    public void Hide()
    {
        visible = false;
        gameObject.SetActive(visible);

        if(newTurn && Settings.openQueue)
            GeneralUI.gameUI.UItemplate.ShowQueue();

        GeneralUI.gameUI.UItemplate.CloseBriefing();

        // Remembered so the close button can still open the event panel after the report was
        // hidden mid-turn and reopened.
        if (newTurn)
            wasNewTurn = true;

        newTurn = false;
    }

    /// <summary>
    /// A manual toggle always opens the report as not a new turn.
    /// </summary>
    public void Toggle()
    {
        if (visible)
            Hide();
        else
            Show(false);
    }

    /// <summary>
    /// While visible, cursor and camera controls are switched off on every frame so map input does
    /// not act behind the panel.
    /// </summary>
    void Update()
    {
        if(visible)
        {
            CursorActions.controlsActive = false;
            App.map.cameraControl.controlsActive = false;
        }
    }

    /// <summary>
    /// Nothing is drawn while the options panel is open; GUI.depth -20 places this panel above GUI
    /// drawn at higher depths.
    /// </summary>
    void OnGUI()
    {
        if (visible && !GeneralUI.optionsPanel.visible)
        {
            GUI.depth = -20;
            GUI.DrawTexture(new Rect(posX, posY, background.width, background.height), background, ScaleMode.StretchToFill, true);

            GUI.Label(new Rect(posX + 9, posY + 27, 497, 30), Localisation.GetLocalText("turn_report"), mainTitle);

            //factions
            for (int i = 0; i < Mathf.Min(5, factions.Length); i++)
            {
                // At most five factions are shown, 97 px apart; index 0 has no tab (it sits on the
                // background), 1 to 3 use factionTab and 4 uses factionLastTab.
                if (i == 4)
                    GUI.DrawTexture(new Rect(posX + 19 + (i * 97), posY + 61, 89, 89), factionLastTab, ScaleMode.StretchToFill, false);
                else if (i > 0)
                    GUI.DrawTexture(new Rect(posX + 19 + (i * 97), posY + 61, 89, 89), factionTab, ScaleMode.StretchToFill, false);
                GUI.Button(new Rect(posX + 31 + (i * 97), posY + 71, 64, 46), new GUIContent(factions[i].factionType.flag64, "faction_" + factions[i].factionType.name), GeneralUI.instance.emptyStyle);
                // An invisible button used only to carry the income tooltip over the income label
                // drawn on the same spot.
                GUI.Button(new Rect(posX + 22 + (i * 97), posY + 125, 80, 20), new GUIContent(GeneralUI.emptyString, "tooltip_income"), GeneralUI.instance.emptyStyle);
                // Income is calculated from the actual game state on every GUI pass.
                GUI.Label(new Rect(posX + 22 + (i * 97), posY + 125, 40, 20), "+" + factions[i].CalculateIncome(App.game.actualGameState), objectiveCounter);
                GUI.DrawTexture(new Rect(posX + 66 + (i * 97), posY + 126, 16, 16), GeneralUI.fundsIcon, ScaleMode.ScaleToFit, true); 
            }

            //specialisations
            GUI.Label(new Rect(posX + 33, posY + 190, 449, 25), Localisation.GetLocalText("specialisations").ToUpper(), title);
            // With five or fewer specialisations all five boxes are drawn and only the existing
            // icons fill them.
            if (specIcons.Length <= 5)
            {
                for (int i = 0; i < 5; i++)
                {
                    GUI.DrawTexture(new Rect(posX + 32 + (97 * i), posY + 215, 70, 70), specBox);
                    if (i < specIcons.Length)
                        GUI.Button(new Rect(posX + 34 + (97 * i), posY + 218, 64, 64), specIcons[i], specStyle);
                }
            }
            else
            {
                //scroll left
                if (specScroll > 0)
                    if (GUI.Button(new Rect(posX + 32, posY + 215, 22, 66), GeneralUI.emptyString, specsLeftButton))
                        specScroll -= 1;
                //scroll right
                if (specScroll < specIcons.Length - 5)
                    if (GUI.Button(new Rect(posX + 468, posY + 215, 22, 66), GeneralUI.emptyString, specsRightButton))
                        specScroll += 1;
                // Scrolled view: five icons starting at specScroll, e.g. seven icons allow
                // specScroll 0 to 2, and at 2 icons 2 to 6 are shown.
                for (int i = 0; i < specIcons.Length; i++)
                {
                    if (i < 5)
                    {
                        GUI.DrawTexture(new Rect(posX + 62 + (82 * i), posY + 215, 70, 70), specBox);
                        GUI.Button(new Rect(posX + 63 + (82 * i), posY + 218, 64, 64), specIcons[i + specScroll], specStyle);
                    }
                }
            }

            //objectives

            int j = 0;
            // j counts only active objectives so rows are packed 21 px apart, while i still
            // indexes objectiveCounters.
            GUI.Label(new Rect(posX + 33, posY + 318, 449, 25), Localisation.GetLocalText("primary_objectives"), title);

                for (int i = 0; i < App.game.scenario.playerAlliance.objectives.Count; i++)
                {
                    Objective objective = App.game.scenario.playerAlliance.objectives[i];
                    if (objective.active)
                    {
                        // Icon priority is completed, then failed, then link; the link icon
                        // appears only when the objective has hexes, unit IDs or an award other
                        // than "#". Clicking any of them shows the objective's details.
                        if (objective.completed)
                        {
                            if (GUI.Button(new Rect(posX + 45, posY + 341 + (j * 21), 19, 18), new GUIContent(check, Localisation.GetLocalText("tooltip_objective_completed")), GeneralUI.instance.emptyStyle))
                                DisplayObjectiveDetails(objective);
                        }
                        else if (objective.failed)
                        {
                            if (GUI.Button(new Rect(posX + 45, posY + 341 + (j * 21), 19, 18), new GUIContent(uncheck, Localisation.GetLocalText("tooltip_objective_failed")), GeneralUI.instance.emptyStyle))
                                DisplayObjectiveDetails(objective);
                        }
                        else if (objective.hexes.Count > 0 || objective.unitIDs.Count > 0 || objective.award != "#")
                        {
                            if (GUI.Button(new Rect(posX + 45, posY + 341 + (j * 21), 19, 18), new GUIContent(link, Localisation.GetLocalText("tooltip_objective_link")), GeneralUI.instance.emptyStyle))
                                DisplayObjectiveDetails(objective);
                        }
                        GUI.Label(new Rect(posX + 70, posY + 340 + (j * 21), 400, 25), objective.text, objectiveStyle);
                        if (objectiveCounters[i] != null)
                        {
                            GUI.Label(new Rect(posX + 427, posY + 340 + (j * 21), 30, 25), objectiveCounters[i], objectiveCounter);
                        }
                        // The colour box is tinted with the objective colour; GUI.color is reset
                        // to white so later drawing is not tinted.
                        GUI.color = objective.color;
                        GUI.DrawTexture(new Rect(posX + 390, posY + 339 + (j * 21), 22, 16), GeneralUI.instance.colourBox);
                        GUI.color = Color.white;
                        j += 1;
                    }
                }

                // Secondary objectives start at y 452, and their header is drawn only when the
                // list is not empty.
                j = 0;
                if (App.game.scenario.playerAlliance.objectives2.Count > 0)
                {
                    GUI.Label(new Rect(posX + 33, posY + 452, 449, 25), Localisation.GetLocalText("secondary_objectives"), title);

                    for (int i = 0; i < App.game.scenario.playerAlliance.objectives2.Count; i++)
                    {
                        Objective objective = App.game.scenario.playerAlliance.objectives2[i];
                        if (objective.active)
                        {
                            if (objective.completed)
                            {
                                if (GUI.Button(new Rect(posX + 45, posY + 473 + (j * 21), 19, 18), new GUIContent(check, Localisation.GetLocalText("tooltip_objective_completed")), GeneralUI.instance.emptyStyle))
                                    DisplayObjectiveDetails(objective);
                            }
                            else if (objective.failed)
                            {
                                if (GUI.Button(new Rect(posX + 45, posY + 473 + (j * 21), 19, 18), new GUIContent(uncheck, Localisation.GetLocalText("tooltip_objective_failed")), GeneralUI.instance.emptyStyle))
                                    DisplayObjectiveDetails(objective);
                            }
                            else if (objective.hexes.Count > 0 || objective.unitIDs.Count > 0 || objective.award != "#")
                            {
                                if (GUI.Button(new Rect(posX + 45, posY + 473 + (j * 21), 19, 18), new GUIContent(link, Localisation.GetLocalText("tooltip_objective_link")), GeneralUI.instance.emptyStyle))
                                    DisplayObjectiveDetails(objective);
                            }
                            GUI.Label(new Rect(posX + 70, posY + 472 + (j * 21), 400, 25), objective.text, objectiveStyle);
                            if (objective2Counters[i] != null)
                            {
                                GUI.Label(new Rect(posX + 427, posY + 472 + (j * 21), 30, 25), objective2Counters[i], objectiveCounter);
                            }
                            GUI.color = objective.color;
                            GUI.DrawTexture(new Rect(posX + 390, posY + 471 + (j * 21), 22, 16), GeneralUI.instance.colourBox);
                            GUI.color = Color.white;
                            j += 1;
                        }
                    }
                }

            //button close

            if (!finalReport)
            {
                // Save is offered only in single player and only while the player's alliance is
                // taking its turn; it opens the file tab of the options panel, which stops this
                // panel drawing.
                if (App.game.gameType == App.gameTypes.SP)
                {
                    //save button
                    if (App.game.scenario.state.currentAlliance.IsPlayerAlliance() && App.game.gameType == App.gameTypes.SP)
                    {
                        //save button
                        if (GUI.Button(new Rect(posX + 22, posY + 594, 40, 40), new GUIContent(GeneralUI.emptyString, Localisation.GetLocalText("save")), saveButton))
                        {
                            GeneralUI.optionsPanel.Show(OptionsPanel.tabs.files);
                            SoundPlayer.Play(SoundPlayer.enums.buttonMain);
                        }
                    }

                    //autosave toggle
                    if (App.game.campaign != null)
                    {
                        // The autosave checkbox appears only in a campaign; Settings is changed
                        // and saved only when the value differs from the stored one.
                        autoSaveTurn = GUI.Toggle(new Rect(posX + 74, posY + 600, 150, 30), autoSaveTurn, Localisation.GetLocalText("auto_save"), checkboxStyle);
                        if (autoSaveTurn != Settings.autoSaveTurn)
                        {
                            Settings.autoSaveTurn = autoSaveTurn;
                            Settings.Save();
                        }
                    }
                }
                else if (App.game.gameType == App.gameTypes.PBEM || App.game.gameType == App.gameTypes.TCP)
                {
                    // Multiplayer games get a resign button; the resignation itself runs only if
                    // the popup is confirmed, while the panel hides at once.
                    GUI.DrawTexture(new Rect(posX + 20, posY + 592, 232, 44), GeneralUI.instance.mainButtonBackground, ScaleMode.StretchToFill, true);
                    if (GUI.Button(new Rect(posX + 22, posY + 594, 228, 40), new GUIContent(Localisation.GetLocalText("resign"), Localisation.GetLocalText("tooltip_resign")), GeneralUI.instance.mainButton))
                    {
                        SoundPlayer.Play(SoundPlayer.enums.buttonMain);

                        GeneralUI.popupDialog.Show("resign_scenario", "resign_scenario_text", "icon_resign",
                            delegate () {
                                App.scenarioController.Resign();
                            });

                        SoundPlayer.Play(SoundPlayer.enums.buttonMain);
                        Hide();
                    }
                }

                // Closes on a click or on a Return or KeypadEnter key press; markers from
                // objective details are cleared first.
                if (GUI.Button(new Rect(posX + 265, posY + 594, 228, 40), Localisation.GetLocalText("close"), GeneralUI.instance.mainButton) || (Event.current.type == EventType.KeyDown && (Event.current.keyCode == KeyCode.Return || Input.GetKeyDown(KeyCode.KeypadEnter))))
                {
                    GeneralUI.gameUI.ClearMarkers();

                    // Opens the event panel when this report belongs to a new turn, whether it is
                    // still open from the turn start or was reopened after being hidden.
                    if (newTurn || wasNewTurn)
                    {
                        GeneralUI.gameUI.eventPanel.Show(true);
                    }
                    wasNewTurn = false;

                    Hide();
                    // The turn report tutorial advice is requested after the panel is hidden.
                    GeneralUI.instance.tutorialPopup.Show("turn_report", 0);
                    SoundPlayer.Play(SoundPlayer.enums.buttonMain);
                }
            }
            else
            {
                // Final report: restart asks for confirmation before exiting with a restart.
                GUI.DrawTexture(new Rect(posX + 20, posY + 592, 232, 44), GeneralUI.instance.mainButtonBackground, ScaleMode.StretchToFill, true);
                if (GUI.Button(new Rect(posX + 22, posY + 594, 228, 40), Localisation.GetLocalText("restart"), GeneralUI.instance.mainButton) || (Event.current.type == EventType.KeyDown && (Event.current.keyCode == KeyCode.Return || Input.GetKeyDown(KeyCode.KeypadEnter))))
                {
                    GeneralUI.popupDialog.Show("restart_scenario", "restart_scenario_text", "icon_restart",
                        delegate () {
                            GeneralUI.gameUI.eventPanel.ExitGame(true);
                        });

                    SoundPlayer.Play(SoundPlayer.enums.buttonMain);
                    // Using the key event turns it into a used event, so the exit button checked
                    // next in this same pass does not also react to Return.
                    if (Event.current.type == EventType.KeyDown)
                        Event.current.Use();
                }

                // Exit leaves the game straight away without a confirmation popup.
                if (GUI.Button(new Rect(posX + 265, posY + 594, 228, 40), Localisation.GetLocalText("exit"), GeneralUI.instance.mainButton) || (Event.current.type == EventType.KeyDown && (Event.current.keyCode == KeyCode.Return || Input.GetKeyDown(KeyCode.KeypadEnter))))
                {
                    GeneralUI.gameUI.eventPanel.ExitGame(false);

                    SoundPlayer.Play(SoundPlayer.enums.buttonMain);
                }
            }

            // Hands the tooltip of whichever control is hovered in this pass to the shared tooltip
            // display.
            Tooltip.Set(GUI.tooltip);
        }
    }

    /// <summary>
    /// Clears the unit selection and old markers, then marks every objective hex and the hex of
    /// each deployed objective unit. Units that cannot be found or are not deployed are skipped.
    /// </summary>
    void DisplayObjectiveDetails(Objective objective)
    {
        CursorActions.SetSelectedUnit(null);
        GeneralUI.gameUI.ClearMarkers();
        Hex location = null;
        //hexes
        for (int j = 0; j < objective.hexes.Count; j++)
        {
            GeneralUI.gameUI.AddMarker(GeneralUI.gameUI.hexMarkerPrefab, HexActionMarker.Types.objective, objective.hexes[j]);
            // location keeps the first marked hex; here it only decides whether anything was
            // marked.
            if (location == null)
                location = objective.hexes[j];
        }
        //unit IDs
        for (int j = 0; j < objective.unitIDs.Count; j++)
        {
            Unit unit = App.game.scenario.GetUnitById(objective.unitIDs[j], App.game.actualGameState);
            if(unit != null)
            {
                if (unit.IsDeployed())
                {
                    GeneralUI.gameUI.AddMarker(GeneralUI.gameUI.hexMarkerPrefab, HexActionMarker.Types.objective, unit.state.hex);
                    if (location == null)
                        location = unit.state.hex;
                }
            }
        }

        // The panel hides when something was marked, or on screens 1000 px tall or less, so the
        // map markers are not covered.
        if (location != null || Screen.height <= 1000)
            Hide();

        // The UI template is told about the objective whether or not any marker was placed.
        GeneralUI.gameUI.UItemplate.OnObjectiveDisplay(objective);
    }
}
