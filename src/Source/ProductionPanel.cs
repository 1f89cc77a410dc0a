using System;
using System.Collections.Generic;
using UnityEngine;

// This component is controlled by GeneralUI. It handles the production panel for faction/unit selection.
public class ProductionPanel : MonoBehaviour
{
    public Boolean visible;
    public Texture2D background;
    public Texture2D button_class;
    public Texture2D[] classIcons;
    public Texture2D faction_tab_first;
    public Texture2D faction_tab_selected;
    public Texture2D faction_tab_unselected;
    public Texture2D unitbox;
    public Texture2D unitboxHigh;
    public Texture2D noTransport;
    Dictionary<Faction, List<UnitType>> availableUnitTypes;
    Dictionary<Faction, List<UnitClass>> availableClasses;
    byte[] availableFactionsLinks;
    public GUIStyle classTitle;
    public GUIStyle classSelected;
    public GUIStyle classButton;
    public GUIStyle subTitle;
    public GUIStyle unitButtonStyle;
    public GUIStyle unitNameStyle;

    int posX;
    int posY;
    int purchaseButtonState = 0; // 1 - purchase, 2 - purchase over supply, 3 - not enough resources, 4 - upgrade, 5 to 8 - upgrade blocked or warned, 0 - no

    /// <summary>
    /// A new faction can be selected from here in-game. Should be the default faction when someone purchases or upgrades a unit.
    /// </summary>
    Faction selectedFaction;
    /// <summary>
    /// A new unit class can be selected from here in-game. Should be the default unit class when someone purchases or upgrades a unit.
    /// </summary>
    UnitClass selectedClass;
    /// <summary>
    /// Not used for now, might be good in more complex games when we have units that can be put in special core slots.
    /// </summary>
    int selectedCore;
    /// <summary>
    /// A new unit type can be selected from here. Should be the default unit type when someone purchases or upgrades a unit. (Transport types are handled elsewhere.)
    /// </summary>
    UnitType selectedUnitType;
    /// <summary>
    /// A new transport unit type can be selected from here, or set to null if the selected unit does not have any (or needs one).
    /// </summary>
    UnitType selectedTransportType;
    /// <summary>
    /// This is the pivot for resource calculations. When upgrading, the transport costs are calculated using this number, since without it we wanted to faciliate more accurate cost calculations for upgrades since the player has already paid the base cost once.
    /// </summary>
    int selectedCost;
    /// <summary>
    /// Total supply cost of selected type and transports. Used as a pivot for supply calculations.
    /// </summary>
    int selectedSupply;
    /// <summary>
    /// Upgrading is set when the player is upgrading a unit.
    /// </summary>
    Unit upgradingUnit;
    /// <summary>
    /// Original type of the unit being upgraded.
    /// </summary>
    UnitType upgradingUnitType;
    /// <summary>
    /// Who's being hovered over ATM - should be the default something (selected unit) when setting the panel up from old units.
    /// </summary>
    UnitType hoveredUnitType;
    /// <summary>
    /// Used for hovering comparison. If different, refresh selected tranport.
    /// </summary>
    UnitType prevHoveredUnitType;

    int unitButtonsPerRow = 3;
    float classButtonSpacing;
    float scrollPos;
    float scrollPosTransport;
    GameUILarge uiTemplate;

    //These are the factions available at the panel-screen-of-doom.
    List<PurchaseUnitBox> unitBoxes = new List<PurchaseUnitBox>();
    List<PurchaseUnitBox> transportBoxes = new List<PurchaseUnitBox>();
    List<Faction> factions = new List<Faction>();

    void Awake()
    {
        uiTemplate = (GameUILarge)GeneralUI.gameUI.UItemplate;
    }

    /// <summary>
    /// All arrays should be initialized whenever available factions change like after killing a faction.
    /// </summary>
    public void Init()
    {
        if ((Screen.width - 1024) / 2 < 300)
        {
            posX = (Screen.width - 1024) / 2 + (300 - (Screen.width - 1024) / 2);
        }
        else
        {
            posX = (Screen.width - 1024) / 2;
        }
        posY = (Screen.height - 799 - GeneralUI.gameUI.mainHeight) / 2; //Vertical size of production menu is 799

        GetAvailableUnits();

        GeneralUI.gameUI.UItemplate.productionFaction = null;

        selectedClass = App.GetClassById(0);

        //Get highest class id 
        int highestClassId = 0;
        foreach (UnitClass uClass in App.unitClasses)
        {
            if (uClass.id > highestClassId)
            {
                highestClassId = uClass.id;
            }
        }

        //Create an array link of ids to icons
        classIcons = new Texture2D[highestClassId + 1];
        foreach (UnitClass uClass in App.unitClasses)
        {
            classIcons[uClass.id] = LoadAsset.LoadContentTexture("Graphics/UI/ClassIcons/Small/" + uClass.name + ".png", false, false);
            if (classIcons[uClass.id] == null)
            {
                classIcons[uClass.id] = LoadAsset.LoadContentTexture("Graphics/UI/ClassIcons/Small/infantry.png", false, false);
            }
        }

        int validClassCount = 0;
        foreach (UnitClass uClass in App.unitClasses)
        {
            if (!uClass.noPurchase)
            {
                validClassCount += 1;
            }
        }
        classButtonSpacing = 33f + ((598f - 33f * validClassCount) / (validClassCount - 1));

        unitbox.wrapMode = TextureWrapMode.Repeat;

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Set it so faction are available when the asset bundles are loaded, right before the menu is shown.
    /// </summary>
    public void Show()
    { //Just in case we want an overload with no parameters.
        Show(null);
    }

    //We can hook this one into the upgrade button.
    public void Show(Unit upgrading)
    {
        GeneralUI.gameUI.HideMainPanels(); //Just in case
        visible = true;
        gameObject.SetActive(visible);

        upgradingUnit = upgrading;
        if (upgradingUnit != null)
        {
            selectedFaction = upgradingUnit.faction;
            selectedClass = upgradingUnit.GetNonTransportClass(App.game.actualGameState);
            upgradingUnitType = upgradingUnit.state.originalType;
        }
        else
        {
            if (selectedFaction == null)
            {
                CursorActions.DeselectUnit();
                CursorActions.DeselectHex();
                selectedFaction = factions[0];
                if (selectedFaction.state.command[selectedClass.category.id] <= 0)
                {
                    foreach (UnitClass klass in availableClasses[factions[0]])
                    {
                        if (klass.category != null && !klass.noPurchase && selectedFaction.state.command[klass.category.id] > 0)
                        {
                            selectedClass = klass;
                            break;
                        }
                    }
                }
            }
        }

        GeneralUI.gameUI.UItemplate.productionFaction = selectedFaction;

        //Cause reasons...
        if (uiTemplate.unitQueue.visible)
        {
            GeneralUI.gameUI.UItemplate.wasQueueOpen = true;
        }
        else
        {
            GeneralUI.gameUI.UItemplate.wasQueueOpen = false;
        }

        GetVisibleUnits();
        CheckPurchaseButtonState();

        uiTemplate.unitQueue.Show(2, App.game.scenario.playerAlliance);

        if (Tutorial.AdviceValid("production_panel", 0))
        {
            GeneralUI.instance.tutorialPopup.Show("production_panel", 0);
        }
    }

    public void Hide()
    {
        visible = false;
        gameObject.SetActive(visible);
        if (GeneralUI.gameUI.selectedUnit == null)
        {
            GeneralUI.gameUI.OnUnitDeselect();
        }
        selectedUnitType = null;
    }

    public void Toggle()
    {
        if (visible)
        {
            if (!GeneralUI.gameUI.UItemplate.wasQueueOpen)
            {
                uiTemplate.unitQueue.Hide();
            }
            this.Hide();
        }
        else
        {
            Show();
        }
    }

    void Update()
    {
        if(visible)
        {
            CursorActions.controlsActive = false;
            App.map.cameraControl.controlsActive = false;
        }
    }

    //The setup is loosely based on the map/load/save dialog to speed up development.
    void OnGUI()
    {
        if (visible)
        {
            GUI.depth = -5;

            // Background
            GUI.DrawTextureWithTexCoords(new Rect(posX, posY, 1012, 799), background, new Rect(0, 0, 1012f / 1024f, 0.78027344f));

            if (Application.isEditor)
            {
                if (Event.current.type == EventType.keyDown && Event.current.shift && Event.current.keyCode == KeyCode.Tab)
                {
                    SelectNextFaction();
                }
            }
            else
            {
                if (Event.current.type == EventType.keyDown && Event.current.control && Event.current.keyCode == KeyCode.Tab)
                {
                    SelectNextFaction();
                }
            }

            //Faction display
            int i = 0;
            if (factions.Count > 1)
            {
                foreach (Faction faction in factions)
                {
                    if (selectedFaction.id == faction.id)
                    {
                        if (i != 0)
                        {
                            GUI.DrawTexture(new Rect(posX + 17 + i * 95, posY + 21, 89f, 89f), faction_tab_selected, ScaleMode.ScaleAndCrop, false, 0f);
                        }
                    }
                    else
                    {
                        if (i == 0)
                        {
                            GUI.DrawTexture(new Rect(posX + 17 + i * 95, posY + 21, 89f, 89f), faction_tab_first, ScaleMode.ScaleAndCrop, false, 0f);
                        }
                        else
                        {
                            GUI.DrawTexture(new Rect(posX + 17 + i * 95, posY + 21, 89f, 89f), faction_tab_unselected, ScaleMode.ScaleAndCrop, false, 0f);
                        }
                    }

                    if ((GUI.Button(new Rect(posX + 29 + i * 95, posY + 31, 64, 46), new GUIContent(faction.factionType.flag64, "faction_" + faction.factionType.name), GeneralUI.instance.emptyStyle)) && upgradingUnit == null)
                    {
                        SelectFaction(faction);
                    }
                    i++;
                }
            }
            else
            {
                GUI.Button(new Rect(posX + 29, posY + 31, 64, 46), new GUIContent(selectedFaction.factionType.flag64, "faction_" + selectedFaction.factionType.name), GeneralUI.instance.emptyStyle);
            }

            //Class display
            i = 0;
            foreach (UnitClass uClass in availableClasses[selectedFaction])
            {
                if (GUI.Button(new Rect(posX + 37, posY + 102 + (i * classButtonSpacing), 36, 38), classIcons[uClass.id], classButton) && upgradingUnit == null)
                {
                    selectedClass = uClass;
                    selectedTransportType = null;
                    GetVisibleUnits();
                }
                if (selectedClass.id == uClass.id)
                {                    
                    GUI.Label(new Rect(posX + 37, posY + 102 + (i * classButtonSpacing), 180, 38), Localisation.GetLocalText("unitclass_" + uClass.name).ToUpper(), classSelected);
                }
                else
                {
                    if (GUI.Button(new Rect(posX + 37, posY + 102 + (i * classButtonSpacing), 180, 38), Localisation.GetLocalText("unitclass_" + uClass.name).ToUpper(), classTitle) && upgradingUnit == null)
                    {
                        selectedClass = uClass;
                        selectedTransportType = null;
                        GetVisibleUnits();
                    }
                }
                i++;
            }

            int unitBoxesRows = 0;
            if (selectedClass.transportable)
            {
                // Subtitles
                GUI.Label(new Rect(posX + 290, posY + 531, 657, 30), Localisation.GetLocalText("transportation").ToUpper(), subTitle);
                GUI.DrawTextureWithTexCoords(new Rect(posX + 290, posY + 101, 657, 304), unitbox, new Rect(0, 0, 3, 2), true);
                GUI.DrawTextureWithTexCoords(new Rect(posX + 290, posY + 557, 657, 152), unitbox, new Rect(0, 0, 3, 1), true);
                unitBoxesRows = 6;
            }
            else
            {
                GUI.DrawTextureWithTexCoords(new Rect(posX + 290, posY + 101, 657, 608), unitbox, new Rect(0, 0, 3, 4), true);
                unitBoxesRows = 12;
            }

            // Units
            prevHoveredUnitType = hoveredUnitType;
            hoveredUnitType = null;
            for (int i3 = 0; (i3 < Mathf.Min(unitBoxesRows, unitBoxes.Count - ((int)scrollPos * 3))); i3++)
            { // 3 items per row
                int i4 = i3 + (int)scrollPos * 3;
                int unitX = posX + 293 + (i3 % unitButtonsPerRow) * 219;
                int unitY = posY + 106 + (i3 / unitButtonsPerRow) * 152;
                PurchaseUnitBox unitBox = unitBoxes[i4];
                UnitType unitType = unitBox.unitType;

                if ((selectedUnitType != null) && (selectedUnitType.id == unitType.id))
                {
                    GUI.DrawTexture(new Rect(unitX + 2, unitY, 209, 141), unitboxHigh, ScaleMode.ScaleToFit, false);
                }

                //Unit
                GUI.DrawTexture(new Rect(unitX, unitY + 4, 211, 133), unitBox.icon, ScaleMode.ScaleToFit, true);

                GUI.Label(new Rect(unitX, unitY + 107, 209, 39), unitBox.name, unitNameStyle);

                //"RP"
                GUI.DrawTexture(new Rect(unitX + 10, unitY + 7, 16, 16), GeneralUI.fundsIcon, ScaleMode.ScaleAndCrop, true);
                GUI.contentColor = unitBox.rpColor;
                GUI.Label(new Rect(unitX + 30, unitY + 4, 60, 25), unitBox.rp);
                GUI.contentColor = Color.white;

                //"CP"
                GUI.DrawTexture(new Rect(unitX + 170, unitY + 7, 16, 16), GeneralUI.commandPointIcons[unitType.category.id], ScaleMode.ScaleAndCrop, true);
                GUI.contentColor = unitBox.cpColor;
                GUI.Label(new Rect(unitX + 192, unitY + 4, 60, 25), unitBox.cp);
                GUI.contentColor = Color.white;

                if (unitBox.discount)
                {
                    GUI.Button(new Rect(unitX + 30, unitY + 4, 50, 25), new GUIContent(GeneralUI.emptyString, "tooltip_upgrade_discount"), GeneralUI.instance.emptyStyle);
                }

                if (GeneralUI.mouseX > unitX && GeneralUI.mouseX < unitX + 211 && GeneralUI.mouseY > unitY && GeneralUI.mouseY < unitY + 133)
                {
                    hoveredUnitType = unitType;
                    if (Event.current.button == 0 && Event.current.type == EventType.mouseDown)
                    {
                        SelectUnitType(unitType);
                        SoundPlayer.Play(SoundPlayer.enums.uiSelect);
                    }
                }
            }

            for (int j = 0; j < Mathf.Min(3, transportBoxes.Count - ((int)scrollPosTransport * 3)); j++)
            { // 3 items per row
                int i5 = j + (int)scrollPosTransport * 3;
                int transportX = posX + 293 + (j % unitButtonsPerRow) * 219;
                int transportY = posY + 562 + (j / unitButtonsPerRow) * 152;
                PurchaseUnitBox transportBox = transportBoxes[i5];
                UnitType transportType = transportBoxes[i5].unitType;

                if (selectedTransportType == transportType)
                {
                    GUI.DrawTexture(new Rect(transportX + 2, transportY, 209, 141), unitboxHigh, ScaleMode.ScaleToFit, false);
                }

                //Unit
                if (GUI.Button(new Rect(transportX, transportY, 211, 141), transportBox.icon, unitButtonStyle))
                {
                    selectedTransportType = transportType;
                    CheckPurchaseButtonState();
                    SoundPlayer.Play(SoundPlayer.enums.uiSelect);
                }

                GUI.Label(new Rect(transportX, transportY + 107, 209, 39), transportBox.name, unitNameStyle);

                //"RP"
                GUI.DrawTexture(new Rect(transportX + 10, transportY + 7, 16, 16), GeneralUI.fundsIcon, ScaleMode.ScaleAndCrop, true);
                GUI.contentColor = transportBox.rpColor;
                GUI.Label(new Rect(transportX + 30, transportY + 4, 100, 25), transportBox.rp);
                GUI.contentColor = Color.white;

                //"CP"
                GUI.DrawTexture(new Rect(transportX + 170, transportY + 7, 16, 16), GeneralUI.commandPointIcons[0], ScaleMode.ScaleAndCrop, true);
                GUI.contentColor = transportBox.cpColor;
                GUI.Label(new Rect(transportX + 192, transportY + 4, 60, 25), transportBox.cp);
                GUI.contentColor = Color.white;

                if (GeneralUI.mouseX > transportX && GeneralUI.mouseX < transportX + 211 && GeneralUI.mouseY > transportY && GeneralUI.mouseY < transportY + 133)
                {
                    hoveredUnitType = transportType;
                    if (selectedTransportType != null && prevHoveredUnitType != hoveredUnitType)
                    {//Refresh click info bottom right
                        SelectUnitType(selectedTransportType);
                    }
                }
            }

            if (prevHoveredUnitType != hoveredUnitType)
            {
                GeneralUI.gameUI.UItemplate.OnHoveringChange(hoveredUnitType);
                //Refresh unit info only if there is nothing selected
                if (hoveredUnitType == null || !hoveredUnitType.uClass.transport)
                {
                    if (GeneralUI.gameUI.selectedUnitType == null || GeneralUI.gameUI.selectedUnitType.uClass.transport)
                    {
                        GeneralUI.gameUI.OnUnitSelect(selectedUnitType);
                    }
                }
            }

            if (selectedClass.transportable)
            {
                scrollPos = GeneralUI.scrollBarDefault.Vertical(posX + 950, posY + 101, 660, 304, 0, (((unitBoxes.Count - 1) / 3) + 1), scrollPos, Mathf.Min(2, ((unitBoxes.Count - 1) / 3) + 1));
                scrollPosTransport = GeneralUI.scrollBarDefault.Vertical(posX + 950, posY + 557, 660, 152, 0, (transportBoxes.Count / 3) + 1, scrollPosTransport, Mathf.Min(1, (transportBoxes.Count / 3) + 1));

            }
            else
            {
                scrollPos = GeneralUI.scrollBarDefault.Vertical(posX + 950, posY + 101, 660, 608, 0, (((unitBoxes.Count - 1) / 3) + 1), scrollPos, Mathf.Min(4, ((unitBoxes.Count - 1) / 3) + 1));
            }


            // Bottom buttons

            //Background image
            GUI.DrawTexture(new Rect(posX + 510, posY + 732, 232, 44), GeneralUI.instance.mainButtonBackground, ScaleMode.ScaleAndCrop, true, 0f);

            if (selectedUnitType != null)
            {
                if (purchaseButtonState == 1)
                {
                    if (GUI.Button(new Rect(posX + 762, posY + 734, 228, 40), Localisation.GetLocalText("purchase"), GeneralUI.instance.mainButton))
                    {
                        Unit deadUnit = CheckDeadUnitOfThisClass(selectedUnitType);

                        if (deadUnit != null && App.game.scenario.skirmishMap == null)
                        {
                            GeneralUI.popupDialog.Show("purchase_dead_unit_title", "purchase_dead_unit_text", GeneralUI.emptyString, delegate { PurchaseDeadUnit(deadUnit); }, delegate { PurchaseNewUnit(); });
                        }
                        else
                        {
                            PurchaseNewUnit();
                        }
                    }
                    if (GUI.Button(new Rect(posX + 512, posY + 734, 228, 40), Localisation.GetLocalText("purchase_deploy"), GeneralUI.instance.mainButton))
                    {
                        Unit deadUnit = CheckDeadUnitOfThisClass(selectedUnitType);

                        if (deadUnit != null && App.game.scenario.skirmishMap == null)
                        {
                            GeneralUI.popupDialog.Show("purchase_dead_unit_title", "purchase_dead_unit_text", GeneralUI.emptyString, delegate { PurchaseDeadUnit(deadUnit, true); }, delegate { PurchaseNewUnit(true); });
                        }
                        else
                        {
                            PurchaseNewUnit(true);
                        }
                    }
                }
                else if (purchaseButtonState == 2)
                {
                    GUI.contentColor = GeneralUI.orange;
                    if (GUI.Button(new Rect(posX + 762, posY + 734, 228, 40), new GUIContent(Localisation.GetLocalText("purchase"), "tooltip_purchase_insufficient_supply"), GeneralUI.instance.mainButton))
                    {
                        Unit deadUnit = CheckDeadUnitOfThisClass(selectedUnitType);

                        if (deadUnit != null)
                        {
                            GeneralUI.popupDialog.Show("purchase_dead_unit_title", "purchase_dead_unit_text", GeneralUI.emptyString, delegate { PurchaseDeadUnit(deadUnit); }, delegate { PurchaseNewUnit(); });
                        }
                        else
                        {
                            PurchaseNewUnit();
                        }
                    }
                    GUI.contentColor = GeneralUI.red;
                    GUI.Button(new Rect(posX + 512, posY + 734, 228, 40), new GUIContent(Localisation.GetLocalText("purchase_deploy"), "tooltip_purchase_insufficient_supply"), GeneralUI.instance.mainButton);
                    GUI.contentColor = Color.white;
                }
                else if (purchaseButtonState == 3)
                {
                    GUI.contentColor = GeneralUI.red;
                    GUI.Button(new Rect(posX + 762, posY + 734, 228, 40), new GUIContent(Localisation.GetLocalText("purchase"), "tooltip_purchase_insufficient_resources"), GeneralUI.instance.mainButton);
                    GUI.Button(new Rect(posX + 512, posY + 734, 228, 40), new GUIContent(Localisation.GetLocalText("purchase_deploy"), "tooltip_purchase_insufficient_resources"), GeneralUI.instance.mainButton);
                    GUI.contentColor = Color.white;
                }
                else if (purchaseButtonState == 4)
                {
                    if (GUI.Button(new Rect(posX + 762, posY + 734, 228, 40), Localisation.GetLocalText("upgrade"), GeneralUI.instance.mainButton))
                    {
                        Actions.UpgradeUnit(upgradingUnit, selectedUnitType, selectedTransportType);

                        uiTemplate.unitQueue.Refresh(App.game.scenario.playerAlliance);

                        if (!GeneralUI.gameUI.UItemplate.wasQueueOpen)
                        {
                            uiTemplate.unitQueue.Hide();
                        }
                        Hide();
                        CursorActions.SetSelectedUnit(upgradingUnit);
                        SoundPlayer.Play(SoundPlayer.enums.upgrade);
                    }
                }
                else if (purchaseButtonState == 5)
                {
                    GUI.contentColor = GeneralUI.red;
                    GUI.Button(new Rect(posX + 762, posY + 734, 228, 40), new GUIContent(Localisation.GetLocalText("upgrade"), "tooltip_upgrade_insufficient_supply"), GeneralUI.instance.mainButton);
                    GUI.contentColor = Color.white;
                }
                else if (purchaseButtonState == 6)
                {
                    GUI.contentColor = GeneralUI.red;
                    GUI.Button(new Rect(posX + 762, posY + 734, 228, 40), new GUIContent(Localisation.GetLocalText("upgrade"), "tooltip_purchase_insufficient_resources"), GeneralUI.instance.mainButton);
                    GUI.contentColor = Color.white;
                }
                else if (purchaseButtonState == 7)
                {
                    GUI.contentColor = GeneralUI.orange;
                    if (GUI.Button(new Rect(posX + 762, posY + 734, 228, 40), new GUIContent(Localisation.GetLocalText("upgrade"), "tooltip_upgrade_warning_supply"), GeneralUI.instance.mainButton))
                    {
                        Actions.UpgradeUnit(upgradingUnit, selectedUnitType, selectedTransportType);

                        uiTemplate.unitQueue.Refresh(App.game.scenario.playerAlliance);

                        if (!GeneralUI.gameUI.UItemplate.wasQueueOpen)
                        {
                            uiTemplate.unitQueue.Hide();
                        }
                        Hide();
                        CursorActions.SetSelectedUnit(upgradingUnit);
                        SoundPlayer.Play(SoundPlayer.enums.upgrade);
                    }
                    GUI.contentColor = Color.white;
                }
                else if (purchaseButtonState == 8)
                {
                    GUI.contentColor = GeneralUI.red;
                    GUI.Button(new Rect(posX + 762, posY + 734, 228, 40), new GUIContent(Localisation.GetLocalText("upgrade"), "tooltip_purchase_carrier_incompatible"), GeneralUI.instance.mainButton);
                    GUI.contentColor = Color.white;
                }
            }

            if (GUI.Button(new Rect(posX + 20, posY + 734, 228, 40), Localisation.GetLocalText("close"), GeneralUI.instance.mainButton))
            {
                if (!GeneralUI.gameUI.UItemplate.wasQueueOpen)
                {
                    uiTemplate.unitQueue.Hide();
                }
                Hide();
                SoundPlayer.Play(SoundPlayer.enums.eventClose);
            }

            Tooltip.Set(GUI.tooltip);
        }
    }//End of GUI

    void SelectUnitType(UnitType unitType)
    {
        GeneralUI.gameUI.OnUnitSelect(unitType);
        if(unitType != null)
        {
            if (!unitType.uClass.transport)
            {
                selectedUnitType = unitType;
                if (upgradingUnit != null)
                {
                    if (upgradingUnitType.id != unitType.id)
                    {
                        selectedCost = GameProduction.GetUpgradeCost(upgradingUnit, unitType, App.game.actualGameState);
                    }
                    else
                    {
                        selectedCost = 0;
                    }
                }
                else
                {
                    selectedCost = GameProduction.GetUnitTypeCost(unitType, selectedFaction);
                }
                selectedSupply = unitType.stats.supply[unitType.category.id];
                if (upgradingUnit != null)
                {
                    selectedSupply -= upgradingUnitType.stats.supply[upgradingUnitType.category.id];
                }
                GetVisibleTransports();
                CheckPurchaseButtonState();
            }
            else
            {
                selectedTransportType = unitType;
            }
        }
    }

    /// <summary>
    /// Figure out which Factions, Classes, UnitTypes and Transports we are allowed to build on this map. We assumed that some mods will be making tweaks to what you can build per map in the campaigns.
    /// </summary>
    public void GetAvailableUnits()
    {
        availableClasses = new Dictionary<Faction, List<UnitClass>>();
        availableUnitTypes = new Dictionary<Faction, List<UnitType>>();

        foreach (Faction faction in App.game.scenario.factions)
        {
            if (faction.alliance == App.game.scenario.playerAlliance && faction.canPurchase)
            {
                availableUnitTypes.Add(faction, new List<UnitType>());
                availableClasses.Add(faction, new List<UnitClass>());
            }
        }

        //Get highest class id 
        int highestClassId = 0;
        foreach (UnitClass uClass in App.unitClasses)
        {
            if (uClass.id > highestClassId)
            {
                highestClassId = uClass.id;
            }
        }

        Dictionary<Faction, bool[]> tempAvailablePerFaction = new Dictionary<Faction, bool[]>();
        foreach (Faction faction in App.game.scenario.playerAlliance.factions)
        {
            tempAvailablePerFaction.Add(faction, new bool[highestClassId + 1]);
        }

        //Verify unit type expenses at the start of the battle if it is a skirmish. Campaigns are determined locally with the help of the campaign configs.
        int[] totalCommand = new int[3];
        if (App.game.scenario.skirmishMap != null)
        {
            for (int cat = 0; cat < 3; cat++)
            {
                totalCommand[cat] = App.game.scenario.playerAlliance.factions[0].state.command[cat];
            }

            //Loop through all units and modify cost to reflect initial upkeep.
            IList<Unit> units = App.game.scenario.playerAlliance.factions[0].state.units;
            for (int u = 0; u < ((ICollection<Unit>)units).Count; u++)
            {
                Unit unit = App.game.scenario.playerAlliance.factions[0].state.units[u];

                if (unit.core != -1)
                { //Is deployed
                    totalCommand[unit.state.originalType.category.id] += unit.state.originalType.stats.supply[unit.state.originalType.category.id];
                }
            }
        }

        foreach (UnitType unitType in App.unitTypes)
        {//Loop through all possible unit types
            if (App.game.campaign == null || App.game.campaign.disabledCategories == null || !App.game.campaign.disabledCategories[unitType.category.id])
            { //This unit is not disabled in the category

                foreach (Faction faction in App.game.scenario.playerAlliance.factions)
                { //Loop through faction (should only be 1)

                    if (faction.canPurchase && GameProduction.IsUnitAvailable(faction, unitType, App.game.actualGameState))
                    { //This unit is available for this faction.
                        if (App.game.scenario.skirmishMap == null || (totalCommand[unitType.category.id] >= unitType.stats.supply[unitType.category.id]))
                        {//Production limit
                            if (!unitType.uClass.noPurchase)
                            {
                                tempAvailablePerFaction[faction][unitType.uClass.id] = true;
                            }
                            availableUnitTypes[faction].Add(unitType);
                        }
                    }
                }
            }
        }

        //Add all unique types to the available ones (so we have a class dropdown that updates per faction)
        for (int f = 0; f < App.game.scenario.playerAlliance.factions.Count; f++)
        {
            for (int uc = 0; uc < App.unitClasses.Count; uc++)
            {
                if (tempAvailablePerFaction[App.game.scenario.playerAlliance.factions[f]][App.unitClasses[uc].id])
                {
                    availableClasses[App.game.scenario.playerAlliance.factions[f]].Add(App.unitClasses[uc]);
                }
            }
        }
    }

    /// <summary>
    /// Figure out which Classes and UnitTypes need to be shown now.
    /// </summary>
    public void GetVisibleUnits()
    {
        unitBoxes.Clear();
        foreach (UnitType unitType in availableUnitTypes[selectedFaction])
        {
            if (unitType.uClass == selectedClass)
            {
                if (unitType == upgradingUnitType || GameProduction.IsUnitTypePurchasable(unitType))
                {
                    //As we cycle we can set this here
                    if (upgradingUnit != null && upgradingUnit.state.originalType.id == unitType.id)
                    {
                        selectedUnitType = unitType;
                    }
                    else
                    {   //If we are not upgrading, verify this unit is still available. 
                        if (!GameProduction.IsUnitAvailable(selectedFaction, unitType, App.game.actualGameState))
                        {
                            continue;
                        }
                    }

                    PurchaseUnitBox newUnitBox = new PurchaseUnitBox();
                    newUnitBox.unitType = unitType;
                    newUnitBox.icon = Memory.LoadUIUnit(unitType);
                    newUnitBox.name = Localisation.GetLocalText("unit_" + unitType.id);

                    if (upgradingUnit != null && upgradingUnitType != unitType && GameProduction.IsUnitTypeSeries(upgradingUnitType, unitType.series) && !upgradingUnit.IsFreshPurchase())
                    {//Check to see if it's the same series for discounts if we are upgrading
                        newUnitBox.discount = true;
                        newUnitBox.rpColor = Color.cyan;
                    }

                    int cost = 0;
                    if (upgradingUnit != null)
                    {
                        if (upgradingUnitType != unitType)
                        {
                            cost = GameProduction.GetUpgradeCost(upgradingUnit, unitType, App.game.actualGameState);
                        }
                    }
                    else
                    {
                        cost = GameProduction.GetUnitTypeCost(unitType, selectedFaction);
                    }

                    if (cost != 0)
                    {
                        if (cost < 0)
                        { //This is a refund so we show green LP income
                            newUnitBox.rp = "+" + Mathf.Abs(cost);
                            newUnitBox.rpColor = GeneralUI.green;
                        }
                        else
                        {
                            newUnitBox.rp = cost.ToString();
                        }

                        if (cost > selectedFaction.state.resources)
                        { //NotEnough LP
                            newUnitBox.rpColor = GeneralUI.red;
                        }
                    }
                    else
                    {
                        newUnitBox.rp = "-";
                    }

                    int upkeep = unitType.stats.supply[unitType.category.id];
                    if (upgradingUnit != null)
                    {
                        upkeep -= upgradingUnitType.stats.supply[upgradingUnitType.category.id];
                    }

                    if (upkeep > selectedFaction.state.command[unitType.category.id])
                    { //NotEnough CP
                        newUnitBox.cpColor = GeneralUI.orange;
                    }

                    if (upkeep < 0)
                    {
                        newUnitBox.cpColor = GeneralUI.green;
                        newUnitBox.cp = "+" + Mathf.Abs(upkeep);
                    }
                    else if (upkeep == 0)
                    {
                        newUnitBox.cp = "-";
                    }
                    else
                    {
                        newUnitBox.cp = upkeep.ToString();
                    }

                    unitBoxes.Add(newUnitBox);
                    if (selectedUnitType == unitType)
                    {
                        selectedCost = cost;
                        selectedSupply = upkeep;
                    }
                }
            }
        }

        GetVisibleTransports();
    }

    /// <summary>
    /// We want to be able to call this from elsewhere to update the transport cost preview.
    /// </summary>
    public void GetVisibleTransports()
    {//Check for transports and add all of those at the bottom...
        transportBoxes.Clear();
        selectedTransportType = null;

        if (selectedUnitType != null && selectedUnitType.transportTypes.Count > 0 && selectedUnitType.uClass.id == selectedClass.id)
        {//This unit class does have transports.

            foreach (UnitType transportType in selectedUnitType.transportTypes)
            {//Each unit type can have only one of each transport type configured
                if (GameProduction.IsUnitTypePurchasable(transportType) && GameProduction.IsUnitAvailable(selectedFaction, transportType, App.game.actualGameState))
                {
                    if (transportBoxes.Count == 0 && !selectedUnitType.transportRequired)
                    {
                        CreateNoTransportBox();
                    }

                    if (upgradingUnit != null && upgradingUnit.state.transportOrganic != null && upgradingUnit.state.transportOrganic.id == transportType.id)
                    {
                        selectedTransportType = transportType;
                    }
                    else if (selectedUnitType.transportRequired && selectedTransportType == null)
                    {
                        selectedTransportType = transportType;
                    }

                    PurchaseUnitBox newTransportBox = new PurchaseUnitBox();
                    newTransportBox.unitType = transportType;
                    newTransportBox.icon = Memory.LoadUIUnit(transportType);
                    newTransportBox.name = Localisation.GetLocalText("unit_" + transportType.id);

                    if (upgradingUnit != null && upgradingUnit.state.transportOrganic == transportType)
                    {
                        newTransportBox.rp = "-"; //Transport is organic, so no added cost.
                    }
                    else
                    {
                        int cost = 0;
                        if (upgradingUnit != null)
                        {
                            bool fresh = upgradingUnit.IsFreshPurchase();
                            //We want to keep the initial base cost in the product cost. Fresh purchase will also let us know if it's a discount series purchase
                            cost = GameProduction.GetUnitTypeCost(transportType, selectedFaction, upgradingUnit.state.transportOrganic, fresh);
                        }
                        else
                        {
                            cost = GameProduction.GetUnitTypeCost(transportType, selectedFaction);
                        }

                        if (cost + selectedCost < 0)
                        { //This is a refund so we show green LP income
                            newTransportBox.rpColor = GeneralUI.green;
                            if (cost < 0)
                            {
                                newTransportBox.rp = "+" + Mathf.Abs(cost + selectedCost) + " (+" + Mathf.Abs(cost) + ")";
                            }
                            else
                            {
                                newTransportBox.rp = "+" + Mathf.Abs(cost + selectedCost) + " (" + cost + ")";
                            }
                        }
                        else if (cost < 0)
                        {
                            newTransportBox.rp = ((cost + selectedCost)) + " (+" + Mathf.Abs(cost) + ")";
                        }
                        else
                        {
                            newTransportBox.rp = ((cost + selectedCost)) + " (" + cost + ")";
                        }

                        if (cost + selectedCost > selectedFaction.state.resources)
                        {//NotEnough LP
                            newTransportBox.rpColor = GeneralUI.red;
                        }
                    }

                    int upkeep = transportType.stats.supply[transportType.category.id] + selectedSupply;

                    //Take original upkeep into account if this is an upgrade
                    if (upgradingUnit != null && upgradingUnit.state.transportOrganic != null)
                    {
                        upkeep -= upgradingUnit.state.transportOrganic.stats.supply[upgradingUnitType.category.id];
                    }

                    if (upkeep < 0)
                    {
                        newTransportBox.cpColor = GeneralUI.green;
                        newTransportBox.cp = "+" + Mathf.Abs(upkeep);
                    }
                    else if (upkeep == 0)
                    {
                        newTransportBox.cp = "-";
                    }
                    else
                    {
                        newTransportBox.cp = upkeep.ToString();
                    }

                    if (upkeep > selectedFaction.state.command[transportType.category.id])
                    { //NotEnough CP
                        newTransportBox.cpColor = GeneralUI.orange;
                    }

                    transportBoxes.Add(newTransportBox);
                }
            }
        }
    }

    private void CreateNoTransportBox()
    { //Called when the unit can accept transports, but it's not required, so we assume they don't already have one yet.
        PurchaseUnitBox newTransportBox = new PurchaseUnitBox();
        newTransportBox.name = Localisation.GetLocalText("no_transport");

        newTransportBox.icon = noTransport;

        if (upgradingUnit != null && upgradingUnit.state.transportOrganic != null)
        {
            if (upgradingUnit.state.transportOrganic.stats.supply[upgradingUnitType.category.id] > 0)
            {
                newTransportBox.cpColor = GeneralUI.green;
                newTransportBox.cp = "+" + Mathf.Abs(upgradingUnit.state.transportOrganic.stats.supply[upgradingUnitType.category.id]);
            }

            //Is this ALSO a fresh purchase that's discounted because it's the same series? (then this is discounted already)
            if (upgradingUnit.IsFreshPurchase())
            {
                int cost = selectedCost - GameProduction.GetUnitTypeCost(upgradingUnit.state.transportOrganic);
                if (cost < 0)
                { //This is a refund so we show green LP income
                    newTransportBox.rpColor = GeneralUI.green;
                    newTransportBox.rp = "+" + Mathf.Abs(cost) + " (-)";
                }
                else
                {
                    newTransportBox.rp = cost + " (-)";
                }
            }
            else
            {
                newTransportBox.rp = selectedCost + " (-)";
            }
        }
        else
        {
            newTransportBox.cp = "-";
            newTransportBox.rp = selectedCost + " (-)";
        }

        transportBoxes.Add(newTransportBox);
    }

    void CheckPurchaseButtonState()
    {
        purchaseButtonState = 0;
        if (selectedUnitType != null)
        {
            if (upgradingUnit == null)
            {//Are there not enough resources for this purchase or are we over our supply limit?

                if (GameProduction.CanAffordUnit(selectedFaction, selectedUnitType, selectedTransportType, App.game.actualGameState))
                {
                    if (GameDeployment.CanDeployUnitCP(selectedFaction, selectedUnitType, selectedTransportType, App.game.actualGameState))
                    {//Even though we check if there is room for this unit before we add it to the queue, when we deploy automatically at the end when there is only one HQ, we still need this.
                        purchaseButtonState = 1;
                    }
                    else
                    {
                        purchaseButtonState = 2;
                    }
                }
                else
                {
                    purchaseButtonState = 3;
                }
            }
            else
            {
                if (selectedUnitType.id == upgradingUnitType.id)
                {
                    if (selectedTransportType == null && upgradingUnit.state.transportOrganic == null)
                    {//Before we cycled through, nothing has changed
                        return;
                    }
                    else if (selectedTransportType != null && upgradingUnit.state.transportOrganic != null && selectedTransportType.id == upgradingUnit.state.transportOrganic.id)
                    {//Before we cycled through, nothing has changed
                        return;
                    }
                }

                //Can we afford both the upgrade and transport?
                if (selectedUnitType.id != upgradingUnitType.id && (GameProduction.GetUnitTypeCost(selectedUnitType, selectedFaction, upgradingUnitType, upgradingUnit.IsFreshPurchase()) > selectedFaction.state.resources))
                {
                    purchaseButtonState = 6;
                    return;
                }

                //Do we have an organic transport we can't afford
                if (selectedTransportType != null)
                {
                    if (upgradingUnit.state.transportOrganic == null || selectedTransportType.id != upgradingUnit.state.transportOrganic.id)
                    {
                        if (GameProduction.GetUnitTypeCost(selectedTransportType, selectedFaction, upgradingUnit.state.transportOrganic, upgradingUnit.IsFreshPurchase()) > selectedFaction.state.resources)
                        {
                            purchaseButtonState = 6;
                            return;
                        }
                    }
                }

                //Are we adding too much supply if deployed?
                int[] supplies = new int[3];
                if (upgradingUnit.IsDeployed() || upgradingUnit.state.carriedBy != null)
                {
                    if (upgradingUnit.state.carriedBy != null && !upgradingUnit.state.carriedBy.state.unitType.hangar)
                    { //Is incompatible with current carrier
                        bool compatible = false;
                        if (selectedUnitType.carrierClasses != null)
                        {
                            foreach (UnitClass uClass in selectedUnitType.carrierClasses)
                            {
                                if (uClass.id == upgradingUnit.state.carriedBy.state.unitType.uClass.id)
                                {
                                    compatible = true;
                                    break;
                                }
                            }
                        }
                        if (selectedUnitType.carrierTypes != null)
                        {
                            foreach (UnitType carrierType in selectedUnitType.carrierTypes)
                            {
                                if (carrierType.id == upgradingUnit.state.carriedBy.state.unitType.id)
                                {
                                    compatible = true;
                                    break;
                                }
                            }
                        }
                        if (!compatible)
                        {
                            purchaseButtonState = 8;
                            return;
                        }
                    }

                    for (int cat = 0; cat < 3; cat++)
                    {
                        supplies[cat] = selectedUnitType.stats.supply[cat] - upgradingUnit.GetCommandCost(App.game.actualGameState);
                        if (selectedTransportType != null)
                        {
                            if (upgradingUnit.state.transportOrganic == null || selectedTransportType.id != upgradingUnit.state.transportOrganic.id)
                            {
                                supplies[cat] += selectedTransportType.stats.supply[cat];
                            }
                        }
                    }
                }
                else
                {
                    for (int cat = 0; cat < 3; cat++)
                    {
                        supplies[cat] = selectedUnitType.stats.supply[cat];
                        if (selectedTransportType != null)
                        {
                            supplies[cat] += selectedTransportType.stats.supply[cat];
                        }
                    }
                }

                for (int cat = 0; cat < 3; cat++)
                {
                    if (supplies[cat] > 0 && supplies[cat] > selectedFaction.state.command[cat])
                    {
                        if (upgradingUnit.IsDeployed())
                        {
                            purchaseButtonState = 5;
                        }
                        else
                        {
                            purchaseButtonState = 7;
                        }
                        return;
                    }
                }

                purchaseButtonState = 4;

            }
        }
    }

    private Unit CheckDeadUnitOfThisClass(UnitType unitType)
    {
        Unit deadUnit = null;

        foreach (Unit unit in App.game.scenario.state.units)
        {
            if (unit.IsDead() && unit.faction.id == selectedFaction.id && unit.state.unitType.uClass.id == unitType.uClass.id &&
                    unit.core != -1 && unit.state.unitType.category.id == unitType.category.id && !unit.state.unitType.noUpgrade && unit.state.unitType == unitType)
            {//NoUpgrade added for unit types that can only be purchased new.
                if (deadUnit == null || deadUnit.state.experience < unit.state.experience)
                { //We only want to revive units with the same unittype as we are here. We return the most experienced one.
                    deadUnit = unit;
                }
            }
        }

        return deadUnit;
    }

    private void PurchaseNewUnit()
    { //Standard automated core assignment
        PurchaseNewUnit(false);
    }

    private void PurchaseNewUnit(Boolean andDeploy)
    { //If it made it this far, this unit does not have a dead unit alternative AND we have resources available and space available.

        if (andDeploy)
        {
            GeneralUI.gameUI.selectPurchased = true;
        }

        Actions.PurchaseUnit(selectedFaction, selectedUnitType, selectedTransportType, selectedCore);
        CheckPurchaseButtonState();

        if (andDeploy)
        {
            this.Hide();
        }
    }

    private void PurchaseDeadUnit(Unit unit)
    {
        PurchaseDeadUnit(unit, false);
    }

    private void PurchaseDeadUnit(Unit unit, Boolean andDeploy)
    { //We want to revive the dead unit. We can do this since the faction can afford both an initial purchase, and an upgrade, while the player does not HAVE to choose the revival and do it yet, making choices about what to revive & restore more meaningful and complex.

        if (andDeploy)
        {
            GeneralUI.gameUI.selectPurchased = true;
        }

        Actions.ReviveUnit(unit, selectedUnitType, selectedTransportType);
        CheckPurchaseButtonState();

        if (andDeploy)
        {
            this.Hide();
        }
    }

    /// <summary>
    /// Iterate through the purchasable factions
    /// </summary>
    void SelectNextFaction()
    {
        Boolean next = false;
        if (factions.Count > 1)
        {
            foreach (Faction faction in factions)
            {
                if (selectedFaction.id == faction.id)
                {
                    next = true;
                }
                else if (next)
                {
                    SelectFaction(faction);
                    return;
                }
            }
        }
        SelectFaction(factions[0]);
    }

    void SelectFaction(Faction faction)
    {
        selectedFaction = faction;
        GeneralUI.gameUI.UItemplate.productionFaction = faction;

        if (availableClasses[selectedFaction].Contains(selectedClass))
        {
            selectedTransportType = null;
            GetVisibleUnits();
        }
        else
        {
            selectedClass = availableClasses[selectedFaction][0];
            selectedTransportType = null;
            GetVisibleUnits();
        }
        selectedTransportType = null;
        SelectUnitType(unitBoxes[0].unitType);
    }

    /// <summary>
    /// Figure out what factions we want to show in the center, from the previous availability check.
    /// </summary>
    public void GetValidFactions()
    {
        //Show the factions
        factions.Clear();
        foreach (Faction faction in App.game.scenario.playerAlliance.factions)
        {
            if (faction.canPurchase && FactionHasUnits(faction))
            {
                factions.Add(faction);
            }
        }
    }

    Boolean FactionHasUnits(Faction faction)
    {
        foreach (UnitType type in App.unitTypes)
        {
            if (type.factionTypes.Contains(faction.factionType))
            {
                if (GameProduction.IsUnitTypePurchasable(type) && GameProduction.IsUnitAvailable(faction, type, App.game.actualGameState))
                {
                    return true;
                }
            }
        }

        return false;
    }

}
