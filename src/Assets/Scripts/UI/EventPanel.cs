/*
 * Shows queued game events one at a time in a popup panel with a typewriter text effect, and then
 * hands control to whatever check or screen comes next. Add puts a message at the back of the
 * queue and, in scenario mode, may open the panel at once. Show takes the front message, picks its
 * localised text and picture by event type, and sets up the typing that Update plays out. OnGUI
 * draws the panel, and its continue button or the Enter key calls Show again to move to the next
 * message. When the queue is empty, Show starts the follow-up checks and hides the panel. A
 * victory event routes its exit through ExitGame, which may offer to save the recording.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class EventPanel : MonoBehaviour
{
    private enum types { historical, victory };
    public bool visible;
    public Texture2D background;
    public Texture2D picture;
    private float tick;
    public string title = string.Empty;
    public string text = string.Empty;
    public string textLive = string.Empty;
    /// <summary>
    /// Seconds per typed character; Show sets it so that every message takes about one second to
    /// type in full.
    /// </summary>
    private float typSpeed = 0.01f;
    public GUIStyle fontLGS;
    public GUIStyle fontLGSI;
    public GUIStyle fontText;
    public GUIStyle fontClose;
    public int posX;
    public int posY;
    /// <summary>
    /// Queue of pending messages; Show always reads and removes index 0, so they come out in the
    /// order they were added.
    /// </summary>
    private List<EventMessage> events = new List<EventMessage>();
    /// <summary>
    /// Remembered by Show(bool) so that the parameterless Show calls made while stepping through
    /// the queue keep the same flag when the queue runs out.
    /// </summary>
    private bool newTurn;
    private bool finalEvent;
    public string eventType;
    private string eventTypeTitle;
    private EventPanel instance;

    private GUIButton continueScenarioButton;
    private GUIButton continueNormalButton;

    // Popup functions.
    static PopupDialog.NoFunc li;
    
    // Use this for initialization.
    private void Awake()
    {
        instance = this;
        // Starts inactive, so Update and OnGUI only run once Show activates the object.
        instance.gameObject.SetActive(false);
        // Centres the panel horizontally; e.g. a 1920-wide screen and a 600-wide background give
        // 660.
        posX = Screen.width / 2 - background.width / 2;

        if (App.mode == App.modes.scenario)
        {
            // Centres the panel vertically in the screen area above the game UI's main bar; posY
            // stays 0 in any other mode.
            posY = (Screen.height - GeneralUI.gameUI.mainHeight) / 2 - (background.height / 2);
        }
        else if (App.mode == App.modes.campaign)
        {
            posY = (Screen.height - 143) / 2 - (background.height / 2);
        }
        continueScenarioButton = new GUIButton("continueEventScenario", new GUIButtonSimpleAction(OnContinueScenarioButton), fontClose, -30);
        continueNormalButton = new GUIButton("continueEventNormal", new GUIButtonSimpleAction(OnContinueNormalButton), fontClose, -30);
    }

    /// <summary>
    /// Show the event panel without setting a new turn.
    /// </summary>
	public void Show()
    {
        Show(newTurn);
    }

    /// <summary>
    /// Show the event panel and flag whether or not to set a new turn.
    /// </summary>
    /// <param name="setNewTurn"></param>
	public void Show(bool setNewTurn)
    {
		//Setting-gate: Skip event popups
		if (Recording.EventPopupsDisabled())
        {
			visible = false;
			// With popups disabled the queue is not consumed, so queued messages stay until Clear
			// or a later Show.
			instance.gameObject.SetActive(visible);
			return;
		}

        visible = true;
        instance.gameObject.SetActive(visible);
        newTurn = setNewTurn;

        if (events.Count > 0)
        {
            // The type is read before the message is removed below; "outcome" may be rewritten to
            // "victory" further on.
            eventType = events[0].type;

            if (eventType != "campaign")
            {
                // Victory messages and skirmish maps use the general text table, while other
                // scenario events use the scenario's own table.
                if (eventType == "victory" || App.game.scenario.skirmishMap != null)
                {
                    title = Localisation.GetLocalText(events[0].title);
                    text = Localisation.GetLocalText(events[0].text);
                }
                else
                {
                    title = Localisation.GetLocalScenarioText(events[0].title);
                    text = Localisation.GetLocalScenarioText(events[0].text);
                }

                if (eventType == "outcome")
                {
                    // Victory messages come back as outcome which doesn't have an icon.
                    eventTypeTitle = Localisation.GetLocalText("event_type_victory");
                }
                else
                {
                    eventTypeTitle = Localisation.GetLocalText("event_type_" + eventType);
                }

                // Unload previous and check the scenario Event folder for the actual image.
                LoadAsset.Unload(picture);

                string scenario = string.Empty;
                // A scenario named "_temp" takes its folder name from the editor, so pictures are
                // found while testing from the editor.
                if (App.game.scenario.fileName == "_temp")
                {
                    scenario = EditorUI.fileName;
                }
                else
                {
                    scenario = App.game.scenario.fileName;
                }
                // Custom picture path is the scenario root, then the scenario name, then the
                // picture name with ".png", e.g. ".../MyScenario/bridge.png".
                string loc = (App.game.scenario.GetFullPath() + scenario + "/" + events[0].picture + ".png");

                if (File.Exists(loc))
                {
                    picture = LoadAsset.LoadTexture(loc, false, false);

                    // Turning "outcome" into "victory" makes OnGUI show the victory buttons
                    // instead of the normal continue button.
                    if (eventType == "outcome")
                    {
                        eventType = "victory";
                    }
                }
                else if (eventType == "victory")
                {
                    picture = (Texture2D)Resources.Load("Graphics/Events/" + events[0].picture);
                }
                else if (eventType == "outcome")
                {
                    // Built-in outcome pictures are looked up with the scenario name as a prefix,
                    // e.g. "Graphics/Events/MyScenario_bridge".
                    picture = (Texture2D)Resources.Load("Graphics/Events/" + scenario + "_" + events[0].picture);
                    eventType = "victory";
                }
                else
                {
                    picture = (Texture2D)Resources.Load("Graphics/Events/" + events[0].picture);
                }

                if (eventType == "victory")
                {
                     // Subtracts from the current posX; with a 600-wide background, 660 becomes
                     // 310.
                     finalEvent = true;

                    // Adjust for wider victory panel.
                    posX -= background.width / 2 + 50;
             
                    // Show the turn report as well.
					GeneralUI.gameUI.turnReport.Show();
                }
            }
            else
            {
                eventTypeTitle = Localisation.GetLocalText("event_type_" + eventType);
                title = Localisation.GetLocalCampaignText(events[0].title);
                text = Localisation.GetLocalCampaignText(events[0].text);

                // Unload previous and check the campaign Event folder for the actual image.
                LoadAsset.Unload(picture);
                string loc = (App.game.campaign.GetFullPath() + events[0].picture + ".png");
                if (File.Exists(loc))
                {
                    picture = LoadAsset.LoadTexture(loc);
                }
            }

            tick = 0;
            textLive = string.Empty;
            // Spreads the text over one second: 200 characters give 0.005 s each.
            typSpeed = 1.0f / text.Length;

            // Force a LookAt only if a loctation is specified.
            if (events[0].location != null)
            {
                // The camera only moves when the message carries a hex.
                App.map.cameraControl.LookAt(events[0].location);
            }

            // Remove it from Events
            events.RemoveAt(0);

            SoundPlayer.Play(14);
        }
        else
        {
            // If no events remain, send off to the corresponding queue or exit.
            if (App.mode == App.modes.scenario)
            {
                // Check for New Equipment, and if none present check for Announcements.
                if (newTurn)
                {
                    // A new turn leads to the new-equipment check; any other case goes straight to
                    // announcements.
                    GeneralUI.gameUI.newEquipmentPanel.Check();
                }
                else
                {
                    GeneralUI.gameUI.announcement.Check();
                }
            }
            else if (App.mode == App.modes.campaign)
            {
                // Only campaign branches with scenarios look for pending specialisation points.
                if (App.game.campaign.branch.scenarios != null)
                {
					// Check for Specailisation Points.
					foreach (Core core in App.game.campaign.cores)
					{
                        foreach (Faction faction in core.factions)
                        {
                            // The first faction with a positive increment gets one popup. Its
                            // first choice opens that faction's specialisation panel, and its
                            // second opens the campaign map.
                            if (faction.specialisationPointsIncrement > 0)
                            {
                                string spText = Localisation.GetLocalText("specialisation_points_increased");
                                // The "%" placeholder becomes the count, e.g. "%" with 3 becomes
                                // "3".
                                spText = spText.Replace("%", faction.specialisationPointsIncrement.ToString());
                                GeneralUI.popupDialog.Show("specialisation_points", spText, GeneralUI.emptyString,
                                        delegate () { GeneralUI.campaignUI.specialisationPanel.Show(faction); },
                                        delegate () { GeneralUI.campaignUI.ActivateCampaignMap(); });

                                // Zeroed so the same points are not announced again on a later
                                // call; the early return means one call handles at most one
                                // faction.
                                faction.specialisationPointsIncrement = 0;
                                Hide();
								return;
							}
						}
					}
                }

                // Reached only when no faction had points to announce.
                GeneralUI.campaignUI.ActivateCampaignMap();
            }

            Hide();
        }
    }


    /// <summary>
    /// Hide the event panel.
    /// </summary>
	public void Hide()
    {
        // Unloads the loaded picture so each message's texture is released when the panel closes.
        if (picture != null)
        {
            LoadAsset.Unload(picture);
            picture = null;
        }

        visible = false;
        instance.gameObject.SetActive(visible);
    }

    /// <summary>
    /// Toggle Event panel visibility.
    /// </summary>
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
    /// Clear the queue and hide the panel.
    /// </summary>
    public void Clear()
    {
        events.Clear();
        Hide();
    }

    // Overloads.  Finalise Add call.
    public void Add(string type, string text)
    {
        // With a single text, that string serves as the title, the body and the picture name.
        Add(type, text, text, text, null);
    }

    public void Add(string type, string text, bool forceDisplay)
    {
        Add(type, text, text, text, null, forceDisplay);
    }

    public void Add(string type, string title, string text, bool forceDisplay)
    {
        Add(type, title, text, text, null, forceDisplay);
    }

    public void Add(string type, string title, string text, string picture)
    {
        Add(type, title, text, picture, null);
    }

    public void Add(string type, string title, string text, string picture, Hex location)
    {
        Add(type, title, text, picture, location, false);
    }

    public void Add(string type, string title, string text, string picture, bool forceDisplay)
    {
        Add(type, title, text, picture, null, forceDisplay);
    }

    public void Add (string type, string title, string text, string picture, Hex location, bool forceDisplay)
	{
        // Added to the queue in every mode; the check below only decides whether to open the panel
        // now.
        events.Add (new EventMessage (type, title, text, picture, location));
        if (App.mode == App.modes.scenario && visible == false)
        {
            // Opens right away only if forced, or when it is the player's alliance's turn, no
            // phase is being processed and the controller is ready. Otherwise the message waits
            // for a later Show.
            if (App.game.scenario != null && (forceDisplay || (App.game.scenario.State(App.game.actualGameState).currentAlliance.id == App.game.scenario.playerAlliance.id && App.scenarioController.phaseProcessing == false && App.scenarioController.ready)))
            {
                // Passing false means emptying this queue leads to announcements rather than the
                // new-equipment check.
                Show(false);
            }
        }
	}

    // Update is called once per frame.
    private void Update()
    {
        if (visible)
        {
            if (App.mode == App.modes.scenario)
            {
                // Turn off map controls.
                CursorActions.controlsActive = false;
                // Switched off every frame while the panel is visible, so input under the panel
                // stays blocked.
                App.map.cameraControl.controlsActive = false;
            }

            // Handle text typing.
            if (textLive.Length < text.Length)
            {
                tick += Time.deltaTime;                
                // Several characters can appear in one frame, and the leftover time is kept in
                // tick; e.g. a 0.0167 s frame at 0.005 s per character adds 3 characters and keeps
                // 0.0017 s.
                while (tick >= typSpeed && textLive.Length < text.Length)
                {
                    // Drip drip
                    tick -= typSpeed;
                    textLive += text[textLive.Length];
                }
            }
        }
    }

    private void OnGUI()
    {
        if (visible)
        {
            // A lower depth draws this GUI over GUI with higher depth values.
            GUI.depth = -30;
            
            GUI.DrawTexture(new Rect(posX, posY, background.width, background.height), background, ScaleMode.ScaleAndCrop, true, 0);
			if (picture != null)
			{
				GUI.DrawTexture(new Rect(posX + 31, posY + 90, 370, 300), picture, ScaleMode.ScaleAndCrop, true, 0);
			}
            GUI.Label(new Rect(posX + 18, posY + 20, 393, 16), eventTypeTitle, fontLGSI);
            GUI.Label(new Rect(posX + 18, posY + 40, 393, 42), title, fontLGS);
            GUI.Label(new Rect(posX + 31, posY + 395, 369, 73), textLive, fontText);

            // A victory during recording playback gets the normal continue button instead of the
            // exit controls.
            if (eventType == "victory" && App.game.fileType != Game.types.recording)
            {
                // Victory text.
                if (App.game.fileType == Game.types.scenario && App.game.fileName != "_temp")
                {
                    // Scenarios that may be played on after the win get a continue button;
                    // otherwise a restart button asks for confirmation first.
                    if (App.game.scenario.playToLimit)
                    {
                        if (GUI.Button(new Rect(posX + 29, posY + 468, 186, 20), Localisation.GetLocalText("continue").ToUpper(), continueScenarioButton.GetCurrentStyle))
                        {
                            OnContinueScenarioButton();
                        }
                    }
                    else
                    {
                        // Victory text.
                        if (GUI.Button(new Rect(posX + 29, posY + 468, 186, 20), Localisation.GetLocalText("restart").ToUpper(), fontClose))
                        {
                            GeneralUI.popupDialog.Show("restart_scenario", "restart_scenario_text", "icon_restart",
                                    delegate () { ExitGame(true); });
                        }
                    }

                    if (GUI.Button(new Rect(posX + 215, posY + 468, 186, 20), Localisation.GetLocalText("exit").ToUpper(), fontClose))
                    {
                        ExitGame(false);
                    }
                }
                else 
                {
                    // Embedded victory text.
                    if (GUI.Button(new Rect(posX + 28, posY + 468, 373, 20), Localisation.GetLocalText("exit").ToUpper(), fontClose))
                    {
                        ExitGame(false);
                    }
                }

                // OnGUI runs several times per frame and GetKeyDown stays true for the whole
                // frame, so the Repaint check makes Enter act once.
                if (Event.current.type == EventType.Repaint && (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)))
                {
                    ExitGame(false);
                }
            }
            else
            {             
                // Normal event.
                if (GUI.Button(new Rect(posX + 28, posY + 468, 373, 20), Localisation.GetLocalText("continue").ToUpper(), continueNormalButton.GetCurrentStyle))
				{
                    OnContinueNormalButton();
                }
                if (Event.current.type == EventType.Repaint && (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)))
                {
                    // Enter moves to the next message just as the continue button does.
                    Show();
                }
            }
        }
    }

    /// <summary>
    /// Standard function that processes the victory screen and controls (plus the recording) when it ultimately exits a game.
    /// </summary>
    public void ExitGame(bool restart)
    {
        Hide();
        GeneralUI.gameUI.turnReport.Hide();

        if (App.game.fileType != Game.types.recording)
        {
            // Both answers end in HandleVictory; saving first opens the replays tab and hands it
            // HandleVictory as its callback.
            Dialog win = new Dialog("save_recording_title", "save_recording_text", GeneralUI.emptyString,
                    delegate () { GeneralUI.optionsPanel.Show(OptionsPanel.tabs.replays, delegate () { GameVictoryConditions.HandleVictory(restart); }); },
                    delegate () { GameVictoryConditions.HandleVictory(restart); }, 2);
            GeneralUI.popupDialog.Show(win);
        }
        else
        {
            // A replay being played back is not offered for saving.
            GameVictoryConditions.HandleVictory(restart);
        }
    }

    /// <summary>
    /// Specialised controls dealing with a specific type of restarting a scenario with an 'incomplete' win result, one that doesn't prevent further play.
    /// </summary>
    private void OnContinueScenarioButton()
    {
        // The panel hides only if the player confirms; cancelling leaves the victory panel open.
        GeneralUI.popupDialog.Show("continue_scenario", "continue_scenario_text", "icon_restart",
                                delegate () { Hide(); });

        // Get rid of the current buttons.
        RemoveButtonsFromController();
    }

    private void OnContinueNormalButton()
    {
        // Moves on to the next queued message or, if none remain, to the follow-up checks.
        Show();

        // Get rid of the current buttons.
        RemoveButtonsFromController();
    }

    private void RemoveButtonsFromController()
    {
    }
}
