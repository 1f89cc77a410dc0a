/*
 * Holds the hex-grid geometry, the shared prefabs, shaders and materials, and the map's
 * sub-managers, and offers static helpers for hex lookup, coordinate conversion, distances,
 * terrain height and field-view switching. Setup runs in order: the constructor finds the "Map"
 * object and stores the grid size, Init loads resources (it reads the scenario's alliances and
 * factions, so the scenario must exist), Create builds the managers and runs MapGenerator, and
 * Complete sets up the map mode and pathfinding before signalling the loading screen. The static
 * helpers reach the map through App.map and the hexes through App.game.scenario.hexes, which is
 * stored column by column at index x * mapHexHeight + y. Map y in these helpers is world z.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

public class Map
{
    public float mapWidth = 21.250f;
    public float mapHeight = 24.68157f;
    public float terrainWidth = 21.250f;
    public float terrainHeight = 24.68157f;

    public GameObject folder;

    public int mapHexWidth;
    public int mapHexHeight;
	
	/// <summary>
	/// Equals sqrt(3)/2 for a flat-topped hex of width 1; half of it, 0.43301, is written out
	/// literally in the coordinate code below.
	/// </summary>
	public const float hexHeight = 0.86602f; // y координата - высота гексов
	public const float hexWidth = 1.0f; // x координата - ширина гексов
	/// <summary>
	/// Columns are therefore spaced hexWidth - hexTriangleWidth = 0.75 apart, the constant used in
	/// GetHexCoords and GetMapCoords.
	/// </summary>
	public const float hexTriangleWidth = 0.25f; // x координата - ширина треугольника на краю гекса

    public const float terrainBaseHeight = 0.0f;
    public const float terrainWaterHeight = -0.01f;
    public const float terrainWaterMaxDepth = -0.25f;
    /// <summary>
    /// GetTerrainHeight returns this fixed height for freezable hexes when the climate is frozen.
    /// </summary>
    public const float terrainIceHeight = -0.02f;

    public const float aircraftHeight = 0.6f;
    public const float aircraftOffset = -0.25f;

    public const float fowHeight = 0.035f;

    public const float edgeThickness = 0.1f;

    public const float plateScale = 0.9f;

    public GameObject tableObject;

    public Material[] borderLineMaterials;

    public Material airShadowsMaterial;

    public Material counterPlateMaterial;
    public Material counterPlateAlphaMaterial;
    public Material counterBaseMaterial;

    public GameObject[] roadMeshes;
	public GameObject terrainOverlay;
    public GameObject supplyPoint;
    public GameObject fowTilePrefab;
    public GameObject[] entrenchmentObjects;
    public GameObject[] exitPointMarkers;
    public Material[] exitPointMaterials;
    public Texture2D exitPointTexture;

    public GameObject unitObject;

    public Camera tacticalCamera;
    public Camera strategicCamera;

    public Camera currentCamera;
    public CameraControl cameraControl;

    public Shader popupTextShader;
    public Shader unitTransparencyShader;
    public Shader counterIcon;
    public Shader counterBase;
    public Shader diffuseShader;
    public Shader mapMarkerShader;

    public Shader emblemsBgShader;
    public Shader emblemsShader;
    public Shader emblemsBgAlphaShader;
    public Shader emblemsAlphaShader;
    public Shader tilesOverlay;

    public Shader shaderUnitLand;
    public Shader shaderUnitAir;
    public Shader shaderUnitNaval;
    public Shader shaderUnitAirWater;
    public Shader shaderUnitLandSkinned;

    public Material NATOatlas;

    public Material plateStrengthMaterial;
    public Material plateSupplyMaterial;

	// Anim
    public AnimationControl animationControl;

	// Game graphics settings
    public int fieldView;

    public GameObject unitPlate;
    public GameObject counterPlate;
    public GameObject cityPlate;

    public GameObject unitCounterPrefab;
    public GameObject unitCounterIconPrefab;
    public GameObject unitCounterTextPrefab;

    public GameObject[] capturePointObjects;

    /// <summary>
    /// These size limits are static and mutable, so they are shared by every Map instance.
    /// </summary>
    public static float landMaxSize = 0.8f;
    public static float landMinSize = 0.4f;
    public static float airMaxSize = 0.7f;
    public static float airMinSize = 0.45f;
    public static float infantryMaxSize = 0.25f;
    public static float infantryMinSize = 0.125f;
    public static float navalMaxSize = 1.2f;
    public static float navalMinSize = 0.6f;
    public static float largeScaleFactor = 1.3f;

    public int factor2HexDimension = 30;

    public Dictionary<string, GameObject> dynamicPrefabs;

    public MapModes modes;
    public Map2D map2D;
    public Map3D map3D;
    public StrategicMap strategicMap;
    public FoWDisplay FoW;
    public MapDisplayMode displayMode;
    public BorderLines borderLines;
    public EffectManager effectManager;
    public WreckManager wreckManager;
    public CityPlateManager cityPlateManager;

    /// <summary>
    /// GameObject.Find returns null if no object named "Map" exists; Create then reads components
    /// from this folder through App.map.
    /// </summary>
    public Map(int mapHexWidth, int mapHexHeight)
    {
        // Find the map object
        folder = GameObject.Find("Map");
        this.mapHexWidth = mapHexWidth;
        this.mapHexHeight = mapHexHeight;
    }

    /// <summary>
    /// Must run after the scenario is loaded, because the loaders read its alliances and factions.
    /// </summary>
    public void Init()
    {
        LoadObjects();
    }

    private void LoadObjects()
    {
        unitCounterPrefab = (GameObject)Resources.Load("Prefabs/Scenario/UnitCounter");
        unitCounterIconPrefab = (GameObject)Resources.Load("Prefabs/Scenario/UnitCounterIcon");
        unitCounterTextPrefab = (GameObject)Resources.Load("Prefabs/Scenario/UnitCounterText");

        // Index 0 is the no-priority marker, 1 primary and 2 secondary.
        capturePointObjects = new GameObject[3];
        capturePointObjects[0] = (GameObject)Resources.Load("Prefabs/VP_None");
        capturePointObjects[1] = (GameObject)Resources.Load("Prefabs/VP_Primary");
        capturePointObjects[2] = (GameObject)Resources.Load("Prefabs/VP_Secondary");

        supplyPoint = (GameObject)Resources.Load("Prefabs/Markers/SupplyPoint");

        fowTilePrefab = (GameObject)Resources.Load("Prefabs/FoWTile");

        emblemsBgShader = Shader.Find("SELLEREN/EmblemBg");
        emblemsShader = Shader.Find("SELLEREN/Emblems");
        emblemsBgAlphaShader = Shader.Find("SELLEREN/EmblemBgAlpha");
        emblemsAlphaShader = Shader.Find("SELLEREN/EmblemsAlpha");

        popupTextShader = Shader.Find("SELLEREN/3D Text");
        unitTransparencyShader = Shader.Find("SELLEREN/Unit Fade");
        counterIcon = Shader.Find("SELLEREN/Counter Class Icon");
        counterBase = Shader.Find("Transparent/Diffuse");
        mapMarkerShader = Shader.Find("SELLEREN/Map Markers Coloured");
        tilesOverlay = Shader.Find("SELLEREN/Tiles Overlay");

        shaderUnitLand = Shader.Find("SELLEREN/Units Ground");
        shaderUnitNaval = Shader.Find("SELLEREN/Units Naval");
        shaderUnitAir = Shader.Find("SELLEREN/Units Air");
        shaderUnitAirWater = Shader.Find("SELLEREN/Units Air Water");
        shaderUnitLandSkinned = Shader.Find("SELLEREN/Units Ground Skinned");

        Material borderLine = (Material)Resources.Load("Materials/BorderLine");
        // The array is sized by alliance count but indexed by alliance.id, so ids must run from 0
        // to Count - 1.
        borderLineMaterials = new Material[App.game.scenario.alliances.Count];
        foreach (Alliance alliance in App.game.scenario.alliances)
        {
            // Each alliance gets its own copy so that setting its colour does not change the
            // shared BorderLine asset or the other alliances.
            borderLineMaterials[alliance.id] = UnityEngine.Object.Instantiate(borderLine);
            borderLineMaterials[alliance.id].color = alliance.color;
        }

        airShadowsMaterial = (Material)Resources.Load("Materials/AirShadow");

        counterPlateMaterial = (Material)Resources.Load("Materials/CounterPlate");
        counterPlateAlphaMaterial = (Material)Resources.Load("Materials/CounterPlateAlpha");
        counterBaseMaterial = (Material)Resources.Load("Materials/CounterBase");

        entrenchmentObjects = new GameObject[10];
        // Loads Entrenchment_1 to Entrenchment_10 into indices 0 to 9.
        for (int i = 0; i < 10; i++)
        {
            entrenchmentObjects[i] = (GameObject)Resources.Load("Prefabs/Entrenchment_" + (i + 1));
        }

        exitPointMarkers = new GameObject[2];
        exitPointMarkers[0] = (GameObject)Resources.Load("Prefabs/ExitMarker");
        exitPointMarkers[1] = (GameObject)Resources.Load("Prefabs/UndeployMarker");
        exitPointTexture = (Texture2D)Resources.Load("Materials/Textures/White");

        // Depends on counterBase having been found above; the counter atlas is drawn with the
        // Transparent/Diffuse shader.
        NATOatlas = new Material(counterBase);
        NATOatlas.mainTexture = LoadAsset.LoadContentTexture("Graphics/Counters/NATOcounters.tga", true, false);

        unitPlate = (GameObject)Resources.Load("Prefabs/UI/ModelsPlate");
        counterPlate = (GameObject)Resources.Load("Prefabs/UI/CounterPlate");
        cityPlate = (GameObject)Resources.Load("Prefabs/UI/CityPlateSimple");
        unitObject = (GameObject)Resources.Load("Prefabs/Scenario/UnitGameObject");

        // Needs emblemsShader, which is loaded earlier in this method.
        for (int i = 0; i < App.game.scenario.factions.Count; i++)
        {
            CreateUnitPlateEmblem(App.game.scenario.factions[i]);
        }

        plateStrengthMaterial = (Material)Resources.Load("Materials/Plates/strengthNumbers");
        plateSupplyMaterial = (Material)Resources.Load("Materials/Plates/supplyIcons");

        // Three cases: a skirmish map recolours every alliance, other games outside the editor
        // recolour only alliances whose factions share a faction type, and the editor changes no
        // colours.
        if (App.game.scenario.skirmishMap != null)
        {
            for (int i = 0; i < App.game.scenario.alliances.Count; i++)
            {
                App.game.scenario.alliances[i].ApplyColour(true);
            }
        }
        else if (App.mode != App.modes.editor)
        {
            // Set alliance colours for shared faction NPCs and sort them out into separate NPC alliances
            Dictionary<Faction, bool> fixedColours = new Dictionary<Faction, bool>();
            // For each faction not yet marked, finds the first other faction of the same type in a
            // different alliance, recolours both alliances except the player's, marks both
            // factions and stops searching. Example: factions A in alliance 0 and B in alliance 2
            // share a type and alliance 0 is the player's; at A the match with B recolours only
            // alliance 2, and B is skipped later because it is already marked.
            for (int i = 0; i < App.game.scenario.factions.Count; i++)
            {
                Faction faction = App.game.scenario.factions[i];
                if (!fixedColours.ContainsKey(faction) || !fixedColours[faction])
                {
                    for (int j = 0; j < App.game.scenario.factions.Count; j++)
                    {
                        Faction faction2 = App.game.scenario.factions[j];
                        if (i != j && faction.factionType == faction2.factionType && faction.alliance != faction2.alliance)
                        {
                            if (faction.alliance != App.game.scenario.playerAlliance)
                            {
                                faction.alliance.ApplyColour(true);
                            }
                            if (faction2.alliance != App.game.scenario.playerAlliance)
                            {
                                faction2.alliance.ApplyColour(true);
                            }
                            fixedColours[faction] = true;
                            fixedColours[faction2] = true;
                            break;
                        }
                    }
                }
            }
            // Runs after the loop, so the player alliance gets ApplyColour(false) once all pairs
            // have been handled.
            if (App.game.scenario.sharedFlags)
            {
                App.game.scenario.playerAlliance.ApplyColour(false);
            }
        }
    }

    /// <summary>
    /// Needs emblemsShader from Init; each call makes a new material and replaces the faction's
    /// previous plateMaterial.
    /// </summary>
    public void CreateUnitPlateEmblem(Faction faction)
    {
        faction.plateMaterial = new Material(emblemsShader);
        faction.plateMaterial.mainTexture = faction.factionType.emblem;
    }

	/// <summary>
	/// Must follow Init, since the managers and the generator built here use the loaded prefabs and
	/// materials; the generator is not kept once its constructor returns.
	/// </summary>
	public void Create()
    {
        // The starting field view comes from the scenario's focused field, and ChangeFieldView
        // later flips it between 0 and 1.
        fieldView = App.game.scenario.focusedField;

        animationControl = App.map.folder.GetComponent<AnimationControl>();

        // Throws if no object named "CameraControl" exists, because Find would return null.
        App.map.cameraControl = GameObject.Find("CameraControl").GetComponent<CameraControl>();        

        effectManager = new EffectManager();

        wreckManager = new WreckManager();

        cityPlateManager = new CityPlateManager();

        displayMode = new MapDisplayMode();

        borderLines = new BorderLines();

        modes = new MapModes();

        MapGenerator mapGenerator = new MapGenerator(this);
    }

    public void Complete()
    {
        // Forces a full collection of every generation, so the pause happens before the loading
        // screen reports ready.
        GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        App.map.modes.InitMapMode();
        // Pathfinding arrays are built only now, after generation has created the hexes.
        Pathfinding.pathfindingArrays = new PathfindingArrays();

        GeneralUI.loadingScreen.SetReady();
    }

    public static float GetMapWidth()
    {
        return App.map.mapWidth;
    }

    public static float GetMapHeight()
    {
        return App.map.mapHeight;
    }

    /// <summary>
    /// Turns a map-space point into hex indices. Stage 1 picks a column 0.75 wide and a row within
    /// it, moving odd columns down by half a hex; stage 2 moves to the left column when the point
    /// lies beyond the slanted edge of the hex. Example (0.05, 0.1): px = 1, py = floor(0.966 /
    /// 0.866) = 1, diffX = 0.05, diffY = 0.1; the threshold 0.5 * |0.5 - 0.1155| = 0.192 is at
    /// least 0.05, so the lower branch gives py = 0 and px = 0, hex (0,0).
    /// </summary>
    public static int[] GetHexCoords(float x, float y)
    {
        // stage 1 - approximate
        int px = (int)Mathf.Floor((x + 0.75f) / 0.75f); // (((x + hexWidth/2) / (hexWidth * 0.75f)))
        int py = (int)Mathf.Floor((y + 0.43301f + px % 2 * hexHeight / 2) / hexHeight); // (((y + (hexHeight / 2)) + (px % 2) * hexHeight / 2) / hexHeight)

        float diffX = (x - px * 0.75f) + 0.75f; // x = diffX + (px-1)*0.75
        float diffY = (y + 0.43301f + px % 2 * hexHeight / 2) - py * hexHeight; // y = diffY + py * hexHeight - (px%2) * hexHeight / 2 

        // stage 2 - go through neighbours checking for a containing hex
        if (diffX <= 0.5 * Mathf.Abs(0.5f - (diffY / hexHeight)))
        {
            if (diffY > 0.43301f)
            {
                // When stepping to the left column the row changes with parity, because odd
                // columns sit half a hex lower than even ones.
                py = (py - px % 2) + 1;
            }
            else
            {
                py -= px % 2;
            }
            px -= 1;
        }

        return new int[] { px, py };
    }

    /// <summary>
    /// Returns the hex centre, x = 0.75 * hx - 0.25 and y = hy * hexHeight - (hx % 2) * hexHeight /
    /// 2. Example: (2,3) gives (1.25, 2.598), and GetHexCoords(1.25, 2.598) gives (2,3) back.
    /// </summary>
    public static float[] GetMapCoords(int hx, int hy)
    {
        double r1 = hx * 0.75f - 0.75f;
        double r2 = hy * hexHeight - (hx % 2) * hexHeight / 2 - 0.43301f;

        r1 += 0.5;
        r2 += 0.43301001191139221;
        return new float[] { (float)r1, (float)r2 };
    }

    /// <summary>
    /// Returns null for indices outside the grid, so callers can probe neighbours without range
    /// checks.
    /// </summary>
    public static Hex GetHex(int x, int y)
    {
        if (x < 0 || x >= App.map.mapHexWidth
         || y < 0 || y >= App.map.mapHexHeight)
        {
            return null;
        }
        return App.game.scenario.hexes[x * App.map.mapHexHeight + y];
    }

    public static Hex GetHexOnCoords(float x, float y)
    {
        int[] coords = GetHexCoords(x, y);
        return GetHex(coords[0], coords[1]);
    }

    /// <summary>
    /// Scans the (2r+1) by (2r+1) box of indices around the hex and keeps cells within hex distance
    /// r, the hex itself included. The capacity 1 + 3r(r + 1) is the size of a full hex area, 19
    /// for r = 2; it is smaller near the edges.
    /// </summary>
    public static List<Hex> GetHexesInRange(Hex hex, int range)
    {
        int px = hex.x;
        int py = hex.y;
        // upper bound 1 + 6 * (1 + 2 + 3 + 4 + ... + range)
        List<Hex> hexesInRange = new List<Hex>(1 + 6 * ((range * (range + 1)) / 2));

        // GetHexDistance() == (abs(ax - bx) + abs(ax + ay - bx - by) + abs(ay - by)) / 2
        for (int x = px - range; x <= px + range; x++)
        {
            for (int y = py - range; y <= py + range; y++)
            {
                Hex checkedHex = GetHex(x, y);
                if (checkedHex != null && GetHexDistance(hex, checkedHex) <= range)
                {
                    hexesInRange.Add(checkedHex);
                }
            }
        }
        return hexesInRange;
    }

    /// <summary>
    /// Returns null rather than an empty list when no unit is found, so callers must check for
    /// null. Only the one unit stored for the given field in each hex is collected.
    /// </summary>
    public static List<Unit> GetUnitsInRange(Hex hex, int range, int field, GameState gameState)
    {
        int px = hex.x;
        int py = hex.y;
        List<Unit> unitsInRange = null;

        for (int x = px - range; x <= px + range; x++)
        {
            for (int y = py - range; y <= py + range; y++)
            {
                Hex checkedHex = GetHex(x, y);
                if (checkedHex != null && GetHexDistance(hex, checkedHex) <= range)
                {
                    Unit unitInHex = checkedHex.State(gameState).units[field];
                    if (unitInHex != null)
                    {
                        if(unitsInRange == null)
                        {
                            unitsInRange = new List<Unit>();
                        }
                        unitsInRange.Add(unitInHex);
                    }
                }
            }
        }
        return unitsInRange;
    }

    /// <summary>
    /// When cropping is active the id is remapped through CropMap before the lookup.
    /// </summary>
    public static Hex GetHexByIdCrop(int id)
    {
        if (CropMap.cropping)
        {
            return App.game.scenario.hexes[CropMap.GetHexIdAfterCrops(id)];
        }
        return App.game.scenario.hexes[id];
    }

    public static Hex GetHexById(int id)
    {
        return App.game.scenario.hexes[id];
    }

    /// <summary>
    /// Reads the hex's state property, not State(gameState), and throws if the id is out of range
    /// or the hex has no state.
    /// </summary>
    public static Unit GetUnitInHexByIdField(int id, int field)
    {
        return GetHexById(id).state.units[field];
    }

    /// <summary>
    /// Shifts the row by q / 2 to turn column-offset coordinates into axial ones, then returns the
    /// largest of the three axis differences. Example: (0,0) to (2,3): r2 becomes 4, differences
    /// are 2, 4 and |(-2) - (-4)| = 2, so the distance is 4; (0,0) to (1,0) and to (1,1) both give
    /// 1, matching the half-hex drop of odd columns.
    /// </summary>
    public static int GetHexDistance(Hex hex1, Hex hex2)
    {
        int p1q = hex1.x;
        int p1r = hex1.y;
        int p2q = hex2.x;
        int p2r = hex2.y;

        int distance = 0;

        p1r += p1q / 2;
        p2r += p2q / 2;

        int absDiffQ = Mathf.Abs(p1q - p2q); // q2-q1 so that it always works
        int absDiffR = Mathf.Abs(p1r - p2r); // r2-r1 so that it always works
        int absDiffS = Mathf.Abs((p1q - p2q) - (p1r - p2r)); // s2-s1 so that it always works

        if (absDiffQ > absDiffR)
        {
            if (absDiffQ > absDiffS)
            {
                distance = absDiffQ;
            }
            else
            {
                distance = absDiffS;
            }
        }
        else
        {
            if (absDiffR > absDiffS)
            {
                distance = absDiffR;
            }
            else
            {
                distance = absDiffS;
            }
        }
        return distance;
    }

    /// <summary>
    /// Straight-line distance between grid indices, not world positions, so it does not match
    /// GetHexDistance or the real hex spacing.
    /// </summary>
    public static float GetDistance(Hex hex1, Hex hex2)
    {
        return Mathf.Sqrt(Mathf.Pow(hex2.x - hex1.x, 2) + Mathf.Pow(hex2.y - hex1.y, 2));
    }

    /// <summary>
    /// Returns false for any hex on the outer ring of the grid.
    /// </summary>
    public static bool IsHexInBoundaries(Hex hex)
    {
        if (hex.x == 0 || hex.y == 0 || hex.x == (App.map.mapHexWidth - 1) || hex.y == (App.map.mapHexHeight - 1))
        {
            return false;
        }
        return true;
    }

    public static float GetTerrainHeight(Vector3 position)
    {
        return GetTerrainHeight(position, true);
    }

    /// <summary>
    /// Outside world mode the answer is always 0. When the climate is frozen and aboveIce is set,
    /// hexes with freezable terrain return the fixed ice height; all other cases sample the active
    /// terrain and lower the result by 0.25.
    /// </summary>
    public static float GetTerrainHeight(Vector3 position, bool aboveIce)
    {
        if (App.map.modes.IsWorldMode())
        {
            if (!aboveIce || !App.game.scenario.state.climate.frozen)
            {
                return Terrain.activeTerrain.SampleHeight(position) + (-0.25f);
            }
            else
            {
                // A position off the grid has no hex, so this logs and returns 0 instead of
                // reading terrain from a null hex.
                if(GetHexOnCoords(position.x, position.z) == null)
                {
                    Debug.Log("ERROR " + position.x + "," + position.y);
                    return 0.0f;
                }
                if (GetHexOnCoords(position.x, position.z).GetTerrainType().freezable)
                {
                    return Map.terrainIceHeight;
                }
                return Terrain.activeTerrain.SampleHeight(position) + (-0.25f); ;
            }
        }
        return 0.0f;
    }

    public static void ChangeFieldView()
    {
        // 1 - fieldView toggles between field 0 and field 1.
        ChangeFieldView(1 - App.map.fieldView);
    }

    public static void ChangeFieldView(int field)
    {
        ChangeFieldView(field, false);
    }

    /// <summary>
    /// force reapplies the view even when the field does not change and is passed on to each unit's
    /// UpdateViewMode.
    /// </summary>
    public static void ChangeFieldView(int field, bool force)
    {
        if (field != App.map.fieldView || force)
        {
            App.map.fieldView = field;
            foreach (Unit unit in App.game.scenario.state.units)
            {
                // Only units visible to the player's alliance in the current game state are
                // redrawn; the others keep their previous view mode.
                if (GameLOS.IsUnitVisible(unit, App.game.scenario.playerAlliance, App.game.actualGameState))
                {
                    unit.visuals.UpdateViewMode(force);
                }
            }
            // Wrecks are rescaled for the new field only when they are turned on in the settings.
            if (Settings.wrecks)
            {
                App.map.wreckManager.ScaleWrecks();
            }
        }
    }

    public static AnimationControl GetAnimationControl()
    {
        return App.map.animationControl;
    }
}
