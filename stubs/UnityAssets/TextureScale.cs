// Stand-in for the Unify wiki TextureScale script: rescales a Texture2D's pixels in place with bilinear filtering.
using UnityEngine;

public class TextureScale
{
	public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
	{
		Color[] src = tex.GetPixels();
		int w = tex.width, h = tex.height;
		Color[] dst = new Color[newWidth * newHeight];
		float ratioX = newWidth > 1 ? (float)(w - 1) / (newWidth - 1) : 0f;
		float ratioY = newHeight > 1 ? (float)(h - 1) / (newHeight - 1) : 0f;
		for (int y = 0; y < newHeight; y++)
		{
			float fy = y * ratioY;
			int y0 = Mathf.Min((int)fy, h - 1), y1 = Mathf.Min(y0 + 1, h - 1);
			float ty = fy - y0;
			for (int x = 0; x < newWidth; x++)
			{
				float fx = x * ratioX;
				int x0 = Mathf.Min((int)fx, w - 1), x1 = Mathf.Min(x0 + 1, w - 1);
				float tx = fx - x0;
				Color top = Lerp(src[y0 * w + x0], src[y0 * w + x1], tx);
				Color bottom = Lerp(src[y1 * w + x0], src[y1 * w + x1], tx);
				dst[y * newWidth + x] = Lerp(top, bottom, ty);
			}
		}
		tex.Resize(newWidth, newHeight);
		tex.SetPixels(dst);
		tex.Apply();
	}

	private static Color Lerp(Color a, Color b, float t)
	{
		return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
	}
}
