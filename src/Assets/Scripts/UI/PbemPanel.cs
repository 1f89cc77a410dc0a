/*
 * Draws the play-by-email lobby with Unity's immediate-mode GUI: a tabbed, scrollable list of
 * matches and challenges, an action button for the selected entry, and avatar cards for the local
 * player and the selected game's other players. Refreshes run on background threads. They set the
 * refreshing flag, clear the shared games list, call the PBEMFunctions list methods and then
 * post-process whatever entries games holds. OnGUI and Update take a lock on games and skip
 * list-dependent work while refreshing is true. Selecting a game fetches each player's avatar id
 * on a worker thread and raises updateAvatars, after which Update loads the textures on the main
 * thread and fades them in through alpha. Update also starts a game handed over in launchGame and
 * reacts to challengeReadyId once a refresh has finished.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using LitJson;
using System.Linq;

public class PbemPanel : MonoBehaviour
{
    /// <summary>
    /// While false, OnGUI returns at once and Update skips the auto-refresh timer and the tutorial
    /// popups.
    /// </summary>
    public bool visible = false;

    /// <summary>
    /// Its size centres the panel in Start and sizes the click-catching button drawn last in OnGUI.
    /// </summary>
    public Texture2D background;
    /// <summary>
    /// avatarEmpty stands in whenever an avatar id is -1 or a player's texture is null, and also
    /// sits under a fading avatar. avatarResignedFrame replaces avatarFrame for inactive players.
    /// </summary>
    public Texture2D avatarFrame, avatarResignedFrame, avatarEmpty;
    public Texture2D selectBar;
	public Texture2D tabImages;
	/// <summary>
	/// Replaced in Start by four loaded textures and indexed with batch - 1, so batch values 1 to 4
	/// select entries 0 to 3 and batch 0 draws no badge.
	/// </summary>
	public Texture2D[] batches;

	public GUIStyle refreshStyle;
    public GUIStyle gameStyle, gameUnavailableStyle, gamePlayersStyle, blankStyle;
	public GUIStyle sectionStyle;
    public GUIStyle toggleStyle;
    public GUIStyle infoButtonStyle;
    public GUIStyle nameStyle, nameShadowStyle;

    /// <summary>
    /// Copied from Settings.refreshPbem in Show and written back to the settings whenever the
    /// toggle in OnGUI changes it.
    /// </summary>
    public bool autoRefresh = true;
    /// <summary>
    /// Set inside lock(games) in Refresh so only one refresh runs at a time; list rows, the
    /// selection bar and the action button are hidden while it is true.
    /// </summary>
    public bool refreshing = false;
    /// <summary>
    /// tick counts seconds down to the next automatic refresh and is reset to refreshDelay, 10
    /// seconds, after every refresh and every selection.
    /// </summary>
    float tick, refreshDelay = 10;

    /// <summary>
    /// Written by refresh threads and read by OnGUI and Update; the list object itself is also the
    /// lock used to keep those readers away from a refresh that is starting.
    /// </summary>
    public List<PbemGame> games = new List<PbemGame>();

    /// <summary>
    /// The enum order matches the index passed to GeneralUI.DisplayTabs: all is 0 and open is 3.
    /// </summary>
    public enum tabs { all, matches, challenges, open }

    public PbemGame selectedPbemGame;
    /// <summary>
    /// Index into games; OnGUI subtracts the scroll offset from it to find the on-screen row for
    /// the highlight bar.
    /// </summary>
    public int selectedSlot = 0;
    /// <summary>
    /// Index of the first visible row, kept as a float for the scroll bar and truncated to int
    /// wherever rows are addressed.
    /// </summary>
    private float scrollPos = 0;

    /// <summary>
    /// When set and no refresh is running, OnGUI plays the morse sound once and clears it.
    /// </summary>
    public bool readyToPlay = false;
    /// <summary>
    /// Consumed by the next Update, which starts the game and sets this back to null so it runs
    /// only once.
    /// </summary>
    public Game launchGame = null;
    /// <summary>
    /// -1 means no pending challenge; any other value is handled by Update after the next completed
    /// refresh.
    /// </summary>
    public int challengeReadyId = -1;

    public tabs tab = tabs.all;

    /// <summary>
    /// Incremented by each SelectPBEMGame call so an older call still waiting on the network can
    /// see that a newer selection began and stop.
    /// </summary>
    int selectCounter;

    /// <summary>
    /// Number of visible rows; at 23 pixels per row, 15 rows span 345 pixels of the list.
    /// </summary>
    int maxFiles = 15;

    int posX;
    int posY;

    /// <summary>
    /// Set by Show so the lobby tutorial popups appear once, after the first refresh started by
    /// opening has finished.
    /// </summary>
    bool onOpen;

    public GameSetupPanel gameSetupPanel;
    public PbemInit initHandler;
    public ConnectingPanel connectingPanel;
    public PlayerProfilePanel profilePanel;

    public Dictionary<int, bool> gamesReady = new Dictionary<int, bool>();

    /// <summary>
    /// An orange-red built from 0-255 channel values divided by 255; it tints timer-locked claim
    /// buttons and resigned players' names.
    /// </summary>
    Color red = new Color(226f / 255f, 121f / 255f, 75f / 255f);

    /// <summary>
    /// Centres the panel horizontally. On screens at least 1024 pixels tall it moves the panel up
    /// by 60 pixels: for a 1080-high screen and an 800-high background, posY is (1080 - 800 - 120)
    /// / 2 = 80 instead of 140.
    /// </summary>
    void Start()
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

        // Overwrites whatever array was assigned in the inspector with a fresh four-entry array.
        batches = new Texture2D[4];
        batches[0] = (Texture2D)Resources.Load("Graphics/UI/developer");
        batches[1] = (Texture2D)Resources.Load("Graphics/UI/betatester");
        batches[2] = (Texture2D)Resources.Load("Graphics/UI/publisher");
        batches[3] = (Texture2D)Resources.Load("Graphics/UI/contributor");

        gameSetupPanel.Init();
    }

    /// <summary>
    /// Reopens on the current tab and refreshes; all overloads funnel into Show(tabs, bool), and
    /// refresh defaults to true.
    /// </summary>
    public void Show()
    {
        Show(tab);
    }

    public void Show(bool refresh)
    {
        Show(tab, refresh);
    }

    public void Show(tabs newTab)
    {
        Show(newTab, true);
    }

    /// <summary>
    /// Clears gamesReady and arms onOpen. The refresh thread reads tab when it runs, and tab has
    /// already been assigned by then.
    /// </summary>
    public void Show(tabs newTab, bool refresh)
    {
        visible = true;
        tab = newTab;
        gamesReady.Clear();
        // The refresh runs on its own thread so the network calls in Refresh do not stall the
        // frame.
        if (refresh) new Thread(() => { Refresh(tab); }).Start();
        autoRefresh = Settings.refreshPbem;
        App.pbem.UpdateLocalTextParameters();
        onOpen = true;
    }

    /// <summary>
    /// Closes the profile panel as well, so it does not stay on screen without the lobby.
    /// </summary>
    public void Hide()
    {
        profilePanel.Hide();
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
    /// Scratch value overwritten for each drawn row in OnGUI and appended to "tooltip_state_" to
    /// choose that row's tooltip key.
    /// </summary>
    string state = "ready";
    /// <summary>
    /// Fade-in level for other players' avatars: Update sets it to 0 after loading new textures and
    /// raises it by deltaTime per frame, so the fade takes about one second.
    /// </summary>
    float alpha = 1;

    void Update()
    {
        if (visible)
        {
            // The countdown runs only while auto-refresh is on and no refresh is in progress.
            // Otherwise it is held at refreshDelay, so the next automatic refresh comes a full 10
            // seconds after the current one ends.
            if (autoRefresh && !refreshing)
            {
                tick -= Time.deltaTime;
                if (tick <= 0)
                {
                    tick = refreshDelay;
                    new Thread(() => { Refresh(tab); }).Start();
                }
            }
            else
            {
                tick = refreshDelay;
            }

            // Waiting for refreshing to clear keeps the tutorials from appearing over the
            // connecting panel shown during the opening refresh.
            if (onOpen && !refreshing)
            {
                onOpen = false;
                GeneralUI.instance.tutorialPopup.Show("pbem_lobby", 0);
                GeneralUI.instance.tutorialPopup.Show("pbem_lobby_2", 0);
            }
        }

        // A skirmish map still at turn 0 gets its teams from the setup panel's team links and is
        // launched fresh; any other game is loaded as a PBEM game.
        if (launchGame != null)
        {
            if (launchGame.scenario.skirmishMap != null && launchGame.scenario.state.turn == 0)
            {
                launchGame.scenario.skirmishMap.BuildTeamsFromArray(gameSetupPanel.teamLinks);
                launchGame.scenario.skirmishMap.Launch();
            }
            else
            {
                launchGame.LoadAndPlay(App.gameTypes.PBEM, false);
            }

            launchGame = null;
        }

        // Waits until no refresh is running so games holds the new list, then handles every entry
        // whose challengeId matches. The local player's turn gets a confirm dialog that downloads
        // the match; otherwise a tutorial is shown, chosen by whether the game is full.
        if (challengeReadyId != -1 && !refreshing)
        {
            for (int j = 0; j < games.Count; j++)
            {
                var game = games[j];
                if (game.challengeId == challengeReadyId)
                {
                    // The for-loop variable j is shared by all iterations, so this copy keeps the
                    // thread from reading a later value of j.
                    int slot = j;
                    new Thread(() => { SelectPBEMGame(slot); }).Start();
                    if (game.currentPlayer == App.online.player.name)
                    {
                        GeneralUI.popupDialog.Show("launch_match_title", "launch_match_text", string.Empty, () =>
                        {
                            new Thread(() => { PBEMFunctions.DownloadMatch(game); }).Start();
                        });
                    }
                    else
                    {
                        if(game.players.Count == game.playerMax)
                        {
                            GeneralUI.instance.tutorialPopup.Show("mp_matches", 0);
                        }
                        else
                        {
                            GeneralUI.instance.tutorialPopup.Show("mp_waiting_for_more_players", 0);
                        }
                    }
                }
            }

            // Reset even when no entry matched, so an id that is not in the list is dropped rather
            // than retried.
            challengeReadyId = -1;
        }

        // updateAvatars is raised by SelectPBEMGame on a worker thread. The textures are loaded
        // here on the main thread, because most Unity API calls are not allowed from worker
        // threads.
        lock (games)
        if(updateAvatars && selectedPbemGame != null && !refreshing)
        {
            updateAvatars = false;

            // Restarts the fade, so freshly loaded avatars blend in over the placeholder.
            alpha = 0;

            foreach (var player in selectedPbemGame.players)
            {
                player.avatar = LoadAsset.LoadContentTexture("Graphics/Avatars/avatar_" + player.avatarId + ".png", false, false);
            }
        }
        else
        {
            // Runs on every frame without a pending avatar load, raising alpha until it reaches or
            // passes 1.
            if (alpha < 1) alpha += Time.deltaTime;
        }
    }

    bool updateAvatars;

    void OnGUI()
    {
        if (!visible) return;

        GUI.depth = 1;

        GUI.DrawTexture(new Rect(posX, posY, background.width, background.height), background, ScaleMode.ScaleAndCrop);

        // Highlights the tab image that matches the current tab, using the enum's index.
        switch (tab)
        {
            case tabs.all: GeneralUI.DisplayTabs(posX, posY, 4, 0); break;
            case tabs.matches: GeneralUI.DisplayTabs(posX, posY, 4, 1); break;
            case tabs.challenges: GeneralUI.DisplayTabs(posX, posY, 4, 2); break;
            case tabs.open: GeneralUI.DisplayTabs(posX, posY, 4, 3); break;
        }

        // Each tab button starts a refresh for its tab. tab itself only changes once that refresh
        // actually begins, because Refresh returns early while another one is running.
        if (GUI.Button(new Rect(posX + 19, posY + 23, 200, 40), Localisation.GetLocalText("pbem_all_games"), GeneralUI.instance.tabStyle))
        {
            new Thread(() => { Refresh(tabs.all); }).Start();
			SoundPlayer.Play(SoundPlayer.enums.tab);
        }
        if (GUI.Button(new Rect(posX + 276, posY + 23, 200, 40), Localisation.GetLocalText("pbem_my_matches"), GeneralUI.instance.tabStyle))
        {
            new Thread(() => { Refresh(tabs.matches); }).Start();
			SoundPlayer.Play(SoundPlayer.enums.tab);
        }
        if (GUI.Button(new Rect(posX + 534, posY + 23, 200, 40), Localisation.GetLocalText("pbem_my_challenges"), GeneralUI.instance.tabStyle))
        {
            new Thread(() => { Refresh(tabs.challenges); }).Start();
			SoundPlayer.Play(SoundPlayer.enums.tab);
        }
        if (GUI.Button(new Rect(posX + 791, posY + 23, 200, 40), Localisation.GetLocalText("pbem_open_challenges"), GeneralUI.instance.tabStyle))
        {
            new Thread(() => { Refresh(tabs.open); }).Start();
			SoundPlayer.Play(SoundPlayer.enums.tab);
        }

        // The highlight bar and the action button are drawn under the lock and only while no
        // refresh is running, since Refresh nulls the selection and clears the list.
        lock (games)
        if (selectedPbemGame != null && !refreshing)
        {
            // Converts the list index into the visible row. With selectedSlot 20 and scrollPos 8,
            // key is 12, drawn at posY + 111 + 276; rows outside 0 to 14 get no bar.
            int key = selectedSlot - (int)scrollPos;
            if (key >= 0 && key < maxFiles)
            {
                GUI.DrawTexture(new Rect(posX + 36, posY + 111 + 23 * key, 915, 22), selectBar, ScaleMode.StretchToFill);
            }

            // For challenges, the first player in the list can cancel, any other listed player can
            // leave, and everyone else can join through the setup panel.
            if (selectedPbemGame.type == PbemGame.types.CHALLENGE)
            {
                if(selectedPbemGame.players[0].name == App.online.login)
                {
					if (GUI.Button(new Rect(posX + 761, posY + 694, 228, 40), 
						new GUIContent(Localisation.GetLocalText("pbem_cancel_challenge"), "tooltip_cancel_challenge"), 
						GeneralUI.instance.mainButton))
                    {
						SoundPlayer.Play(SoundPlayer.enums.buttonMain);
						// The id is copied before the thread starts, so the thread never reads
						// selectedPbemGame after a refresh has replaced or cleared it.
						int challengeId = selectedPbemGame.challengeId;
						new Thread(() => { PBEMFunctions.CancelChallenge(challengeId); }).Start();
                    }
                }
                else
                {
                    // Scans every player rather than stopping at the first match; the result is
                    // only whether the local login appears at all.
                    bool iAmInThis = false;
                    for(int i = 0; i < selectedPbemGame.players.Count; i++)
                    {
                        if(selectedPbemGame.players[i].name == App.online.login)
                        {
                            iAmInThis = true;
                        }
                    }

                    if(iAmInThis)
                    {
						if (GUI.Button(new Rect(posX + 761, posY + 694, 228, 40), 
							new GUIContent(Localisation.GetLocalText("pbem_leave_challenge"), "tooltip_leave_challenge"),
							GeneralUI.instance.mainButton))
                        {
                            int challengeId = selectedPbemGame.challengeId;
                            new Thread(() => { PBEMFunctions.LeaveChallenge(challengeId); }).Start();
							SoundPlayer.Play(SoundPlayer.enums.buttonMain);
                        }
                    }
                    else
                    {
						if (GUI.Button(new Rect(posX + 761, posY + 694, 228, 40), 
							new GUIContent(Localisation.GetLocalText("pbem_join_challenge"), "tooltip_join_challenge"),
							GeneralUI.instance.mainButton))
                        {
							SoundPlayer.Play(SoundPlayer.enums.buttonMain);
							// Joining hands the selected challenge to the setup panel with false
							// as its first argument and closes the lobby.
							gameSetupPanel.Show(false, selectedPbemGame);
							Hide();
                        }
                    }
                }
            }
            else
            {
                // A match whose current player is the local login gets a launch button;
                // DownloadMatch is called directly inside the GUI event here.
                if (selectedPbemGame.currentPlayer == App.online.login)
                {
					if (GUI.Button(new Rect(posX + 761, posY + 694, 228, 40), 
						new GUIContent(Localisation.GetLocalText("pbem_launch_game"), "tooltip_launch_match"),
						GeneralUI.instance.mainButton))
                    {
						SoundPlayer.Play(SoundPlayer.enums.buttonMain);
						PBEMFunctions.DownloadMatch(selectedPbemGame);
                    }
                }
                else
                {
                    // Claimable matches offer "claim" with two players and "kick" with more; both
                    // go through KickPlayer, which picks the confirm dialog.
                    if (selectedPbemGame.claimable)
                    {
                        if (selectedPbemGame.players.Count == 2)
                        {
							if (GUI.Button(new Rect(posX + 761, posY + 694, 228, 40), 
								new GUIContent(Localisation.GetLocalText("pbem_claim_match"), "tooltip_claim_match"),
								GeneralUI.instance.mainButton))
                            {
								SoundPlayer.Play(SoundPlayer.enums.buttonMain);
								KickPlayer();
							}
                        }
                        else
                        {
							if (GUI.Button(new Rect(posX + 761, posY + 694, 228, 40), 
								new GUIContent(Localisation.GetLocalText("pbem_kick_player"), "tooltip_kick_player"),
								GeneralUI.instance.mainButton))
                            {
								SoundPlayer.Play(SoundPlayer.enums.buttonMain);
								KickPlayer();
							}
                        }
                    }
                    else
                    {
                        // Not yet claimable: the button is tinted and shows a timer tooltip, but a
                        // click only acts when running in the Unity editor. The tint is reset to
                        // white afterwards.
                        GUI.contentColor = red;
                        if (selectedPbemGame.players.Count == 2)
                        {
							if (GUI.Button(new Rect(posX + 761, posY + 694, 228, 40), 
								new GUIContent(Localisation.GetLocalText("pbem_claim_match"), "tooltip_claim_match_timer"),
								GeneralUI.instance.mainButton))
                            {
                                if (Application.isEditor)
                                {
									SoundPlayer.Play(SoundPlayer.enums.buttonMain);
									KickPlayer();
								}
							}
                        }
                        else
                        {
							if (GUI.Button(new Rect(posX + 761, posY + 694, 228, 40), 
								new GUIContent(Localisation.GetLocalText("pbem_kick_player"), "tooltip_kick_player_timer"),
								GeneralUI.instance.mainButton))
                            {
                                if (Application.isEditor)
                                {
									SoundPlayer.Play(SoundPlayer.enums.buttonMain);
									KickPlayer();
								}
							}
                        }
                        GUI.contentColor = Color.white;
                    }
                }
            }
        }

        GUI.Label(new Rect(posX + 74, posY + 85, 275, 20), Localisation.GetLocalText("pbem_game_name"), sectionStyle);
        GUI.Label(new Rect(posX + 387, posY + 85, 275, 20), Localisation.GetLocalText("pbem_players"), sectionStyle);
        GUI.Label(new Rect(posX + 785, posY + 85, 275, 20), Localisation.GetLocalText("pbem_date"), sectionStyle);

        // Scroll range is 0 to games.Count with a page of min(15, Count) rows, so with 20 games
        // the offset can move far enough to show the last 15.
        scrollPos = GeneralUI.scrollBarDefault.Vertical(posX + 953, posY + 107, 912, 354, 0, games.Count, scrollPos, Mathf.Min(maxFiles, games.Count));

        // Rows are drawn under the lock and the loop draws nothing while a refresh is running.
        lock (games)
        for (int fileCount = 0; !refreshing && fileCount < Mathf.Min(games.Count, maxFiles); fileCount++)
        {
            // Maps the visible row to a list index: row 3 with scrollPos 8.6 reads games[11].
            int m = fileCount + (int)scrollPos;

            PbemGame pbemGame = games[m];

            // Icon and tooltip state per row: challenges show awaiting-opponent for the local
            // player's own or joined ones, and otherwise one of four "available" variants. Matches
            // show ready, claimable or awaiting turn. Index 8 is the highest icon used.
            if (pbemGame.type == PbemGame.types.CHALLENGE)
            {
                if(pbemGame.players[0].name != App.online.login)
                {
                    bool iAmInThis = false;
                    for (int i = 0; i < pbemGame.players.Count; i++)
                    {
                        if (pbemGame.players[i].name == App.online.login)
                        {
                            iAmInThis = true;
                        }
                    }

                    if (iAmInThis)
                    {
                        GUI.DrawTexture(new Rect(posX + 41, posY + 114 + 23 * fileCount, 16, 16), gameIcons[4], ScaleMode.ScaleAndCrop);
                        state = "awaiting_opponent";
                    }
                    else
                    {
                        // A password selects the private variants, and an invited value other than
                        // -1 selects the invited variants.
                        if (pbemGame.password)
                        {
                            if(pbemGame.invited != -1)
                            {
                                GUI.DrawTexture(new Rect(posX + 41, posY + 114 + 23 * fileCount, 16, 16), gameIcons[8], ScaleMode.ScaleAndCrop);
                                state = "available_private_invited";
                            }
                            else
                            {
                                GUI.DrawTexture(new Rect(posX + 41, posY + 114 + 23 * fileCount, 16, 16), gameIcons[3], ScaleMode.ScaleAndCrop);
                                state = "available_private";
                            }
                        }
                        else
                        {
                            if (pbemGame.invited != -1)
                            {
                                GUI.DrawTexture(new Rect(posX + 41, posY + 114 + 23 * fileCount, 16, 16), gameIcons[7], ScaleMode.ScaleAndCrop);
                                state = "available_invited";
                            }
                            else
                            {
                                GUI.DrawTexture(new Rect(posX + 41, posY + 114 + 23 * fileCount, 16, 16), gameIcons[2], ScaleMode.ScaleAndCrop);
                                state = "available";
                            }
                        }
                    }
                }
                else
                {
                    GUI.DrawTexture(new Rect(posX + 41, posY + 114 + 23 * fileCount, 16, 16), gameIcons[4], ScaleMode.ScaleAndCrop);
                    state = "awaiting_opponent";
                }
            }
            else
            {
                if (pbemGame.currentPlayer == App.online.login)
                {
                    GUI.DrawTexture(new Rect(posX + 41, posY + 114 + 23 * fileCount, 16, 16), gameIcons[0], ScaleMode.ScaleAndCrop);
                    state = "ready";
                }
                else
                {
                    if (pbemGame.claimable)
                    {
                        GUI.DrawTexture(new Rect(posX + 41, posY + 114 + 23 * fileCount, 16, 16), gameIcons[6], ScaleMode.ScaleAndCrop);
                        state = "claimable";
                    }
                    else
                    {
                        GUI.DrawTexture(new Rect(posX + 41, posY + 114 + 23 * fileCount, 16, 16), gameIcons[1], ScaleMode.ScaleAndCrop);
                        state = "awaiting_turn";
                    }
                }
            }

            // Games reporting that they do not exist are drawn in the unavailable style and,
            // further down, get a tooltip-only row instead of a selectable one.
            if (pbemGame.exists)
            {
                GUI.Label(new Rect(posX + 74, posY + 113 + 23 * fileCount, 295, 20), pbemGame.localName, gameStyle);
            }
            else
            {
                GUI.Label(new Rect(posX + 74, posY + 113 + 23 * fileCount, 295, 20), pbemGame.localName, gameUnavailableStyle);
            }

            // Builds a rich-text list such as "(3/4) ..." of every player except the local one. In
            // two-player games names are plain. Otherwise resigned players get one colour tag, and
            // the current player gets one of two tags depending on claimable.
            string playerNames = "<color=black>(" + pbemGame.players.Count + "/" + pbemGame.playerMax + ") ";
            bool firstName = true;
            foreach(Player player in pbemGame.players)
            {
                if (player.name != App.online.login)
                {
                    if (!firstName) playerNames += ", ";
                    else firstName = false;

                    if (pbemGame.players.Count == 2)
                    {
                        playerNames += player.name;
                    }
                    else if (!player.active)
                    {
                        playerNames += "<color=#781906>" + player.name + "</color>";
                    }
                    else if (pbemGame.currentPlayer == player.name)
                    {
                        if (pbemGame.claimable)
                        {
                            playerNames += "<color=#b86c13>" + player.name + "</color>";
                        }
                        else
                        {
                            playerNames += "<color=#687806>" + player.name + "</color>";
                        }
                    }
                    else
                    {
                        playerNames += player.name;
                    }
                }
            }
            playerNames += "</color>";

            GUI.Label(new Rect(posX + 387, posY + 113 + 23 * fileCount, 275, 20), playerNames, gamePlayersStyle);

            GUI.Label(new Rect(posX + 785, posY + 113 + 23 * fileCount, 275, 20), pbemGame.changed.ToString(), gameStyle);

            // A game without a mod name, shown while a mod is loaded, gets a tooltip-only overlay
            // warning of the mismatch.
            if(pbemGame.mod == GeneralUI.emptyString && App.mod != null)
            {
                GUI.Button(new Rect(posX + 36, posY + 111 + 23 * fileCount, 915, 22), 
                    new GUIContent(GeneralUI.emptyString, "tooltip_scenario_vanilla_mismatch"), blankStyle);
            }
            // A modded game is not selectable unless the loaded mod has the same name; its tooltip
            // appends the required mod's name in parentheses.
            if (pbemGame.mod != GeneralUI.emptyString && (App.mod == null || App.mod.name != pbemGame.mod))
            {
                GUI.Button(new Rect(posX + 36, posY + 111 + 23 * fileCount, 915, 22), 
                    new GUIContent(GeneralUI.emptyString, Localisation.GetLocalText("tooltip_scenario_mod_mismatch") + "(" + pbemGame.mod + ")"), blankStyle);
            }
            else
            {
                if (pbemGame.exists)
                {
                    if (GeneralUI.ButtonDepth(new Rect(posX + 36, posY + 111 + 23 * fileCount, 915, 22),
                        new GUIContent(GeneralUI.emptyString, "tooltip_state_" + state), blankStyle))
                    {
                        // A double click on a match whose turn is the local player's downloads the
                        // selected game at once. Otherwise the row is selected on a worker thread,
                        // because selection fetches data for each player over the network.
                        if (GeneralUI.doubleClick && selectedPbemGame.type != PbemGame.types.CHALLENGE && selectedPbemGame.currentPlayer == App.online.login)
                        {
                            PBEMFunctions.DownloadMatch(selectedPbemGame);
                        }
                        else
                        {
                            new Thread(() => { SelectPBEMGame(m); }).Start();
                        }
                        SoundPlayer.Play(SoundPlayer.enums.uiSelect);  
                    }

                }
                else
                {
                    GUI.Button(new Rect(posX + 36, posY + 111 + 23 * fileCount, 915, 22),
                    new GUIContent(GeneralUI.emptyString, "tooltip_scenario_unavailable"), blankStyle);
                }
            }
        }

        // Keeps the saved setting and the cached texture in step with the profile's avatar id: the
        // new id is saved, the old texture is unloaded, and -1 falls back to avatarEmpty.
        if (Settings.avatar != App.online.player.avatarId)
        {
            Settings.avatar = App.online.player.avatarId;
            Settings.Save();

            LoadAsset.Unload(App.online.avatar);

            if (Settings.avatar != -1)
            {
                App.online.avatar = LoadAsset.LoadContentTexture("Graphics/Avatars/avatar_" + Settings.avatar + ".png", false, false);
            }
            else
            {
                App.online.avatar = avatarEmpty;
            }
        }

        GUI.DrawTexture(new Rect(posX + 43, posY + 505, 170, 170), App.online.avatar, ScaleMode.ScaleAndCrop, false);
        GUI.DrawTexture(new Rect(posX + 29, posY + 489, 197, 202), avatarFrame, ScaleMode.ScaleAndCrop, true);
        GUI.Label(new Rect(posX + 29, posY + 494, 197, 20), App.online.login, nameShadowStyle);
        GUI.Label(new Rect(posX + 29, posY + 494, 197, 20), App.online.login, nameStyle);
        // Batch 0 shows no badge; other values index batches and the tooltip key with batch - 1.
        if(App.online.player.batch != 0)
        {
			GUI.Button(new Rect(posX + 45, posY + 640, 32, 32),
				new GUIContent(batches[App.online.player.batch - 1], "tooltip_batch_" + (App.online.player.batch - 1)), GeneralUI.instance.emptyStyle);
		}

		if (GUI.Button(new Rect(posX + 188, posY + 513, 23, 23),
			new GUIContent(GeneralUI.emptyString, "tooltip_edit_player_profile"), infoButtonStyle))
        {
            profilePanel.Show(App.online.player);
		}

		// Cards for the other players are placed 240 pixels apart starting one slot right of the
		// local card; challengeCounter only advances for non-local players, so the third of them
		// lands at posX + 43 + 720.
		if (selectedPbemGame != null)
        {
            int challengeCounter = 1;
            foreach (Player player in selectedPbemGame.players)
            {
                if (player.name != App.online.login)
                {
                    if (player.avatar != null)
                    {
                        // While fading, the placeholder is drawn first and the avatar is drawn
                        // over it at the current alpha. GUI.color is then restored so later
                        // controls are unaffected.
                        if(alpha < 1)
                        {
                            GUI.DrawTexture(new Rect(posX + 43 + 240 * challengeCounter, posY + 505, 170, 170), avatarEmpty, ScaleMode.ScaleAndCrop, false);
                            GUI.color = new Color(1,1,1,alpha);
                            GUI.DrawTexture(new Rect(posX + 43 + 240 * challengeCounter, posY + 505, 170, 170), player.avatar, ScaleMode.ScaleAndCrop, true);
                            GUI.color = Color.white;
                        }
                        else
                        {
                            GUI.DrawTexture(new Rect(posX + 43 + 240 * challengeCounter, posY + 505, 170, 170), player.avatar, ScaleMode.ScaleAndCrop, false);
                        }
                    }
                    else
                    {
                        GUI.DrawTexture(new Rect(posX + 43 + 240 * challengeCounter, posY + 505, 170, 170), avatarEmpty, ScaleMode.ScaleAndCrop, false);
                    }

                    // Resigned players get the resigned frame and a tinted name label, inset 10
                    // pixels on each side, that carries a resigned tooltip.
                    if (!player.active)
                    {
                        GUI.DrawTexture(new Rect(posX + 29 + 240 * challengeCounter, posY + 489, 197, 202), avatarResignedFrame, ScaleMode.ScaleAndCrop, true);
                        GUI.Label(new Rect(posX + 29 + 240 * challengeCounter, posY + 494, 197, 20), player.name, nameShadowStyle);
                        GUI.contentColor = red;
                        GUI.Label(new Rect(posX + 39 + 240 * challengeCounter, posY + 494, 177, 20), 
                            new GUIContent(player.name, "tooltip_player_resigned"), nameStyle);
                        GUI.contentColor = Color.white;
                    }
                    else
                    {
                        GUI.DrawTexture(new Rect(posX + 29 + 240 * challengeCounter, posY + 489, 197, 202), avatarFrame, ScaleMode.ScaleAndCrop, true);
                        GUI.Label(new Rect(posX + 29 + 240 * challengeCounter, posY + 494, 197, 20), player.name, nameShadowStyle);
                        GUI.Label(new Rect(posX + 29 + 240 * challengeCounter, posY + 494, 197, 20), player.name, nameStyle);
                    }
					
					if (GUI.Button(new Rect(posX + 188 + 240 * challengeCounter, posY + 513, 23, 23),
						new GUIContent(GeneralUI.emptyString, "tooltip_view_player_profile"), infoButtonStyle))
                    {
                        profilePanel.Show(player);
                    }

                    if (player.batch != 0)
                    {
						GUI.Button(new Rect(posX + 45 + 240 * challengeCounter, posY + 640, 32, 32),
							new GUIContent(batches[player.batch - 1], "tooltip_batch_" + (player.batch - 1)), GeneralUI.instance.emptyStyle);
					}
                    challengeCounter++;
                }
            }     
        }

		// The log-out button only plays a sound and hides the panel.
		if (GUI.Button(new Rect(posX + 21, posY + 694, 228, 40),
			Localisation.GetLocalText("pbem_log_out"), GeneralUI.instance.mainButton))
        {
			SoundPlayer.Play(SoundPlayer.enums.buttonMain);
            Hide();
        }

		// Opens the setup panel with true as its first argument and the current selection, which
		// may be null, then hides the lobby.
		if (GUI.Button(new Rect(posX + 520, posY + 694, 228, 40),
			new GUIContent(Localisation.GetLocalText("pbem_issue_challenge"), "tooltip_issue_challenge"), GeneralUI.instance.mainButton))
        {
			SoundPlayer.Play(SoundPlayer.enums.buttonMain);
			gameSetupPanel.Show(true, selectedPbemGame);
			Hide();
        }

        if (!refreshing)
        {
            if (readyToPlay)
            {
                SoundPlayer.Play(SoundPlayer.enums.morse);
                readyToPlay = false;  
            }

            // The refresh button is hidden while a refresh runs, which, together with the check in
            // Refresh, avoids starting a second one.
            if (GUI.Button(new Rect(posX + 272, posY + 694, 40, 40), 
				new GUIContent(GeneralUI.emptyString, "tooltip_refresh"),
				refreshStyle))
            {
				SoundPlayer.Play(SoundPlayer.enums.buttonMain);
				new Thread(() => { Refresh(tab); }).Start();
            }
        }

		autoRefresh = GUI.Toggle(new Rect(posX + 330, posY + 700, 170, 28), 
			autoRefresh, Localisation.GetLocalText("pbem_auto_refresh"), toggleStyle);
        // Writes the setting only when the toggle differs from it, so Settings.Save runs once per
        // change rather than every frame.
        if (autoRefresh != Settings.refreshPbem)
        {
            Settings.refreshPbem = autoRefresh;
            Settings.Save();
        }

		Tooltip.Set(GUI.tooltip);
		// Drawn last over the whole panel with an empty style, so it catches clicks on empty parts
		// of the panel that no earlier control used.
		GUI.Button(new Rect(posX, posY, background.width, background.height), GeneralUI.emptyString, GeneralUI.instance.emptyStyle);
    }
    
    public void Refresh()
    {
        Refresh(tab);
    }

    /// <summary>
    /// Runs on a worker thread. The check-and-set of refreshing is done under the lock so two
    /// threads cannot both pass it.
    /// </summary>
    public void Refresh(tabs newTab)
    {
        lock (games)
        {
            if (refreshing) return;

            refreshing = true;
        }

        tab = newTab;

        // Remembers the selected game's id and change date so the same game can be reselected
        // after the list is rebuilt.
        int lastChallengeId = -1;
        DateTime lastChallengeDate = new DateTime(0);
        if (selectedPbemGame != null)
        {
            lastChallengeId = selectedPbemGame.challengeId;
            lastChallengeDate = selectedPbemGame.changed;
        }

        selectedPbemGame = null;

        games.Clear();

        GeneralUI.menuUI.pbemPanel.connectingPanel.Show();
        // The all tab lists matches and then the "all" challenges; each other tab makes a single
        // list call.
        switch (tab)
        {
            case tabs.all:
                PBEMFunctions.ListMatches();
                PBEMFunctions.ListChallenges("all");
                break;
            case tabs.matches:
                PBEMFunctions.ListMatches();
                break;
            case tabs.challenges:
                PBEMFunctions.ListChallenges("my");
                break;
            case tabs.open:
                PBEMFunctions.ListChallenges("open");
                break;
        }

       
        // Adds localised names and reselects the previously selected game. If its change date
        // differs, player badges and avatar ids are fetched again; if it is unchanged, selection
        // skips that work.
        for (int i = 0; i < games.Count; i++)
        {
            games[i].localName = FindLocalisedScenarioName(games[i].name, games[i].official);

            PbemGame game = games[i];
            if (game.challengeId == lastChallengeId)
            {
                if (game.changed != lastChallengeDate)
                {
                    SelectPBEMGame(i, false);
                }
                else
                {
                    SelectPBEMGame(i, true);
                }
            }
        }
        // Clearing refreshing lets OnGUI and Update resume list work; resetting tick gives a full
        // 10 seconds before the next automatic refresh.
        refreshing = false;
        tick = refreshDelay;
        GeneralUI.menuUI.pbemPanel.connectingPanel.Hide();
    }

    void SelectPBEMGame(int slot)
    {
        SelectPBEMGame(slot, false);
    }

    /// <summary>
    /// Selects games[slot] and, unless keepPlayers is true, refreshes each player's badge and
    /// avatar id and then asks Update to load the textures.
    /// </summary>
    void SelectPBEMGame(int slot, bool keepPlayers)
    {
        selectCounter++;
        // Token for this call. If two clicks start calls numbered 5 and 6, call 5 sees 5 != 6
        // after its network request returns and exits without touching avatars or updateAvatars.
        int count = selectCounter;

        selectedPbemGame = games[slot];

        selectedSlot = slot;

        // Postpones the next automatic refresh so it does not clear the list right after a
        // selection.
        tick = refreshDelay;

        if (!keepPlayers)
        {
            foreach (Player player in selectedPbemGame.players)
            {
                player.SetBatch();
            }

            foreach (Player player in selectedPbemGame.players)
            {
                try
                {
                    // The custom data "avatar" is requested with "0" as the default value. A parse
                    // or network failure is logged, and that player keeps the avatar id it already
                    // had.
                    string parse = PBEMFunctions.GetCustomData(player.name, "avatar", "0");
                    if (count != selectCounter) return; // another instance has started, wait for that on instead.

                    player.avatarId = int.Parse(parse);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }

            updateAvatars = true;
        }
    }

    /// <summary>
    /// Looks at active players who are neither the local login nor the current player. If all of
    /// them share one team id other than -1, or there are none, the kick dialog is used; otherwise
    /// the claim dialog. For example, teams 2 and 2 give kick, while teams 2 and 3, or any -1, give
    /// claim.
    /// </summary>
    void KickPlayer()
    {
        bool allSameTeam = true;

        int teamId = -1;
        foreach(var player in selectedPbemGame.players)
        {
            if (player.active && player.name != App.online.login && player.name != selectedPbemGame.currentPlayer)
            {
                if (player.PbemTeamId == -1)
                {
                    allSameTeam = false;
                    break;
                }

                if (teamId == -1)
                {
                    teamId = player.PbemTeamId;
                }
                else
                {
                    if (teamId != player.PbemTeamId)
                    {
                        allSameTeam = false;
                        break;
                    }
                }
            }
        }

        // The game is captured now, so confirming the dialog later kicks from this game even if
        // the selection has changed.
        PbemGame kickedGame = selectedPbemGame;
        if (allSameTeam)
        {
            GeneralUI.popupDialog.Show("kick_player_title", "kick_player_text", string.Empty, () =>
            {
                new Thread(() => { PBEMFunctions.KickPlayer(kickedGame); }).Start();
            });
        }
        else
        {
            GeneralUI.popupDialog.Show("claim_game_title", "claim_game_text", string.Empty, () =>
            {
                new Thread(() => { PBEMFunctions.KickPlayer(kickedGame); }).Start();
            });
        }
    }
    
    /// <summary>
    /// Row icons indexed by state; OnGUI reads indices up to 8, so entries must exist for every
    /// index used.
    /// </summary>
    public List<Texture2D> gameIcons = new List<Texture2D>();
    
    /// <summary>
    /// Runs on the refresh thread. Official scenarios are looked up under the content folder and
    /// others under the documents folder; if the scenario folder exists, text_&lt;language&gt;.txt
    /// is loaded and its "scenario_name" is returned. Otherwise the raw game name is kept.
    /// </summary>
    private string FindLocalisedScenarioName(string gameName, bool official)
    {
        string path;
        if (!official)
            path = App.docsFolder + "Scenarios/";
        else
            path = App.contentFolder + "Scenarios/";

        if (Directory.Exists(path + gameName))
        {
            TextObject scenarioText = new TextObject();
            scenarioText.LoadText(path + gameName + "/text_" + App.language + ".txt");
            return scenarioText.Get("scenario_name");
        }
        return gameName;
    }
}
