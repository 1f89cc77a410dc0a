using UnityEngine;
using System;
using System.IO;
using Paloma;

public class LoadAsset
{
	public static Texture2D LoadTexture(string url)
	{
		return LoadTexture(url, false, false, false, 1);
	}

	public static Texture2D LoadTextureReadWrite(string url)
	{
		return LoadTexture(url, false, true, false, 1);
	}
	
	public static Texture2D LoadTexture(string url, bool mipmaps, bool readWrite)
	{
		return LoadTexture(url, mipmaps, readWrite, false, 1);
	}

	public static Texture2D LoadTextureReadWrite(string url, bool mipmaps, bool trilinear)
	{
		return LoadTexture(url, mipmaps, true, trilinear, 1);
	}

	public static Texture2D LoadTexture(string url, bool mipmaps, bool readWrite, bool trilinear, int anisoLevel)
	{
        return LoadTexture(url, mipmaps, readWrite, trilinear, anisoLevel, true);
	}

	public static Texture2D LoadTexture(string url, bool mipmaps, bool readWrite, bool trilinear, int anisoLevel, bool compress)
	{
		Texture2D texture2D = null;

		try
		{
			if (url.EndsWith(".tga"))
			{
				texture2D = TargaImage.LoadTargaImage(url, mipmaps, readWrite, compress);
			}
			else
			{
				byte[] bytes = File.ReadAllBytes(url);
				texture2D = new Texture2D(2, 2, TextureFormat.ARGB32, mipmaps);
				texture2D.LoadImage(bytes);
				
				if (mipmaps)
				{
					texture2D.Apply(mipmaps);
				}

				if (compress)
				{
					if (!mipmaps || texture2D.width == texture2D.height && Functions.IsPowerOfTwo(texture2D.width))
					{
                        texture2D.Compress(false);
					}
				}

				texture2D.Apply(mipmaps, !readWrite);
			}

			texture2D.anisoLevel = anisoLevel;
		}
		catch (Exception)
		{
		}

		return texture2D;
	}
	
	public static AudioClip LoadAudio(string url, bool threeD)
	{
		url = url.Replace("\\", "/");
		WWW www = new WWW("file:///" + url);
		
		while(www.error == null && www.isDone == false && www.bytes.Length == 0)
		{}
		
		return www.GetAudioClip(threeD, false);
	}

	/// <summary>
	/// Loads a texture inside an active mod or from OoB's resources folder when it doesn't exist.
	/// </summary>
	/// <returns>The texture.</returns>
	/// <param name="url">URL path of the image that needs to be loaded.</param>
	public static Texture2D ModLoadTexture(string url, bool mipmaps, bool readWrite)
	{
		return ModLoadTexture(url, mipmaps, readWrite, false, 1);
	}

	public static Texture2D ModLoadTexture(string url, bool mipmaps, bool readWrite, bool trilinear, int anisoLevel)
	{
		return ModLoadTexture(url, mipmaps, readWrite, trilinear, anisoLevel, true);
	}

	public static Texture2D ModLoadTexture(string url, bool mipmaps, bool readWrite, bool trilinear, int anisoLevel, bool compress)
	{
		Texture2D texture2D = null;

		if(App.mod != null && File.Exists(App.mod.folder + url))
		{
			texture2D = LoadTexture(App.mod.folder + url, mipmaps, readWrite, trilinear, anisoLevel, compress);
		}

		if(texture2D == null)
		{
			if(File.Exists(App.contentFolder + url))
			{
				texture2D = LoadTexture(App.contentFolder + url, mipmaps, readWrite, trilinear, anisoLevel, compress);
			}
			else
			{
				if(url.EndsWith(".tga") || url.EndsWith(".png"))
				{
					url = url.Substring(0, url.Length - 4);
				}

				texture2D = (Texture2D) Resources.Load(url);
			}
		}

		return texture2D;
	}
	
	/// <summary>
	/// Loads a texture inside an active mod or from OoB's content folder when it doesn't exist.
	/// </summary>
	/// <returns>The texture.</returns>
	/// <param name="url">URL path of the image that needs to be loaded. Add .png or .tga yourself, as it determines if it is loaded with this or TargaImage.LoadTargaImage() function</param>
	public static Texture2D LoadContentTexture(string url, bool mipmaps, bool readWrite)
	{
		return LoadContentTexture(url, mipmaps, readWrite, false, 1);
	}

	public static Texture2D LoadContentTexture(string url, bool mipmaps, bool readWrite, bool compress)
	{
        return LoadContentTexture(url, mipmaps, readWrite, false, 1, compress);
	}
	
	public static Texture2D LoadContentTexture(string url, bool mipmaps, bool readWrite, bool trilinear, int anisoLevel)
	{
        return LoadContentTexture(url, mipmaps, readWrite, trilinear, anisoLevel, true);
	}

	public static Texture2D LoadContentTexture(string url, bool mipmaps, bool readWrite, bool trilinear, int anisoLevel, bool compress)
	{
		Texture2D texture2D = null;
		
		if(App.mod != null && File.Exists(App.mod.folder + url))
		{
			texture2D = LoadTexture(App.mod.folder + url, mipmaps, readWrite, trilinear, anisoLevel, compress);
		}
		
		if(texture2D == null)
		{
			texture2D = LoadTexture(App.contentFolder + url, mipmaps, readWrite, trilinear, anisoLevel, compress);
		}
		
		return texture2D;
	}
	
	public static void LoadContentGUIStyleTextures(ref GUIStyle style, string path, string extension, bool normal, bool hover, bool onNormal, bool onHover)
	{
		if(style == null)
		{
			style = new GUIStyle();
		}

		if(normal)
		{
            Texture2D texture2D = LoadContentTexture(path + extension, false, false, false, 1);
			if(texture2D != null)
			{
				style.normal.background = texture2D;
			}
		}

		if(hover)
		{
            Texture2D texture2D = LoadContentTexture(path + "_high" + extension, false, false, false, 1);
			if(texture2D != null)
			{
				style.hover.background = texture2D;
			}
		}

		if(onNormal)
		{
            Texture2D texture2D = LoadContentTexture(path + "_on" + extension, false, false, false, 1);
			if(texture2D != null)
			{
				style.onNormal.background = texture2D;
			}
		}

		if(onHover)
		{
            Texture2D texture2D = LoadContentTexture(path + "_on_high" + extension, false, false, false, 1);
			if(texture2D != null)
			{
				style.onHover.background = texture2D;
			}
		}
	}

	public static MovieTexture LoadVideo(string url)
	{
		WWW www = new WWW("file://" + url.Replace("\\", "/"));

		while(www.error == null && www.isDone == false && www.bytes.Length == 0)
		{
		}

		return www.GetMovieTexture();
	}

	/// <summary>
	/// Loads a movietexture inside an active mod or from OoB's resources folder when it doesn't exist.
	/// </summary>
	/// <returns>The video.</returns>
	/// <param name="url">URL path of the video that needs to be loaded.</param>
	public static MovieTexture ModLoadVideo(string url)
	{
		MovieTexture video = null;

		if(App.mod != null && File.Exists(App.mod.folder + url + ".ogv"))
		{
			video = LoadVideo(App.mod.folder + url + ".ogv");
		}

		if(video == null)
		{
			if(File.Exists(App.contentFolder + url + ".ogv"))
			{
				video = LoadVideo(App.contentFolder + url + ".ogv");
			}
			else
			{
		    	video = (MovieTexture) Resources.Load(url, typeof(MovieTexture));
			}
		}

		return video;
	}

	/// <summary>
	/// Loads a movietexture inside an active mod or from OoB's content folder when it doesn't exist.
	/// </summary>
	/// <returns>The video.</returns>
	/// <param name="url">URL path of the video that needs to be loaded.</param>
	public static MovieTexture LoadContentVideo(string url)
	{
		MovieTexture video = null;
		
		if(App.mod != null && File.Exists(App.mod.folder + url))
		{
			video = LoadVideo(App.mod.folder + url);
		}

		if(video == null)
		{
			video = LoadVideo(App.contentFolder + url);
		}
		
		return video;
	}

	public static void Unload(UnityEngine.Object obj)
	{
		if(obj != null)
		{
			if(obj.name == string.Empty)
			{
				UnityEngine.Object.Destroy(obj);
			}
			else
			{
				Resources.UnloadAsset(obj);
			}
		}
	}

	public static Material LoadMaterial(Shader shader, Texture2D texture)
	{
		return LoadMaterial(shader, texture, Color.white);
	}

	public static Material LoadMaterial(Shader shader, Texture2D texture, Color color)
	{
		Material material = new Material(shader);
		material.mainTexture = texture;
		material.color = color;

		return material;
	}
}
