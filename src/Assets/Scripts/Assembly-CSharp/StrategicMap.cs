/*
 * Draws a full-screen strategic overview. The constructor captures the map camera once into a
 * screen-sized background, fits the map to the screen and derives pixel sizes from that fit.
 * CallGUI then draws the background, capture-point markers and visible living units, converting
 * hex coordinates to pixels with the same scale and offsets. For skirmish maps with no preview
 * file, the constructor also makes a 512 by 512 preview first. The strategic camera's culling mask
 * is left at zero afterwards.
 */
using System.IO;
using UnityEngine;

public class StrategicMap
{
    private Texture2D background;

    private Texture2D capPointMarkers;

    private Material counterMaterial;

    private float scale;

    private int edgePixelThickness;

    private int offsetX;

    private int offsetY;

    private int unitIconSize;

    private int capPointIconSize;

    public StrategicMap()
    {
        if (App.game.scenario.skirmishMap != null && !File.Exists(App.game.scenario.skirmishMap.randomMap.GetFullPath() + "preview.png"))
        {
            MapOverviewGenerator.Create(App.map.strategicCamera, 512, 512, false, false, true, false, App.game.scenario.skirmishMap.randomMap.GetFullPath() + "preview.png");
        }
        background = MapOverviewGenerator.Create(App.map.strategicCamera, Screen.width, Screen.height, true, true, false, true);
        float num = Map.GetMapWidth() + 0.2f;
        float num2 = Map.GetMapHeight() + 0.2f;
        // Fit the map plus a 0.2-unit margin to the tighter screen axis and centre it on the
        // other; e.g. a 20x10 map on 1920x1080 gives 20.2/10.2≈1.98 > 1.78, so scale≈95.05 pixels
        // per unit and offsetY=round((1080-969.5)/2)=55.
        if (num / num2 > (float)Screen.width / (float)Screen.height)
        {
            scale = (float)Screen.width / (Map.GetMapWidth() + 0.2f);
            offsetY = Mathf.RoundToInt(((float)Screen.height - num2 * scale) / 2f);
        }
        else
        {
            scale = (float)Screen.height / (Map.GetMapHeight() + 0.2f);
            offsetX = Mathf.RoundToInt(((float)Screen.width - num * scale) / 2f);
        }
        // Half of the 0.2 margin in pixels, so markers sit inside the border; 10 in the example
        // above.
        edgePixelThickness = Mathf.RoundToInt(0.1f * scale);
        unitIconSize = (int)(0.692816f * scale);
        capPointIconSize = (int)(0.95262206f * scale);
        // With a zero mask the strategic camera renders nothing more, since the background is
        // already captured.
        App.map.strategicCamera.cullingMask = 0;
        capPointMarkers = LoadAsset.LoadContentTexture("Graphics/Markers/capture_point.tga", true, false, true, 4);
    }

    public void CallGUI()
    {
        GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), background, ScaleMode.ScaleToFit, alphaBlend: false);
        foreach (CapturePoint capturePoint in App.game.scenario.capturePoints)
        {
            // Markers are centred on the hex, and the texture is split into half-by-half cells
            // chosen from victoryPoint.
            int num = offsetX + Mathf.RoundToInt(capturePoint.hex.coordinates.x * scale) + edgePixelThickness;
            // GUI y runs downward while world z runs upward, so z is subtracted from the bottom
            // edge.
            int num2 = offsetY - Mathf.RoundToInt(capturePoint.hex.coordinates.z * scale) - edgePixelThickness + Screen.height;
            GUI.DrawTextureWithTexCoords(new Rect(num - capPointIconSize / 2, num2 - capPointIconSize / 2, capPointIconSize, capPointIconSize), capPointMarkers, new Rect(capturePoint.victoryPoint % 2 * 0.5f, capturePoint.victoryPoint / 2 * 0.5f, 0.5f, 0.5f));
        }
        // Graphics.DrawTexture is only meant to run during Repaint, so units are skipped in layout
        // and input events, unlike the capture points above.
        if (!Event.current.type.Equals(EventType.Repaint))
        {
            return;
        }
        foreach (Unit unit in App.game.scenario.state.units)
        {
            if (unit.IsAlive() && GameLOS.IsUnitVisible(unit, App.game.scenario.playerAlliance, App.game.actualGameState))
            {
                int num3 = offsetX + Mathf.RoundToInt(unit.state.hex.coordinates.x * scale) + edgePixelThickness;
                int num4 = offsetY - Mathf.RoundToInt(unit.state.hex.coordinates.z * scale) - edgePixelThickness + Screen.height;
                if (unit.state.unitType.uClass.icon == null)
                {
                    Debug.Log(unit.state.unitType.uClass.name);
                }
                Graphics.DrawTexture(new Rect(num3 - unitIconSize / 2, num4 - unitIconSize / 2, unitIconSize, unitIconSize), unit.state.unitType.uClass.icon, unit.faction.alliance.stratIconMaterial);
            }
        }
    }
}
