// Stand-in for Paloma's TargaImage: reads an uncompressed or RLE true-colour .tga (24/32 bit) into a Texture2D.
using System;
using System.IO;
using UnityEngine;

namespace Paloma
{
	public class TargaImage
	{
		public static Texture2D LoadTargaImage(string filename, bool mipmaps, bool readWrite, bool compress)
		{
			byte[] data = File.ReadAllBytes(filename);
			if (data.Length < 18) throw new InvalidDataException("Truncated TGA header: " + filename);
			int idLength = data[0], colorMapType = data[1], imageType = data[2];
			int colorMapLength = data[5] | (data[6] << 8), colorMapEntryBits = data[7];
			int width = data[12] | (data[13] << 8), height = data[14] | (data[15] << 8);
			int bits = data[16], descriptor = data[17];
			if (imageType != 2 && imageType != 10) throw new NotSupportedException("TGA image type " + imageType + " not supported: " + filename);
			if (bits != 24 && bits != 32) throw new NotSupportedException("TGA pixel depth " + bits + " not supported: " + filename);
			if (width <= 0 || height <= 0) throw new InvalidDataException("Empty TGA image: " + filename);
			int pos = 18 + idLength + (colorMapType == 1 ? colorMapLength * ((colorMapEntryBits + 7) / 8) : 0);
			int bpp = bits / 8, count = width * height;
			Color32[] read = new Color32[count];
			if (imageType == 2)
			{
				if (pos + count * bpp > data.Length) throw new InvalidDataException("Truncated TGA pixel data: " + filename);
				for (int i = 0; i < count; i++, pos += bpp)
				{
					read[i] = ReadPixel(data, pos, bpp);
				}
			}
			else
			{
				int i = 0;
				while (i < count)
				{
					if (pos >= data.Length) throw new InvalidDataException("Truncated TGA RLE data: " + filename);
					int packet = data[pos++], run = (packet & 0x7F) + 1;
					if (i + run > count) throw new InvalidDataException("TGA RLE packet runs past the image: " + filename);
					if ((packet & 0x80) != 0)
					{
						if (pos + bpp > data.Length) throw new InvalidDataException("Truncated TGA RLE data: " + filename);
						Color32 c = ReadPixel(data, pos, bpp);
						pos += bpp;
						for (int k = 0; k < run; k++) read[i++] = c;
					}
					else
					{
						if (pos + run * bpp > data.Length) throw new InvalidDataException("Truncated TGA RLE data: " + filename);
						for (int k = 0; k < run; k++, pos += bpp) read[i++] = ReadPixel(data, pos, bpp);
					}
				}
			}
			bool rightToLeft = (descriptor & 0x10) != 0, topDown = (descriptor & 0x20) != 0;
			Color32[] pixels = new Color32[count];
			for (int y = 0; y < height; y++)
			{
				int srcRow = (topDown ? height - 1 - y : y) * width;
				for (int x = 0; x < width; x++)
				{
					pixels[y * width + x] = read[srcRow + (rightToLeft ? width - 1 - x : x)];
				}
			}
			Texture2D texture = new Texture2D(width, height, TextureFormat.ARGB32, mipmaps);
			texture.SetPixels32(pixels);
			if (compress) texture.Compress(false);
			texture.Apply(mipmaps, !readWrite);
			return texture;
		}

		private static Color32 ReadPixel(byte[] data, int pos, int bpp)
		{
			return new Color32(data[pos + 2], data[pos + 1], data[pos], bpp == 4 ? data[pos + 3] : (byte)255);
		}
	}
}
