/*
 * Builds the 3D terrain for the current scenario map as a Unity component. Awake creates the Unity
 * Terrain, its child containers and the decor materials, then starts the BuildTerrain coroutine.
 * BuildTerrain waits for the strategic map, then stamps per-hex height and splat data into two
 * large arrays: land types first, then water, escarpments and rivers. It then writes the heights,
 * adds road and rail overlays, decoration and construction objects, writes the splat maps and
 * merges meshes. Neighbour-dependent variants are chosen with a six-bit mask, one bit per hex
 * side. The coroutine ends by setting the completed flag, which Update polls to set up water, tell
 * the map it is complete and remove this component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;

public class Map3DGenerator : MonoBehaviour
{

	//Resources
	public Texture2D overlayRoadsAlpha;
	public Texture2D overlayRailsAlpha;
	/// <summary>
	/// The overlay materials are created again in BuildTerrain, so any value set on these fields
	/// beforehand is replaced there.
	/// </summary>
	public Material overlayRoads;
	public Material overlayDirtRoads;
	public Material overlayRails;

	//Trackers
	public bool completed = false;
	/// <summary>
	/// Static tiling size in world units, applied to every splat layer that GenerateTerrain builds;
	/// a change affects only terrains created after it.
	/// </summary>
	public static float tileSize = 3;

	//Helpers
	public bool[,] riverPixels;
	/// <summary>
	/// These containers are created in Awake under map3D.folder, so they exist only after
	/// GenerateTerrain has made that folder.
	/// </summary>
	private GameObject overlaysContainer;
	private GameObject objectsContainer;
	private GameObject constructionContainer;
	/// <summary>
	/// Prefab for one road or rail overlay tile, loaded in Awake and cloned once per hex and
	/// overlay kind by CreateOverlay.
	/// </summary>
	private GameObject overLayPrefab;

	//Switches
	Map3D map3D;
	/// <summary>
	/// Created in GenerateTerrain; BuildTerrain, SmoothenRiverbanks and SetDefaultHeight read its
	/// sizes, so they must run after it.
	/// </summary>
	TerrainData terrainData;

    void Awake ()
	{
		map3D = App.map.map3D;
		completed = false;

		// Must run first: it creates map3D.folder, which every container and prefab below is
		// parented to.
		GenerateTerrain();

		objectsContainer = new GameObject("Objects");
		objectsContainer.transform.parent = map3D.folder.transform;
		map3D.objectsContainer = objectsContainer;

		constructionContainer = new GameObject("Constructions");
		constructionContainer.transform.parent = map3D.folder.transform;
		map3D.constructionContainer = constructionContainer;

		overlaysContainer = new GameObject("Overlays");
		overlaysContainer.transform.parent = map3D.folder.transform;
		map3D.overlaysContainer = overlaysContainer;

		overLayPrefab = (GameObject)Resources.Load("Prefabs/terrainOverlay");

		map3D.grid = (GameObject)Instantiate( Resources.Load("Prefabs/Scenario/HexGrid"));
		map3D.grid.transform.parent = map3D.folder.transform;

		GameObject shadowCollector = (GameObject)Instantiate( Resources.Load("Prefabs/Scenario/WaterShadowCollector"));
		shadowCollector.transform.parent = map3D.folder.transform;

		//Materials
		if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
		{
			// Windows player and editor use these shader variants; every other platform takes the
			// OpenGL ones in the else branch.
			map3D.decor = new Material(Shader.Find("GGG/Decor Diffuse"));
			map3D.decorTransparent = new Material(Shader.Find("GGG/Decor Transparent"));
		}
		else
		{
			map3D.decor = new Material(Shader.Find("GGG/Decor Diffuse (OpenGL)"));
			map3D.decorTransparent = new Material(Shader.Find("GGG/Decor Transparent (OpenGL)"));
		}

		// Each decor texture is looked up for the scenario climate first, and a null result falls
		// back to the same file under the default climate.
		map3D.decor.mainTexture = Memory.LoadOverlayTexture("Graphics/Terrain/" + App.game.scenario.state.climate.name + "/decor.tga", true, false, true, 7);
		if (map3D.decor.mainTexture == null) //Load default textures
		{
			map3D.decor.mainTexture = Memory.LoadOverlayTexture("Graphics/Terrain/" + App.defaultClimate.name + "/decor.tga", true, false, true, 7);
		}
		map3D.decorTransparent.mainTexture = Memory.LoadOverlayTexture("Graphics/Terrain/" + App.game.scenario.state.climate.name + "/decor_transparent.tga", true, false, true, 7);
		if (map3D.decorTransparent.mainTexture == null) //Load default textures
		{
			map3D.decorTransparent.mainTexture = Memory.LoadOverlayTexture("Graphics/Terrain/" + App.defaultClimate.name + "/decor_transparent.tga", true, false, true, 7);
		}
		map3D.decorVegetation = new Material(Shader.Find("GGG/Vegetation"));
		// The vegetation material reuses the transparent decor texture, with the same climate
		// fallback.
		map3D.decorVegetation.mainTexture = Memory.LoadOverlayTexture("Graphics/Terrain/" + App.game.scenario.state.climate.name + "/decor_transparent.tga", true, false, true, 7);
		if (map3D.decorVegetation.mainTexture == null) //Load default textures
		{
			map3D.decorVegetation.mainTexture = Memory.LoadOverlayTexture("Graphics/Terrain/" + App.defaultClimate.name + "/decor_transparent.tga", true, false, true, 7);
		} 

		App.game.scenario.state.climate.SetBloom();

		// Awake returns right after this; the heavy work is spread over later frames because
		// BuildTerrain yields after each terrain type.
		StartCoroutine("BuildTerrain");
    }

    void Update ()
	{
		// completed is set only as BuildTerrain's last step, so this block runs once, on a frame
		// after the build ends.
		if (completed)
		{
			CreateWater.Init();
			App.map.Complete();
			// Destroying the component, not its GameObject, stops further Update calls, so the
			// completion calls never repeat.
			Destroy(this);
		}
	}

	IEnumerator BuildTerrain()
	{
		// Polls once per frame until the strategic map exists; nothing below runs before then.
		while (App.map.strategicMap == null)
		{
			yield return null;
		}

		//Load overlay textures
		Shader terrainOverlayShader = Shader.Find("GGG/Terrain Overlays");

		overlayRoads = new Material(terrainOverlayShader);
		// Each overlay material takes the climate's own texture when it exists in the mod folder
		// or the content folder, else the Default copy.
		if ((App.mod != null && File.Exists(App.mod.folder + "Graphics/Terrain/" + App.game.scenario.state.climate.name + "/Overlays/" + "road.tga")) || File.Exists(App.contentFolder + "Graphics/Terrain/" + App.game.scenario.state.climate.name + "/Overlays/" + "road.tga"))
		{
			overlayRoads.mainTexture = Memory.LoadOverlayTexture("Graphics/Terrain/" + App.game.scenario.state.climate.name + "/Overlays/" + "road.tga",true,false,true,5);
		}
		else //Load default textures
		{
			overlayRoads.mainTexture = Memory.LoadOverlayTexture("Graphics/Terrain/Default" + "/Overlays/" + "road.tga",true,false,true,5);
		}

		overlayDirtRoads = new Material(terrainOverlayShader);
		if ((App.mod != null && File.Exists(App.mod.folder + "Graphics/Terrain/" + App.game.scenario.state.climate.name + "/Overlays/" + "dirt_road.tga")) || File.Exists(App.contentFolder + "Graphics/Terrain/" + App.game.scenario.state.climate.name + "/Overlays/" + "dirt_road.tga"))
		{
			overlayDirtRoads.mainTexture = Memory.LoadOverlayTexture("Graphics/Terrain/" + App.game.scenario.state.climate.name + "/Overlays/" + "dirt_road.tga",true,false,true, 5);
		}
		else //Load default textures
		{
			overlayDirtRoads.mainTexture = Memory.LoadOverlayTexture("Graphics/Terrain/Default" + "/Overlays/" + "dirt_road.tga",true,false,true, 5);
		}

		overlayRails = new Material(terrainOverlayShader);
		if ((App.mod != null && File.Exists(App.mod.folder + "Graphics/Terrain/" + App.game.scenario.state.climate.name + "/Overlays/" + "rail.tga")) || File.Exists(App.contentFolder + "Graphics/Terrain/" + App.game.scenario.state.climate.name + "/Overlays/" + "rail.tga"))
		{
			overlayRails.mainTexture = Memory.LoadOverlayTexture("Graphics/Terrain/" + App.game.scenario.state.climate.name + "/Overlays/" + "rail.tga",true,false,true, 5);
		}
		else //Load default textures
		{
			overlayRails.mainTexture = Memory.LoadOverlayTexture("Graphics/Terrain/Default" + "/Overlays/" + "rail.tga",true,false,true, 5);
		}

		// The road and rail masks come from one shared Masks folder, with no climate lookup or
		// fallback.
		overlayRoadsAlpha = Memory.LoadOverlayTexture("Graphics/Terrain/Masks/" + "road_mask.tga", false, true, false, 1);
		overlayRailsAlpha = Memory.LoadOverlayTexture("Graphics/Terrain/Masks/" + "rail_mask.tga", false, true, false, 1);
		TerrainTypeData.Init();

		//Terrainmap heights
		float[,] heightmapData = new float[Terrain.activeTerrain.terrainData.heightmapWidth, Terrain.activeTerrain.terrainData.heightmapWidth];
		// Every heightmap sample starts at one flat base value; hexes, escarpments and rivers then
		// overwrite their own areas.
		for (int x = 0; x < Terrain.activeTerrain.terrainData.heightmapWidth; x++)
		{
			for (int y = 0; y < Terrain.activeTerrain.terrainData.heightmapWidth; y++)
			{
				heightmapData[x, y] = 0.2500153f;
			}
		}
		// Splat weights start fully on layer 0, which GenerateTerrain fills from the "grass" tile
		// name, and at zero on every other layer, so any area no hex writes keeps that texture.
		float[,,] splatmapData = new float[Terrain.activeTerrain.terrainData.alphamapWidth, Terrain.activeTerrain.terrainData.alphamapHeight, TerrainTypeData.terrainTexturesCount];
		for (int x = 0; x < Terrain.activeTerrain.terrainData.alphamapWidth; x++)
		{
			for (int y = 0; y < Terrain.activeTerrain.terrainData.alphamapHeight; y++)
			{
				splatmapData[x, y, 0] = 1f;
				for (int i = 1; i < TerrainTypeData.terrainTexturesCount; i++)
				{
					splatmapData[ x, y, i] = 0f;
				}
			}
		}
		
		// count advances for every terrain type, skipped ones included, so the progress value
		// tracks position in App.terrainTypes.
		int count = 0;
		foreach (TerrainType terrainType in App.terrainTypes)
		{
			// Land types only; water types are stamped in the second loop so their textures end up
			// on top.
			if (!terrainType.water)
			{
				// The height and texture tables for all variations of this type are read once and
				// shared by every hex of that type.
				float[,,] terrHData = TerrainTypeData.ReadTerrainHeight(terrainType.name, terrainType.variations);
				float[,,,] terrTData = TerrainTypeData.ReadTerrainTextures(terrainType.name, terrainType.variations);

				for (int k = 0; k < App.game.scenario.hexes.Length; k++)
				{
					Hex hex = App.game.scenario.hexes[k];

					if (hex.GetBaseTerrainType().id == terrainType.id)
					{
						int bonus = 0;
						// Types with fewer than 64 variations, or orientated ones, use the hex's
						// stored variation; the rest pick one of 64 joined variants from a
						// neighbour mask.
						if (terrainType.variations < 64 || hex.GetBaseTerrainType().orientated) //If the terrainType does not have an autonatural variation bonus or it is orientated, use our hexs variation
						{
							bonus = hex.variation;
						} 
						else //else figure out our variation bonus
						{
							for (int i = 0; i < 6; i++)
							{
								// Side i sets bit i when it is the map edge, the same base type,
								// or water while this type is water-edge or water itself. Example:
								// sides 0, 1 and 3 joined give 1 + 2 + 8 = 11; all six give 63.
								if (hex.links[i] == null || hex.links[i].GetBaseTerrainType().id == hex.GetBaseTerrainType().id || (hex.links[i].GetBaseTerrainType().water && (terrainType.waterEdge || hex.GetBaseTerrainType().water)))
								{
									bonus += (int)Mathf.Pow(2, i);
								}
							}
						}
						// Heights are always written, even when the base texture is skipped below.
						TerrainTypeData.PuthexHeightData(hex, bonus, heightmapData, terrHData);
						bool putBaseTexture = true;
						if (hex.decorations.Count > 0)
						{
							foreach (Decoration decoration in hex.decorations)
							{
								// One replaceBase decoration is enough to skip the base texture;
								// the decoration loop later stamps its own texture if it has a
								// .tex file.
								if (decoration.type.replaceBase)
								{
									putBaseTexture = false;
									break;
								} 
							}
						}
						if (putBaseTexture)
						{
							TerrainTypeData.PutHexTextureData(hex, bonus, splatmapData, terrTData, true);
						}
	
					}
				}

				// References are dropped and a collection forced after each type so the large
				// tables can be reclaimed before the next type is read.
				terrHData = null;
				GC.Collect();
				terrTData = null;
				GC.Collect();

				// Integer maths puts this pass at 0 to 30 percent: with 10 types and count 4 it
				// shows 30 * 4 / 10 = 12.
				GeneralUI.loadingScreen.SetPercentage( (30 * count) / App.terrainTypes.Count);
				yield return null;
			}

			count++;
		}

		//Loop though terrain a second time (to do water terrain last) otherwise water textures override the others
		count = 0;
		foreach (TerrainType terrainType in App.terrainTypes)
		{
			// Same stamping as the land pass, except the texture is always written and the extra
			// PutHexTextureData argument is left out.
			if (terrainType.water)
			{
				float[,,] terrHData = TerrainTypeData.ReadTerrainHeight(terrainType.name, terrainType.variations);
				float[,,,] terrTData = TerrainTypeData.ReadTerrainTextures(terrainType.name, terrainType.variations);

				for (int k = 0; k < App.game.scenario.hexes.Length; k++)
				{
					Hex hex = App.game.scenario.hexes[k];

					if (hex.GetBaseTerrainType().id == terrainType.id)
					{
						int bonus = 0;
						if (terrainType.variations < 64 || hex.GetBaseTerrainType().orientated) //If the terrainType does not have an autonatural variation bonus, use our hexs variation
						{
							bonus = hex.variation;
						} 
						else //else figure out our variation bonus
						{
							for (int i = 0; i < 6; i++)
							{
								if (hex.links[i] == null || hex.links[i].GetBaseTerrainType().id == hex.GetBaseTerrainType().id || (hex.links[i].GetBaseTerrainType().water && (terrainType.waterEdge || hex.GetBaseTerrainType().water)))
								{
									bonus += (int)Mathf.Pow(2, i);
								}
							}
						}
						TerrainTypeData.PuthexHeightData(hex, bonus, heightmapData, terrHData);
						TerrainTypeData.PutHexTextureData(hex, bonus, splatmapData, terrTData);

					}
				}

				terrHData = null;
				GC.Collect();
				terrTData = null;
				GC.Collect();

				// This pass covers 30 to 65 percent: count 4 of 10 gives 30 + 140 / 10 = 44.
				GeneralUI.loadingScreen.SetPercentage( 30 + (35 * count) / App.terrainTypes.Count);
				yield return null;
			}

			count++;
		}

		//Escarpments and cliffs
		float[,,] escarpmentHData = TerrainTypeData.ReadTerrainHeight("escarpment", 64);
		float[,,,] escarpmentTData = TerrainTypeData.ReadTerrainTextures("escarpment", 64);

		for (int k = 0; k < App.game.scenario.hexes.Length; k++)
		{
			Hex hex = App.game.scenario.hexes[k];

			// Only hexes with an escarpments array take part, and their mask comes from that array
			// alone, with no neighbour checks.
			if (hex.escarpments != null)
			{
				int bonus = 0;
				for (int i = 0; i < 6; i++)
				{
					if (hex.escarpments[i])
					{
						bonus += (int)Mathf.Pow(2, i);
					}
				}
				TerrainTypeData.PutEscarpmentHeightData(hex.x, hex.y, bonus, heightmapData, escarpmentHData);
				TerrainTypeData.PutEscarpmentTextureData(hex.x, hex.y, bonus, splatmapData, escarpmentTData);
			}
		}
		escarpmentHData = null;
		GC.Collect();
		escarpmentTData = null;
		GC.Collect();


		//Rivers
		riverPixels = new bool[terrainData.heightmapResolution, terrainData.heightmapResolution];
		float[,,] riverHData = TerrainTypeData.ReadTerrainHeight("river", 64);
		float[,,,] riverTData = TerrainTypeData.ReadTerrainTextures("river", 64);

		for (int k = 0; k < App.game.scenario.hexes.Length; k++)
		{
			Hex hex = App.game.scenario.hexes[k];

			// riverType -1 means no river on this hex; the same test gates the river_rocks
			// decoration further down.
			if (hex.riverType != -1)
			{
				int bonus = 0;
				for (int i = 0; i < 6; i++)
				{
					if (hex.rivers[i])
					{
						bonus += (int)Mathf.Pow(2, i);
					}
				}
				// The ref argument lets PutRiverHeightData mark river samples in riverPixels,
				// which SmoothenRiverbanks then grows outward from.
				TerrainTypeData.PutRiverHeightData(hex.x, hex.y, bonus, heightmapData, riverHData, ref riverPixels);

				TerrainTypeData.PutRiverTextureData(hex.x, hex.y, bonus, splatmapData, riverTData);
			}
		}
		riverHData = null;
		GC.Collect();
		riverTData = null;
		GC.Collect();

		//Smoothen heightmap around riverbanks
		heightmapData = SmoothenRiverbanks(2, heightmapData);
		
		// The first three sample columns along the x index are pulled toward 0.25 by a share of (3
		// - x) / 3: column 0 lands on 0.25, and 0.4 in column 1 becomes 0.4 - 0.15 * 2 / 3 = 0.3.
		// Lower samples are left alone.
		float edgeWidth = 3f;
		for (int y = 0; y < Terrain.activeTerrain.terrainData.heightmapWidth; y++)
		{
			for (int x = 0; x < edgeWidth; x++)
			{
				if (heightmapData[x, y] > 0.25f)
				{
					heightmapData[x, y] -= (heightmapData[x, y] - (0.25f)) * (edgeWidth - x) / edgeWidth;
				}
			} 
		}
		// Heights are written here, before any overlay or decoration is placed, so the objects
		// created below meet the final terrain.
		Terrain.activeTerrain.terrainData.SetHeights(0, 0, heightmapData);
		heightmapData = null;
		GC.Collect();

		//Create roads overlay
		for (int k = 0; k < App.game.scenario.hexes.Length; k++)
		{
			Hex hex = App.game.scenario.hexes[k];

			// roadType 0 picks the dirt road material; any other value besides -1 picks the paved
			// one.
			if (hex.roadType != -1)
			{
				int bonus = 0;
				int count2 = 0;
				for (int i = 0; i < 6; i++)
				{
					if (hex.roads[i])
					{
						bonus += (int)Mathf.Pow(2, i);
						count2++;
					}
				}

				if (hex.roadType == 0) //Dirt roads
				{
					CreateOverlay(hex, overlayDirtRoads, bonus);
				}
				else
				{
					CreateOverlay(hex, overlayRoads, bonus);
				}
			}

			//Create rail overlay
			if (hex.railType != -1)
			{
				int bonus = 0;
				int count2 = 0;
				for (int i = 0; i < 6; i++)
				{
					if (hex.rails[i])
					{
						bonus += (int)Mathf.Pow(2, i);
						count2++;
					}
				}

				// A hex can carry both a road and a rail overlay; each gets its own tile, built
				// from its own side mask.
				CreateOverlay(hex, overlayRails, bonus);
			}
		} 


		//Create decrations overlay
		bool replaceBase = false;
		for (int k = 0; k < App.game.scenario.hexes.Length; k++)
		{
			Hex hex = App.game.scenario.hexes[k];
			if (hex.state.constructions.Count > 0)
			{
				foreach(Construction construction in hex.state.constructions)
				{
					// Each construction gets its object first; a texture is stamped only when a
					// matching .tex file exists in the content folder, using the construction's
					// own variation.
					construction.gameObject = GameConstructions.CreateConstructionObject(construction);
					if (File.Exists(App.contentFolder + "Data/Terrain/" + construction.type.name + ".tex"))
					{
						float[,,,] constTData = TerrainTypeData.ReadTerrainTextures(construction.type.name, construction.type.variations);
						TerrainTypeData.PutHexTextureData(hex, construction.variation, splatmapData, constTData);
						constTData = null;
						GC.Collect();
					}
				}
			}

			// Reset per hex; it decides below whether the base type's default decoration is
			// placed.
			replaceBase = false;

			if (hex.decorations.Count > 0)
			{
				foreach (Decoration decoration in hex.decorations)
				{
					int var = 0;

					// Connected decorations set bit i when neighbour i holds a decoration of the
					// same type; the break keeps a neighbour with several matches from adding its
					// bit twice. Other decorations use their stored variation.
					if (decoration.type.connected)
					{
						for (int i = 0; i < 6; i++)
						{
							if (hex.links[i] != null)
							{
								foreach (Decoration decoration2 in hex.links[i].decorations)
								{
									if (decoration2.type.id == decoration.type.id)
									{
										var += (int)Mathf.Pow(2, i);
										break;
									}
								}
							}
						}
					}
					else
					{
						var = decoration.variation;
					}

					PutDecoration(hex, decoration.type, var);

					if (!replaceBase && decoration.type.replaceBase)
					{
						replaceBase = true;
					}
					if (File.Exists(App.contentFolder + "Data/Terrain/" + decoration.type.name + ".tex"))
					{
						// Connected types index a 64-entry texture table by the mask, so the read
						// length is forced to 64 whatever the type's own variation count.
						int varLength = decoration.type.variations;
						if (decoration.type.connected)
						{
							varLength = 64;
						}
						float[,,,] decoTData = TerrainTypeData.ReadTerrainTextures(decoration.type.name, varLength);
						TerrainTypeData.PutHexTextureData(hex, var, splatmapData, decoTData);
						decoTData = null;
						GC.Collect();
					}

				}
			}

			if (!replaceBase) //Default terrain decoration
			{
				// Skipped entirely when any decoration on this hex replaced the base.
				if (hex.GetBaseTerrainType().defaultDecoration != null)
				{
					int var = 0;
					if (hex.GetBaseTerrainType().variations < 64 || hex.GetBaseTerrainType().orientated)
					{
						var = hex.variation;
					}
					else 
					{
					 	// Port variants point at embarkable neighbours, e.g. embarkable sides 2
					 	// and 3 give 4 + 8 = 12; stats are looked up by the scenario climate id.
					 	if (hex.GetBaseTerrainType().stats[App.game.scenario.state.climate.id].port) //Ports work differently
						{
							for (int i = 0; i < 6; i++)
							{
								if (hex.links[i] != null && hex.links[i].GetBaseTerrainType().stats[App.game.scenario.state.climate.id].embarkable)
								{
									var += (int)Mathf.Pow(2, i);
								}
							}
							// With no embarkable neighbour the mask falls back to the land sides,
							// so a lone port still faces somewhere.
							if (var == 0) //If this is the only port in the area
							{
								for (int i = 0; i < 6; i++)
								{
									if (hex.links[i] != null && !hex.links[i].GetBaseTerrainType().water)
									{
										var += (int)Mathf.Pow(2,i);
									}
								}
							}
						}
						else
						{
							// Unlike the terrain mask, map-edge sides set no bit here; only
							// existing neighbours of the same base type do.
							for (int i = 0; i < 6; i++)
							{
								if (hex.links[i] != null && hex.links[i].GetBaseTerrainType().id == hex.GetBaseTerrainType().id)
								{
									var += (int)Mathf.Pow(2, i);
								}
							}
						}
					}
					PutDecoration(hex, hex.GetBaseTerrainType().defaultDecoration, var);
				}
			}

			if (hex.riverType != -1)
			{
				int bonus = 0;
				for (int i = 0; i < 6; i++)
				{
					if (hex.rivers[i])
					{
						bonus += (int)Mathf.Pow(2, i);
					}
				}

				// Reuses the river side mask, so the prefab name ends in that number, e.g.
				// river_rocks_5 for sides 0 and 2.
				PutDecoration(hex, "river_rocks", bonus);
			}
		}
		
		//Write terrain textures
		Terrain.activeTerrain.terrainData.SetAlphamaps(0, 0, splatmapData);
		// The alphamaps were set only once construction and decoration textures had been stamped;
		// the array is released now that the terrain holds the data.
		splatmapData = null;
		GC.Collect();

		//Combine meshes
		MergeObjects(overlaysContainer);
		// Merging runs once every overlay and decoration object exists; afterwards mesh objects in
		// these containers sit inside subContainer groups.
		MergeObjects(objectsContainer);

		//Cast shadows
		if (overlaysContainer.GetComponent<Renderer>() != null)
		{
			// Shadow casting is turned off on the container itself and on every renderer below it.
			overlaysContainer.GetComponent<Renderer>().castShadows = false;
		}

		Renderer[] overlayRenderers = overlaysContainer.GetComponentsInChildren<Renderer>();
		foreach (Renderer renderer in overlayRenderers)
		{
			renderer.castShadows = false;
		}

		// In world mode, deployed units are re-seated on the terrain now that the heights are
		// final.
		if (App.map.modes.IsWorldMode())
		{
			//adjust unit heights (triangle mesh adjustments werent working last time)
			foreach (Unit unit in App.game.scenario.state.units)
			{
				if (unit.IsDeployed())
				{
					unit.visuals.visualStyle.AdjustHeightToTerrain();
					// Air units drawn as models rather than counters refresh their shadow child
					// once, if they have one.
					if (!Settings.enableCounters && unit.state.unitType.category.id == (int)App.categories.air)
					{
						Transform shadow = unit.visuals.models.modelId[0].transform.Find("shadow");
						if (shadow != null)
						{
							shadow.GetComponent<AirShadow>().UpdateOnce();
						}
					}
				}
			}
		}

		// Set last so Update finishes the map only after every step above, including all writes to
		// the terrain.
		completed = true;
		yield return null;
	}
	
	public void GenerateTerrain()
	{
		TerrainTypeData.spread = false;
		terrainData = new TerrainData();

		// The larger of the map's hex width and height sizes the square heightmap.
		int size = App.map.mapHexWidth;
		if (App.map.mapHexWidth < App.map.mapHexHeight)
		{
			size = App.map.mapHexHeight;
		}
		
		// Example: a map 40 hexes across gives ceil(40 / 15) = 3 blocks, so 3 * 128 + 1 = 385
		// samples per side; the alphamap uses 256 per block of factor2HexDimension instead.
		terrainData.heightmapResolution = ((int)Mathf.Ceil( ((float)size /15) )) * 128 + 1;
		terrainData.alphamapResolution =((int)Mathf.Ceil( ((float)App.map.factor2HexDimension /15) )) * 256;
		terrainData.size = new Vector3(App.map.terrainWidth, 1, App.map.terrainHeight);
		terrainData.baseMapResolution = 16;

		// The order of these names is the splat layer order: index i here is layer i in the splat
		// arrays, and layer 0 is the one BuildTerrain fills everywhere at the start.
		string[] tileNames = { "grass", "sand", "rocks", "jungle", "swamp", "desert", "mountain", "forest", "destroyed", "seabed", "farmland", "cobbles"};
		Climate climate = App.game.scenario.state.climate;
		// Textures are cached per climate id in static Memory arrays sized by the climate count on
		// first use, so each climate's tiles are loaded once and reused by later terrains.
		if (Memory.terrainLoaded == null)
		{
			Memory.terrainLoaded = new bool[App.climates.Count];
			Memory.terrainTextures = new Texture2D[App.climates.Count, tileNames.Length];
		}
		if (!Memory.terrainLoaded[climate.id])
		{
			//Load terrain textures
			Memory.terrainLoaded[climate.id] = true;
			for (int i = 0; i < tileNames.Length; i++)
			{
				//Load default textures
				string path = "Graphics/Terrain/Default/" + tileNames[i] +".png";
				//Load textures based on climate
				if (App.mod != null && File.Exists(App.mod.folder + "Graphics/Terrain/" + climate.name + "/" + tileNames[i] +".png"))
				{			 
					// The mod and content branches set the same climate path; which folder it is
					// read from is left to LoadContentTexture.
					path = "Graphics/Terrain/" + climate.name + "/" + tileNames[i] +".png";
				} 
				else if (File.Exists(App.contentFolder + "Graphics/Terrain/" + climate.name + "/" + tileNames[i] +".png"))
				{			 
					path = "Graphics/Terrain/" + climate.name + "/" + tileNames[i] +".png";
				}
				Memory.terrainTextures[climate.id, i] = LoadAsset.LoadContentTexture(path, false, false);
			}
		}


		//Create terrain
		SplatPrototype[] iniTex = new SplatPrototype[tileNames.Length];
		for (int i = 0; i < iniTex.Length; i++)
		{
			iniTex[i] = new SplatPrototype();
			iniTex[i].tileSize = new Vector2(tileSize,tileSize);
			iniTex[i].texture = Memory.terrainTextures[climate.id, i];
		}
		terrainData.splatPrototypes = iniTex;

		// The created terrain GameObject doubles as map3D.folder, the parent of every container
		// and prefab Awake makes; it sits 0.25 below the origin on layer 31.
		map3D.folder = Terrain.CreateTerrainGameObject(terrainData);
		map3D.folder.name = "Map3D";
		map3D.folder.transform.parent = GameObject.Find("Scenario/Map").transform;
		map3D.folder.transform.position = new Vector3(0, -0.25f, 0);
		map3D.folder.layer = 31;
		Terrain.activeTerrain.heightmapPixelError = 0.1f;

		//remove trees
		Terrain.activeTerrain.detailObjectDensity = 0;
		Terrain.activeTerrain.detailObjectDistance = 0;
		Terrain.activeTerrain.treeMaximumFullLODCount = 0;
		Terrain.activeTerrain.treeBillboardDistance = 5;
		Terrain.activeTerrain.treeCrossFadeLength = 0;
		Terrain.activeTerrain.treeDistance = 0;
		// A custom material template from Resources replaces the built-in terrain material.
		Terrain.activeTerrain.materialType = Terrain.MaterialType.Custom;
		Terrain.activeTerrain.materialTemplate = Resources.Load("Graphics/Terrain/Terrain") as Material;
		Terrain.activeTerrain.castShadows = false;
		Terrain.activeTerrain.drawTreesAndFoliage = false;
	}

	public GameObject PutDecoration(Hex hex, Decoration decoration)
	{
		// The overloads funnel into the name-based version; a prefab is found by name plus
		// variation, e.g. "forest" with 12 loads Objects/forest_12.
		return PutDecoration(hex, decoration.type.name, decoration.variation);
	}

	public GameObject PutDecoration(Hex hex, DecorationType type, int variation)
	{
		return PutDecoration(hex, type.name, variation);
	}

	public GameObject PutDecoration(Hex hex, string name, int variation)
	{
		GameObject prefab = null;
		// With effectQuality 1 a High-folder prefab is tried first. A missing one falls back to
		// the standard folder, and a miss there logs and returns null without touching the hex.
		if (Settings.effectQuality == 1)
		{
			prefab = (GameObject)Resources.Load("Objects/High/" + name + "_" + variation);
		}
		if (prefab == null)
		{
			prefab = (GameObject)Resources.Load("Objects/" + name + "_" + variation);
		}
		if (prefab == null)
		{
			Debug.Log("Failed to find decoration: Objects/" + name + "_" + variation);
			return null;
		}

		GameObject gameObject = (GameObject)Instantiate(prefab, hex.coordinates, Quaternion.identity);
		gameObject.transform.parent = objectsContainer.transform;

		Transform[] childTransforms = gameObject.GetComponentsInChildren<Transform>();
		foreach (Transform t in childTransforms)
		{
			if (t.GetComponent<Renderer>() != null)
			{
				// Materials are swapped by name substring, most specific first: vegetation and
				// transparent names both contain "decor", so testing "decor" first would send them
				// to the plain decor material.
				if (t.GetComponent<Renderer>().sharedMaterial.name.Contains("decor_vegetation"))
				{
					t.GetComponent<Renderer>().sharedMaterial = map3D.decorVegetation;
				}
				else if (t.GetComponent<Renderer>().sharedMaterial.name.Contains("decor_transparent"))
				{
					t.GetComponent<Renderer>().sharedMaterial = map3D.decorTransparent;
				} 
				else if (t.GetComponent<Renderer>().sharedMaterial.name.Contains("decor"))
				{
					t.GetComponent<Renderer>().sharedMaterial = map3D.decor;
				}
			}
		}
		// The object is recorded on the hex before SetupTerrainObject runs, and that component
		// receives this generator as well as the hex.
		hex.decorationObjects.Add(gameObject);

		SetupTerrainObject setupTerrain = gameObject.GetComponent<SetupTerrainObject>();
		if (setupTerrain != null)
		{
			setupTerrain.Run(hex, this);
		}

		return gameObject;
	}

	public void SetDefaultHeight()
	{
		// The current heights are read only to get an array of the right size; every sample is
		// then set to 0.24 and written back.
		float[,] heightmapData = terrainData.GetHeights(0,0, terrainData.heightmapWidth, terrainData.heightmapWidth);
		for (int x = 0; x < terrainData.heightmapWidth; x++)
		{
			for (int y = 0; y < terrainData.heightmapWidth; y++)
			{
				heightmapData[x, y] = 0.24f;
			}
		}
		terrainData.SetHeights(0, 0, heightmapData);
	}
	private void CreateOverlay(Hex hex, Material material, int tile)
	{
		// The overlay sits at the hex's x and z with y = 0.
		Vector3 hexPos = new Vector3(hex.position.x, 0, hex.position.z);
		GameObject overlay = (GameObject)Instantiate(overLayPrefab, hexPos, Quaternion.identity);
		overlay.transform.parent = overlaysContainer.transform;
		hex.overlay.Add(overlay);

		overlay.GetComponent<Renderer>().sharedMaterial = material;
		// Reading MeshFilter.mesh gives this overlay its own mesh instance, so the UV shift below
		// does not alter the prefab's shared mesh.
		Vector2[] uvs = overlay.GetComponent<MeshFilter>().mesh.uv;
		// The atlas is treated as 8 by 8 tiles. For tile 37, U shifts by 37 / 8 = 4.625, and under
		// repeat wrapping only the fraction 0.625, column 5, shows. V shifts by (37 / 8) / 8 = 4 /
		// 8 = 0.5, row 4.
		float newUVOffset = (float)tile/8;
		float newUVOffsetY = ((tile/8) / 8f);
		for (int i = 0; i < uvs.Length; i++)
		{
			uvs[i] += new Vector2(newUVOffset, newUVOffsetY);
		}
		overlay.GetComponent<MeshFilter>().mesh.uv = uvs;

		//Bend
		BendOverTerrain.BendMesh(overlay);
	}

	private void MergeObjects(GameObject parentFolder)
	{
		// Mesh objects are moved into subContainer groups whose summed vertex counts stay at or
		// below 65000, under the 65535 a 16-bit index mesh can address. A mesh that would pass the
		// limit opens a new group, and the count restarts at that mesh's own vertices.
		int vertexCount = 0;
		int currentList = 0;
		List<GameObject> listsOfChildObjects = new List<GameObject>();
		listsOfChildObjects.Add(new GameObject("subContainer"));
		listsOfChildObjects[currentList].transform.parent = parentFolder.transform;
		Transform[] childTransforms = parentFolder.GetComponentsInChildren<Transform>();
		foreach (Transform t in childTransforms)
		{
			// The snapshot array also holds parentFolder and the first subContainer; neither is
			// moved unless it has a MeshFilter.
			if ((bool)t.GetComponent<MeshFilter>())
			{
				if (t.GetComponent<MeshFilter>().mesh.vertexCount + vertexCount > 65000)
				{
					listsOfChildObjects.Add(new GameObject("subContainer"));
					currentList += 1;
					listsOfChildObjects[currentList].transform.parent = parentFolder.transform;
					t.parent = listsOfChildObjects[currentList].transform;
					vertexCount = t.GetComponent<MeshFilter>().mesh.vertexCount;
				}
				else
				{
					t.parent = listsOfChildObjects[currentList].transform;
					vertexCount += t.GetComponent<MeshFilter>().mesh.vertexCount;
				}
			}
		}
		foreach (GameObject subContainer in listsOfChildObjects)
		{
			subContainer.AddComponent<CombineChildren>();
		}

		//Clean out empty objects that might remain after combining
		foreach (Transform child in parentFolder.transform)
		{
			// Direct children left with no mesh and no children are destroyed, such as prefab
			// roots whose meshes moved into groups, or a group that received no meshes.
			if (!(bool)child.GetComponent<MeshFilter>() && child.childCount == 0)
			{
				Destroy(child.gameObject);
			}
		}
	}

	/// <summary>
	/// Each pass checks the 3x3 block around every marked sample. A neighbour more than heightLimit
	/// above it moves toward heightTarget by 1 / (1 + passes) of the gap and is marked, so the bank
	/// eases one ring further per pass. Example with 2 passes: 0.55 beside a river sample at 0.3
	/// exceeds 0.4 and becomes 0.55 - 0.31 / 3 ≈ 0.447.
	/// </summary>
	private float[,] SmoothenRiverbanks(int passes, float[,] heightmapData)
	{
		float heightLimit = 0.1f;
		float heightTarget = 0.24f;

		for (int j = 0; j < passes; j++)
		{
			// Only samples changed in this pass seed the next one, and the same array stops a
			// sample from being lowered twice within one pass.
			bool[,] newRiverPixels = new bool[terrainData.heightmapWidth, terrainData.heightmapHeight];

			for (int x = 0; x < terrainData.heightmapWidth; x++)
			{
				for (int y = 0; y < terrainData.heightmapHeight; y++)
				{
					if (riverPixels[x, y])
					{
						for (int i = -1; i < 2; i++)
						{
							for (int j2 = -1; j2 < 2; j2++)
							{
								if (x+i >= 0 && x+i < terrainData.heightmapWidth && y+j2 >= 0 && y+j2 < terrainData.heightmapHeight && !newRiverPixels[x+i,y+j2])
								{
									if (heightmapData[x+i, y+j2] > heightmapData[x, y] + heightLimit)
									{
									 	heightmapData[x+i, y+j2] -= (heightmapData[x+i, y+j2] - heightTarget) / (1+passes);
									 	newRiverPixels[x+i,y+j2] = true;
									}
								}	
							}
						}
					}
				}
			}
			// After the last pass riverPixels holds only the samples the final pass changed, not
			// the original river marks.
			riverPixels = newRiverPixels;
		}

		return heightmapData;
	}

	/// <summary>
	/// Writes the terrain's current heights to DupeHeightMap.png in Application.dataPath as a
	/// grayscale PNG, one pixel per sample with its gray level equal to the height.
	/// </summary>
	private void HeightMapToPNG()
	{
		int count = 0;

		Texture2D copy = new Texture2D(Terrain.activeTerrain.terrainData.heightmapWidth, Terrain.activeTerrain.terrainData.heightmapHeight, TextureFormat.ARGB32, false);
		float[,] data = Terrain.activeTerrain.terrainData.GetHeights(0, 0, Terrain.activeTerrain.terrainData.heightmapWidth, Terrain.activeTerrain.terrainData.heightmapHeight);
		for(int y=0; y<copy.height; y++)
		{
		       for(int x=0; x<copy.width; x++)
		       {
		               Color col =new Color(data[x,y],data[x,y],data[x,y],1);
						copy.SetPixel(x,y,col);
						count +=1;
		       }
		}
		copy.Apply();
		byte[] myTexture = copy.EncodeToPNG();
		File.WriteAllBytes(Application.dataPath + Path.DirectorySeparatorChar + "DupeHeightMap.png", myTexture);
	}
}
