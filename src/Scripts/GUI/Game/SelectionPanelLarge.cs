using UnityEngine;
using System.Collections.Generic;

public class SelectionPanelLarge : MonoBehaviour
{
Unit selectedUnit;
UnitType selectedUnitType;

Unit hoveredUnit;
UnitType hoveredUnitType;

Commander selectedCommander;

Hex selectedHex;

public int posX;
public int posY;

public Texture2D[] unitIcons = new Texture2D[2];
public Texture2D[] miniIcons = new Texture2D[2];
public string[] miniNames = new string[2];

public Texture2D[] nationIcons = new Texture2D[2];
Faction[] unitFactions = new Faction[2];

int[] xpIcons = new int[2];
int[] xpIconWidths = new int[2];
int[] xpIconHeights = new int[2];

public Texture2D unitBox;
public Texture2D boxTitle;
public Texture2D traitsBox;
public Texture2D terrainIcon;

public int selectedTerrain = -1;

public GUIStyle buttonRename;
public GUIStyle buttonInfo;
public GUIStyle buttonSell;
public GUIStyle textTypeName;
public GUIStyle strengthStyle;
public GUIStyle traitsText;

string selectedTypeName;
string hoveredTypeName;

bool displayTraits;

float scrollPosition;

List<Trait> traits = new List<Trait>();

private Color gold = new Color(1f, 0.886f, 0.427f);

public bool visible;

public UnitStatsPanelLarge statspanel;

void Awake()
{
    statspanel.gameObject.SetActive(false);
    enabled = false;
}

// Use this for initialization
void Start ()
{

}


public void Init(int x, int y)
{
    posX = x;
    posY = y;
    statspanel.Init(posX + 239, posY + 40, 99);
}

public void Show()
{
    visible = true;
    enabled = true;

    GeneralUI.gameUI.mode = GameUI.modes.selection;

    statspanel.gameObject.SetActive(visible);
}

public void Hide()
{
    visible = false;
    enabled = false;

    statspanel.gameObject.SetActive(visible);
}

void OnGUI()
{

if (!visible)
{
    return;
}

if (selectedCommander != null)
{
    int x = posX;
    int y = posY + 40;

    GUI.DrawTexture(new Rect(x, y, unitBox.width, unitBox.height), unitBox);
    GUI.DrawTexture(new Rect(x + 15, y + 15, 211, 132), unitIcons[0], ScaleMode.ScaleToFit);
    GUI.Button(new Rect(x + 20, y + 125, 24, 16), new GUIContent(nationIcons[0], "faction_" + unitFactions[0].factionType.name), GeneralUI.instance.emptyStyle);
    GUI.DrawTexture(new Rect(x + 20, y + 2, 201, 18), boxTitle);
    GUI.Label(new Rect(x, y + 2, unitBox.width, 18), Localisation.GetLocalText("commander_" + selectedCommander.type.id), buttonRename);

    GUI.Label(new Rect(x, y + 112, unitBox.width, 39), Localisation.GetLocalText("commander_category_" + selectedCommander.type.category.id), textTypeName);
    GUI.Button(new Rect(x + 18, y + 24, 24, 18), new GUIContent(selectedCommander.type.range.ToString(), "tooltip_command_range"), strengthStyle);
}
else if (selectedUnitType != null)
{

    int x = posX;
    int y = posY + 40;
    
    GUI.DrawTexture(new Rect(x, y, unitBox.width, unitBox.height), unitBox);
    if (unitIcons[0] != null)
    {
        GUI.DrawTexture(new Rect(x + 15, y + 15, 211, 132), unitIcons[0], ScaleMode.ScaleToFit);
    }
    else
    {
        GUI.Label(new Rect(x + 15, y + 15, 211, 132), "placeholder icon", textTypeName);
    }
    GUI.Button(new Rect(x + 20, y + 125, 24, 16), new GUIContent(nationIcons[0], "faction_" + unitFactions[0].factionType.name), GeneralUI.instance.emptyStyle);

    string text;

    if (selectedUnit != null)
    {

        if (xpIcons[0] != -1)
        {
            GUI.Button(new Rect(x + 80, y + 24, xpIconWidths[0], xpIconHeights[0]), new GUIContent(GeneralUI.xpIcons[xpIcons[0]], (Localisation.GetLocalText("unit_experience") + ": " + selectedUnit.state.experience + "/" + 10000)), GeneralUI.instance.emptyStyle);
        }
        else
        {
            GUI.Button(new Rect(x + 80, y + 24, GeneralUI.xpIcons[0].width, GeneralUI.xpIcons[0].height), new GUIContent(GeneralUI.emptyString, (Localisation.GetLocalText("unit_experience") + ": " + selectedUnit.state.experience + "/" + 10000)), GeneralUI.instance.emptyStyle);
        }

        if (selectedUnit.history.customName == GeneralUI.emptyString)
        {
            text = selectedTypeName;
        }
        else
        {
            text = selectedUnit.history.customName;
        }
    }
    else
    {
        text = selectedTypeName;
    }

    GUI.DrawTexture(new Rect(x + 20, y + 2, 202, 18), boxTitle);

    if (selectedUnit != null)
    {
        if (GUI.Button(new Rect(x, y + 2, unitBox.width, 18), new GUIContent(text, "tooltip_rename"), buttonRename))
        {
            SoundPlayer.Play(0);
            GeneralUI.renamePanel.Toggle(selectedUnit);
        }
        GUI.Button(new Rect(x + 18, y + 24, 24, 18), new GUIContent(selectedUnit.GetVisualStrength(App.game.actualGameState).ToString(), "tooltip_strength"), strengthStyle);
    }
    else
    {
        GUI.Label(new Rect(x, y + 2, unitBox.width, 18), text, buttonRename);
        GUI.Button(new Rect(x + 18, y + 24, 24, 18), new GUIContent("10", "tooltip_strength"), strengthStyle);
    }

    if (selectedUnit != null && selectedUnit.core != -1)
    {
        GUI.contentColor = gold;
    }
    GUI.Label(new Rect(x, y + 112, unitBox.width, 39), selectedTypeName, textTypeName);
    GUI.contentColor = Color.white;

    if (selectedUnit != null)
    {
        if (miniIcons[0] != null)
        {
            GUI.Button(new Rect(x + 175, y + 18, 60, 39), new GUIContent(miniIcons[0], miniNames[0]), GeneralUI.instance.emptyStyle);
        }

        if (selectedUnit.state.newPurchase)
        {
            if (GUI.Button(new Rect(x + 198, y + 119, 29, 29), new GUIContent(GeneralUI.emptyString, ("tooltip_sell_unit," + GameProduction.GetDisbandRefund(selectedUnit, App.game.actualGameState))), buttonSell))
            {
                Actions.DisbandUnit(selectedUnit);
                if (CursorActions.GetSelectedUnit() != null && CursorActions.GetSelectedUnit().id == selectedUnit.id)
                {
                    CursorActions.SetSelectedUnit(null);
                }
            }
        }
        else
        if (GUI.Button(new Rect(x + 198, y + 119, 29, 29), new GUIContent(GeneralUI.emptyString, "tooltip_info_panel"), buttonInfo))
        {
            SoundPlayer.Play(0);

            if (!GeneralUI.gameUI.infoPanel.visible)
            {
                GeneralUI.gameUI.HideMainPanels();
            }
            GeneralUI.gameUI.infoPanel.Toggle(selectedUnit);
        }
    }

}
else if (selectedHex != null)
{
    if (selectedTerrain != selectedHex.GetTerrainType().id)
    {
        selectedTerrain = selectedHex.GetTerrainType().id;
        terrainIcon = Memory.LoadUITerrain(selectedHex.GetTerrainType());
    }

    int x = posX;
    int y = posY + 40;

    GUI.DrawTexture(new Rect(x, y, unitBox.width, unitBox.height), unitBox);

    if (terrainIcon != null)
    {
        GUI.DrawTexture(new Rect(x + 15, y + 15, 211, 132), terrainIcon, ScaleMode.ScaleToFit);
    }

    GUI.DrawTexture(new Rect(x + 20, y + 2, 201, 18), boxTitle);

    if (selectedHex.customName != GeneralUI.emptyString)
    {
        GUI.contentColor = Color.black;
        GUI.Label(new Rect(x + 1, y + 114, unitBox.width, 39), selectedHex.customName, textTypeName);
        GUI.contentColor = Color.white;
        GUI.Label(new Rect(x, y + 112, unitBox.width, 39), selectedHex.customName, textTypeName);
    }

    GUI.Label(new Rect(x, y + 2, unitBox.width, 18), Localisation.GetLocalText("terrain_" + selectedHex.GetTerrainType().name), buttonRename);

    if (GUI.Button(new Rect(x + 198, y + 119, 29, 29), new GUIContent(GeneralUI.emptyString, "tooltip_terrain_info"), buttonInfo))
    {
        SoundPlayer.Play(0);
        GeneralUI.gameUI.terrainInfo.Toggle(selectedHex);
        GeneralUI.gameUI.infoPanel.Hide();
    }
}

if (hoveredUnitType != null && (hoveredUnitType != selectedUnitType || hoveredUnit != selectedUnit))
{

         int x = posX + 489;
         int y = posY + 40;

        GUI.DrawTexture(new Rect(x, y, unitBox.width, unitBox.height), unitBox);

        if (unitIcons[1] != null)
        {
            GUI.DrawTexture(new Rect(x + 15, y + 15, 211, 132), unitIcons[1], ScaleMode.ScaleToFit);
        }

        if (xpIcons[1] != -1)
        {
            GUI.DrawTexture(new Rect(x + 80, y + 24, xpIconWidths[1], xpIconHeights[1]), GeneralUI.xpIcons[xpIcons[1]], ScaleMode.ScaleToFit);
        }

        GUI.Label(new Rect(x + 20, y + 125, 24, 16), new GUIContent(nationIcons[1], "faction_" + unitFactions[1].factionType.name), GeneralUI.instance.emptyStyle);

        string text;

        text = hoveredTypeName;

        if (hoveredUnit != null)
        {
            if (hoveredUnit.history.customName == GeneralUI.emptyString)
            {
                text = hoveredTypeName;
            }
            else
            {
                text = hoveredUnit.history.customName;
            }

            GUI.Label(new Rect(x + 18, y + 24, 24, 18), hoveredUnit.GetVisualStrength(App.game.actualGameState).ToString(), strengthStyle);

            if (miniIcons[1] != null)
            {
                GUI.Button(new Rect(x + 175, y + 18, 60, 39), new GUIContent(miniIcons[1], miniNames[1]), GeneralUI.instance.emptyStyle);
            }

            if (hoveredUnit.state.commander != null)
            {
                GUI.DrawTexture(new Rect(x + 20, y + 2, 202, 18), boxTitle);
            }
        }
        if (hoveredUnit != null && hoveredUnit.core != -1)
        {
            GUI.contentColor = gold;
        }

        GUI.Label(new Rect(x, y + 2, unitBox.width, 18), text, buttonRename);
        GUI.contentColor = Color.white;

        GUI.Label(new Rect(x, y + 112, unitBox.width, 39), hoveredTypeName, textTypeName);
}
else if (selectedUnitType != null)
{
    if ((displayTraits || selectedUnit == null || !selectedUnit.IsDeployed()))
    {

        int x = posX + 492;
        int y = posY + 40;

        GUI.DrawTexture(new Rect(x, y, 232, 160), traitsBox, ScaleMode.ScaleToFit, true);


        if (selectedUnit != null)
        {
            if (GUI.Button(new Rect(x, y + 2, 232, 18), new GUIContent(Localisation.GetLocalText("unit_traits"), "tooltip_view_terrain"), buttonRename))
            {
                displayTraits = false;
            }

        }
        else
        {
            GUI.Label(new Rect(x, y + 2, 232, 18), Localisation.GetLocalText("unit_traits"), buttonRename);
        }

        if (traits.Count == 0)
        {
            GUI.Label(new Rect(x + 12, y + 25, 208, 125), Localisation.GetLocalText("unit_no_traits"), traitsText);
        }
        else
        {
            if (traits.Count > 6)
            {
                scrollPosition = GeneralUI.scrollBarPaper.Vertical(x + 208, y + 29, 200, 120, 0f, traits.Count, scrollPosition, Mathf.Min(6, traits.Count));
            }

            for (int a = 0; a < Mathf.Min(traits.Count, 6); a++)
            {
                GUI.Button(new Rect(x + 11, y + 28 + 20 * a, 212, 20), new GUIContent(Localisation.GetLocalText("trait_" + traits[a + (int)scrollPosition].id + "_title"), "trait_" + traits[a + (int)scrollPosition].id + "_descr"), traitsText);
            }
        }

    }
    else
    {
   
        if (selectedTerrain != selectedUnit.state.hex.GetTerrainType().id)
        {
            selectedTerrain = selectedUnit.state.hex.GetTerrainType().id;
            terrainIcon = Memory.LoadUITerrain(selectedUnit.state.hex.GetTerrainType());
        }

        int x = posX + 489;
        int y = posY + 40;

        GUI.DrawTexture(new Rect(x, y, unitBox.width, unitBox.height), unitBox);

         if (terrainIcon != null)
        {
            GUI.DrawTexture(new Rect(x + 15, y + 15, 211, 132), terrainIcon, ScaleMode.ScaleToFit);
        }

        GUI.DrawTexture(new Rect(x + 20, y + 2, 201, 18), boxTitle);

        if (selectedUnit.state.hex.customName != GeneralUI.emptyString)
        {
            GUI.contentColor = Color.black;
            GUI.Label(new Rect(x + 1, y + 114, unitBox.width, 39), selectedUnit.state.hex.customName, textTypeName);
            GUI.contentColor = Color.white;
            GUI.Label(new Rect(x, y + 112, unitBox.width, 39), selectedUnit.state.hex.customName, textTypeName);
        }

        if (GUI.Button(new Rect(x, y + 2, unitBox.width, 18), new GUIContent(Localisation.GetLocalText("terrain_" + selectedUnit.state.hex.GetTerrainType().name), "tooltip_view_traits"), buttonRename))
        {
            displayTraits = true;
        }

        if (GUI.Button(new Rect(x + 198, y + 119, 29, 29), new GUIContent(GeneralUI.emptyString, "tooltip_terrain_info"), buttonInfo))
        {
            SoundPlayer.Play(0);
            GeneralUI.gameUI.terrainInfo.Toggle(selectedUnit.state.hex);
            GeneralUI.gameUI.infoPanel.Hide();
        }

    }
}
else if (selectedCommander != null)
{
    if (    (displayTraits || selectedUnit == null || !selectedUnit.IsDeployed()))
    {

        int x = posX + 492;
        int y = posY + 40;

        GUI.DrawTexture(new Rect(x, y, 232, 160), traitsBox, ScaleMode.ScaleToFit, true);
        GUI.Label(new Rect(x, y + 2, 232, 18), Localisation.GetLocalText("commander_traits"), buttonRename);

        if (traits.Count == 0)
        {
            GUI.Label(new Rect(x + 12, y + 25, 208, 125), Localisation.GetLocalText("commander_no_traits"), GeneralUI.instance.paperTextMiddle);
        }
        else
        {
            if (traits.Count > 6)
            {
                scrollPosition = GeneralUI.scrollBarPaper.Vertical(x + 208, y + 29, 200, 120, 0f, traits.Count, scrollPosition, Mathf.Min(6, traits.Count));
            }

            for (int a = 0; a < Mathf.Min(traits.Count, 6); a++)
            {
                GUI.Button(new Rect(x + 11, y + 28 + 20 * a, 212, 20), new GUIContent(Localisation.GetLocalText("trait_" + traits[a + (int)scrollPosition].id + "_title"), "trait_" + traits[a + (int)scrollPosition].id + "_descr"), GeneralUI.instance.paperTextMiddle);
            }
        }
    }

}


Tooltip.SetCombined(GUI.tooltip);

}

public void UpdateIcon(Unit unit, UnitType unitType, int id)
{
    UpdateIcon(unit, unitType, null, id);
}

public void UpdateIcon(Unit unit, UnitType unitType, Commander commander, int id)
{
    xpIcons[id] = 0;

    if (unit != null)
    {

        unitType = unit.state.unitType;

        xpIcons[id] = GameExperience.GetExperienceStars(unit, App.game.actualGameState) - 1;

        if (xpIcons[id] != -1)
        {
            xpIconWidths[id] = GeneralUI.xpIcons[xpIcons[id]].width * 8 / 10;
            xpIconHeights[id] = GeneralUI.xpIcons[xpIcons[id]].height * 8 / 10;
        }

        nationIcons[id] = unit.faction.factionType.flag24;
        unitFactions[id] = unit.faction;
        miniIcons[id] = null;

        if (unit.State(App.game.actualGameState).commander == null)
        {
            unitIcons[id] = Memory.LoadUIUnit(unitType);
        }
        else
        {
            unitIcons[id] = Memory.LoadUICommander(unit.state.commander.type);
        }

        if (unit.state.unitType.uClass.transport && unit.state.unitType.id != unit.state.originalType.id)
        {
            miniIcons[id] = Memory.LoadUIUnit(unit.state.originalType);
            miniNames[id] = Localisation.GetLocalText("transporting") + ": " +  Localisation.GetLocalText("unit_" + unit.state.originalType.id);
        }
        else if (unit.state.transportOrganic != null)
        {
            miniIcons[id] = Memory.LoadUIUnit(unit.state.transportOrganic);
            miniNames[id] = Localisation.GetLocalText("transported_by") + ": " + Localisation.GetLocalText("unit_" + unit.state.transportOrganic.id);
        }

    }
    else
        if (unitType != null)
        {
            unitIcons[id] = Memory.LoadUIUnit(unitType);
            nationIcons[id] = GeneralUI.gameUI.UItemplate.productionFaction.factionType.flag24;
            unitFactions[id] = GeneralUI.gameUI.UItemplate.productionFaction;
        }
        else
            if (commander != null)
            {
                unitIcons[id] = Memory.LoadUICommander(commander.type);
                nationIcons[id] = commander.faction.factionType.flag24;
                unitFactions[id] = commander.faction;
            }
}

public void UpdateSelected()
{
    UpdateSelected(null, null, null, null);
}

public void UpdateSelected(Unit unit)
{
    UpdateSelected(unit, null);
}

public void UpdateSelected(Hex hex)
{
    UpdateSelected(null, null, null, hex);
}

public void UpdateSelected(Commander commander)
{
    UpdateSelected(null, null, commander, null);
}

public void UpdateSelected(Unit unit, UnitType unitType)
{
    UpdateSelected(unit, unitType, null, unit != null ? unit.state.hex : null);
}

public void UpdateSelected(Unit unit, UnitType unitType, Commander commander, Hex hex)
{
    selectedUnit = unit;
    selectedCommander = commander;

    selectedUnitType = unitType;
    selectedHex = hex;

    if (selectedUnit != null)
    {
        if (hoveredUnit == selectedUnit)
        {
            hoveredUnit = null;
            hoveredUnitType = null;
        }

        selectedUnitType = selectedUnit.state.unitType;

        if (selectedUnitType.transportNaval || selectedUnitType.id == App.defaultTransportRail.id || (App.constructionSite != null && selectedUnitType.id == App.constructionSite.id))
        {
            selectedTypeName = Localisation.GetLocalText("unit_" + selectedUnit.state.originalType.id);
        }
        else
        {
        selectedTypeName = Localisation.GetLocalText("unit_" + selectedUnitType.id);
        }
    }
    else if (selectedUnitType != null)
    {
        selectedTypeName = Localisation.GetLocalText("unit_" + selectedUnitType.id);
    }

    scrollPosition = 0;

    if (selectedUnitType != null)
    {
        traits = TraitsUI.GetVisibleTraits(selectedUnitType);
    }
    else if (selectedCommander != null)
    {
        traits = TraitsUI.GetVisibleTraits(selectedCommander.type);
    }
    else
    {
        traits.Clear();
    }
    
    UpdateIcon(selectedUnit, selectedUnitType, commander, 0);
    statspanel.Display(selectedUnit, selectedUnitType, hoveredUnit, hoveredUnitType, commander, selectedHex);
}

public void UpdateHovered(Unit unit)
{
    UpdateHovered(unit, null);
}

public void UpdateHovered(Unit unit, UnitType unitType)
{
    hoveredUnit = unit;

    Hex displayHex = null;

    if (hoveredUnit != null)
    {

        if (hoveredUnit == selectedUnit)
        {
            hoveredUnit = null;
            hoveredUnitType = null;
            displayHex = selectedUnit.state.hex;
        }
        else
        {

            hoveredUnitType = hoveredUnit.state.unitType;
            displayHex = hoveredUnit.state.hex;

            if (hoveredUnitType.transportNaval || hoveredUnitType.id == App.defaultTransportRail.id || (App.constructionSite != null && hoveredUnitType.id == App.constructionSite.id))
            {
                hoveredTypeName = Localisation.GetLocalText("unit_" + hoveredUnit.state.originalType.id);
            }
            else
            {
                hoveredTypeName = Localisation.GetLocalText("unit_" + hoveredUnitType.id);
            }
        }
    }
    else
    {
        hoveredUnitType = unitType;

        if (selectedUnit != null)
        {
            displayHex = selectedUnit.state.hex;
        }

        if (hoveredUnitType != null)
        {
            hoveredTypeName = Localisation.GetLocalText("unit_" + hoveredUnitType.id);
        }
    }

    UpdateIcon(hoveredUnit, hoveredUnitType, 1);
    statspanel.Display(selectedUnit, selectedUnitType, hoveredUnit, hoveredUnitType, GeneralUI.gameUI.selectedCommander, displayHex);
}


}
