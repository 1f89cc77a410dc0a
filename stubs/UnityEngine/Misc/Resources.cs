// Stand-in for Unity's Resources and TextAsset (UnityEngine): prefabs come from the start's prefab table (LoadAll lists its entries under the folder too), text assets from files under the data folder's Resources/, every other asset is a blank placeholder named after its path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] data;

		internal TextAsset(string name, byte[] data)
		{
			this.name = name;
			this.data = data;
		}

		public byte[] bytes
		{
			get { return (byte[])data.Clone(); }
		}
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		static readonly Dictionary<string, Type> extensionTypes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
		{
			{ ".png", typeof(Texture2D) }, { ".jpg", typeof(Texture2D) }, { ".jpeg", typeof(Texture2D) }, { ".tga", typeof(Texture2D) }, { ".psd", typeof(Texture2D) },
			{ ".wav", typeof(AudioClip) }, { ".ogg", typeof(AudioClip) }, { ".mp3", typeof(AudioClip) },
			{ ".ogv", typeof(MovieTexture) }, { ".mat", typeof(Material) }, { ".anim", typeof(AnimationClip) },
			{ ".ttf", typeof(Font) }, { ".otf", typeof(Font) }, { ".txt", typeof(TextAsset) }, { ".bytes", typeof(TextAsset) }, { ".prefab", typeof(GameObject) },
		};
		static readonly KeyValuePair<string, Type>[] folderTypes =
		{
			new KeyValuePair<string, Type>("Materials/Textures/", typeof(Texture2D)), new KeyValuePair<string, Type>("Materials/", typeof(Material)),
			new KeyValuePair<string, Type>("Graphics/", typeof(Texture2D)), new KeyValuePair<string, Type>("Sound/", typeof(AudioClip)),
			new KeyValuePair<string, Type>("Music/", typeof(AudioClip)), new KeyValuePair<string, Type>("Animations/", typeof(AnimationClip)),
		};

		static string Folder
		{
			get { return Path.Combine(Engine.dataPath, "Resources"); }
		}

		static string FindFile(string path)
		{
			string file = Path.Combine(Folder, path);
			string dir = Path.GetDirectoryName(file), stem = Path.GetFileName(file);
			if(!Directory.Exists(dir))
				return null;
			return Directory.GetFiles(dir, stem + ".*").FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == stem) ?? (File.Exists(file) ? file : null);
		}

		static Type GuessType(string path)
		{
			string file = FindFile(path);
			Type type;
			if(file != null && extensionTypes.TryGetValue(Path.GetExtension(file), out type))
				return type;
			return folderTypes.Where(f => path.StartsWith(f.Key, StringComparison.Ordinal)).Select(f => f.Value).FirstOrDefault();
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			if(systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(GameObject))
			{
				GameObject prefab = Engine.LoadPrefab(path);
				if(prefab != null || systemTypeInstance == typeof(GameObject))
					return prefab;
				systemTypeInstance = GuessType(path);
				if(systemTypeInstance == null)
					return null;
			}
			string key = systemTypeInstance.FullName + ":" + path;
			Object asset;
			if(loaded.TryGetValue(key, out asset) && asset)
				return asset;
			asset = Create(path, systemTypeInstance);
			if(asset != null)
				loaded[key] = asset;
			return asset;
		}

		static Object Create(string path, Type type)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if(type == typeof(TextAsset))
			{
				string file = new[] { ".txt", ".bytes", "" }.Select(e => Path.Combine(Folder, path + e)).FirstOrDefault(File.Exists);
				return file == null ? null : new TextAsset(name, File.ReadAllBytes(file));
			}
			if(type == typeof(Texture) || type == typeof(Texture2D))
				return new Texture2D(4, 4) { name = name };
			if(type == typeof(AudioClip))
				return new AudioClip(name);
			if(type == typeof(Material))
				return new Material((Shader)null) { name = name };
			if(type == typeof(Font))
				return new Font(name);
			if(type == typeof(Shader))
				return Shader.Find(name);
			if(type == typeof(MovieTexture))
				return new MovieTexture(name);
			if(type == typeof(AnimationClip))
				return new AnimationClip { name = name };
			return null;
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			string dir = Path.Combine(Folder, path);
			IEnumerable<string> prefabs = Engine.prefabTable == null ? new string[0] : Engine.prefabTable.Keys.Where(k => k.StartsWith(path.TrimEnd('/') + "/"));
			if(!Directory.Exists(dir))
				return prefabs.Select(p => Load(p, systemTypeInstance)).Where(o => o != null && systemTypeInstance.IsInstanceOfType(o)).ToArray();
			return Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
				.Where(f => !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
				.Select(f => f.Substring(Folder.Length + 1).Replace('\\', '/'))
				.Select(f => f.Substring(0, f.Length - Path.GetExtension(f).Length))
				.Concat(prefabs)
				.Distinct()
				.Select(p => Load(p, systemTypeInstance))
				.Where(o => o != null && systemTypeInstance.IsInstanceOfType(o))
				.ToArray();
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			return LoadAll(path, typeof(T)).Cast<T>().ToArray();
		}

		public static void UnloadAsset(Object assetToUnload)
		{
		}

		public static void UnloadUnusedAssets()
		{
		}
	}
}
