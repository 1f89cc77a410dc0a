// Stand-in for Unity's Texture, Texture2D and RenderTexture (UnityEngine): a real RGBA32 pixel buffer with mip levels; nothing is uploaded anywhere.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Texture : Object
	{
		internal int widthValue, heightValue;

		public int width
		{
			get { return widthValue; }
		}

		public int height
		{
			get { return heightValue; }
		}

		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
		public int anisoLevel = 1;
	}

	public class Texture2D : Texture
	{
		List<Color32[]> buffer = new List<Color32[]>();
		int owner;
		bool hasMipChain;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			hasMipChain = mipmap;
			Allocate(width, height);
		}

		void Allocate(int w, int h)
		{
			if(w < 0 || h < 0)
				throw new ArgumentException("Texture dimensions must not be negative");
			widthValue = w;
			heightValue = h;
			owner = GetInstanceID();
			buffer = new List<Color32[]>();
			int count = hasMipChain ? MipCount(w, h) : 1;
			for(int i = 0; i < count; i++)
				buffer.Add(new Color32[MipWidth(i) * MipHeight(i)]);
		}

		List<Color32[]> mips
		{
			get
			{
				if(owner != GetInstanceID())
				{
					buffer = buffer.Select(level => (Color32[])level.Clone()).ToList();
					owner = GetInstanceID();
				}
				return buffer;
			}
		}

		static int MipCount(int w, int h)
		{
			int n = 1, size = Math.Max(w, h);
			while(size > 1)
			{
				size >>= 1;
				n++;
			}
			return n;
		}

		int MipWidth(int level)
		{
			return Math.Max(1, widthValue >> level);
		}

		int MipHeight(int level)
		{
			return Math.Max(1, heightValue >> level);
		}

		public int mipmapCount
		{
			get { return mips.Count; }
		}

		Color32[] Level(int miplevel)
		{
			if(miplevel < 0 || miplevel >= mips.Count)
				throw new ArgumentException("Invalid mip level " + miplevel + " for texture '" + name + "' with " + mips.Count + " mip levels");
			return mips[miplevel];
		}

		int Wrap(int v, int size)
		{
			if(wrapMode == TextureWrapMode.Repeat)
				return ((v % size) + size) % size;
			return Math.Min(Math.Max(v, 0), size - 1);
		}

		public Color GetPixel(int x, int y)
		{
			if(widthValue == 0 || heightValue == 0)
				return new Color(0f, 0f, 0f, 0f);
			return mips[0][Wrap(y, heightValue) * widthValue + Wrap(x, widthValue)];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if(x < 0 || y < 0 || x >= widthValue || y >= heightValue)
				return;
			mips[0][y * widthValue + x] = color;
		}

		public Color[] GetPixels()
		{
			return GetPixels(0);
		}

		public Color[] GetPixels(int miplevel)
		{
			Color32[] src = Level(miplevel);
			Color[] result = new Color[src.Length];
			for(int i = 0; i < src.Length; i++)
				result[i] = src[i];
			return result;
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color32[] src = mips[0];
			int w = widthValue, h = heightValue;
			if(x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > w || y + blockHeight > h)
				throw new ArgumentException("Texture rectangle is out of bounds");
			Color[] result = new Color[blockWidth * blockHeight];
			for(int j = 0; j < blockHeight; j++)
				for(int i = 0; i < blockWidth; i++)
					result[j * blockWidth + i] = src[(y + j) * w + x + i];
			return result;
		}

		public Color32[] GetPixels32()
		{
			return (Color32[])mips[0].Clone();
		}

		public void SetPixels(Color[] colors)
		{
			SetPixels(colors, 0);
		}

		public void SetPixels(Color[] colors, int miplevel)
		{
			SetPixels(0, 0, MipWidth(miplevel), MipHeight(miplevel), colors, miplevel);
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			SetPixels(x, y, blockWidth, blockHeight, colors, 0);
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel)
		{
			Color32[] dst = Level(miplevel);
			int w = MipWidth(miplevel), h = MipHeight(miplevel);
			if(colors == null)
				throw new ArgumentNullException("colors");
			if(x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > w || y + blockHeight > h)
				throw new ArgumentException("Texture rectangle is out of bounds");
			if(colors.Length < blockWidth * blockHeight)
				throw new ArgumentException("Array size must be at least width*height");
			for(int j = 0; j < blockHeight; j++)
				for(int i = 0; i < blockWidth; i++)
					dst[(y + j) * w + x + i] = colors[j * blockWidth + i];
		}

		public void SetPixels32(Color32[] colors)
		{
			Color32[] dst = mips[0];
			if(colors == null)
				throw new ArgumentNullException("colors");
			if(colors.Length < dst.Length)
				throw new ArgumentException("Array size must be at least width*height");
			Array.Copy(colors, dst, dst.Length);
		}

		public bool Resize(int width, int height)
		{
			Allocate(width, height);
			return true;
		}

		public void Apply()
		{
			Apply(true, false);
		}

		public void Apply(bool updateMipmaps)
		{
			Apply(updateMipmaps, false);
		}

		public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
		{
			if(!updateMipmaps)
				return;
			for(int level = 1; level < mips.Count; level++)
			{
				Color32[] src = mips[level - 1], dst = mips[level];
				int sw = MipWidth(level - 1), sh = MipHeight(level - 1), dw = MipWidth(level), dh = MipHeight(level);
				for(int y = 0; y < dh; y++)
					for(int x = 0; x < dw; x++)
					{
						int x0 = Math.Min(x * 2, sw - 1), x1 = Math.Min(x * 2 + 1, sw - 1), y0 = Math.Min(y * 2, sh - 1), y1 = Math.Min(y * 2 + 1, sh - 1);
						Color32 a = src[y0 * sw + x0], b = src[y0 * sw + x1], c = src[y1 * sw + x0], d = src[y1 * sw + x1];
						dst[y * dw + x] = new Color32((byte)((a.r + b.r + c.r + d.r + 2) / 4), (byte)((a.g + b.g + c.g + d.g + 2) / 4), (byte)((a.b + b.b + c.b + d.b + 2) / 4), (byte)((a.a + b.a + c.a + d.a + 2) / 4));
					}
			}
		}

		public void Compress(bool highQuality)
		{
		}

		public void ReadPixels(Rect source, int destX, int destY)
		{
		}

		public bool LoadImage(byte[] data)
		{
			int w, h;
			if(!StandIn.ImageCodec.ReadSize(data, out w, out h))
			{
				Allocate(8, 8);
				return false;
			}
			Allocate(w, h);
			return true;
		}

		public byte[] EncodeToPNG()
		{
			return StandIn.ImageCodec.EncodePng(widthValue, heightValue, mips[0]);
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;

		public RenderTexture(int width, int height, int depth)
		{
			widthValue = width;
			heightValue = height;
		}
	}
}
