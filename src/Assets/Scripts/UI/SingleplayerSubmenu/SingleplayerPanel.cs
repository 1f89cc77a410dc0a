/*
 * Draws a centred single-player menu window with three tabs and a close button, and swaps which
 * sub-panel (campaign, scenario, load files or skirmish) is shown and drawn. Start computes the
 * window position once, passes it to every sub-panel and deactivates the object. Show and Hide
 * then switch the `visible` flag, the current sub-panel and the GameObject together, and OnGUI
 * draws only while visible. Tab clicks call Hide and then Show on the panel reached through
 * GeneralUI.menuUI, so settings are saved on every tab switch.
 */
using UnityEngine;

public class SingleplayerPanel : MonoBehaviour
{
  public enum modes
  { campaign, scenario, skirmish, files }

  public bool visible = false;
  public Texture2D background;
  public GUIStyle tabTitle;
  public modes mode = modes.campaign;
  public ScenarioPanel scenarioPanel;
  public CampaignPanel campaignPanel;
  public LoadPanel loadPanel;
  public SkirmishPanel skirmishPanel;

  int posX = 100, posY = 100;
  GUIButton campaignButton, scenarioButton, loadGameButton, closeButton;

  void Start()
  {
    // Centres horizontally; for example, a 1920-pixel screen and a 1024-pixel background give posX
    // = 448.
    posX = (Screen.width - background.width) / 2;

    // On screens at least 1024 pixels tall, 120 is subtracted before halving, which lifts the
    // window 60 pixels above true centre.
    if (Screen.height >= 1024)
    {
      posY = (Screen.height - background.height - 120) / 2;
    }
    else
    {
      posY = (Screen.height - background.height) / 2;
    }

    scenarioPanel.SetPosition(posX, posY);
    campaignPanel.SetPosition(posX, posY);
    loadPanel.SetPosition(posX, posY);
    skirmishPanel.SetPosition(posX, posY);
    // The files list sits inside the load panel, offset by 8 and 81 pixels from the window corner.
    loadPanel.filesPanel.SetPosition(posX + 8, posY + 81);

    // Starting inactive keeps OnGUI from running until Show is called.
    gameObject.SetActive(false);

    campaignButton = new GUIButton("news", new GUIButtonSimpleAction(OnCampaignButton), tabTitle, int.MaxValue);
    scenarioButton = new GUIButton("newContent", new GUIButtonSimpleAction(OnScenarioButton), tabTitle, int.MaxValue);
    loadGameButton = new GUIButton("singleplayer", new GUIButtonSimpleAction(OnLoadGameButton), tabTitle, int.MaxValue);

    closeButton = new GUIButton("close", new GUIButtonSimpleAction(OnCloseButton), GeneralUI.instance.mainButton, 1); 
  }

  public void Show()
  {
    campaignButton.SetNeighbors(null, scenarioButton, null, closeButton);
    scenarioButton.SetNeighbors(campaignButton, loadGameButton, null, closeButton);
    loadGameButton.SetNeighbors(scenarioButton, null, null, closeButton);
    closeButton.SetNeighbors(null, null, campaignButton, null);

    Show(mode);
  }

  public void Show(modes newMode)
  {
    // The panel for the old mode is hidden before switching, so only one sub-panel is ever shown.
    if (mode == modes.campaign)
      campaignPanel.Hide();
    else if (mode == modes.scenario)
      scenarioPanel.Hide();
    else if (mode == modes.files)
      loadPanel.Hide();
    else if (mode == modes.skirmish)
      skirmishPanel.Hide();   

    mode = newMode;

    visible = true;

    if (mode == modes.campaign)
      campaignPanel.Show();
    else if (mode == modes.scenario)
      scenarioPanel.Show();
    else if (mode == modes.files)
      loadPanel.Show();
    else if (mode == modes.skirmish)
      skirmishPanel.Show();

    gameObject.SetActive(true);
  }

  public void Hide()
  {
    visible = false;
    // Saving happens on every Hide, including the Hide that each tab button calls before showing
    // the new tab.
    Settings.Save();

    if (mode == modes.campaign)
      campaignPanel.Hide();
    else if (mode == modes.scenario)
      scenarioPanel.Hide();
    else if (mode == modes.files)
      loadPanel.Hide();
    else if (mode == modes.skirmish)
      skirmishPanel.Hide();

    gameObject.SetActive(false);
  }

  public void Toggle()
  {
    if (visible)
      Hide();
    else
      Show();
  }

  #region GUI

  void OnGUI()
  {
    if (visible)
    {
      GUI.depth = 1;

      GUI.DrawTexture(new Rect(posX, posY, background.width, background.height), background, ScaleMode.ScaleAndCrop, true, 0f);
      DisplayTabs();

      if (mode == modes.campaign)
        campaignPanel.Display();
      else if (mode == modes.scenario)
        scenarioPanel.Display();
      else if (mode == modes.files)
        loadPanel.Display();
      else if (mode == modes.skirmish)
        skirmishPanel.Display();

      if (GUI.Button(new Rect(posX + 20, posY + 694, 228, 40), Localisation.GetLocalText("close"), closeButton.GetCurrentStyle))
        OnCloseButton();

      // Passes on the tooltip of whichever control drawn above is under the mouse.
      Tooltip.Set(GUI.tooltip);

      // An invisible button the size of the window is drawn last, so it takes clicks that land on
      // no other control in the window.
      GUI.Button(new Rect(posX, posY, background.width, background.height), GeneralUI.emptyString, GeneralUI.instance.emptyStyle);
    }
  }

  void DisplayTabs()
  {
    // Only three tabs exist, and skirmish (enum value 2) has none, so files (value 3) maps to tab
    // index 2.
    if (mode == modes.files)
      GeneralUI.DisplayTabs(posX, posY, 3, (int)mode - 1);
    else
      GeneralUI.DisplayTabs(posX, posY, 3, (int)mode);

    if (GUI.Button(new Rect(posX + 19, posY + 23, 200, 40), Localisation.GetLocalText("campaigns"), campaignButton.GetCurrentStyle))
      OnCampaignButton();

    if (GUI.Button(new Rect(posX + 405, posY + 23, 200, 40), Localisation.GetLocalText("scenarios"), scenarioButton.GetCurrentStyle))
      OnScenarioButton();

    if (GUI.Button(new Rect(posX + 791, posY + 23, 200, 40), Localisation.GetLocalText("loadgame"), loadGameButton.GetCurrentStyle))
      OnLoadGameButton();
  }

  void OnCampaignButton()
  {
    Hide();
    GeneralUI.menuUI.singleplayerPanel.Show(modes.campaign);
    SoundPlayer.Play(SoundPlayer.enums.tab);
  }

  void OnScenarioButton()
  {
    Hide();
    GeneralUI.menuUI.singleplayerPanel.Show(modes.scenario);
    SoundPlayer.Play(SoundPlayer.enums.tab);
  }

  void OnLoadGameButton()
  {
    Hide();
    GeneralUI.menuUI.singleplayerPanel.Show(modes.files);
    SoundPlayer.Play(SoundPlayer.enums.tab);
  }

  void OnCloseButton()
  {
    Hide();
    SoundPlayer.Play(SoundPlayer.enums.buttonMain);
  }

  #endregion
}
