/*
 * Caches every texture, material, sound and video that is loaded, so each asset is read from disk
 * or from Resources only once per process. Each Load method first looks in its own static
 * dictionary or array, keyed by path, name or type id. On a miss it loads through LoadAsset or
 * Resources.Load, stores the result and returns it. The dictionary caches store failed, null
 * results as well, so those are not retried. The terrain icon array leaves a failed load as null
 * and tries again on the next call.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System;

public class Memory {
	/// <summary>
	/// Nothing in this class removes an entry, so every cached asset stays referenced from these
	/// static fields for the life of the process.
	/// </summary>
	private static Dictionary<string, Texture2D> overlayTextures = new Dictionary<string, Texture2D>();
	private static Dictionary<string, Texture2D> stratMapTextures = new Dictionary<string, Texture2D>();
	private static Dictionary<string, Material> unitMaterials = new Dictionary<string, Material>();
	private static Dictionary<string, Texture2D> unitSkins = new Dictionary<string, Texture2D>();
	private static Dictionary<string, Texture2D> uiTextures = new Dictionary<string, Texture2D>();
	/// <summary>
	/// Keyed by the numeric type id, so two unit types that share a name but not an id get separate
	/// entries.
	/// </summary>
	private static Dictionary<int, Texture2D> uiUnitIcons = new Dictionary<int, Texture2D>();
	private static Dictionary<int, Texture2D> uiCommanderIcons = new Dictionary<int, Texture2D>();
	private static Dictionary<string, Texture2D> uiPortraitIcons = new Dictionary<string, Texture2D>();
	private static Dictionary<string, AudioClip> music = new Dictionary<string, AudioClip>();
	private static Dictionary<string, AudioClip> sfx = new Dictionary<string, AudioClip>();
	private static Dictionary<string, MovieTexture> video = new Dictionary<string, MovieTexture>();

	public static bool[] terrainLoaded;
	public static Texture2D[,] terrainTextures;

	/// <summary>
	/// Indexed by TerrainType.id and sized from App.terrainTypes.Count on the first call to
	/// LoadUITerrain.
	/// </summary>
	private static Texture2D[] uiTerrainTextures;

	public static Material LoadUnitMaterial(Material source, string name, UnitCategory catergory)
	{
		// Renames the caller's material so that the name becomes the cache key. If an entry
		// already exists under that name, it is returned even when its shader or texture differs
		// from source.
		source.name = name;

		return LoadUnitMaterial(source, catergory);
	}

	public static Material LoadUnitMaterial(Material source, UnitCategory category)
	{
		if(unitMaterials.ContainsKey(source.name))
		{
			return unitMaterials[source.name];
		}
		else
		{
			// The cached copy takes only the shader, name and main texture, so later changes to
			// source do not reach it.
			Material material = new Material(source.shader);
			material.name = source.name;
			material.mainTexture = source.mainTexture;

			unitMaterials.Add(material.name, material);
			
			return material;
		}
	}

	/// <summary>
	/// Lookup only: returns null for a name that no LoadUnitMaterial overload has stored yet.
	/// </summary>
	public static Material LoadUnitMaterial(string name)
	{
		if(unitMaterials.ContainsKey(name))
		{
			return unitMaterials[name];
		}

		return null;
	}

	public static Texture2D LoadUnitSkinMask(string name)
	{
		if(!unitSkins.ContainsKey(name))
		{
			// For example, "desert" becomes "Units/Skins/desert.png", loaded with mipmaps,
			// trilinear set, anisotropy 4 and compression. It is tried in the mod folder, then the
			// content folder, then Resources.
			unitSkins[name] = LoadAsset.ModLoadTexture("Units/Skins/" + name + ".png", true, false, true, 4, true);
		}

		return unitSkins[name];
	}

	public static AudioClip LoadSFX(string fileWithPath, bool threeD, bool fromResources)
	{
		if(sfx.ContainsKey(fileWithPath))
		{
			return sfx[fileWithPath];
		}
		else
		{
			AudioClip audioClip = null;
			
			if(!fromResources)
			{
				audioClip = LoadAsset.LoadAudio(fileWithPath, threeD);
			}
			else
			{
				audioClip = (AudioClip) Resources.Load(fileWithPath);
			}
			
			// A null clip is stored too, so a failed load returns null from then on without
			// reading the file again.
			sfx.Add(fileWithPath, audioClip);
			return audioClip;
		}
	}

	public static AudioClip LoadMusic(string fileWithPath, bool fromResources)
	{
		if(music.ContainsKey(fileWithPath))
		{
			return music[fileWithPath];
		}
		else
		{
			AudioClip audioClip = null;

			if(!fromResources)
			{
				audioClip = LoadAsset.LoadAudio(fileWithPath, false);
			}
			else
			{
				audioClip = (AudioClip) Resources.Load(fileWithPath);
			}

			music.Add(fileWithPath, audioClip);
			return audioClip;
		}
	}

	public static MovieTexture LoadVideo(string path)
	{
		if(!video.ContainsKey(path))
		{	
			// path has no extension, and ".ogv" is added for the file checks. The mod folder wins
			// over the content folder, and Resources.Load is the last fallback.
			if(App.mod != null && File.Exists(App.mod.folder + path + ".ogv"))
			{
				video.Add(path, LoadAsset.LoadVideo(App.mod.folder + path + ".ogv"));
			}
			else if(File.Exists(App.contentFolder + path + ".ogv"))
			{
			    video.Add(path, LoadAsset.LoadVideo(App.contentFolder + path + ".ogv"));
			}
			else
			{
				video.Add(path, (MovieTexture) Resources.Load(path, typeof(MovieTexture)));
			}
		}

		return video[path];
	}

	public static Texture2D LoadStratMapTexture(string fileWithPath, bool mipmaps, bool trilinear, int anisoLevel)
	{
		if(stratMapTextures.ContainsKey(fileWithPath))
		{
			return stratMapTextures[fileWithPath];
		}
		else
		{
			// readWrite is always false here, so the pixel data is not kept readable on the CPU
			// after loading.
			Texture2D texture2D = LoadAsset.LoadContentTexture(fileWithPath, mipmaps, false, trilinear, anisoLevel);
			
			stratMapTextures.Add(fileWithPath, texture2D);
			return texture2D;
		}
	}

	public static Texture2D LoadOverlayTexture(string fileWithPath, bool mipmaps, bool readWrite, bool trilinear, int anisoLevel)
	{
		if(overlayTextures.ContainsKey(fileWithPath))
		{
			return overlayTextures[fileWithPath];
		}
		else
		{
			Texture2D texture2D = LoadAsset.LoadContentTexture(fileWithPath, mipmaps, readWrite, trilinear, anisoLevel);
			
			overlayTextures.Add(fileWithPath, texture2D);
			return texture2D;
		}
	}

	public static Texture2D LoadUITexture(string name)
	{
		if(!uiTextures.ContainsKey(name))
		{
			uiTextures[name] = LoadAsset.LoadContentTexture(name, false, false);
		}
		
		return uiTextures[name];
	}

	public static Texture2D LoadUITerrain(TerrainType terrainType)
	{
		if(uiTerrainTextures == null)
		{
			// The array is sized once. App.terrainTypes must be filled before the first call, and
			// every id passed later must be below that count.
			uiTerrainTextures = new Texture2D[App.terrainTypes.Count];
		}

		// A null slot means the texture was never loaded or its load failed, so a failed texture
		// is tried again on every call.
		if (uiTerrainTextures[terrainType.id] != null )
		{
			return uiTerrainTextures[terrainType.id];
		} 
			
		uiTerrainTextures[terrainType.id] = LoadAsset.LoadContentTexture("Graphics/UI/Terrain/terrain_" + terrainType.name + ".png", false, false);
		return uiTerrainTextures[terrainType.id];
	}

	public static Texture2D LoadUIUnit(UnitType unitType)
	{
		if(uiUnitIcons.ContainsKey(unitType.id))
		{
			return uiUnitIcons[unitType.id];
		}
		else
		{
			// Unlike most loaders here, this one falls back to Resources when neither the mod nor
			// the content folder has the file.
			Texture2D texture2D = LoadAsset.ModLoadTexture("Graphics/Units/" + unitType.name + ".png", false, false);
			uiUnitIcons.Add(unitType.id, texture2D);

			return texture2D;
		}
	}

	public static Texture2D LoadUICommander(CommanderType commanderType)
	{
		if(uiCommanderIcons.ContainsKey(commanderType.id))
		{
			return uiCommanderIcons[commanderType.id];
		}
		else
		{
			// The file name comes from the numeric id, not the name: id 3 gives
			// "Graphics/Commanders/commander_3_unit.png".
			Texture2D texture2D = LoadAsset.LoadContentTexture("Graphics/Commanders/commander_" + commanderType.id + "_unit.png", false, false);
			uiCommanderIcons.Add(commanderType.id, texture2D);
			
			return texture2D;
		}
	}

	public static Texture2D LoadUIPortraitIcon(string fileWithPath, bool fromResources)
	{
		if(uiPortraitIcons.ContainsKey(fileWithPath))
		{
			return uiPortraitIcons[fileWithPath];
		}
		else
		{
			Texture2D texture2D = null;
			
			if(!fromResources)
			{
				// fromResources picks the source. The same path string is the cache key either
				// way, so one path cached from one source is returned for the other as well.
				texture2D = LoadAsset.LoadContentTexture(fileWithPath, false, false);
			}
			else
			{
				texture2D = (Texture2D) Resources.Load(fileWithPath);
			}
			
			uiPortraitIcons.Add(fileWithPath, texture2D);

			return texture2D;
		}
	}
}
