/*
 * Prepares the decoration objects under one map hex and then removes itself. Run keeps the hex and
 * an optional Map3DGenerator, gets the road and rail alpha masks, sets each child's height from
 * terrain or water level and shifts € children by a heightmap-grid offset. It then deletes
 * children at the wrong height or on the wrong side of a road or rail, adds CombineChildren,
 * unloads masks it loaded and destroys this component. The first character of a child's name ($,
 * €, &, %, @) decides how that child is treated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SetupTerrainObject : MonoBehaviour
{
    public Hex hex;
    private const float alphaLimit = 0.2f;
    private const float terrainBaseHeightMod = -0.005f;
    private Map3DGenerator generator;
    private Texture2D overlayRoadsAlpha;
    private Texture2D overlayRailsAlpha;

    /// <summary>
    /// Children whose names start with $ or € go to the fixed water level -0.01; every other child
    /// takes the terrain height sampled at its own x and z.
    /// </summary>
    private void AdjustObjectsToTerrainHeight()
    {
        foreach (Transform transform in base.transform)
        {
            if (transform.name.StartsWith("$") || transform.name.StartsWith("€"))
            {
                float waterHeight = -0.0100f;
                transform.position = new Vector3(transform.transform.position.x, waterHeight, transform.transform.position.z);
            }
            else
            {
                float terrainHeight = Map.GetTerrainHeight(transform.transform.position, false);
                transform.position = new Vector3(transform.transform.position.x, terrainHeight, transform.transform.position.z);
            }
        }
    }

    /// <summary>
    /// Moves only € children, in x and z, by the hex position's offset from its heightmap sample
    /// minus a second snap offset taken at the map point GetMapCoords gives for this hex's
    /// variation.
    /// </summary>
    private void AdjustObjectsToTerrainOffset()
    {
        int variation = this.hex.variation;
        int maxHexSize = App.map.mapHexWidth;
        if (App.map.mapHexWidth < App.map.mapHexHeight)
        {
            maxHexSize = App.map.mapHexHeight;
        }
        float heightmapPerHex = Terrain.activeTerrain.terrainData.heightmapResolution / maxHexSize;
        // Variations are laid out eight columns wide: variation 10 gives column 2, row 1, so
        // GetMapCoords(6, 3) is asked.
        float[] mapCoords = Map.GetMapCoords(2 + (variation % 8) * 2, 1 + (variation / 8) * 2);
        // Truncation snaps the scaled coordinate to a multiple of 30/257, so for positive
        // coordinates the offset below lies between -30/257 and 0.
        int variationX = (int)((257f * mapCoords[0]) * 1.5f / 30f);
        int variationZ = (int)((257f * mapCoords[1]) * 1.5f / 30f);
        float variationOffsetX = (variationX * 30f / 257f) - (mapCoords[0] * 1.5f);
        float variationOffsetZ = (variationZ * 30f / 257f) - (mapCoords[1] * 1.5f);
        int heightmapX = (int) ((Terrain.activeTerrain.terrainData.heightmapWidth * hex.position.x) / App.map.terrainWidth);
        int heightmapZ = (int) ((Terrain.activeTerrain.terrainData.heightmapWidth * hex.position.z) / App.map.terrainHeight);
        float hexOffsetX = ((heightmapX * App.map.terrainWidth) / Terrain.activeTerrain.terrainData.heightmapResolution) - hex.position.x;
        float hexOffsetZ = ((heightmapZ * App.map.terrainHeight) / Terrain.activeTerrain.terrainData.heightmapResolution) - hex.position.z;
        foreach (Transform transform in base.transform)
        {
            if (transform.name.StartsWith("€"))
            {
                transform.position += new Vector3(hexOffsetX - variationOffsetX, 0f, hexOffsetZ - variationOffsetZ);
            }
        }
    }

    /// <summary>
    /// Ordinary children below -0.005 count as under water; &amp; children survive only from -0.01
    /// up to 0; $ and € children are never removed here. Removal waits until the loop ends so the
    /// child list isn't changed mid-enumeration, and DestroyImmediate clears them before the route
    /// check walks the children.
    /// </summary>
    private void ClearObjectsBelowWater()
    {
        List<GameObject> list = new List<GameObject>();
        foreach (Transform transform in base.transform)
        {
            if ((transform.transform.position.y < -0.005f) && !transform.name.StartsWith("$") && (!transform.name.StartsWith("&") && !transform.name.StartsWith("€")))
            {
                list.Add(transform.gameObject);
            }
            else if (((transform.transform.position.y > 0f) || (transform.transform.position.y < -0.01f)) && transform.name.StartsWith("&"))
            {
                list.Add(transform.gameObject);
            }
        }
        for (int i = 0; i < list.Count; i++)
        {
            UnityEngine.Object.DestroyImmediate(list[i]);
        }
    }

    /// <summary>
    /// Does nothing unless the hex has a road or rail (type other than -1). Every child not named
    /// with % must carry a MeshFilter. A child is on a route when any vertex at local height 0.1 or
    /// below lands on a mask pixel with alpha of at least 0.2.
    /// </summary>
    private void ClearObjectsOnRoute()
    {
        if ((this.hex != null) && ((this.hex.railType != -1) || (this.hex.roadType != -1)))
        {
            List<GameObject> list = new List<GameObject>();
            foreach (Transform transform in base.transform)
            {
                if (!transform.name.StartsWith("%"))
                {
                    Matrix4x4 localToWorldMatrix = transform.localToWorldMatrix;
                    MeshFilter meshFilter = transform.transform.GetComponent<MeshFilter>();
                    Mesh mesh = meshFilter.mesh;
                    Vector3[] vertices = mesh.vertices;
                    bool onRoute = false;
                    for (int i = 0; i < vertices.Length; i++)
                    {
                        if (vertices[i].y <= 0.1)
                        {
                            Vector3 worldVertex = localToWorldMatrix.MultiplyPoint3x4(vertices[i]);
                            int x = 0;
                            int y = 0;
                            if (this.hex.roadType != -1)
                            {
                                int roadMask = 0;
                                int roadCount = 0;
                                for (int j = 0; j < 6; j++)
                                {
                                    if (this.hex.roads[j])
                                    {
                                        // Bit j is set for each side with a road, so the mask runs
                                        // 0 to 63 and picks a 128-pixel tile: column mask % 8, row
                                        // mask / 8.
                                        roadMask += (int) Mathf.Pow((float) 2f, (float) j);
                                        roadCount++;
                                    }
                                }
                                // Example: roads on sides 0 and 2 give mask 5, column 5, row 0; a
                                // vertex 0.25 east of the hex origin reads x = 640 + 64 + 32 =
                                // 736, the 64 putting the origin mid-tile.
                                x = (128 * (roadMask % 8)) + 0x40 + ((int) ((worldVertex.x - base.transform.position.x) * 128f));
                                y = (128 * (roadMask / 8)) + 0x40 + ((int) ((worldVertex.z - base.transform.position.z) * 128f));
                                if (this.overlayRoadsAlpha.GetPixel(x, y).a >= 0.2f)
                                {
                                    onRoute = true;
                                    break;
                                }
                            }
                            if (this.hex.railType != -1)
                            {
                                int railMask = 0;
                                int railCount = 0;
                                for (int k = 0; k < 6; k++)
                                {
                                    if (this.hex.rails[k])
                                    {
                                        railMask += (int) Mathf.Pow((float) 2f, (float) k);
                                        railCount++;
                                    }
                                }
                                x = (128 * (railMask % 8)) + 0x40 + ((int) ((worldVertex.x - base.transform.position.x) * 128f));
                                y = (128 * (railMask / 8)) + 0x40 + ((int) ((worldVertex.z - base.transform.position.z) * 128f));
                                if (this.overlayRailsAlpha.GetPixel(x, y).a >= 0.2f)
                                {
                                    onRoute = true;
                                    break;
                                }
                            }
                        }
                    }
                    // Ordinary children go when they touch a route, and @ children go when they
                    // don't.
                    if (transform.name.StartsWith("@") != onRoute)
                    {
                        list.Add(transform.gameObject);
                    }
                }
            }
            for (int i = 0; i < list.Count; i++)
            {
                UnityEngine.Object.DestroyImmediate(list[i]);
            }
        }
    }

    private void ClearScript()
    {
        UnityEngine.Object.Destroy(this);
    }

    private void CombineObjects()
    {
        base.gameObject.AddComponent<CombineChildren>();
    }

    /// <summary>
    /// Textures from the generator are borrowed and left alone; only masks loaded here are unloaded
    /// again in ClearAlphaMasks.
    /// </summary>
    private void GetAlphaMasks()
    {
        if (this.generator != null)
        {
            this.overlayRoadsAlpha = this.generator.overlayRoadsAlpha;
            this.overlayRailsAlpha = this.generator.overlayRailsAlpha;
        }
        else
        {
            this.overlayRoadsAlpha = (Texture2D) LoadAsset.LoadContentTexture("Graphics/Terrain/Masks/road_mask.tga", false, true);
            this.overlayRailsAlpha = (Texture2D) LoadAsset.LoadContentTexture("Graphics/Terrain/Masks/rail_mask.tga", false, true);
        }
    }

    /// <summary>
    /// Order matters: masks must exist before the route check, and heights must be set before the
    /// water check reads y.
    /// </summary>
    public void Run(Hex hex, Map3DGenerator generator)
    {
        this.hex = hex;
        this.generator = generator;
        this.GetAlphaMasks();
        this.AdjustObjectsToTerrainHeight();
        this.AdjustObjectsToTerrainOffset();
        this.ClearObjectsBelowWater();
        this.ClearObjectsOnRoute();
        this.CombineObjects();
        this.ClearAlphaMasks();
        this.ClearScript();
    }

    private void ClearAlphaMasks()
    {
        if (generator == null)
        {
            Resources.UnloadAsset(overlayRoadsAlpha);
            Resources.UnloadAsset(overlayRailsAlpha);
        }
    }
}
