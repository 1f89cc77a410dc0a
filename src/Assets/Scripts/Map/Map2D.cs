/*
 * Holds a 2D map's layer indices, hex objects, materials and shaders, and builds the map by
 * handing itself to a Map2DGenerator. Outside editor mode it also sets up fog-of-war tiles on the
 * map's folder.
 */
using UnityEngine;
using System.Collections.Generic;

public class Map2D
{
    public GameObject folder;
    /// <summary>
    /// Layer indices run 0 to 5, so layerCount is one past the last.
    /// </summary>
    public const int layerCount = 6;
    public const int layerBase = 0;
    public const int layerOverlay = 1;
    public const int layerRiver = 2;
    public const int layerRoad = 3;
    public const int layerRail = 4;
    public const int layerEscarpment = 5;
    public GameObject[,] terrainHexes;

    public List<Material> terrainMaterials = new List<Material>();
    public Dictionary<int, Material> overlayMaterials = new Dictionary<int, Material>();
    public List<Material> roadMaterials = new List<Material>();
    public List<Material> railMaterials = new List<Material>();
    public List<Material> riverMaterials = new List<Material>();
    public List<Material> escarpmentMaterials = new List<Material>();
    public Shader transparentShader;
    public Shader diffuseShader;
    public FoWDisplay FoW;

	public Map2D()
	{
	}

    public void Create()
    {
        Map2DGenerator map2DGenerator = new Map2DGenerator(this);
        // In editor mode this method leaves FoW unassigned.
        if (App.mode != App.modes.editor)
        {
            FoW = new FoWTiles();
            FoW.Init(folder);
        }
    }

    public void Hide()
    {
        // Deactivating the folder also hides every object parented under it.
        folder.SetActive(false);
    }

    public void Show()
    {
        folder.SetActive(true);
    }
}
