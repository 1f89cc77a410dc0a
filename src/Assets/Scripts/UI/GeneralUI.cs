/*
 * Acts as the shared hub for Unity's immediate-mode GUI: Awake publishes the component as a static
 * instance, Start loads the shared icons, tab strips and flag-pole materials, and each OnGUI pass
 * updates double-click and mouse state before driving the scenario screen, tutorial popup, hotkeys
 * and tooltips. Static helpers wrap GUI.Button and GUI.Toggle to add hover and click sounds and an
 * optional depth gate. The SetCurrentUI overloads clear every screen reference, then record
 * exactly one screen and its GameObject, which InitLoading later hides behind a loading screen.
 * Hotkey holds a key with up to two modifiers, checks it by input polling or by GUI events, and
 * can write its shortcut text into a localised tooltip.
 */
using UnityEngine;
using System;
using System.Linq;

public class GeneralUI : MonoBehaviour
{

    public GameObject scrollBarDefaultObj;
    public GameObject scrollBarPaperObj;
    /// <summary>
    /// Filled in Start from the two inspector objects above, so they are null until this
    /// component's Start has run.
    /// </summary>
    public static ScrollBars scrollBarDefault;
    public static ScrollBars scrollBarPaper;

    public const int defaultScreenWidth = 1024;
    public const int defaultScreenHeight = 768;

    public const int mainButtonHeight = 30;

    /// <summary>
    /// Both members have the value 1, so they compare equal and convert to the same int.
    /// </summary>
    public enum texResolution { emblem = 1, capFlag = 1 }

    /// <summary>
    /// Start replaces both arrays with three entries, for strips of 3, 4 and 5 tabs; DisplayTabs
    /// indexes them with count-3.
    /// </summary>
    public Texture2D[] tabs;
    public Texture2D[] tabsOff;
    public GUIStyle tabStyle;

    public GUIStyle emptyStyle;
    public GUIStyle paperScrollBarThumb;
    public GUIStyle paperScrollBar;
    public GUIStyle textStyle;
    public GUIStyle textCenterStyle;
    public GUIStyle editStyle;
    public GUIStyle editCenterStyle;
    public GUIStyle editLargeStyle;
    public GUIStyle paperCheckBox;
    public GUIStyle paperRadioButton;
    public GUIStyle paperText;
    public GUIStyle paperTextBold;
    public GUIStyle paperTextMiddle;
    public GUIStyle paperEdit;
    public GUIStyle paperButtonPrev;
    public GUIStyle paperButtonNext;
    public GUIStyle metalButtonNext;
    public GUIStyle metalButtonPrev;
    public GUIStyle metalTextDefault;
    public GUIStyle metalCheckBox;
    public GUIStyle metalCheckBoxSmall;
    public GUIStyle chatTextStyle;
    public GUIStyle chatPlayerStyle;
    public Texture2D unitSkinIcon;

    /// <summary>
    /// Start fills both arrays with 23 icons in the same order as statTooltips, so one stat index
    /// selects the icon and its tooltip key.
    /// </summary>
    public Texture2D[] stats;
    public Texture2D[] statsSmall;
    public Texture2D emptyStat;
    public GUIStyle statStyle;

    public static Texture2D   supplyCategoryIcons;
    public static Texture2D   unitPlateTexture;
    public static Texture2D   unitPlateMask;
    /// <summary>
    /// Indices 7, 8 and 16 are empty strings and line up with the stat_empty images loaded into the
    /// icon arrays at those slots.
    /// </summary>
    public static string[]       statTooltips = new string[] {
      "vehicle_attack",
      "infantry_attack",
      "air_small_attack",
      "air_large_attack",
      "naval_small_attack",
      "naval_large_attack",
      "submarine_attack",
      string.Empty,
      string.Empty,
      "vehicle_defense",
      "infantry_defense",
      "naval_defense",
      "air_defense",
      "submarine_defense",
      "bombard_defense",
      "land_defense",
      string.Empty,
      "shock",
      "assault",
      "entrenchment",
      "efficiency",
      "mp",
      "range"
    };

    public Texture2D      colourBox;
    public Texture2D      mainButtonBackground;
    public GUIStyle       mainButton;
    public GUIStyle       panelButton;
    public GUIStyle       panelButtonActive;
    /// <summary>
    /// Start fills the slots from stars_1 to stars_10, so slot i holds the icon for i+1 stars.
    /// </summary>
    public static Texture2D[] xpIcons = new Texture2D[10];

    public static Color orange = new Color(0.996f,0.682f,0.239f);
    public static Color red = new Color(1f,0.211f,0f);
    public static Color green = new Color(0.686f,0.974f,0.215f);
    public static Color gold = new Color(1f,0.886f,0.427f);

    public static Texture2D   fundsIcon;
    public static Texture2D   specsIcon;
    public static Texture2D[] commandPointIcons;

    public static GeneralUI   instance;
    public static Material    flagPoleGold;
    public static Material    flagPoleSilver;
    public static Material    flagPoleDefault;

    /// <summary>
    /// Set only on mouse-down events, and it keeps its value through later events until the next
    /// mouse-down.
    /// </summary>
    public static bool        doubleClick;
    /// <summary>
    /// OnGUI copies nextDepth into depth at the end of each pass, so depth stays 0 until the first
    /// pass ends and the ButtonDepth helpers report no clicks before then.
    /// </summary>
    public static int         depth = 0;
    public static int         nextDepth = 20;

    public Hotkeys            hotkeys;
    public TutorialPopup      tutorialPopup;

    /// <summary>
    /// Cached from the current event in each OnGUI pass for code that runs outside the GUI event.
    /// </summary>
    public static float       mouseX;
    public static float       mouseY;

    /// <summary>
    /// Taken from the active screen's mainHeight by SetCurrentUI, or set to 0 for the main menu and
    /// campaign editor.
    /// </summary>
    public static int                 popupHeightOffset = 0;
    /// <summary>
    /// Set by InitLoading; while it is non-null, OnGUI skips the scenario GUI.
    /// </summary>
    public static LoadingScreen       loadingScreen;
    public static OptionsPanel        optionsPanel;
    public static PopupDialog         popupDialog;

    public static MainMenu            menuUI;
    public static CampaignUI          campaignUI;
    public static GameUI              gameUI;
    public static EditorUI            editorUI;
    public static CampaignEditorUI    campaignEditorUI;

    /// <summary>
    /// The GameObject of the screen last passed to SetCurrentUI; InitLoading deactivates it.
    /// ClearCurrentUI leaves it unchanged.
    /// </summary>
    private static GameObject   UIObject;

    /// <summary>
    /// GUI.skin can only be used inside OnGUI, so the skin settings are applied on the first GUI
    /// pass rather than in Start.
    /// </summary>
    private bool                doOnce = true;
    public static string        emptyString = string.Empty;
    public static string        commentSring = "//";

    /// <summary>
    /// The rect of the button under the mouse, so Button plays its hover sound once on entry
    /// instead of on every GUI event; rects are compared by value.
    /// </summary>
    public static Rect          lastButtonRect = new Rect(0,0,0,0);

    public static bool          legacyReplayNotification = false;
    

    /// <summary>
    /// instance is assigned first so that other scripts' Start and OnGUI code can reach the styles.
    /// GameObject.Find only returns active objects, so both panels must be active in the scene at
    /// this point.
    /// </summary>
    void Awake ()
    {
        instance        = this;
        optionsPanel    = GameObject.Find(   "OptionsPanel"   ).GetComponent<OptionsPanel>();
        popupDialog     = GameObject.Find(     "PopupDialog"    ).GetComponent<PopupDialog>();     
	}

	void Start()
	{
        scrollBarDefault = scrollBarDefaultObj.GetComponent<ScrollBars>();
        scrollBarPaper   = scrollBarPaperObj.GetComponent<ScrollBars>();

	    flagPoleGold     = (Material)Resources.Load("Materials/FlagPoleGold");
        flagPoleSilver   = (Material)Resources.Load("Materials/FlagPoleSilver");
        flagPoleDefault  = (Material)Resources.Load("Materials/FlagPoleDefault");

        supplyCategoryIcons = LoadAsset.ModLoadTexture("Graphics/UI/supplyCategoryIcons.tga", true, false, true, 1, true);
        unitPlateTexture    = LoadAsset.ModLoadTexture("Graphics/UI/unitPlate.tga", true, true, false, 1, false);
        unitPlateMask       = LoadAsset.ModLoadTexture("Graphics/UI/unitPlateMask.tga", true, true, false, 1, false);

        fundsIcon   = LoadAsset.ModLoadTexture("Graphics/UI/resource_funds.png", false, false, false, 0, false);
        specsIcon   = LoadAsset.ModLoadTexture("Graphics/UI/resource_specs.png", false, false, false, 0, false);

        // The array is sized by the number of unit categories, but only slots 0 to 2 are filled
        // here, so at least three categories are required.
        commandPointIcons      = new Texture2D[App.unitCategories.Count];
        commandPointIcons[0]   = LoadAsset.ModLoadTexture("Graphics/UI/resource_landsupply.png", false, false, false, 0, false);
        commandPointIcons[1]   = LoadAsset.ModLoadTexture("Graphics/UI/resource_navalsupply.png", false, false, false, 0, false);
        commandPointIcons[2]   = LoadAsset.ModLoadTexture("Graphics/UI/resource_airsupply.png", false, false, false, 0, false);

        tabs = new Texture2D[3];
        tabs[0]    = LoadAsset.ModLoadTexture("Graphics/UI/tabs_3.png",false,false);
        tabs[1]    = LoadAsset.ModLoadTexture("Graphics/UI/tabs_4.png",false,false);
        tabs[2]    = LoadAsset.ModLoadTexture("Graphics/UI/tabs_5.png",false,false);

        tabsOff = new Texture2D[3];
        tabsOff[0]    = LoadAsset.ModLoadTexture("Graphics/UI/tabs_3_off.png",false,false);
        tabsOff[1]    = LoadAsset.ModLoadTexture("Graphics/UI/tabs_4_off.png",false,false);
        tabsOff[2]    = LoadAsset.ModLoadTexture("Graphics/UI/tabs_4_off.png",false,false);

        // The slot order must match statTooltips; a new stat needs an entry at the same index in
        // both arrays and in statsSmall.
        stats = new Texture2D[23];
        stats[ 0] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/stat_vehicle_attack.png", false, false);
        stats[ 1] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/stat_infantry_attack.png", false, false);
        stats[ 2] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/stat_air_small_attack.png", false, false);
        stats[ 3] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/stat_air_large_attack.png", false, false);
        stats[ 4] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/stat_naval_small_attack.png", false, false);
        stats[ 5] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/stat_naval_large_attack.png", false, false);
        stats[ 6] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/stat_submarine_attack.png", false, false);
        stats[ 7] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/stat_empty.png",false,false);
        stats[ 8] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/stat_empty.png",false,false);
        stats[ 9] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/stat_vehicle_defense.png", false, false);
        stats[10] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/stat_infantry_defense.png", false, false);
        stats[11] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/stat_naval_defense.png", false, false);
        stats[12] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/stat_air_defense.png", false, false);
        stats[13] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/stat_submarine_defense.png", false, false);
        stats[14] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/stat_bombard_defense.png", false, false);
        stats[15] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/stat_infantry_defense.png", false, false);
        stats[16] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/stat_empty.png",false,false);
        stats[17] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/stat_shock.png", false, false);
        stats[18] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/stat_assault.png", false, false);
        stats[19] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/stat_entrenchment.png", false, false);
        stats[20] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/stat_efficiency.png", false, false);
        stats[21] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/stat_mp.png", false, false);
        stats[22] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/stat_range.png", false, false);

        statsSmall = new Texture2D[23];
        statsSmall[ 0] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/Small/stat_vehicle_attack.png", false, false);
        statsSmall[ 1] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/Small/stat_infantry_attack.png", false, false);
        statsSmall[ 2] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/Small/stat_air_small_attack.png", false, false);
        statsSmall[ 3] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/Small/stat_air_large_attack.png", false, false);
        statsSmall[ 4] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/Small/stat_naval_small_attack.png", false, false);
        statsSmall[ 5] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/Small/stat_naval_large_attack.png", false, false);
        statsSmall[ 6] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/Small/stat_submarine_attack.png", false, false);
        statsSmall[ 7] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/stat_empty.png",false,false);
        statsSmall[ 8] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/stat_empty.png",false,false);
        statsSmall[ 9] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/Small/stat_vehicle_defense.png", false, false);
        statsSmall[10] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/Small/stat_infantry_defense.png", false, false);
        statsSmall[11] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/Small/stat_naval_defense.png", false, false);
        statsSmall[12] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/Small/stat_air_defense.png", false, false);
        statsSmall[13] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/Small/stat_submarine_defense.png", false, false);
        statsSmall[14] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/Small/stat_bombard_defense.png", false, false);
        statsSmall[15] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/Small/stat_infantry_defense.png", false, false);
        statsSmall[16] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/stat_empty.png",false,false);
        statsSmall[17] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/Small/stat_shock.png", false, false);
        statsSmall[18] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/Small/stat_assault.png", false, false);
        statsSmall[19] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/Small/stat_entrenchment.png", false, false);
        statsSmall[20] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/Small/stat_efficiency.png", false, false);
        statsSmall[21] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/Small/stat_mp.png", false, false);
        statsSmall[22] = LoadAsset.ModLoadTexture("Graphics/UI/Stats/Small/stat_range.png", false, false);

        unitSkinIcon = LoadAsset.ModLoadTexture("Graphics/UI/skin_button.png", false, false);

        // The file number is i+1, so the ten loads read stars_1 to stars_10.
        for (int i = 0; i < 10; i++)
        {
            xpIcons[i] = LoadAsset.ModLoadTexture("Graphics/UI/stars_"+(i+1)+".png", false, false);
        }
	}

	/// <summary>
	/// OnGUI runs once per GUI event (layout, repaint and input), not once per frame, so everything
	/// below repeats several times per frame.
	/// </summary>
	void OnGUI()
	{
        // This runs before any GUI code, so doubleClick already describes the current mouse-down
        // when a button reads it.
        CheckDoubleClick();
        if ( doOnce )
        {
            doOnce = false;
           
            GUI.skin.settings.cursorColor                   = Color.black;
            GUI.skin.settings.cursorFlashSpeed              = 0.8f;
            GUI.skin.settings.selectionColor                = new Color( 1f, 1f, 1f, 0.7f );
            
        }
        // In Unity a lower GUI.depth is drawn on top, so this component's GUI sits above other
        // OnGUI scripts.
        GUI.depth = -9999;
        mouseX = Event.current.mousePosition.x;
        mouseY = Event.current.mousePosition.y;
        // The scenario screen is drawn only when no loading screen exists and the app is in
        // scenario mode; other screens are not driven from here.
        if ( loadingScreen == null)
        {
            if ( App.mode == App.modes.scenario )
            {
                gameUI.CallGUI();
            }
        }
        if ( tutorialPopup.visible )
        {
            tutorialPopup.CallGUI();
        }
        hotkeys.CheckGUI();
        Tooltip.Display();

        // This runs last, after all GUI code for this event.
        depth = nextDepth;
	}

    /// <summary>
    /// A clickCount of 1 clears the flag and any higher count sets it; events other than mouse-down
    /// leave it unchanged.
    /// </summary>
    void CheckDoubleClick()
    {
        if (Event.current.isMouse && Event.current.type == EventType.MouseDown)
        {
            if ( Event.current.clickCount == 1)
            { 
                doubleClick = false;
            }
            else
            {
                doubleClick = true;
            }
        }
	}

    public static void SetGUIDepth(int setDepth)
    {
        GUI.depth = setDepth;
    }

    /// <summary>
    /// GUI.Button is always called, so the button is still drawn and still takes the click, but the
    /// click is reported only when depth equals nextDepth.
    /// </summary>
    public static bool ButtonDepth(Rect rect, string text, GUIStyle style)
    {
        if ( GUI.Button(rect, text, style ) )
        {
            if ( depth == nextDepth)
            {                
                return true;
            }
            else
            {
                return false;
            }
        }
        return false;
    }

    /// <summary>
    /// Unlike the string overload, this one accepts depth greater than or equal to nextDepth and
    /// logs both values on each click.
    /// </summary>
    public static bool ButtonDepth(Rect rect, GUIContent content, GUIStyle style)
    {
        if ( GUI.Button(rect, content, style ) )
        {
            Debug.Log(depth + " " + nextDepth);          
            if ( depth >= nextDepth)
            {                
                return true;
            }
            else
            {
                return false;
            }
        }
        return false;
    }


    /// <summary>
    /// The four overloads below fill the unused text, texture or tooltip arguments with null and
    /// forward to the full overload.
    /// </summary>
    public static bool Button(Rect rect, string text, GUIStyle style, SoundPlayer.enums clickSound, SoundPlayer.enums hoverSound)
    {
        return Button(rect, text, null, null, style, clickSound, hoverSound);
    }

    public static bool Button(Rect rect, string text, string tooltip, GUIStyle style, SoundPlayer.enums clickSound, SoundPlayer.enums hoverSound)
    {
        return Button(rect, text, null, tooltip, style, clickSound, hoverSound);
    }

    public static bool Button(Rect rect, Texture2D texture, GUIStyle style, SoundPlayer.enums clickSound, SoundPlayer.enums hoverSound)
    {
        return Button(rect, null, texture, null, style, clickSound, hoverSound);
    }

    public static bool Button(Rect rect, Texture2D texture, string tooltip, GUIStyle style, SoundPlayer.enums clickSound, SoundPlayer.enums hoverSound)
    {
        return Button(rect, null, texture, tooltip, style, clickSound, hoverSound);
    }
    
    /// <summary>
    /// Hover sound: entering a rect that differs from lastButtonRect plays hoverSound once and
    /// records the rect; leaving it resets the record to a zero rect, so entering again plays the
    /// sound again. When text is non-null the texture is ignored. A tooltip is wrapped in a
    /// GUIContent so that GUI.tooltip picks it up. clickSound plays only on the event where
    /// GUI.Button reports a click.
    /// </summary>
    public static bool Button(Rect rect, string text, Texture2D texture, string tooltip,  GUIStyle style, SoundPlayer.enums clickSound, SoundPlayer.enums hoverSound)
    {
        if ( rect.Contains(Event.current.mousePosition) )
        {
            if ( rect != lastButtonRect)
            {
                SoundPlayer.Play(hoverSound);
                lastButtonRect = rect;
            }
        }
        else if ( rect == lastButtonRect )
        {
            lastButtonRect = new Rect(0,0,0,0);
        }
        if ( text != null)
        {
            if ( tooltip == null )
            {
                if ( GUI.Button(rect, text, style ) )
                {                       
                    SoundPlayer.Play(clickSound);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if ( GUI.Button(rect, new GUIContent(text, tooltip), style ) )
                {
                    SoundPlayer.Play(clickSound);
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        else
        {
            if ( tooltip == null )
            {
                if ( GUI.Button(rect, texture, style ) )
                {   
                    SoundPlayer.Play(clickSound);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if ( GUI.Button(rect, new GUIContent(texture, tooltip), style ) )
                {
                    SoundPlayer.Play(clickSound);
                    return true;
                }
                else
                {
                    return false;
                }
            }

        }
    }

    /// <summary>
    /// The first three overloads pass the value in and return the possibly toggled value; the
    /// default metalCheckBox style needs instance, so Awake must have run.
    /// </summary>
    public static bool CheckBox(Rect rect, bool boolean, string text)
    {
        return CheckBox(rect, boolean, new GUIContent(text), instance.metalCheckBox);
    }
    public static bool CheckBox(Rect rect, bool boolean, GUIContent content)
    {
        return CheckBox(rect, boolean, content, instance.metalCheckBox);
    }

    /// <summary>
    /// The ref overload's return value, whether the box changed, is discarded; only the updated
    /// copy is returned.
    /// </summary>
    public static bool CheckBox(Rect rect, bool boolean, GUIContent content,  GUIStyle style)
    {
        CheckBox(rect, ref boolean, content, style);
        return boolean;
    }

    public static bool CheckBox(Rect rect, ref bool boolean, string text)
    {
        return CheckBox(rect, ref boolean, new GUIContent(text), instance.metalCheckBox);
    }
    public static bool CheckBox(Rect rect, ref bool boolean, GUIContent content)
    {
        return CheckBox(rect, ref boolean, content, instance.metalCheckBox);
    }
    /// <summary>
    /// GUI.Toggle returns the new state, so a difference means the user clicked. For example,
    /// boolean true and a click give false from Toggle: the variable flips to false, the checkBox
    /// sound plays, and the method returns true. Without a click it returns false and leaves the
    /// variable unchanged.
    /// </summary>
    public static bool CheckBox(Rect rect, ref bool boolean, GUIContent content, GUIStyle style)
    {
        if ( boolean != GUI.Toggle(rect, boolean, content, style) )
        {
            boolean = !boolean;
            SoundPlayer.Play(SoundPlayer.enums.checkBox);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Instantiates the loading-screen prefab from Resources and hides the current screen's
    /// GameObject; a SetCurrentUI call must have set UIObject first.
    /// </summary>
    public static void InitLoading(bool tip)
    {
        GameObject obj          = (GameObject)Instantiate(Resources.Load("Prefabs/UI/LoadingScreen"));
        loadingScreen           = obj.GetComponent<LoadingScreen>();
        loadingScreen.SetTip(tip);
        UIObject.SetActive(false);
    }

    /// <summary>
    /// Unity's bool conversion on the component is false when the reference is null or the object
    /// is destroyed, so calling this with no loading screen does nothing.
    /// </summary>
    public static void CloseLoading()
    {
        if ( loadingScreen)
        {
            loadingScreen.Close();
        }
    }

    /// <summary>
    /// Each overload clears all screen references first, so at most one is non-null afterwards.
    /// Prepare runs last, after the static fields point at the new screen.
    /// </summary>
    public static void SetCurrentUI(CampaignUI ui)
    {
        ClearCurrentUI();
        campaignUI              = ui;
        UIObject                = ui.gameObject;
        popupHeightOffset       = ui.mainHeight;
        ui.Prepare();
    }
    public static void SetCurrentUI(EditorUI ui)
    {
        ClearCurrentUI();
        editorUI                = ui;
        UIObject                = ui.gameObject;
        popupHeightOffset       = ui.mainHeight;
        ui.Prepare();
    }

    public static void SetCurrentUI(GameUI ui)
    {
        ClearCurrentUI();
        gameUI                  = ui;
        UIObject                = ui.gameObject;
        popupHeightOffset       = ui.mainHeight;
        ui.Prepare();
    }

    public static void SetCurrentUI(MainMenu ui)
    {
        ClearCurrentUI();
        menuUI                  = ui;
        UIObject                = ui.gameObject;
        popupHeightOffset       = 0;
        ui.Prepare();
    }

    public static void SetCurrentUI(CampaignEditorUI ui)
    {
        ClearCurrentUI();
        campaignEditorUI        = ui;
        UIObject                = ui.gameObject;
        popupHeightOffset       = 0;
        ui.Prepare();
    }

    /// <summary>
    /// Only the screen references are nulled; UIObject and popupHeightOffset keep the last screen's
    /// values.
    /// </summary>
    public static void ClearCurrentUI()
    {
        campaignEditorUI        = null;
        campaignUI              = null;    
        editorUI                = null;                    
        gameUI                  = null;                    
        menuUI                  = null;    
    }

    /// <summary>
    /// Chooses the rename panel of the screen that matches App.mode and returns null for other
    /// modes. In a matching mode, the static reference for that screen must be set, or the access
    /// throws.
    /// </summary>
    public static RenamePanel renamePanel
    {
        get
        {
            if (App.mode == App.modes.scenario)
            {
                return gameUI.renamePanel;
            }
            if (App.mode == App.modes.campaign)
            {
                return campaignUI.renamePanel;
            }
            if ( App.mode == App.modes.editor )
            {
                return editorUI.renamePanel;
            }
            return null;
        }
    }

    /// <summary>
    /// count must be 3, 4 or 5 because the tab arrays are indexed with count-3. For 3 or 4 tabs,
    /// each texture holds four quarter-height frames, and tab i uses the frame at v =
    /// 0.25*(count-i-1). All tabs are drawn with the off strip, then the selected tab is drawn
    /// again with the on strip.
    /// </summary>
    public static void DisplayTabs(int posX,int posY, int count, int selected)
    {        

        Texture2D tex = instance.tabsOff[count-3];
        // Spreads the tabs over 974 pixels: with count 4 and width 200, div = (974-800)/3+200 =
        // 258, so the tabs start at 18, 276, 534 and 792 past posX, and the last ends at 992 =
        // 18+974.
        float div = ((974-(tex.width * (count))) / ((float)(count - 1))) + tex.width;
            if ( count != 5 )
            {
        for ( int i = 0; i < count; i++)
        {
            GUI.DrawTextureWithTexCoords(new Rect( posX + 18 + (int)(div * ( i )), posY + 20, tex.width, 64), tex,  new Rect( 0f, 0.25f * (count-i-1), 1f, 0.25f));
        }
            GUI.DrawTextureWithTexCoords(new Rect( posX + 18 + (int)(div * ( selected )), posY + 20, tex.width, 64), instance.tabs[count-3],  new Rect( 0f, 0.25f * (count-selected-1), 1f, 0.25f));
            }
            else
            {
            // With five tabs only the selected tab is drawn, 175 by 50 at a fixed 202.5-pixel
            // pitch, using fifth-height frames; for example, selected 2 is drawn at posX+14+405.
            GUI.DrawTextureWithTexCoords(new Rect( posX + 14 + (int)(202.5f * ( selected )), posY + 37, 175, 50), instance.tabs[count-3],  new Rect( 0f, 0.2f * (count-selected-1), 1f, 0.2f));
            }

        }

    /// <summary>
    /// The menu's chat panel is told only that a message arrived, while the scenario template
    /// receives the message itself; other modes ignore the message.
    /// </summary>
    public static void OnChatMessageAdded(ChatMessage message)
    {
        if (App.mode == App.modes.menu)
        {
            menuUI.tcpPanel.OnChatMessageAdded();
        }
        else if (App.mode == App.modes.scenario)
        {
            gameUI.UItemplate.OnChatMessageAdded(message);
        }
    }
	
}



/// <summary>
/// holdA and holdB are alternative modifiers, and holding either one enables the key; KeyCode.None
/// in holdA means no modifier is needed.
/// </summary>
public class Hotkey
{
  public KeyCode              holdA;
  public KeyCode              holdB;
  public KeyCode              key;
  /// <summary>
  /// tooltip is the localisation key, and original is that key's localised text before "@" is
  /// replaced.
  /// </summary>
  private string              tooltip = GeneralUI.emptyString;
  private string              original = GeneralUI.emptyString;
  private bool                keyDown = false;

  public Hotkey(KeyCode key)
  {
    this.key = key;
  }

  /// <summary>
  /// holdB keeps its default value, KeyCode.None, so only holdA can act as the modifier.
  /// </summary>
  public Hotkey(KeyCode hold, KeyCode key)
  {
    this.holdA = hold;
    this.key= key;
  }

  public Hotkey(KeyCode holdA, KeyCode holdB, KeyCode key)
  {
    this.holdA   = holdA;
    this.holdB   = holdB;
    this.key     = key;
  }

  /// <summary>
  /// The tooltip text is not refreshed here; call UpdateTooltip afterwards to show the new binding.
  /// </summary>
  public void Update(KeyCode holdA, KeyCode holdB, KeyCode key)
  {
    this.holdA   = holdA;
    this.holdB   = holdB;
    this.key     = key;
  }

  /// <summary>
  /// Intended for per-frame polling; returns true only on the frame the key goes down. With holdA
  /// LeftControl, holdB RightControl and key S, pressing right Ctrl+S fails the first test and
  /// passes the second.
  /// </summary>
  public bool UpdateCheck()
  {
    if ( holdA == KeyCode.None || Input.GetKey(holdA ) )
    {
        return Input.GetKeyDown(key);
    }
    else if ( holdB != KeyCode.None && Input.GetKey(holdB ) )
    {
        return Input.GetKeyDown(key);
    }

    return false;
  }

  /// <summary>
  /// Works from GUI events, where holding a key repeats KeyDown; the keyDown latch makes only the
  /// first of these return true until a KeyUp for the key. Only holdA's left-hand Control, Shift
  /// and Alt are checked against the event's modifier flags, and holdB is ignored.
  /// </summary>
  public bool GUICheck()
  {
    if ( Event.current.type == EventType.KeyDown && Event.current.keyCode == key )
    {
        if (!Event.current.control && holdA == KeyCode.LeftControl) return false;
        if (!Event.current.shift   && holdA == KeyCode.LeftShift  ) return false;
        if (!Event.current.alt     && holdA == KeyCode.LeftAlt    ) return false;

        if ( !keyDown )
        {   
            keyDown = true;
            return true;
        }
    }
    else if ( Event.current.type == EventType.KeyUp && Event.current.keyCode == key )
    {   
        // The latch is cleared only when the key-up event passes the same modifier test as the
        // key-down.
        if (!Event.current.control && holdA == KeyCode.LeftControl) return false;
        if (!Event.current.shift   && holdA == KeyCode.LeftShift  ) return false;
        if (!Event.current.alt     && holdA == KeyCode.LeftAlt    ) return false;

        keyDown = false;
    }
    return false;
  }

  /// <summary>
  /// Only holdA is shown. For example, LeftControl with S gives "CTRL + S", and a non-modifier
  /// holdA such as Tab gives "Tab + S" from the enum name.
  /// </summary>
  public override string ToString()
  {

    string shortCut = GeneralUI.emptyString;

    if ( holdA == KeyCode.LeftControl || holdA == KeyCode.RightControl )
    {
      shortCut += "CTRL + ";
    }
    else if ( holdA == KeyCode.LeftAlt || holdA == KeyCode.RightAlt )
    {
      shortCut += "ALT + ";
    }
    else if ( holdA == KeyCode.LeftShift || holdA == KeyCode.RightShift )
    {
      shortCut += "SHIFT + ";
    }
    else if ( holdA == KeyCode.LeftWindows || holdA == KeyCode.RightWindows )
    {
      shortCut += "WIN + ";
    }
    else if ( holdA == KeyCode.LeftCommand || holdA == KeyCode.RightCommand )
    {
      shortCut += "CMD + ";
    }
    else if (holdA != KeyCode.None)
    {
      shortCut += holdA.ToString() + " + ";
    }

    shortCut += key.ToString();

    return shortCut;
  }


  /// <summary>
  /// Unbinds every key but leaves the linked tooltip text as it was.
  /// </summary>
  public void Clear()
  {
    holdA = KeyCode.None;
    holdB = KeyCode.None;
    key = KeyCode.None;
  }

  /// <summary>
  /// Caches the localised template before UpdateTooltip overwrites the text stored under the same
  /// key.
  /// </summary>
  public void LinkTooltip(string tooltip)
  {
    this.tooltip    = tooltip;
    this.original   = Localisation.GetLocalText(tooltip);
    UpdateTooltip();
  }
  /// <summary>
  /// An empty key means no tooltip was linked, so nothing is done. Because the cached template is
  /// used each time, repeated calls do not stack: "Save (@)" always becomes "Save (CTRL + S)" for
  /// that binding. Tooltip.ForceUpdate is then called so the tooltip shows the new text.
  /// </summary>
  public void UpdateTooltip()
  {        
    if ( tooltip == string.Empty )
    {
      return;
    }        
    string text  = (string)original.Clone();
    text          = text.Replace("@", this.ToString());
    
    Localisation.SetLocalText(tooltip,text);
    Tooltip.ForceUpdate();
  }
  /// <summary>
  /// Writes the cached template back under the key, leaving the "@" in the text unreplaced.
  /// </summary>
  public void ResetTooltip()
  {
    Localisation.SetLocalText(tooltip,original);
  }
}
