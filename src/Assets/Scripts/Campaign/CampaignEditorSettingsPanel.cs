/*
 * Shows the campaign editor's settings window as an immediate-mode GUI overlay with five tabs, and
 * while it is visible it keeps cursor controls switched off. Start centres the window, reads the
 * current campaign and definition from App.game, and initialises the sub-panels. OnGUI then draws
 * the background, the tab strip and the active tab's panel or panels, followed by the tab and
 * close buttons. Hiding the window, switching tabs and right-clicking all reset mode to normal.
 */
using UnityEngine;

public class CampaignEditorSettingsPanel : MonoBehaviour
{
    /// <summary>
    /// The numeric order matters because OnGUI casts tab to int and passes it to DisplayTabs as the
    /// highlighted index, with alliances as 0 and specialisations as 4.
    /// </summary>
    private enum tabs
    {
        alliances,
        branches,
        variables,
        cores,
        specialisations
    }
     
    /// <summary>
    /// Any mode other than normal is cleared by Hide, by SwitchTab and by a right click in Update.
    /// </summary>
    public enum modes
    {
        normal,
        setVariablePosition
    }

    private int posX; //Centred
    private int posY; //Positioned from top

    private tabs tab;
    public modes mode;
    public bool visible;

    public Texture2D background;
    public Texture2D tabImages;
    public Texture2D highlight;

    public GUIStyle titleStyle;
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

    int scrollfactions;

    public Campaign campaign;
    public CampaignDefinition definition;
    public ColourPickerPanel colourPicker;
    public CampaignEditorAlliancesPanel alliancesPanel;
    public CampaignEditorBranchesPanel branchesPanel;
    public CampaignEditorVariablesPanel variablesPanel;
    public CampaignEditorCoresPanel coresPanel;
    public CampaignEditorSpecialisationsPanel specialisationsPanel;
    public CampaignEditorUnitsPanel unitsPanel;

    Core selectedCore = null;
    bool allianceChanged = false;

    void Start()
    {
        // Worked example: with a 1920 px screen and a 1024 px background, posX is (1920 - 1024) /
        // 2 = 448.
        posX = (Screen.width - background.width) / 2;

	    // On tall screens an extra 120 px is taken off before halving, which lifts the window 60
	    // px above true centre; for example, a height of 1080 and a background of 760 give 100
	    // instead of 160.
	    if (Screen.height >= 1024)
	    {
            posY = (Screen.height - background.height - 120) / 2;
	    }
	    else
	    {
            posY = (Screen.height - background.height) / 2;
	    }

        // App.game.campaign must already be set when this component starts.
        campaign = App.game.campaign;
        definition = App.game.campaign.definition;

        // Each sub-panel is initialised here once, before OnGUI makes any Display call.
        alliancesPanel.Init();
        branchesPanel.Init();
	    variablesPanel.Init();
	    coresPanel.Init();
        unitsPanel.Init();
        specialisationsPanel.Init();
    }

    public void Show()
    {
        visible = true;
    }

    public void Hide()
    {
        mode = modes.normal;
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

    void Update()
    {
		if (visible)
		{
			// This is set again every frame while the window is visible, and nothing in this class
			// sets it back to true on Hide.
			CursorActions.controlsActive = false;	// Block mouse actions
			
			// A right click cancels a pending mode, such as placing a variable's position.
			if (Input.GetMouseButtonDown(1))
			{
				mode = modes.normal;
			}
		}
    }

    void OnGUI()
    {
        if (visible)
        {
            // A lower depth draws this GUI above GUI drawn at higher depths.
            GUI.depth = -5;
            GUI.DrawTexture(new Rect(posX, posY, background.width, background.height), background, ScaleMode.ScaleAndCrop, true);

            // The 5 is the number of tabs.
            GeneralUI.DisplayTabs(posX, posY, 5, (int)tab);

            // Only the active tab's content is drawn; the cores tab draws two panels, with the
            // units panel 550 px below the cores panel.
            switch (tab)
		    {
			    case tabs.branches:        branchesPanel.Display(posX, posY);     break;
                case tabs.variables:       variablesPanel.Display(posX, posY);    break;
                case tabs.cores:
                    coresPanel.Display(posX, posY);
                    unitsPanel.Display(posX, posY + 550);
                    break;
                case tabs.alliances:        alliancesPanel.Display(posX, posY); break;
                case tabs.specialisations:
                    specialisationsPanel.Display(posX, posY);
                    break;
		    }

		    // Main buttons
   
            if (GUI.Button(new Rect(posX +  19, posY +  23, 162, 40), Localisation.GetLocalText("editor_alliances"),       GeneralUI.instance.tabStyle))
            {
                // Every tab button goes through SwitchTab, so the mode is reset before the new tab
                // appears.
                SwitchTab(tabs.alliances);
                SoundPlayer.Play(SoundPlayer.enums.tab);
            }

            if (GUI.Button(new Rect(posX + 221, posY +  23, 162, 40), Localisation.GetLocalText("editor_branches"),       GeneralUI.instance.tabStyle))
            {
                SwitchTab(tabs.branches);
                SoundPlayer.Play(SoundPlayer.enums.tab);
            }

            if (GUI.Button(new Rect(posX + 424, posY +  23, 162, 40), Localisation.GetLocalText("editor_variables"),       GeneralUI.instance.tabStyle))
            {
                SwitchTab(tabs.variables);
                SoundPlayer.Play(SoundPlayer.enums.tab);
            }

            if (GUI.Button(new Rect(posX + 626, posY +  23, 162, 40), Localisation.GetLocalText("editor_cores_and_units"), GeneralUI.instance.tabStyle))
            {
                SwitchTab(tabs.cores);
                SoundPlayer.Play(SoundPlayer.enums.tab);
            }

            if (GUI.Button(new Rect(posX + 829, posY + 23, 162, 40), Localisation.GetLocalText("editor_specialisations"), GeneralUI.instance.tabStyle))
            {
                SwitchTab(tabs.specialisations);
                SoundPlayer.Play(SoundPlayer.enums.tab);
            }

            // Closing goes through Hide, which also resets the mode.
            if (GUI.Button(new Rect(posX +  20, posY + 694, 228, 40), Localisation.GetLocalText("close"),                   GeneralUI.instance.mainButton))   Hide();

		    // This runs last so GUI.tooltip already holds any tooltip from the controls drawn
		    // earlier in this pass.
		    Tooltip.Set(GUI.tooltip);
	    }
    }

    void SwitchTab(tabs newTab)
    {
         // Resetting the mode keeps a pending action from carrying over into another tab.
         mode = modes.normal;
         tab = newTab;
    }
}
