/*
 * Builds and draws the game's main menu with Unity's immediate-mode GUI. Start decides which of
 * the six bottom-row buttons are enabled for the platform and active mod, scales fonts to the
 * screen height, builds the version label and language flag styles, starts the news and content
 * checks, and runs any pending doAfterLoad callback. OnGUI then measures the localized labels on
 * every GUI pass and spreads the enabled buttons evenly across the bottom, alongside the news and
 * content buttons, language flags, version text and credits link. Each button handler calls
 * CloseAllPanels before opening its own panel, and Update animates the content glow and shows any
 * restart prompt requested through AskRestart.
 */
using System;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using Application = UnityEngine.Application;
using Screen = UnityEngine.Screen;


/// <summary>
/// Controls main menu in-game.
/// </summary>
public class MainMenu : MonoBehaviour
{
  /// <summary>
  /// Shared by the bottom-row buttons and labels; Start overwrites its font size and content offset
  /// so they scale with the screen height.
  /// </summary>
  public GUIStyle mainStyle;
  /// <summary>
  /// One style per language, indexed by the language key, with the plain flag as the normal
  /// background and the highlighted flag as the hover background.
  /// </summary>
  private GUIStyle[] langFlagStyle;
  public Texture2D iconCustom;
  public Texture2D iconOfficial;
  public Texture2D glow;
  /// <summary>
  /// Runs between 0 and 1 under Update and is used as the alpha of the glow drawn behind the
  /// content button.
  /// </summary>
  private float glowAlpha = 0f;
  private bool glowFadeIn;
  /// <summary>
  /// Number of enabled bottom-row buttons, counted once in Start; OnGUI divides the free width into
  /// this count plus one gaps.
  /// </summary>
  private int mainButtonsCount;
  /// <summary>
  /// Measured label sizes; only the x component, the width, is used, and it is measured again on
  /// every GUI pass because the language can change.
  /// </summary>
  private Vector2 [ ] mainButtonsWidth;
  private string [ ] mainButtonsText;
  /// <summary>
  /// Parallel to mainButtonsText, so each index names the same button in both arrays.
  /// </summary>
  private bool [ ] mainButtonsDisabled;
  private int buttonWidthTotal;
  private int mainButtonHeight;
  /// <summary>
  /// Set by AskRestart and cleared by the next Update, so the restart popup is shown once per
  /// request.
  /// </summary>
  private bool askRestart;

  public delegate void DoAfterLoad();

  public GUIStyle legalFont;
  public GUIStyle newsEnvelope;
  public GUIStyle dlcCrate;
  /// <summary>
  /// Static so it outlives scene loads; Start invokes it once and then clears it.
  /// </summary>
  public static DoAfterLoad doAfterLoad;

  private string versionText = GeneralUI.emptyString;

  public OnlineNews onlineNews;
  public DownloadContentPanel dlcPanel;
  public SingleplayerPanel singleplayerPanel;
  public CreditsPanel creditsPanel;
  public HotseatPanel hotseatPanel;
  public MultiplayerPanel multiplayerPanel;
  public EditorsPanel editorsPanel;
  public PbemPanel pbemPanel;
  public TCPPanel tcpPanel;

  public void Prepare()
  {
  }

  private void Awake()
  {
    // Frees assets no longer referenced after the previous scene was left.
    Resources.UnloadUnusedAssets();

    GeneralUI.SetCurrentUI(this);
  }

  bool enter;
  GUIButton singleplayerButton;
  GUIButton multiplayerButton;
  GUIButton optionButton;
  GUIButton editorButton;
  GUIButton exitButton;
  GUIButton newsButton;
  GUIButton newContentButton;
  /// <summary>
  /// Guards InitButtons so the GUIButton objects are built once; OnGUI checks it too, so the
  /// buttons exist whichever of Start or OnGUI runs first.
  /// </summary>
  bool buttonsInited = false;

  /// <summary>
  /// Called when main menu starts.
  /// </summary>
  private void Start()
  {
    App.mode = App.modes.menu;
    MousePointer.Init();
    gameObject.AddComponent<ScreenFade>();

    // Fixed order that OnGUI relies on: 0 singleplayer, 1 multiplayer, 2 options, 3 editor, 4
    // exit, 5 shop.
    mainButtonsText = new string[] { "singleplayer_main", "multiplayer_main", "options_main", "editor_main", "exit_main", "torletro_shop" };
    mainButtonsDisabled = new bool[mainButtonsText.Length];
    mainButtonsWidth = new Vector2[mainButtonsText.Length];
    // On iPhone and Android the editor and exit buttons are hidden.
    if (Application.platform ==  RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
    {
      mainButtonsDisabled[ 3 ] = true;
      mainButtonsDisabled[ 4 ] = true;
    }
    // The shop button is shown only on iPhone.
    if (Application.platform != RuntimePlatform.IPhonePlayer)
    {
      mainButtonsDisabled [ 5 ] = true;
    }
    if (App.mod != null && App.mod.disableMultiplayer)
    {
      mainButtonsDisabled [ 1 ] = true;
    }

    // Example: on a desktop build with no mod the flags are five false and one true, so the count
    // is 5.
    foreach (var button in mainButtonsDisabled)
    {
      if (!button)
      {
        mainButtonsCount++;
      }
    }
    // Multiplying before dividing keeps integer precision; at a height of 1080, 30 * 1080 / 768
    // gives 42.
    mainButtonHeight = 30 * Screen.height / 768;
    mainStyle.fontSize = 30 * Screen.height / 768;
    mainStyle.contentOffset = new Vector2(0, 5 * Screen.height / 768);
    versionText = App.appName + " (" + Localisation.GetLocalText("version") + " " + App.version + App.subVersion + ")";
    
    if (App.mod != null)
    {
      versionText += " + Mod (" + App.mod.name + ")";
    }

    if (App.bitBuild == App.bits.bit32)
    {
      versionText += " [32 bit]";
    }
    else if (App.bitBuild == App.bits.bit64)
    {
      versionText += " [64 bit]";
    }
    if (App.IsSteamBuild)
    {
      versionText += " [Steam]";
    }
    else if (App.IsGogBuild)
    {
      versionText += " [GoG]";
    }

    // Indexing by lang.Key needs the keys to run from 0 to Count - 1, or the array access throws.
    langFlagStyle = new GUIStyle[App.languages.Count];
    foreach (var lang in App.languages)
    {
      langFlagStyle[lang.Key] = new GUIStyle();
      langFlagStyle [ lang.Key ].normal.background = Memory.LoadUITexture("Graphics/UI/Languages/" + lang.Value + ".png");
      langFlagStyle[lang.Key].hover.background = Memory.LoadUITexture("Graphics/UI/Languages/" + lang.Value + "_sel.png");
    }

    singleplayerPanel.scenarioPanel.UpdateScenarios();
    if (Settings.autoNews)
    {
      onlineNews.GetNews(true);
    }
    // START: check for DLCs in a separate thread
    Thread t = new Thread(() => 
      {
        dlcPanel.CheckContent(false);
      });
    t.Start();

    // END: DLC
    if (doAfterLoad != null)
    {
      // Cleared right after the call so the callback runs only once.
      doAfterLoad();
      doAfterLoad = null;
    }

    // Shown only in the Windows editor, and the flag is reset first so the notice appears once.
    if (Application.platform == RuntimePlatform.WindowsEditor && App.docsFolderRenamed)
    {
      App.docsFolderRenamed = false;
      GeneralUI.popupDialog.Show("docs_renamed_title", "docs_renamed_text", "icon_confirm_overwrite");
    }
    GeneralUI.CloseLoading();

    InitButtons();
  }

  private void InitButtons()
  {
    if (!buttonsInited)
    {
      // Links the five buttons into a chain in list order, each pointing to the one before and
      // after it; the ends get null.
      singleplayerButton = new GUIButton("singleplayer", new GUIButtonSimpleAction(OnSinglePlayerButton), mainStyle, 100);
      multiplayerButton = new GUIButton("multiplayer", new GUIButtonSimpleAction(OnMultiplayerButton), mainStyle);
      optionButton = new GUIButton("options", new GUIButtonSimpleAction(OnOptionsButton), mainStyle);
      editorButton = new GUIButton("editor", new GUIButtonSimpleAction(OnEditorButton), mainStyle);
      exitButton = new GUIButton("exit", new GUIButtonSimpleAction(OnExitButton), mainStyle);

      singleplayerButton.SetNeighbors(null, multiplayerButton, null, null);
      multiplayerButton.SetNeighbors(singleplayerButton, optionButton, null, null);
      optionButton.SetNeighbors(multiplayerButton, editorButton, null, null);
      editorButton.SetNeighbors(optionButton, exitButton, null, null);
      exitButton.SetNeighbors(editorButton, null, null, null);
      buttonsInited = true;
    }
  }

  #region updating

  /// <summary>
  /// Called during every frame.
  /// </summary>
  void Update()
  {
    // Ramps up and down by elapsed seconds, so each direction takes about one second and the glow
    // pulses continuously.
    if (glowFadeIn)
    {
      glowAlpha += Time.deltaTime;
      if (glowAlpha >= 1f)
      {
        glowAlpha = 1f;
        glowFadeIn = false;
      }
    }
    else
    {
      glowAlpha -= Time.deltaTime;
      if (glowAlpha <= 0f)
      {
        glowAlpha = 0f;
        glowFadeIn = true;
      }
    }
    // The flag is cleared before showing the popup; confirming it restarts the application.
    if (askRestart)
    {
      askRestart = false;
      GeneralUI.popupDialog.Show("restart_required_title", "restart_required_text", GeneralUI.emptyString, () => 
      {
        App.Restart();
      }, 1);
    }
  }
  #endregion

  /// <summary>
  /// Draws the main menu GUI.
  /// </summary>
  private void OnGUI()
  {
    if (!buttonsInited)
    {
      InitButtons();
    }
    // Controls with a higher depth draw behind those with a lower one, keeping this menu beneath
    // panels drawn with a smaller depth.
    GUI.depth = 100;

    // Only enabled buttons add to the total, which sets the gap size below.
    buttonWidthTotal = 0;
    for (int i = 0; i < mainButtonsText.Length; i++)
    {
      var buttonText = Localisation.GetLocalText(mainButtonsText[i]);
      mainButtonsWidth[i] = mainStyle.CalcSize(new GUIContent(buttonText));

      if (!mainButtonsDisabled[i])
      {
        buttonWidthTotal += (int)mainButtonsWidth[i][0];
      }
    }

    // Like every button here, a click is ignored while the play-by-email connecting panel is
    // visible.
    if (GUI.Button(new Rect(10 + 20 * Screen.height / 768, 10 + 20 * Screen.height / 768, 128, 89), new GUIContent(GeneralUI.emptyString, Localisation.GetLocalText("tooltip_online_news")), newsEnvelope) && !pbemPanel.connectingPanel.visible)
    {
      OnNewsButton();
    }

    // The pulsing glow appears only while the content panel reports new content.
    if (dlcPanel.newContent)
    {
      GUI.color = new Color(1f, 1f, 1f, glowAlpha);
      GUI.DrawTexture(new Rect(Screen.width - (153 + 20 * Screen.height / 768), -5 + 20 * Screen.height / 768, 158, 119), glow);
      GUI.color = Color.white;
    }
    if (GUI.Button(new Rect(Screen.width - (138 + 20 * Screen.height / 768), 10 + 20 * Screen.height / 768, 128, 89), new GUIContent(GeneralUI.emptyString, Localisation.GetLocalText("tooltip_download_content")), dlcCrate) && !pbemPanel.connectingPanel.visible)
    {
      OnNewContentButton();
    }

    if (App.developer)
    {
      GUI.Label(new Rect(Screen.width / 2 - 100, Screen.height / 2 - 30, 200, 30), "DEVELOPER VERSION", mainStyle);
      GUI.Label(new Rect(Screen.width / 2 - 100, Screen.height / 2 + 30, 200, 30), "Expires: " + App.expireDate.Date.ToString("dd/MM/yyyy"), mainStyle);
    }
    else if (App.beta)
    {
      GUI.Label(new Rect(Screen.width / 2 - 100, Screen.height / 2 - 30, 200, 30), "BETA VERSION", mainStyle);
      GUI.Label(new Rect(Screen.width / 2 - 100, Screen.height / 2 + 30, 200, 30), "Expires: " + App.expireDate.Date.ToString("dd/MM/yyyy"), mainStyle);
    }
    if (SerialHandler.windowsTest)
    {
      GUI.Label(new Rect(Screen.width / 2 - 100, Screen.height / 2 - 30 + 30, 200, 30), "WINDOWS TEST", mainStyle);
    }
    if (SerialHandler.macTest)
    {
      GUI.Label(new Rect(Screen.width / 2 - 100, Screen.height / 2 - 30 - 30, 200, 30), "MAC TEST", mainStyle);
    }

    // Example: a 1920-wide screen with 1000 pixels of enabled labels and 5 buttons gives (1920 -
    // 1000) / 6 = 153, so the first button starts at x 153 and each next one at the previous x
    // plus its width plus 153.
    int padding = (Screen.width - buttonWidthTotal) / (mainButtonsCount + 1);
    int xPos = padding;
    // Centers the row vertically on 682/768 of the screen height.
    int yPos = 682 * Screen.height / 768 - (mainButtonHeight / 2);

    if (GUI.Button(new Rect(xPos, yPos, mainButtonsWidth[0][0], mainButtonHeight),
      Localisation.GetLocalText(mainButtonsText[0]), singleplayerButton.GetCurrentStyle) && !pbemPanel.connectingPanel.visible)
    {
      OnSinglePlayerButton();
    }

    if (!mainButtonsDisabled[1])
    {
      xPos += padding + (int)mainButtonsWidth[0][0];
      if (GUI.Button(new Rect(xPos, yPos, mainButtonsWidth[1][0], mainButtonHeight),
        Localisation.GetLocalText(mainButtonsText[1]), multiplayerButton.GetCurrentStyle) && !pbemPanel.connectingPanel.visible)
      {
        OnMultiplayerButton();
      }
    }

    xPos += padding + (int)mainButtonsWidth[1][0];
    if (GUI.Button(new Rect(xPos, yPos, mainButtonsWidth[2][0], mainButtonHeight),
      Localisation.GetLocalText(mainButtonsText[2]), optionButton.GetCurrentStyle) && !pbemPanel.connectingPanel.visible)
    {
      OnOptionsButton();
    }

    if (!mainButtonsDisabled[3])
    {
      xPos += padding + (int)mainButtonsWidth[2][0];
      if (GUI.Button(new Rect(xPos, yPos, mainButtonsWidth[3][0], mainButtonHeight),
        Localisation.GetLocalText(mainButtonsText[3]), editorButton.GetCurrentStyle) && !pbemPanel.connectingPanel.visible)
      {
        OnEditorButton();
      }
    }

    if (!mainButtonsDisabled[4])
    {
      xPos += padding + (int)mainButtonsWidth[3][0];
      if (GUI.Button(new Rect(xPos, yPos, mainButtonsWidth[4][0], mainButtonHeight),
        Localisation.GetLocalText(mainButtonsText[4]), exitButton.GetCurrentStyle) && !pbemPanel.connectingPanel.visible)
      {
        OnExitButton();
      }
    }

    if (!mainButtonsDisabled[5])
    {
      xPos += padding + (int)mainButtonsWidth[2][0];
      if (GUI.Button(new Rect(xPos, yPos, mainButtonsWidth[5][0], mainButtonHeight),
        Localisation.GetLocalText(mainButtonsText[5]), mainStyle) && !pbemPanel.connectingPanel.visible)
      {
          // Opens the store page through Application.OpenURL, then plays the button sound.
          Application.OpenURL("itms-apps://itunes.com/apps/torletro");
          SoundPlayer.Play(SoundPlayer.enums.buttonMain);
      }
    }


    // Flags are 26 wide and 40 apart, so the row is (n - 1) * 40 + 26 wide and is centered; with 3
    // languages it is 106 wide and starts 53 left of center.
    if (App.languages.Count > 1)
    {
      xPos = Screen.width / 2 - ((App.languages.Count - 1) * 40 + 26) / 2;
      for (byte i = 0; i < App.languages.Count; i++)
      {
        // The current language is drawn with its highlighted flag and cannot be clicked.
        if (App.language != App.languages[i])
        {
          if (GUI.Button(new Rect(xPos + 40 * i, Screen.height - 60, 26, 20), new GUIContent(GeneralUI.emptyString, "language_tooltip_" + App.languages[i]), langFlagStyle[i]) && !pbemPanel.connectingPanel.visible)
          {
            SoundPlayer.Play(1);
            // Open panels are closed before the language changes, then the new texts are loaded
            // and the choice is saved.
            CloseAllPanels();
            App.language = App.languages[i];
            Localisation.LoadLanguage(App.language);
            Settings.Save();
          }
        }
        else
        {
          GUI.DrawTexture(new Rect(xPos + 40 * i, Screen.height - 60, 26, 20), langFlagStyle[i].hover.background, ScaleMode.ScaleToFit);
        }
      }
    }

    GUI.Label(new Rect(Screen.width / 2 - 100, Screen.height - 30, 200, 30), versionText, legalFont);

    if (GUI.Button(new Rect(Screen.width / 2 - 200, Screen.height - 15, 400, 30), Localisation.GetLocalText("view_credits"), legalFont) && !pbemPanel.connectingPanel.visible)
    {
      SoundPlayer.Play(SoundPlayer.enums.buttonMain);
      CloseAllPanels();
      creditsPanel.Show();
    }

    // Passes the tooltip of the hovered control to Tooltip for display.
    Tooltip.Set(GUI.tooltip);
  }

  /// <summary>
  /// Called when the online news button is pressed.
  /// </summary>
  private void OnNewsButton()
  {
    SoundPlayer.Play(SoundPlayer.enums.eventClose);
    CloseAllPanels();
    
    // Skips starting a second fetch while one is still connecting; otherwise the fetch runs on a
    // new thread.
    if (!onlineNews.connecting)
    {
      Thread t = new Thread(onlineNews.GetNews);
      t.Start();
    }
  }

  private void OnNewContentButton()
  {
    SoundPlayer.Play(SoundPlayer.enums.eventClose);
    CloseAllPanels();
    // Runs the content check on a new thread, passing true where the startup check in Start passes
    // false.
    Thread t = new Thread(() => 
      {
        dlcPanel.CheckContent(true);
      });
      t.Start();
  }

  /// <summary>
  /// Called when Singleplayer button is pressed.
  /// </summary>
  private void OnSinglePlayerButton()
  {
    CloseAllPanels();
    // CloseAllPanels hides the singleplayer panel first, so this toggle opens it.
    singleplayerPanel.Toggle();
    LoadAsset.LoadTexture(App.contentFolder + "Graphics/Flags/capPointFlag_italy.png");
    SoundPlayer.Play(SoundPlayer.enums.buttonMain);
  }

  /// <summary>
  /// Called when Multiplayer button is pressed.
  /// </summary>
  private void OnMultiplayerButton()
  {
    CloseAllPanels();
    if (multiplayerPanel.visible)
    {
      multiplayerPanel.Hide();
    }
    else
    {
      multiplayerPanel.Show();
    }
    SoundPlayer.Play(SoundPlayer.enums.buttonMain);
  }

  /// <summary>
  /// Called when Options button is pressed; toggles the options panel.
  /// </summary>
  private void OnOptionsButton()
  {
    CloseAllPanels();
    if (GeneralUI.optionsPanel.visible)
    {
      GeneralUI.optionsPanel.Hide();
    }
    else
    {
      GeneralUI.optionsPanel.Show();
    }
    SoundPlayer.Play(SoundPlayer.enums.buttonMain);
  }

  /// <summary>
  /// Called when Editor button is pressed.
  /// </summary>
  private void OnEditorButton()
  {
    CloseAllPanels();
    editorsPanel.Toggle();
    SoundPlayer.Play(SoundPlayer.enums.buttonMain);
  }

  /// <summary>
  /// Called when Exit button is pressed.
  /// </summary>
  private void OnExitButton()
  {
    CloseAllPanels();
    // The quit only happens if the player confirms the popup.
    GeneralUI.popupDialog.Show("quit_game", "quit_confirm", "icon_quit", () => { Application.Quit(); });
    SoundPlayer.Play(SoundPlayer.enums.buttonMain);
  }

  /// <summary>
  /// Closes all the panels in main menu.
  /// </summary>
  public void CloseAllPanels()
  {
    multiplayerPanel.Hide();

    hotseatPanel.Hide();
    hotseatPanel.gameSetupPanel.Hide();
    pbemPanel.gameSetupPanel.Hide();
    pbemPanel.initHandler.Hide();
    pbemPanel.Hide();

    GeneralUI.optionsPanel.Hide();
    creditsPanel.Hide();
    singleplayerPanel.Hide();
    dlcPanel.Hide();
    onlineNews.Hide();
    editorsPanel.Hide();
  }

  /// <summary>
  /// Lets other code request a restart; the popup is shown on the next Update instead of at the
  /// call.
  /// </summary>
  public void AskRestart()
  {
    askRestart = true;
  }
}
