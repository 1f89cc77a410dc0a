/*
 * Shows a modal panel describing the terrain of one hex. Show reads the terrain's current stats
 * from the actual game state and caches them as display strings. OnGUI draws the background, the
 * name, a picture and a four-by-two grid of those strings, with hover tooltips and a close button.
 * While the panel is visible, Update turns off cursor and camera controls every frame. Start
 * centres the panel and hides it, so it stays inactive until Show or Toggle is called.
 */
using UnityEngine;

public class TerrainInfoPanel : MonoBehaviour
{
    public bool visible;

    public Texture2D background;

    public GUIStyle titleStyle;

    public GUIStyle statsStyle;

    private int posX = 10;

    private int posY = 10;

    private TerrainType selectedTerrain;

    public string terrainTypeName;

    private Texture2D terrainTypeImage;

    private Hex selectedHex;

    public int mapHexWidth = 20;

    public int mapHexHeight = 20;

    private string[] stats = new string[8];

    /// <summary>
    /// Slot i of stats pairs with the tooltip key at the same index; an empty key means that slot
    /// shows no tooltip.
    /// </summary>
    private string[] tooltips = new string[8];

    private string tooltip = string.Empty;

    private void Start()
    {
        posX = (Screen.width - background.width) / 2;
        // Centre vertically after reserving 200 pixels on screens 1024 or more tall and 160 on
        // shorter ones.
        if (Screen.height >= 1024)
        {
            posY = (Screen.height - background.height - 200) / 2;
        }
        else
        {
            posY = (Screen.height - background.height - 160) / 2;
        }
        tooltips[0] = "tooltip_terrain_offensive_bonus";
        tooltips[1] = "tooltip_terrain_defensive_bonus";
        tooltips[2] = "tooltip_terrain_cover_rating";
        tooltips[3] = string.Empty;
        tooltips[4] = "tooltip_terrain_disruption_value";
        tooltips[5] = "tooltip_terrain_disembark_penalty";
        tooltips[6] = string.Empty;
        tooltips[7] = string.Empty;
        Hide();
    }

    public void Show(Hex hex)
    {
        visible = true;
        base.gameObject.SetActive(visible);
        selectedHex = hex;
        selectedTerrain = selectedHex.GetTerrainType();
        terrainTypeName = Localisation.GetLocalText("terrain_" + selectedTerrain.name);
        terrainTypeImage = Memory.LoadUITerrain(selectedTerrain);
        // Whole numbers get ".0" appended, so 2 shows as "2.0" while 1.5 stays "1.5".
        if (selectedTerrain.GetCurrentStats(App.game.actualGameState).offensive_bonus % 1f == 0f)
        {
            stats[0] = selectedTerrain.GetCurrentStats(App.game.actualGameState).offensive_bonus + ".0";
        }
        else
        {
            stats[0] = selectedTerrain.GetCurrentStats(App.game.actualGameState).offensive_bonus.ToString();
        }
        if (selectedTerrain.GetCurrentStats(App.game.actualGameState).defensive_bonus % 1f == 0f)
        {
            stats[1] = selectedTerrain.GetCurrentStats(App.game.actualGameState).defensive_bonus + ".0";
        }
        else
        {
            stats[1] = selectedTerrain.GetCurrentStats(App.game.actualGameState).defensive_bonus.ToString();
        }
        stats[2] = selectedTerrain.GetCurrentStats(App.game.actualGameState).cover + "%";
        if (selectedTerrain.GetCurrentStats(App.game.actualGameState).disruption != 0)
        {
            // Disruption is shown divided by ten with a leading minus; zero shows as a lone dash.
            stats[4] = "-" + selectedTerrain.GetCurrentStats(App.game.actualGameState).disruption / 10;
        }
        else
        {
            stats[4] = "-";
        }
        // Subtraction runs before concatenation, so a disembark of 75 shows as "-25%".
        stats[5] = selectedTerrain.GetCurrentStats(App.game.actualGameState).disembark - 100 + "%";
    }

    public void Hide()
    {
        visible = false;
        base.gameObject.SetActive(visible);
    }

    public void Toggle()
    {
        // Reuses the hex from the previous Show call.
        Toggle(selectedHex);
    }

    public void Toggle(Hex hex)
    {
        if (visible)
        {
            Hide();
        }
        else
        {
            Show(hex);
        }
    }

    private void Update()
    {
        if (visible)
        {
            CursorActions.controlsActive = false;
            App.map.cameraControl.controlsActive = false;
        }
    }

    private void OnGUI()
    {
        if (visible)
        {
            // A lower depth draws on top of OnGUI layers with a higher depth.
            GUI.depth = -15;
            GUI.DrawTexture(new Rect(posX, posY, background.width, background.height), background, ScaleMode.ScaleAndCrop);
            GUI.Label(new Rect(posX + 27, posY + 24, 230f, 40f), terrainTypeName, titleStyle);
            GUI.DrawTexture(new Rect(posX + 38, posY + 65, 208f, 150f), terrainTypeImage, ScaleMode.ScaleAndCrop, alphaBlend: false);
            for (int i = 0; i < stats.Length; i++)
            {
                // Column i%4 steps 61 pixels and row i/4 steps 76, so slot 5 lands at (posX+88,
                // posY+356).
                GUI.Label(new Rect(posX + 27 + 61 * (i % 4), posY + 280 + 76 * (i / 4), 48f, 20f), stats[i], statsStyle);
            }
            // Cleared on each GUI pass, so a tooltip only lasts while the mouse stays over a slot.
            tooltip = string.Empty;
            // Quick bounds test over the whole grid before checking each cell.
            if (GeneralUI.mouseX > posX + 27 && GeneralUI.mouseX < posX + 258 && GeneralUI.mouseY > posY + 239 && GeneralUI.mouseY < posY + 379)
            {
                for (int j = 0; j < stats.Length; j++)
                {
                    // Each hover cell is 48 wide and 64 tall and starts 41 pixels above its label;
                    // for slot 5 that is x in (posX+88, posX+136) and y in (posY+315, posY+379).
                    if (GeneralUI.mouseX > posX + 27 + 61 * (j % 4) && GeneralUI.mouseX < posX + 75 + 61 * (j % 4) && GeneralUI.mouseY > posY + 239 + 76 * (j / 4) && GeneralUI.mouseY < posY + 303 + 76 * (j / 4))
                    {
                        tooltip = tooltips[j];
                    }
                }
            }
            if (tooltip != string.Empty)
            {
                Tooltip.Set(tooltip);
            }
            if (GUI.Button(new Rect(posX + 28, posY + 392, 228f, 40f), Localisation.GetLocalText("close"), GeneralUI.instance.mainButton))
            {
                SoundPlayer.Play(0);
                Hide();
            }
        }
    }
}
