// Stand-in helper for Texture2D (UnityEngine.StandIn): reads a PNG's or JPEG's size and writes an RGBA8 PNG.
using System.IO;
using System.IO.Compression;

namespace UnityEngine.StandIn
{
	internal static class ImageCodec
	{
		static readonly byte[] pngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };
		static uint[] crcTable;

		public static bool ReadSize(byte[] data, out int width, out int height)
		{
			width = height = 0;
			if(data == null)
				return false;
			if(data.Length >= 24 && StartsWith(data, pngSignature) && data[12] == 'I' && data[13] == 'H' && data[14] == 'D' && data[15] == 'R')
			{
				width = (int)BigEndian(data, 16);
				height = (int)BigEndian(data, 20);
				return width > 0 && height > 0;
			}
			if(data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
			{
				int pos = 2;
				while(pos + 4 <= data.Length)
				{
					if(data[pos] != 0xFF)
						return false;
					int marker = data[pos + 1];
					if(marker == 0xFF)
					{
						pos++;
						continue;
					}
					if(marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7))
					{
						pos += 2;
						continue;
					}
					int length = (data[pos + 2] << 8) | data[pos + 3];
					if(marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						if(pos + 9 > data.Length)
							return false;
						height = (data[pos + 5] << 8) | data[pos + 6];
						width = (data[pos + 7] << 8) | data[pos + 8];
						return width > 0 && height > 0;
					}
					if(marker == 0xD9 || marker == 0xDA)
						return false;
					pos += 2 + length;
				}
			}
			return false;
		}

		public static byte[] EncodePng(int width, int height, Color32[] pixels)
		{
			byte[] raw = new byte[height * (width * 4 + 1)];
			int p = 0;
			for(int y = height - 1; y >= 0; y--)
			{
				raw[p++] = 0;
				for(int x = 0; x < width; x++)
				{
					Color32 c = pixels[y * width + x];
					raw[p++] = c.r;
					raw[p++] = c.g;
					raw[p++] = c.b;
					raw[p++] = c.a;
				}
			}
			MemoryStream zlib = new MemoryStream();
			zlib.WriteByte(0x78);
			zlib.WriteByte(0x9C);
			using(DeflateStream deflate = new DeflateStream(zlib, CompressionMode.Compress, true))
				deflate.Write(raw, 0, raw.Length);
			WriteBigEndian(zlib, Adler32(raw));
			MemoryStream png = new MemoryStream();
			png.Write(pngSignature, 0, pngSignature.Length);
			MemoryStream header = new MemoryStream();
			WriteBigEndian(header, (uint)width);
			WriteBigEndian(header, (uint)height);
			header.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
			WriteChunk(png, "IHDR", header.ToArray());
			WriteChunk(png, "IDAT", zlib.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static bool StartsWith(byte[] data, byte[] prefix)
		{
			for(int i = 0; i < prefix.Length; i++)
				if(data[i] != prefix[i])
					return false;
			return true;
		}

		static uint BigEndian(byte[] data, int pos)
		{
			return (uint)(data[pos] << 24 | data[pos + 1] << 16 | data[pos + 2] << 8 | data[pos + 3]);
		}

		static void WriteBigEndian(Stream s, uint v)
		{
			s.WriteByte((byte)(v >> 24));
			s.WriteByte((byte)(v >> 16));
			s.WriteByte((byte)(v >> 8));
			s.WriteByte((byte)v);
		}

		static void WriteChunk(Stream s, string type, byte[] data)
		{
			byte[] chunk = new byte[4 + data.Length];
			for(int i = 0; i < 4; i++)
				chunk[i] = (byte)type[i];
			data.CopyTo(chunk, 4);
			WriteBigEndian(s, (uint)data.Length);
			s.Write(chunk, 0, chunk.Length);
			WriteBigEndian(s, Crc32(chunk));
		}

		static uint Adler32(byte[] data)
		{
			uint a = 1, b = 0;
			foreach(byte d in data)
			{
				a = (a + d) % 65521;
				b = (b + a) % 65521;
			}
			return (b << 16) | a;
		}

		static uint Crc32(byte[] data)
		{
			if(crcTable == null)
			{
				uint[] table = new uint[256];
				for(uint n = 0; n < 256; n++)
				{
					uint c = n;
					for(int k = 0; k < 8; k++)
						c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					table[n] = c;
				}
				crcTable = table;
			}
			uint crc = 0xFFFFFFFFu;
			foreach(byte d in data)
				crc = crcTable[(crc ^ d) & 0xFF] ^ (crc >> 8);
			return crc ^ 0xFFFFFFFFu;
		}
	}
}
