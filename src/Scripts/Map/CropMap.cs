/*
 * Crops or enlarges the current scenario map to a new size and shifts it by an offset. It drops
 * scenario objects that would fall outside the new area and builds a new hex grid from the old
 * hexes plus default hexes. It then passes the change on to triggers, saves the result as a
 * scenario named "_crop" and reloads it as a new single-player game. The sizes and offsets used
 * are kept in static fields, so GetHexIdAfterCrops can later map old hex ids to new ones.
 */
using UnityEngine;

public class CropMap
{
    /// <summary>
    /// Set to true by Crop and never reset in this class.
    /// </summary>
    public static bool cropping;

    public static int newWidth;
    public static int newHeight;
    public static int offsetX;
    public static int offsetY;
    /// <summary>
    /// The map size before the last crop; GetHexIdAfterCrops decodes old ids with oldHeight.
    /// </summary>
    public static int oldWidth;
    public static int oldHeight;

    public static void Crop(int setNewWidth, int setNewHeight, int setOffsetX, int setOffsetY, TerrainType defaultTerrain)
    {
        // Keep offset even to avoid isometric weirdities.
        setOffsetX = (setOffsetX/2)*2;

        // Integer division truncates toward zero, so an offset of 5 becomes 4 and -3 becomes -2.
        cropping = true;

        // Sets crop settings to use for displaying
        newWidth = setNewWidth;
        newHeight = setNewHeight;
        offsetX = setOffsetX;
        offsetY = setOffsetY;
        // Read before the grid is built, because Map.GetHex below still needs the old map size.
        oldWidth = App.map.mapHexWidth;
        oldHeight = App.map.mapHexHeight;

        FragmentedArray<Hex> newHexes = new FragmentedArray<Hex>(newWidth * newHeight, null);

        // Remove units outside the cropped area
        foreach (Unit unit in App.game.scenario.state.units)
        {
            if (unit.IsDeployed())
            {
                // Both the zero and the newWidth-1 (or newHeight-1) edges are excluded, so units
                // on the outer ring of the new map are undeployed too.
                if (unit.state.hex.x + offsetX >= newWidth - 1 ||
                    unit.state.hex.x + offsetX <= 0 ||
                    unit.state.hex.y + offsetY >= newHeight - 1 ||
                    unit.state.hex.y + offsetY <= 0)
                {
                    unit.Undeploy(App.game.actualGameState);
                    unit.state.prevHex = null;
                }
            }
        }

        // Remove deploypoints outside the cropped area
        for (int i = 0; i < App.game.scenario.deployPoints.Count; i++)
        {
            DeployPoint deployPoint = App.game.scenario.deployPoints[i];
            if (deployPoint.hex.x + offsetX >= newWidth - 1 ||
                deployPoint.hex.x + offsetX <= 0 ||
                deployPoint.hex.y + offsetY >= newHeight - 1 ||
                deployPoint.hex.y + offsetY <= 0)
            {
                App.game.scenario.deployPoints.RemoveAt(i);
                // Setting i to -1 makes the loop start again at index 0 after each removal, so no
                // element is skipped when the list shifts.
                i = -1;
            }
        }

        // Remove capture points outside the cropped area
        for (int i = 0; i < App.game.scenario.capturePoints.Count; i++)
        {
            CapturePoint capturePoint = App.game.scenario.capturePoints[i];
            if (capturePoint.hex.x + offsetX >= newWidth - 1 ||
                capturePoint.hex.x + offsetX <= 0 ||
                capturePoint.hex.y + offsetY >= newHeight - 1 ||
                capturePoint.hex.y + offsetY <= 0)
            {
                App.game.scenario.capturePoints.RemoveAt(i);
                i = -1;
            }
        }

        // Remove exit points outside the cropped area
        for (int i = 0; i < App.game.scenario.exitPoints.Count; i++)
        {
            ExitPoint exitPoint = App.game.scenario.exitPoints[i];
            if (exitPoint.hex.x + offsetX >= newWidth - 1 ||
                exitPoint.hex.x + offsetX <= 0 ||
                exitPoint.hex.y + offsetY >= newHeight - 1 ||
                exitPoint.hex.y + offsetY <= 0)
            {
                App.game.scenario.exitPoints.RemoveAt(i);
                i = -1;
            }
        }

        // Remove briefing hexes outside the cropped area
        foreach (Alliance alliance in App.game.scenario.alliances)
        {
            foreach (BriefingPage briefingPage in alliance.briefing)
            {
                for (int j = 0; j < briefingPage.hexes.Count; j++)
                {
                    // Briefing hexes use strict bounds, so unlike units and points they may stay
                    // on the outer ring.
                    if (briefingPage.hexes[j].x + offsetX >= newWidth ||
                        briefingPage.hexes[j].x + offsetX < 0 ||
                        briefingPage.hexes[j].y + offsetY >= newHeight ||
                        briefingPage.hexes[j].y + offsetY < 0)
                    {
                        briefingPage.hexes.RemoveAt(j);
                        j = -1;
                    }
                }
            }
        }

        for (int x = 0; x < newWidth; x++)
        {
            for (int y = 0; y < newHeight; y++)
            {
                // A new cell maps to old hex (x - offsetX, y - offsetY) when that lies inside the
                // old map. For example, with offset (2, 1), new cell (2, 1) takes old hex (0, 0),
                // and columns 0 and 1 get new default hexes.
                if (x < App.map.mapHexWidth + offsetX && x >= offsetX &&
                    y < App.map.mapHexHeight + offsetY && y >= offsetY)
                {
                    // Hexes are stored column by column: index = x * newHeight + y.
                    newHexes[x * newHeight + y] = Map.GetHex(x - offsetX, y - offsetY);
                }
                else
                {
                    newHexes[x * newHeight + y] = new Hex();
                    newHexes[x * newHeight + y].state.faction = App.game.scenario.factions[0];
                    newHexes[x * newHeight + y].originalFaction = App.game.scenario.factions[0];
                    newHexes[x * newHeight + y].SetTerrainType(defaultTerrain);
                }
                // Every hex gets its coordinates, position, id and x, y recomputed for its new
                // cell, including hexes reused from the old map.
                float[] coordinates = Map.GetMapCoords(x, y);
                newHexes[x * newHeight + y].coordinates = new Vector3(coordinates[0], 0, coordinates[1]);
                newHexes[x * newHeight + y].position = new Vector3(coordinates[0], 0.001f, coordinates[1]);
                newHexes[x * newHeight + y].id = (x * newHeight + y);
                newHexes[x * newHeight + y].x = x;
                newHexes[x * newHeight + y].y = y;
            }
        }

        // Update trigger conditions and effects
        foreach (Trigger trigger in App.game.scenario.triggers)
        {
            foreach (TriggerCondition condition in trigger.conditions)
            {
                condition.OnMapCropped(newWidth, newHeight, offsetX, offsetY);
            }

            foreach (TriggerEffect effect in trigger.effects)
            {
                effect.OnMapCropped(newWidth, newHeight, offsetX, offsetY);
            }
        }

        // The map size changes only after the grid is complete, so GetHex above works on the old
        // layout.
        App.map.mapHexWidth = newWidth;
        App.map.mapHexHeight = newHeight;

        App.game.scenario.hexes = newHexes;
        App.game.scenario.mapHexWidth = newWidth;
        App.game.scenario.mapHexHeight = newHeight;
        // The crop is saved to the active mod's Scenarios folder if a mod is loaded, otherwise to
        // the documents folder.
        string folder = App.docsFolder + "Scenarios/";
        if (App.mod != null)
        {
            folder = App.mod.folder + "Scenarios/";
        }
        Files.SaveToDisk("_crop", folder, Files.types.scenario);
        SaveScenarioText.Save(folder + "_crop");
        // Reloading replaces App.game, so anything holding the previous game object now refers to
        // the old scenario.
        App.game = new Game("_crop", folder);
        App.game.gameType = App.gameTypes.SP;
        App.game.LoadAndPlay(true, true);
    }

    public static Hex GetHexIdCropSave(int id)
    {
        // An id beyond the current hex count falls back to hex 0.
        if (id < App.game.scenario.hexes.Length)
        {
            return Map.GetHexById(id);
        } else
        {
            return Map.GetHexById(0);
        }
    }

    public static int GetHexIdAfterCrops(int id)
    {
        // Uses the size and offsets stored by the last Crop call.
        return GetHexIdAfterCrops(id, newWidth, newHeight, offsetX, offsetY);
    }

    public static int GetHexIdAfterCrops(int id, int newWidth, int newHeight, int offsetX, int offsetY)
    {
       // Note This also works with negative offsetX and offsetY if calling from Unit.Deploy().

        if (id == -1)
        {
            return -1;
        }
        // Decodes the column-major id with the old height. For example, oldHeight 8 and id 19 give
        // x 2, y 3; with offset (2, 1) that is (4, 4), and with newHeight 10 the result is 44.
        int tempX = id / oldHeight;
        int tempY = id % oldHeight;

        tempX += offsetX;
        tempY += offsetY;

        // Results are clamped to 1 through newWidth-1 and 1 through newHeight-1, so ids that would
        // leave the map land on an inner edge cell instead.
        if (tempX >= newWidth) tempX = newWidth-1;
        if (tempY >= newHeight) tempY = newHeight-1;

        if (tempX <= 0) tempX = 1;
        if (tempY <= 0) tempY = 1;

        return (tempX * newHeight + tempY);
    }
}
