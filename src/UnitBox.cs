/*
 * Draws a box with immediate-mode GUI on every OnGUI call, showing either a unit or a terrain
 * type. InitUnit and InitTerrain switch content, clear the other reference and load the matching
 * icon. OnGUI then draws the background, picture and localized labels for that mode, and clicking
 * a unit's name toggles the rename panel for it.
 */
using UnityEngine;

public class UnitBox : MonoBehaviour
{
    public Texture2D box;
    public Texture2D titleBox;
    public int posX;
    public int posY;
    public string content = "unit"; //unit, terrain
    public Unit unit;
    public TerrainType terrainType;
    public Texture2D icon;

    public GUIStyle buttonRename;
    public GUIStyle textTypeName;

    public void InitUnit(int x, int y, Unit boxUnit)
    {
        content = "unit";
        // Passing -1 for a coordinate keeps the previous position.
        if (x != -1)
            posX = x;
        if (y != -1)
            posY = y;
        unit = boxUnit;
        terrainType = null;
        // With a null unit, the old icon stays, and OnGUI draws only the empty background box.
        if (boxUnit != null)
        {
            icon = Memory.LoadUIUnit(unit.state.unitType);
        }
    }

    public void InitTerrain(int x, int y, TerrainType boxTerrain)
    {
        content = "terrain";
        if (x != -1)
            posX = x;
        if (y != -1)
            posY = y;
        terrainType = boxTerrain;
        unit = null;
        icon = Memory.LoadUITerrain(terrainType);
    }

    void OnGUI()
    {
        GUI.DrawTexture(new Rect((float)posX, (float)posY, (float)box.width, (float)box.height), box, ScaleMode.StretchToFill, true, 0.0f);
        if (content == "unit" && unit != null)
        {
            if(icon != null)
                GUI.DrawTexture(new Rect((float)(posX + 18), (float)(posY + 25), 150, 105), icon, ScaleMode.StretchToFill, true, 0.0f);

            string unitName;
            // A custom name equal to GeneralUI.emptyString means the unit was never renamed, so
            // the localized type name is shown instead.
            if (unit.history.customName == GeneralUI.emptyString)
                unitName = Localisation.GetLocalText("unit_" + unit.State(App.game.actualGameState).unitType.id);
            else
                unitName = unit.history.customName;
            if (GUI.Button(new Rect((float)(posX), (float)(posY), (float)box.width, 16), unitName, buttonRename))
            {
                GeneralUI.renamePanel.Toggle(unit);
            }
            // The type name is shown below the picture even when the title shows a custom name.
            GUI.Label(new Rect((float)(posX), (float)(posY + 87), (float)box.width, 39), Localisation.GetLocalText("unit_" + unit.State(App.game.actualGameState).unitType.id), textTypeName);
        }

        else if (content == "terrain")
        {
            GUI.DrawTexture(new Rect((float)(posX + 8), (float)(posY + 13), 168, 105), icon, ScaleMode.StretchToFill, true, 0.0f);
            GUI.DrawTexture(new Rect((float)(posX + 10), (float)(posY), (float)titleBox.width, (float)titleBox.height), titleBox, ScaleMode.StretchToFill, true, 0.0f);
            GUI.Label(new Rect((float)(posX), (float)(posY), (float)box.width, 16), Localisation.GetLocalText("terrain_" + terrainType.name), buttonRename);
        }
    }
}
